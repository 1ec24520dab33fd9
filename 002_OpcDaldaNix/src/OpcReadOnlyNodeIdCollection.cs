#region Using Directives

using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of node IDs.
    /// </summary>
    public class OpcReadOnlyNodeIdCollection : ReadOnlyCollection<OpcNodeId>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyNodeIdCollection" /> class.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        public OpcReadOnlyNodeIdCollection(IEnumerable<OpcNodeId> enumerable)
                : base(new List<OpcNodeId>(enumerable))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyNodeIdCollection" /> class.
        /// </summary>
        /// <param name="list">The list.</param>
        public OpcReadOnlyNodeIdCollection(IList<OpcNodeId> list)
                : base(list)
        { }

        #endregion
    }
}

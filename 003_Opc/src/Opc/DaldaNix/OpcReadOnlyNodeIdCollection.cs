using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only collection of <see cref="OpcNodeId"/> instances.
    /// </summary>
    public class OpcReadOnlyNodeIdCollection : ReadOnlyCollection<OpcNodeId>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyNodeIdCollection"/> class.
        /// </summary>
        /// <param name="enumerable">
        /// An <see cref="IEnumerable{T}"/> of <see cref="OpcNodeId"/> instances.
        /// </param>
        public OpcReadOnlyNodeIdCollection(IEnumerable<OpcNodeId> enumerable)
            : base(new List<OpcNodeId>(enumerable))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyNodeIdCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The native <see cref="IList{T}"/> to wrap.
        /// </param>
        public OpcReadOnlyNodeIdCollection(IList<OpcNodeId> list) : base(list)
        {
        }

        #endregion
    }
}

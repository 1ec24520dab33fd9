#region Using Directives

using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of models that are readonly.
    /// </summary>
    public class OpcReadOnlyModelCollection : ReadOnlyCollection<OpcModel>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyModelCollection" /> class.
        /// </summary>
        /// <param name="list">The list.</param>
        public OpcReadOnlyModelCollection(IList<OpcModel> list)
                : base(list)
        { }

        #endregion
    }
}

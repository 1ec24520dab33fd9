using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only collection of <see cref="OpcModel"/> instances.
    /// </summary>
    public class OpcReadOnlyModelCollection : ReadOnlyCollection<OpcModel>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyModelCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The native <see cref="System.Collections.Generic.IList{T}"/> to wrap.
        /// </param>
        public OpcReadOnlyModelCollection(IList<OpcModel> list) : base(list)
        {
        }

        #endregion
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only collection of <see cref="OpcArgument"/> instances.
    /// </summary>
    public class OpcReadOnlyArgumentCollection : ReadOnlyCollection<OpcArgument>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyArgumentCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The native <see cref="System.Collections.Generic.IList{T}"/> to wrap.
        /// </param>
        public OpcReadOnlyArgumentCollection(IList<OpcArgument> list) : base(list)
        {
        }

        #endregion
    }
}

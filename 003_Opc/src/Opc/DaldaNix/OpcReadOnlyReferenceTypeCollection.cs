using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only collection of <see cref="OpcReferenceType"/> instances.
    /// </summary>
    public class OpcReadOnlyReferenceTypeCollection : ReadOnlyCollection<OpcReferenceType>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyReferenceTypeCollection"/> class.
        /// </summary>
        /// <param name="enumerable">
        /// An <see cref="IEnumerable{T}"/> of <see cref="OpcReferenceType"/> instances.
        /// </param>
        public OpcReadOnlyReferenceTypeCollection(IEnumerable<OpcReferenceType> enumerable) : base(new List<OpcReferenceType>(enumerable))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyReferenceTypeCollection"/> class.
        /// </summary>
        /// <param name="list">
        /// The native <see cref="IList{T}"/> to wrap.
        /// </param>
        public OpcReadOnlyReferenceTypeCollection(IList<OpcReferenceType> list) : base(list)
        {
        }

        #endregion
    }
}

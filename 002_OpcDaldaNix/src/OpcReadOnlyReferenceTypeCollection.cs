#region Using Directives

using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of well known reference type readonly descriptions.
    /// </summary>
    public class OpcReadOnlyReferenceTypeCollection : ReadOnlyCollection<OpcReferenceType>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyReferenceTypeCollection" /> class.
        /// </summary>
        /// <param name="enumerable">The enumerable.</param>
        public OpcReadOnlyReferenceTypeCollection(IEnumerable<OpcReferenceType> enumerable)
                : base(new List<OpcReferenceType>(enumerable))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadOnlyReferenceTypeCollection" /> class.
        /// </summary>
        /// <param name="list">The list.</param>
        public OpcReadOnlyReferenceTypeCollection(IList<OpcReferenceType> list)
                : base(list)
        { }

        #endregion
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A collection of <see cref="OpcApplicationDescription"/> objects.
    /// </summary>
    public class OpcApplicationDescriptionCollection
        : Collection<OpcApplicationDescription>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcApplicationDescriptionCollection"/> class.
        /// </summary>
        public OpcApplicationDescriptionCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OpcApplicationDescriptionCollection"/> class
        /// that contains elements copied from the specified collection.
        /// </summary>
        public OpcApplicationDescriptionCollection(IList<OpcApplicationDescription> list)
            : base(list)
        {
        }

        #endregion
    }
}

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a collection of
    ///   <see cref="OpcReferenceDescription" /> objects.
    /// </summary>
    public class OpcReferenceDescriptionCollection :
        OpcCollection<OpcReferenceDescription, ReferenceDescription, ReferenceDescriptionCollection>
    {
        /// <summary>
        ///   Initializes a new instance of the 
        ///   <see cref="OpcReferenceDescriptionCollection" /> class.
        /// </summary>
        public OpcReferenceDescriptionCollection()
        {
        }

        /// <summary>
        ///   Initializes a new instance of the 
        ///   <see cref="OpcReferenceDescriptionCollection" /> class.
        /// </summary>
        /// <param name="list">A <see cref="T:System.Collections.Generic.IList`1" />
        /// of <see cref="OpcReferenceDescription" /> types that is
        /// wrapped by the new collection.</param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="list"/> is <c>null</c>.
        /// </exception>
        public OpcReferenceDescriptionCollection(
            System.Collections.Generic.IList<OpcReferenceDescription> list) : base(list)
        {
        }

        /// <summary>
        /// Wraps a stack collection; each element is converted through WrapItem.
        /// </summary>
        private protected OpcReferenceDescriptionCollection(
           ReferenceDescriptionCollection content) : base(content)
        {
        }


        /// <summary>
        /// A null entry in the stack collection becomes a null entry here rather than throwing, so
        /// callers must expect null items.
        /// </summary>
        private protected override OpcReferenceDescription WrapItem(
            ReferenceDescription content)
        {
            if (content == null)
            {
                return null;
            }

            return new OpcReferenceDescription(content);
        }
    }
}

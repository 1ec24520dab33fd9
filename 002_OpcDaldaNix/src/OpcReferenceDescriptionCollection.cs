/*
 * Wraps the Opc.Ua stack's ReferenceDescription items in OpcReferenceDescription objects, so a raw
 * ReferenceDescriptionCollection reaches callers as library descriptions; CreateItem maps one raw
 * item to its wrapper for the base collection.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix {
    public class OpcReferenceDescriptionCollection : OpcCollection<OpcReferenceDescription, ReferenceDescription, ReferenceDescriptionCollection> {
        public OpcReferenceDescriptionCollection() {

        }

        public OpcReferenceDescriptionCollection(IList<OpcReferenceDescription> list) : base(list) {

        }

        private protected OpcReferenceDescriptionCollection(ReferenceDescriptionCollection collection) : base(collection) {

        }

        /// <summary>
        /// A null raw item maps to a null entry here, so the wrapper's constructor, which validates
        /// its argument, never receives null.
        /// </summary>
        private protected override OpcReferenceDescription CreateItem(ReferenceDescription item) {
            if (item == null) {
                return null;
            }

            return new OpcReferenceDescription(item);
        }
    }
}

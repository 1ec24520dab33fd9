/*
 * Collection that presents a list of stack LocalReference items as OpcLocalReference wrappers,
 * creating each wrapper through CreateItem.
 */
using System.Collections.Generic;

using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    public class OpcLocalReferenceCollection : OpcCollection<OpcLocalReference, LocalReference, List<LocalReference>>
    {
        public OpcLocalReferenceCollection()
        {
        }

        public OpcLocalReferenceCollection(IList<OpcLocalReference> list)
        : base(list)
        {
        }

        internal OpcLocalReferenceCollection(List<LocalReference> items)
        : base(items)
        {
        }

        private protected override OpcLocalReference CreateItem(LocalReference item)
        {
            // A null entry stays null rather than reaching the wrapper constructor, which rejects
            // null.
            if (item == null)
                return null;

            return new OpcLocalReference(item);
        }
    }
}

/*
 * Plain list of namespace indices; the list constructor wraps the given list rather than copying
 * it.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    public class OpcNamespaceIndexCollection : System.Collections.ObjectModel.Collection<int>
    {
        public OpcNamespaceIndexCollection()
        {
        }

        public OpcNamespaceIndexCollection(IList<int> list)
        : base(list)
        {
        }
    }
}

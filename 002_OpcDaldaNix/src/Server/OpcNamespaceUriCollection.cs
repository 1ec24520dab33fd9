/*
 * Plain list of namespace URIs; like the index collection, the list constructor wraps the given
 * list without copying it.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    public class OpcNamespaceUriCollection : System.Collections.ObjectModel.Collection<Uri>
    {
        public OpcNamespaceUriCollection()
        {
        }

        public OpcNamespaceUriCollection(IList<Uri> list)
        : base(list)
        {
        }
    }
}

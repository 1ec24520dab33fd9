/*
 * Holds unregister-node commands; the internal constructor builds one command per stack NodeId, in
 * list order.
 */
using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcUnregisterNodeCollection : Collection<OpcUnregisterNode>
    {
        public OpcUnregisterNodeCollection()
        {
        }

        internal OpcUnregisterNodeCollection(NodeIdCollection list)
        {
            Guard.ThrowIfNullDeep(list, nameof(list), false);

            foreach (var nodeId in list)
            {
                // Explicit conversion from the stack NodeId to OpcNodeId.
                var node = new OpcUnregisterNode((OpcNodeId)nodeId);

                Add(node);
            }
        }
    }
}

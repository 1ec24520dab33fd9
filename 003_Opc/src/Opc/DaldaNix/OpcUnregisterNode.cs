/*
 * Wraps one node id for an unregister-nodes service call and turns it into a stack NodeId through
 * a namespace resolver.
 */
using System.Diagnostics;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Unregister.Node: {NodeId}")]
    public class OpcUnregisterNode : OpcNodeServiceCommand
    {
        public OpcUnregisterNode(OpcNodeId nodeId)
            : base(nodeId)
        {
        }

        internal NodeId ResolveNodeId(IOpcNamespaceResolver resolver)
        {
            var nodeId = (OpcNodeId)NodeId;

            if (nodeId == null)
            {
                return null;
            }

            // A null from Resolve yields null instead of throwing.
            return ((IOpcContainer<NodeId>)nodeId.Resolve(resolver))?.Content;
        }
    }
}

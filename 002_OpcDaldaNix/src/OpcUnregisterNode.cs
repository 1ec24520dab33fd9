/*
 * Unregister-node service command that carries a node id and turns it into an SDK NodeId for the
 * request.
 */
using System.Diagnostics;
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

        /// <summary>
        /// Resolves the id against the namespace resolver, then unwraps its SDK content; returns
        /// null when no id is set or the resolved id has no container.
        /// </summary>
        internal Opc.Ua.NodeId ResolveNodeId(IOpcNamespaceResolver namespaceResolver)
        {
            var nodeId = this.NodeId;

            if (nodeId == null)
            {
                return null;
            }

            var node = ContainerLookup.GetContainerOrDefault<IOpcContainer<Opc.Ua.NodeId>>(
                nodeId.Resolve(namespaceResolver));

            return node?.Content;
        }
    }
}

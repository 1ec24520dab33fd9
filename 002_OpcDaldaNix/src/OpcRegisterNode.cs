using Opc.Ua;
using Opc.DaldaNix.Services;
using System.Diagnostics;

namespace Opc.DaldaNix {
    /// <summary>
    /// Defines a command to register a node.
    /// </summary>
    [DebuggerDisplay("Register.Node: {NodeId}")]
    public class OpcRegisterNode : OpcNodeServiceCommand {
        /// <summary>
        /// Initializes a new instance of the <see cref="Opc.DaldaNix.OpcRegisterNode"/>
        /// class with the specified ID of the node to register.
        /// </summary>
        /// <param name="nodeId">The ID of the node to register.</param>
        public OpcRegisterNode(OpcNodeId nodeId)
            : base(nodeId) {

        }

        /// <summary>
        /// Converts the stored ID into the stack's NodeId using the given namespace resolver.
        /// </summary>
        internal NodeId ResolveNodeId(IOpcNamespaceResolver resolver) {
            var nodeId = NodeId;

            // A command without a node ID resolves to null instead of throwing.
            if (nodeId is null) {
                return null;
            }

            var resolved = nodeId.Resolve(resolver);

            // Returns null when the resolved value does not wrap a stack NodeId.
            return ContainerLookup.Find<IOpcContainer<NodeId>>(resolved)?.Content;
        }
    }
}

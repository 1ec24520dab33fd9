using static Opc.DaldaNix.OpcContainerExtensions;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a simple proxy…
    /// </summary>
    /// <seealso cref="INodeIdFactory"/>
    internal class OpcNodeIdFactoryProxy : Opc.Ua.INodeIdFactory
    {
        private OpcNodeIdFactory target;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeIdFactoryProxy"/> class.
        /// </summary>
        /// <param name="target">The target to be decorated by this proxy.</param>
        public OpcNodeIdFactoryProxy(OpcNodeIdFactory target)
        {
            // New uses target without another check, so a proxy needs a factory from the start.
            Debug.Expect(target != null, nameof(target) + " != null");
            this.target = target;
        }

        /// <summary>
        /// Gets the target this factory wraps.
        /// </summary>
        /// <value>
        /// The target this factory wraps.
        /// </value>
        public OpcNodeIdFactory Target
        {
            get { return this.target; }
        }

        /// <summary>
        /// Creates the next node identifier using the specified context and state of the
        /// node.
        /// </summary>
        /// <param name="context">The server context of the node.</param>
        /// <param name="nodeState">
        /// The state of the node containing a reference to a <see cref="OpcNode"/>.
        /// </param>
        /// <returns>
        /// The new <see cref="NodeId"/> of the node.
        /// </returns>
        public Opc.Ua.NodeId New(Opc.Ua.ISystemContext context, Opc.Ua.NodeState nodeState)
        {
            IOpcNode         node         = nodeState.GetNode();
            IOpcNodeInfo     nodeInfo     = OpcNode.WrapNodeState(nodeState);

            // When the state carries no OpcNode or it has no namespace, the default namespace is
            // used, so the factory always gets one. A null container from the factory becomes a
            // null NodeId returned to the stack.
            IOpcContainer<Opc.Ua.NodeId> container = this.target.Create(OpcContext.ForContext(context), node?.Namespace ?? OpcNamespace.Default, nodeInfo);
            return container?.Content;
        }
    }
}

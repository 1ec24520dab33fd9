using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the <see cref="OpcNodeIdFactory"/> of a node id factory of the stack.
    /// </summary>
    internal interface NodeIdFactoryHolder
    {
        /// <summary>
        /// Creates the <see cref="OpcNodeIdFactory"/> to use.
        /// </summary>
        OpcNodeIdFactory CreateNodeIdFactory();
    }

    /// <summary>
    /// Creates node ids through a node id factory of the stack.
    /// </summary>
    internal sealed class WrappedNodeIdFactory : OpcNodeIdFactory
    {
        private readonly INodeIdFactory factory;

        internal WrappedNodeIdFactory(INodeIdFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Without a node the stack's factory has nothing to number, so no id is produced.
        /// </summary>
        public override OpcNodeId Create(OpcContext context) => OpcNodeId.Null;

        public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace, IOpcNodeInfo node)
        {
            var nodeState = (node as IOpcContainer<NodeState>)?.Content;
            if (nodeState == null)
                return OpcNodeId.Null;

            return this.factory.New(((IOpcContainer<ISystemContext>)context).ContentOrDefault(), nodeState).ToOpcNodeId();
        }
    }
}

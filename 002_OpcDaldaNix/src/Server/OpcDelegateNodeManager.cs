namespace Opc.DaldaNix.Server
{
    using System;
    using System.Collections.Generic;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents the delegated implementation of a managed OPC node manager
    /// based on the OPC unified architecture.
    /// </summary>
    internal class OpcDelegateNodeManager : OpcDefaultNodeManager
    {
        /// <summary>
        /// The creation callback.
        /// </summary>
        private Action<OpcAddressSpace> createNodes;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDelegateNodeManager"/> class
        /// with the specified server URI and the nodes creation callback.
        /// </summary>
        /// <param name="serverAddress">The URI of the server address.</param>
        /// <param name="createNodes">The nodes creation callback.</param>
        public OpcDelegateNodeManager(Uri serverAddress, Action<OpcAddressSpace> createNodes)
            : base(serverAddress)
        {
            // This check runs after the base constructor has already derived the namespace URI
            // from the server address.
            Guard.NotNull(createNodes, nameof(createNodes));
            this.createNodes = createNodes;
        }

        /// <summary>
        /// Creates a hierarchy of nodes based on the nodes in this instance
        /// and returns the resulting collection of initialized node objects.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerable{IOpcNode}"/> for a hierarchy of nodes
        /// based on the nodes in this instance.
        /// </returns>
        protected internal override IEnumerable<IOpcNode> CreateNodes(OpcNodeReferenceCollection references)
        {
            // A fresh address space over the given references is built on each call. The callback
            // fills it, and its Nodes are returned. Exceptions thrown by the callback propagate to
            // the caller.
            var addressSpace = new OpcAddressSpace(this, references);
            this.createNodes(addressSpace);

            return addressSpace.Nodes;
        }
    }
}

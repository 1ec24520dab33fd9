using System;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents the context of an OPC node object.
    /// </summary>
    public class OpcNodeAccessContext
    {
        private readonly OpcClient client;
        private readonly OpcNodeId nodeId;

        internal OpcNodeAccessContext(OpcClient client, OpcNodeId nodeId)
        {
            ArgumentGuard.NotNull(client, nameof(client), false);
            ArgumentGuard.NotNull(nodeId, nameof(nodeId), false);

            // The context registers with the client before its fields are assigned, so the client
            // must not read them during registration.
            client.RegisterNodeAccessContext(this);
            
            this.client = client;
            this.nodeId = nodeId;
        }

        /// <summary>
        /// Gets the OPC client object that owns the context.
        /// </summary>
        [CLSCompliant(false)]
        public OpcClient Client
        {
            get { return this.client; }
        }

        /// <summary>
        /// Gets the NodeId identifier of the OPC node.
        /// </summary>
        public OpcNodeId NodeId
        {
            get { return this.nodeId; }
        }

        /// <summary>
        /// Returns the friendly name of the node access context.
        /// </summary>
        public override String ToString()
        {
            return String.Format(OpcResources.OpcNodeAccessContextFormat, TypeNameHelper.GetDisplayName(GetType()), this.Client.ServerAddress, this.NodeId);
        }

        /// <summary>
        /// Internal entry point so library code can trigger the overridable Update without making
        /// it public.
        /// </summary>
        internal void Refresh()
        {
            Update();
        }

        /// <summary>
        /// Updates the state of the context.
        /// </summary>
        protected virtual void Update()
        {
        }
    }
}

using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides requirements for accessing a node.
    /// </summary>
    public class OpcNodeAccessContext
    {
        private readonly OpcClient _client;

        private readonly OpcNodeId _nodeId;

        // Avoid constructing 'OpcNodeAccessContext' instances.
        internal OpcNodeAccessContext(OpcClient client, OpcNodeId nodeId)
        {
            Guard.ThrowIfNullDeep(client, nameof(client), false);
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

            // The context is registered with the client before the fields are set, so the client
            // holds it even if a later step fails.
            client.a(this);

            _client = client;
            _nodeId = nodeId;
        }

        #region Public Properties

        /// <summary>
        /// Gets the client used to access the node.
        /// </summary>
        [CLSCompliant(false)]
        public OpcClient Client { get { return _client; } }

        /// <summary>
        /// Gets an object for finding the OPC node ID that is the identifier for the node.
        /// </summary>
        /// <returns>
        /// An object for finding the OPC node ID that is the identifier for the node.
        /// </returns>
        public OpcNodeId NodeId { get { return _nodeId; } }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a string that represents the context of the node.
        /// </summary>
        /// <returns>
        /// A string that represents the context of the node.
        /// </returns>
        public override string ToString()
        {
            // Used for display, showing the type name, the server address and the node id.
            return $"{TypeHierarchy.ccw(GetType())}, {Client.ServerAddress} -> {NodeId}";
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Lets the library mark this node's cached information as outdated without making Update
        /// public.
        /// </summary>
        internal void RefreshNode()
        {
            Update();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when the information about this node is invalid.
        /// </summary>
        protected virtual void Update()
        {
        }

        #endregion
    }
}

using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Retrieves historical value items or events of a specified node.
    /// </summary>
    public abstract class OpcNodeHistoryCommand : OpcNodeServiceCommand
    {
        #region Internal Methods

        /// <summary>
        /// Each derived command builds its own update details for the given client, and the service
        /// layer calls this when the command is run.
        /// </summary>
        internal abstract OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client);

        #endregion

        #region Protected Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class,
        /// using a NodeID.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeID, is expanded, of the Node to connect to.
        /// </param>
        protected OpcNodeHistoryCommand(OpcNodeId nodeId) : base(nodeId)
        {
            // Nothing to do here...
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class,
        /// using a NodeID.
        /// </summary>
        /// <param name="nodeId">
        /// The NodeID, is expanded, of the Node to connect to.
        /// </param>
        protected OpcNodeHistoryCommand(string nodeId) : base(nodeId)
        {
            // Nothing to do here...
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class,
        /// using the value of the specified node's Identifier and the default namespace.
        /// </summary>
        /// <param name="nodeId">
        /// The Identifier value of the Node to connect to.
        /// </param>
        protected OpcNodeHistoryCommand(int nodeId) : base(nodeId)
        {
            // Nothing to do here...
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class,
        /// using the value of the specified node's Identifier and the specified namespace.
        /// </summary>
        /// <param name="nodeId">
        /// The Identifier value of the Node to connect to.
        /// </param>
        /// <param name="namespaceIndex">
        /// The NamespaceIndex value of the Node to connect to.
        /// </param>
        protected OpcNodeHistoryCommand(string nodeId, int namespaceIndex) : base(nodeId, namespaceIndex)
        {
            // Nothing to do here...
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeHistoryCommand"/> class,
        /// using the value of the specified node's Identifier and the specified namespace.
        /// </summary>
        /// <param name="nodeId">
        /// The Identifier value of the Node to connect to.
        /// </param>
        /// <param name="namespaceIndex">
        /// The NamespaceIndex value of the Node to connect to.
        /// </param>
        protected OpcNodeHistoryCommand(int nodeId, int namespaceIndex) : base(nodeId, namespaceIndex)
        {
            // Nothing to do here...
        }

        #endregion
    }
}

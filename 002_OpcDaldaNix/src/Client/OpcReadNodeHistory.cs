using System.Diagnostics;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides information about a <see cref="HistoryServiceSet.Read" /> service command.
    /// </summary>
    [DebuggerDisplay("Read.Node.History: NodeId = {NodeId}")]
    public class OpcReadNodeHistory : OpcNodeServiceCommand
    {
        #region Construction

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReadNodeHistory" />
        ///     class using the specified node identifier.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to read the historical data from.
        /// </param>
        public OpcReadNodeHistory(
            OpcNodeId nodeId)
            : base(
                nodeId)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReadNodeHistory" />
        ///     class using the specified node identifier.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to read the historical data from.
        /// </param>
        public OpcReadNodeHistory(
            string nodeId)
            : base(
                nodeId)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReadNodeHistory" />
        ///     class using the specified node identifier.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to read the historical data from.
        /// </param>
        public OpcReadNodeHistory(
            int nodeId)
            : base(
                nodeId)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReadNodeHistory" />
        ///     class using the specified node identifier and namespace index.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to read the historical data from.
        /// </param>
        /// <param name="namespaceIndex">
        ///     The OPC UA namespace index of the target node to read the historical data from.
        /// </param>
        public OpcReadNodeHistory(
            string nodeId,
            int namespaceIndex)
            : base(
                nodeId,
                namespaceIndex)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcReadNodeHistory" />
        ///     class using the specified node identifier and namespace index.
        /// </summary>
        /// <param name="nodeId">
        ///     The <see cref="OpcNodeId" /> of the target node to read the historical data from.
        /// </param>
        /// <param name="namespaceIndex">
        ///     The OPC UA namespace index of the target node to read the historical data from.
        /// </param>
        public OpcReadNodeHistory(
            int nodeId,
            int namespaceIndex)
            : base(
                nodeId,
                namespaceIndex)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The node id is resolved against the client's namespace table at request time, so a
        /// namespace index can change between sessions without breaking this. A null NodeId gives a
        /// request with a null node id.
        /// </summary>
        internal HistoryReadValueId ToHistoryReadValueId(
            OpcClient client)
        {
            return
                new HistoryReadValueId
                {
                    NodeId = (NodeId) NodeId?.Resolve(client)
                };
        }

        #endregion
    }
}

using System;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Reads historic events of the specified node in the server's address space.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Read.Event.History: NodeId = {" + nameof(OpcReadEventHistory.NodeId) + "}")]
    public class OpcReadEventHistory : OpcNodeServiceCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadEventHistory"/> class.
        /// </summary>
        public OpcReadEventHistory(OpcNodeId nodeId)
            : base(nodeId) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadEventHistory"/> class.
        /// </summary>
        public OpcReadEventHistory(String nodeId)
            : base(nodeId) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadEventHistory"/> class.
        /// </summary>
        public OpcReadEventHistory(Int32 nodeId)
            : base(nodeId) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadEventHistory"/> class.
        /// </summary>
        public OpcReadEventHistory(String nodeId, Int32 namespaceIndex)
            : base(nodeId, namespaceIndex) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcReadEventHistory"/> class.
        /// </summary>
        public OpcReadEventHistory(Int32 nodeId, Int32 namespaceIndex)
            : base(nodeId, namespaceIndex) { }

        /// <summary>
        /// Builds the wire request for this node, resolving the node id against the client's
        /// namespace table. A null node id gives a request without one. Only the node id is filled;
        /// the event filter and time range come from elsewhere.
        /// </summary>
        internal Opc.Ua.HistoryReadValueId Prepare(OpcClient client)
        {
            return new Opc.Ua.HistoryReadValueId
            {
                NodeId = this.NodeId?.Resolve(client)
            };
        }
    }
}

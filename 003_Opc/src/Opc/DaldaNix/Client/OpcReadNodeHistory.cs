using Opc.Ua;
using Opc.DaldaNix.Services;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Read node history for OPC nodes.
    /// </summary>
    [DebuggerDisplay("Read.Node.History: NodeId = {NodeId}")]
    public class OpcReadNodeHistory : OpcNodeServiceCommand
    {
        /// <summary>
        /// Initializes an instance of the <see cref="OpcReadNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The node id descriptor.</param>
        public OpcReadNodeHistory(OpcNodeId nodeId)
            : base(nodeId)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReadNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The node id descriptor.</param>
        public OpcReadNodeHistory(string nodeId)
            : base(nodeId)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReadNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The node id descriptor.</param>
        public OpcReadNodeHistory(int nodeId)
            : base(nodeId)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReadNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The node id descriptor.</param>
        /// <param name="namespaceIndex">The namespace index of the node id.</param>
        public OpcReadNodeHistory(string nodeId, int namespaceIndex)
            : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReadNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The node id descriptor.</param>
        /// <param name="namespaceIndex">The namespace index of the node id.</param>
        public OpcReadNodeHistory(int nodeId, int namespaceIndex)
            : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// The node id is resolved against the given client's namespaces. A null NodeId on this
        /// command gives a HistoryReadValueId with a null NodeId, and no time range or other read
        /// details are set here.
        /// </summary>
        internal HistoryReadValueId ToHistoryReadValueId(OpcClient client)
        {
            return new HistoryReadValueId
            {
                NodeId = (Opc.Ua.NodeId)NodeId?.Resolve(client)
            };
        }
    }
}

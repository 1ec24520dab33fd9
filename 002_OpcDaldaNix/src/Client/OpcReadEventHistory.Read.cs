/*
 * Names the single node whose event history is to be read and turns it into an OPC UA history-read
 * item. The constructors only pass the node id forms on to the base command.
 */
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a service command to read the historically aggregated values of event data for a single node.
    /// </summary>
    [DebuggerDisplay("Read.Event.History: NodeId = {NodeId}")]
    public class OpcReadEventHistory:
        OpcNodeServiceCommand
    {
        public OpcReadEventHistory(OpcNodeId nodeId)
            : base(nodeId)
        {
        }

        public OpcReadEventHistory(string nodeId)
            : base(nodeId)
        {
        }

        public OpcReadEventHistory(int nodeId)
            : base(nodeId)
        {
        }

        public OpcReadEventHistory(string nodeId, int namespaceIndex)
            : base(nodeId, namespaceIndex)
        {
        }

        public OpcReadEventHistory(int nodeId, int namespaceIndex)
            : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// Fills only NodeId, resolved through the client; a null NodeId stays null, and all other
        /// fields of the request keep their defaults.
        /// </summary>
        internal Opc.Ua.HistoryReadValueId Prepare(OpcClient client)
        {
            var request = new Opc.Ua.HistoryReadValueId();

            request.NodeId = (Opc.Ua.NodeId)(NodeId?.Resolve(client));

            return request;
        }
    }
}

/*
 * Converts SDK NodeId values into OpcNodeId wrappers in fixed, presenter or placeholder form, and
 * unwraps an OpcNodeId back into an SDK NodeId or ExpandedNodeId through its container interfaces.
 * Every method here turns a null input into a null result.
 */
using Opc.Ua;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    internal static class OpcNodeIdExtension
    {
        [DebuggerStepThrough]
        public static OpcNodeId AsFixed(this NodeId nodeId)
        {
            if (nodeId == null) { return null; }

            return new OpcNodeId(nodeId).AsFixed();
        }

        [DebuggerStepThrough]
        public static OpcNodeId AsPresenter(this NodeId nodeId)
        {
            if (nodeId == null) { return null; }

            // This builds the wrapper directly through the three-argument constructor instead of
            // calling AsFixed or AsPlaceholder.
            return new OpcNodeId(nodeId, null, false);
        }

        [DebuggerStepThrough]
        public static OpcNodeId AsPlaceholder(this NodeId nodeId)
        {
            if (nodeId == null) { return null; }

            return new OpcNodeId(nodeId).AsPlaceholder();
        }

        [DebuggerStepThrough]
        public static OpcNodeId GetNodeId(this NodeId nodeId)
        {
            // Yields null when the Handle is empty or holds something other than an OpcNodeId.
            return nodeId?.Handle as OpcNodeId;
        }

        public static NodeId GetUaNodeId(this OpcNodeId nodeId)
        {
            return (nodeId as IOpcContainer<NodeId>)?.GetContent();
        }

        public static ExpandedNodeId GetUaExpandedNodeId(this OpcNodeId nodeId)
        {
            return (nodeId as IOpcContainer<ExpandedNodeId>)?.GetContent();
        }
    }
}

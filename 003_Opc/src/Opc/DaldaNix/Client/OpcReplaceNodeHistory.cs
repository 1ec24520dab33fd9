using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Replaces node history for OPC nodes.
    /// </summary>
    [DebuggerDisplay("Replace.Node.History: NodeId = {NodeId}")]
    public class OpcReplaceNodeHistory : OpcUpdateNodeHistory
    {
        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values)
            : base(nodeId, values)
        {
            // Each constructor sets Replace after the base constructor runs, so whatever update
            // type the base sets is overwritten.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(OpcNodeId nodeId, params OpcValue[] values)
            : base(nodeId, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(string nodeId, IEnumerable<OpcValue> values)
            : base(nodeId, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(string nodeId, params OpcValue[] values)
            : base(nodeId, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(int nodeId, IEnumerable<OpcValue> values)
            : base(nodeId, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(int nodeId, params OpcValue[] values)
            : base(nodeId, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
            : base(nodeId, namespaceIndex, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values)
            : base(nodeId, namespaceIndex, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values)
            : base(nodeId, namespaceIndex, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcReplaceNodeHistory"/> class.
        /// </summary>
        public OpcReplaceNodeHistory(int nodeId, int namespaceIndex, params OpcValue[] values)
            : base(nodeId, namespaceIndex, values)
        {
            // Same as above: Replace overrides whatever update type the base constructor set.
            UpdateType = OpcHistoryUpdateType.Replace;
        }
    }
}

using System.Diagnostics;
using System;
using System.Collections.Generic;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a command to create a historical OPC UA node.
    /// </summary>
    [DebuggerDisplay("Create.Node.History: NodeId = {NodeId}")]
    public class OpcCreateNodeHistory : OpcUpdateNodeHistory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values) : base(nodeId, values)
        {
            // Set after the base constructor, so it replaces whatever update type the base class
            // assigned.
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(OpcNodeId nodeId, params OpcValue[] values) : base(nodeId, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(String nodeId, IEnumerable<OpcValue> values) : base(nodeId, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(String nodeId, params OpcValue[] values) : base(nodeId, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(Int32 nodeId, IEnumerable<OpcValue> values) : base(nodeId, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(Int32 nodeId, params OpcValue[] values) : base(nodeId, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(String nodeId, Int32 namespaceIndex, IEnumerable<OpcValue> values) : base(nodeId, namespaceIndex, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(String nodeId, Int32 namespaceIndex, params OpcValue[] values) : base(nodeId, namespaceIndex, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(Int32 nodeId, Int32 namespaceIndex, IEnumerable<OpcValue> values) : base(nodeId, namespaceIndex, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCreateNodeHistory"/> class.
        /// </summary>
        /// <inheritdoc/>
        public OpcCreateNodeHistory(Int32 nodeId, Int32 namespaceIndex, params OpcValue[] values) : base(nodeId, namespaceIndex, values)
        {
            this.UpdateType = OpcHistoryUpdateType.Create;
        }
    }
}

using System;
using System.Diagnostics;
using Opc.DaldaNix.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a command to delete a historical OPC UA node.
    /// </summary>
    [DebuggerDisplay("Delete.Node.History: NodeId = {NodeId}")]
    public class OpcDeleteNodeHistory : OpcNodeHistoryCommand
    {
        /// <summary>
        /// Both bounds are nullable; a null bound is passed on unchanged to the delete details.
        /// </summary>
        private DateTime? endTime;
        private DateTime? startTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        public OpcDeleteNodeHistory(OpcNodeId nodeId) : base(nodeId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        public OpcDeleteNodeHistory(OpcNodeId nodeId, DateTime? startTime) : this(nodeId) 
        {
            // Each overload chains to the shorter one, so the node id is set by the base and only
            // the added time is assigned here.
            this.startTime = startTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        /// <param name="endTime">End time of the historical update.</param>
        public OpcDeleteNodeHistory(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime) 
        {
            this.endTime = endTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        public OpcDeleteNodeHistory(String nodeId) : base(nodeId)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        public OpcDeleteNodeHistory(String nodeId, DateTime? startTime) : this(nodeId)
        {
            this.startTime = startTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        /// <param name="endTime">End time of the historical update.</param>
        public OpcDeleteNodeHistory(String nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime)
        {
            this.endTime = endTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        public OpcDeleteNodeHistory(Int32 nodeId) : base(nodeId)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        public OpcDeleteNodeHistory(Int32 nodeId, DateTime? startTime) : this(nodeId) 
        {
            this.startTime = startTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        /// <param name="endTime">End time of the historical update.</param>
        public OpcDeleteNodeHistory(Int32 nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime) 
        {
            this.endTime = endTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="namespaceIndex">The <c>NamespaceIndex</c> of the node to delete.</param>
        public OpcDeleteNodeHistory(String nodeId, Int32 namespaceIndex) : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="namespaceIndex">The <c>NamespaceIndex</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        public OpcDeleteNodeHistory(String nodeId, Int32 namespaceIndex, DateTime? startTime) : this(nodeId, namespaceIndex)
        {
            this.startTime = startTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="namespaceIndex">The <c>NamespaceIndex</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        /// <param name="endTime">End time of the historical update.</param>
        public OpcDeleteNodeHistory(String nodeId, Int32 namespaceIndex, DateTime? startTime, DateTime? endTime) : this(nodeId, namespaceIndex, startTime)
        {
            this.endTime = endTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="namespaceIndex">The <c>NamespaceIndex</c> of the node to delete.</param>
        public OpcDeleteNodeHistory(Int32 nodeId, Int32 namespaceIndex) : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="namespaceIndex">The <c>NamespaceIndex</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        public OpcDeleteNodeHistory(Int32 nodeId, Int32 namespaceIndex, DateTime? startTime) : this(nodeId, namespaceIndex) 
        {
            this.startTime = startTime;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteNodeHistory"/> class.
        /// </summary>
        /// <param name="nodeId">The <c>NodeId</c> of the node to delete.</param>
        /// <param name="namespaceIndex">The <c>NamespaceIndex</c> of the node to delete.</param>
        /// <param name="startTime">Start time of the historical update.</param>
        /// <param name="endTime">End time of the historical update.</param>
        public OpcDeleteNodeHistory(Int32 nodeId, Int32 namespaceIndex, DateTime? startTime, DateTime? endTime) : this(nodeId, namespaceIndex, startTime) 
        {
            this.endTime = endTime;
        }

        #region Internals

        internal override OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client)
        {
            // The node id is resolved against the client here, when the details are built, not
            // when the command is constructed.
            return new OpcDeleteNodeHistoryRawDetails(this.NodeId?.Resolve(client), this.startTime, this.endTime);
        }

        #endregion
    }
}

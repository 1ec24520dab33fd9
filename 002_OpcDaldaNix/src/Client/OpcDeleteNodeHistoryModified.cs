using System;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// <para>Provides a monitored item command that causes values to be deleted whose Value status bit <see cref="OpcReadStatus.ModificationInfo"/> 
    /// is <see cref="OpcReadStatus.ModificationInfo_Modified"/> because of a corresponding call to the 
    /// <see cref="OpcClient.UpdateNodeHistory(OpcDeleteNodeHistoryModified)"/> method.</para>
    /// </summary>
    [DebuggerDisplay("Delete.Node.HistoryModified: NodeId = {NodeId}")]
    public class OpcDeleteNodeHistoryModified : OpcNodeHistoryCommand
    {
        /// <summary>
        /// Both bounds stay null unless a constructor sets them, and a null bound is passed through
        /// to the details unchanged.
        /// </summary>
        private DateTime? m_endTime = null;
        /// <summary>
        /// Set by the chained constructors before the end time, so the three-argument forms always
        /// fill both fields.
        /// </summary>
        private DateTime? m_startTime = null;

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        public OpcDeleteNodeHistoryModified(OpcNodeId nodeId) : base(nodeId)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(OpcNodeId nodeId, DateTime? startTime) : this(nodeId)
        {
            // The start time alone is set; the end time stays null.
            m_startTime = startTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        /// <param name="endTime">Specifies the end time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime)
        {
            // Runs after the chained constructor has stored the start time; no check that start
            // precedes end.
            m_endTime = endTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        public OpcDeleteNodeHistoryModified(string nodeId) : base(nodeId)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(string nodeId, DateTime? startTime) : this(nodeId)
        {
            // The start time alone is set; the end time stays null.
            m_startTime = startTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        /// <param name="endTime">Specifies the end time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(string nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime)
        {
            // Runs after the chained constructor has stored the start time; start and end are not
            // compared or reordered.
            m_endTime = endTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        public OpcDeleteNodeHistoryModified(int nodeId) : base(nodeId)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(int nodeId, DateTime? startTime) : this(nodeId)
        {
            // The start time alone is set; the end time stays null.
            m_startTime = startTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        /// <param name="endTime">Specifies the end time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(int nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime)
        {
            // Runs after the chained constructor has stored the start time; no range validation is
            // done here.
            m_endTime = endTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        public OpcDeleteNodeHistoryModified(string nodeId, int namespaceIndex) : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(string nodeId, int namespaceIndex, DateTime? startTime) : this(nodeId, namespaceIndex)
        {
            // The start time alone is set; the end time stays null.
            m_startTime = startTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        /// <param name="endTime">Specifies the end time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(string nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) : this(nodeId, namespaceIndex, startTime)
        {
            // Runs after the chained constructor has stored the start time; no range validation is
            // done here.
            m_endTime = endTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        public OpcDeleteNodeHistoryModified(int nodeId, int namespaceIndex) : base(nodeId, namespaceIndex)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(int nodeId, int namespaceIndex, DateTime? startTime) : this(nodeId, namespaceIndex)
        {
            // The start time alone is set; the end time stays null.
            m_startTime = startTime;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryModified"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="startTime">Specifies the start time, including beginning and ending of time, for which all affected values will be deleted.</param>
        /// <param name="endTime">Specifies the end time, including beginning and ending of time, for which all affected values will be deleted.</param>
        public OpcDeleteNodeHistoryModified(int nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) : this(nodeId, namespaceIndex, startTime)
        {
            // Runs after the chained constructor has stored the start time; no range validation is
            // done here.
            m_endTime = endTime;
        }

        /// <summary>
        /// Builds the request payload from the stored node id and time range on each call.
        /// </summary>
        internal override OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client)
        {
            // Resolves a relative id through the client; a null NodeId gives null rather than an
            // exception.
            var resolvedNodeId = NodeId?.Resolve(client);

            // Either bound may be null here and is forwarded as null.
            return new OpcDeleteNodeHistoryModifiedDetails(resolvedNodeId, m_startTime, m_endTime);
        }
    }
}

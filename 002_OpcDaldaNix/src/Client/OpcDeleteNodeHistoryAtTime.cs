using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides a monitored item history command that causes values at specified timestamps to be deleted.
    /// </summary>
    [DebuggerDisplay("Delete.Node.HistoryAtTime: NodeId = {NodeId}")]
    public class OpcDeleteNodeHistoryAtTime : OpcNodeHistoryCommand
    {
        /// <summary>
        /// Holds the caller's sequence as given, without copying it, so it is enumerated only when
        /// the update details are built and later changes to a mutable collection are seen then.
        /// </summary>
        private IEnumerable<DateTime> m_times = null;

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="time">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(OpcNodeId nodeId, DateTime time) : this(nodeId, new DateTime[] { time })
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(OpcNodeId nodeId, IEnumerable<DateTime> times)
        : base(nodeId)
        {
            // A null sequence is rejected here, but an empty one is accepted and passed on
            // unchanged.
            ArgumentGuard.ThrowIfNull(times, StringResources.ArgumentName.times);

            // Stored by reference; for the single-time overloads this is the one-element array
            // built in the chained call.
            m_times = times;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(OpcNodeId nodeId, params DateTime[] times) : this(nodeId, (IEnumerable<DateTime>)times)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="time">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(string nodeId, DateTime time) : this(nodeId, new DateTime[] { time })
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(string nodeId, IEnumerable<DateTime> times)
        : base(nodeId)
        {
            // Same null rule as the other overloads: empty is allowed, null is not.
            ArgumentGuard.ThrowIfNull(times, StringResources.ArgumentName.times);

            // Kept as the caller's reference rather than a snapshot.
            m_times = times;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the node id, absolute or relative, of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(string nodeId, params DateTime[] times) : this(nodeId, (IEnumerable<DateTime>)times)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="time">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(int nodeId, DateTime time) : this(nodeId, new DateTime[] { time })
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(int nodeId, IEnumerable<DateTime> times)
        : base(nodeId)
        {
            // Null is rejected before the field is set, so the field is never null after
            // construction.
            ArgumentGuard.ThrowIfNull(times, StringResources.ArgumentName.times);

            // Stored as given; enumeration is deferred until the details are created.
            m_times = times;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(int nodeId, params DateTime[] times) : this(nodeId, (IEnumerable<DateTime>)times)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the string node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="time">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, DateTime time)
        : this(nodeId, namespaceIndex, new DateTime[] { time })
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the string node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, IEnumerable<DateTime> times)
        : base(nodeId, namespaceIndex)
        {
            // The namespace index has already gone to the base constructor, so this check runs
            // after the base node id is set up.
            ArgumentGuard.ThrowIfNull(times, StringResources.ArgumentName.times);

            // Stored by reference, as in the other overloads.
            m_times = times;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the string node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, params DateTime[] times) 
        : this(nodeId, namespaceIndex, (IEnumerable<DateTime>)times)
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="time">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, DateTime time)
        : this(nodeId, namespaceIndex, new DateTime[] { time })
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, IEnumerable<DateTime> times)
        : base(nodeId, namespaceIndex)
        {
            // Null check only; duplicate or empty times pass through to the details object.
            ArgumentGuard.ThrowIfNull(times, StringResources.ArgumentName.times);

            // Stored by reference, as in the other overloads.
            m_times = times;
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDeleteNodeHistoryAtTime"/> class.</para>
        /// </summary>
        /// <param name="nodeId">Specifies the numeric node id of the variable that supports the historical access functionality and 
        /// whose historical values should be deleted.</param>
        /// <param name="namespaceIndex">Specifies the index of the namespace in the list of remote namespaces defined by the server.</param>
        /// <param name="times">Specifies the time at which a single value should be deleted from the OPC UA server.</param>
        public OpcDeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, params DateTime[] times)
        : this(nodeId, namespaceIndex, (IEnumerable<DateTime>)times)
        {
        }

        /// <summary>
        /// Builds the request payload from the stored node id and times each time it is called, so
        /// it reflects the current contents of the sequence.
        /// </summary>
        internal override OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client)
        {
            // A relative node id is resolved against the client here; if NodeId is null, the
            // details receive null instead of an exception being thrown.
            var resolvedNodeId = NodeId?.Resolve(client);

            // The times sequence is handed over as is, with no ordering, deduplication or copy.
            return new OpcDeleteNodeHistoryAtTimeDetails(resolvedNodeId, m_times);
        }
    }
}

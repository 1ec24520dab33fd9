// Stand-in of the OPC UA stack, written from this project's callers.
// Plain sampling: a data item reads its node each time its subscription publishes and queues the
// value when it changed; an event item queues the events the server reports.
using System;
using System.Collections.Generic;

namespace Opc.Ua.Server
{
    /// <summary>An item a client monitors.</summary>
    public partial interface IMonitoredItem
    {
        uint Id { get; }
        uint ClientHandle { get; }
        Session Session { get; }
        INodeManager NodeManager { get; }
        object ManagerHandle { get; }
        MonitoringMode MonitoringMode { get; }
        bool IsReadyToPublish { get; }
    }

    /// <summary>An item that reports data changes.</summary>
    public partial interface IDataChangeMonitoredItem : IMonitoredItem
    {
        void QueueValue(DataValue value, ServiceResult error);
    }

    public partial interface IDataChangeMonitoredItem2 : IDataChangeMonitoredItem
    {
        uint AttributeId { get; }
    }

    /// <summary>An item whose value is sampled.</summary>
    public partial interface ISampledDataChangeMonitoredItem : IDataChangeMonitoredItem2
    {
        double SamplingInterval { get; }
        NumericRange IndexRange { get; }
        QualifiedName DataEncoding { get; }
    }

    /// <summary>An item that reports events.</summary>
    public partial interface IEventMonitoredItem : IMonitoredItem
    {
        EventFilter EventFilter { get; }
        void QueueEvent(IFilterTarget instance);
    }

    /// <summary>An item that can trigger others.</summary>
    public partial interface ITriggeredMonitoredItem
    {
        uint Id { get; }
    }

    /// <summary>The server side of a monitored item.</summary>
    public partial class MonitoredItem : ISampledDataChangeMonitoredItem, IEventMonitoredItem, ITriggeredMonitoredItem
    {
        private readonly object syncRoot = new object();
        private readonly Queue<DataValue> values = new Queue<DataValue>();
        private readonly Queue<EventFieldList> events = new Queue<EventFieldList>();
        private DataValue lastValue;

        public MonitoredItem(IServerInternal server, INodeManager nodeManager, object managerHandle, uint subscriptionId, uint id, Session session, ReadValueId itemToMonitor, DiagnosticsMasks diagnosticsMasks, TimestampsToReturn timestampsToReturn, MonitoringMode monitoringMode, uint clientHandle, MonitoringFilter originalFilter, MonitoringFilter filterToUse, Range range, double samplingInterval, uint queueSize, bool discardOldest, double minimumSamplingInterval)
        {
            Server = server;
            NodeManager = nodeManager;
            ManagerHandle = managerHandle;
            SubscriptionId = subscriptionId;
            Id = id;
            Session = session;
            NodeId = itemToMonitor.NodeId;
            AttributeId = itemToMonitor.AttributeId;
            IndexRange = NumericRange.Parse(itemToMonitor.IndexRange);
            DataEncoding = itemToMonitor.DataEncoding;
            DiagnosticsMasks = diagnosticsMasks;
            TimestampsToReturn = timestampsToReturn;
            MonitoringMode = monitoringMode;
            ClientHandle = clientHandle;
            OriginalFilter = originalFilter;
            Filter = filterToUse;
            Range = range;
            SamplingInterval = samplingInterval < minimumSamplingInterval ? minimumSamplingInterval : samplingInterval;
            QueueSize = queueSize != 0 ? queueSize : itemToMonitor.AttributeId == Attributes.EventNotifier ? 1000u : 1u;
            DiscardOldest = discardOldest;
        }

        #region Properties
        public IServerInternal Server { get; private set; }
        public INodeManager NodeManager { get; private set; }
        public object ManagerHandle { get; private set; }
        public uint SubscriptionId { get; private set; }
        public uint Id { get; private set; }
        public Session Session { get; private set; }
        public NodeId NodeId { get; private set; }
        public uint AttributeId { get; private set; }
        public NumericRange IndexRange { get; private set; }
        public QualifiedName DataEncoding { get; private set; }
        public DiagnosticsMasks DiagnosticsMasks { get; private set; }
        public TimestampsToReturn TimestampsToReturn { get; private set; }
        public MonitoringMode MonitoringMode { get; private set; }
        public uint ClientHandle { get; private set; }
        public MonitoringFilter OriginalFilter { get; private set; }
        public MonitoringFilter Filter { get; private set; }
        public Range Range { get; private set; }
        public double SamplingInterval { get; private set; }
        public uint QueueSize { get; private set; }
        public bool DiscardOldest { get; private set; }
        public object Handle { get; set; }

        public EventFilter EventFilter
        {
            get { return Filter as EventFilter; }
        }

        public DataChangeFilter DataChangeFilter
        {
            get { return Filter as DataChangeFilter; }
        }

        public bool IsEventItem
        {
            get { return AttributeId == Attributes.EventNotifier; }
        }

        public bool IsReadyToPublish
        {
            get {
                lock (syncRoot) {
                    return MonitoringMode == MonitoringMode.Reporting && (values.Count > 0 || events.Count > 0);
                }
            }
        }
        #endregion

        #region Changes
        public ServiceResult ModifyAttributes(DiagnosticsMasks diagnosticsMasks, TimestampsToReturn timestampsToReturn, uint clientHandle, MonitoringFilter originalFilter, MonitoringFilter filterToUse, Range range, double samplingInterval, uint queueSize, bool discardOldest)
        {
            lock (syncRoot) {
                DiagnosticsMasks = diagnosticsMasks;
                TimestampsToReturn = timestampsToReturn;
                ClientHandle = clientHandle;
                OriginalFilter = originalFilter;
                Filter = filterToUse;
                Range = range;
                SamplingInterval = samplingInterval;
                QueueSize = queueSize != 0 ? queueSize : IsEventItem ? 1000u : 1u;
                DiscardOldest = discardOldest;
            }
            return ServiceResult.Good;
        }

        public MonitoringMode SetMonitoringMode(MonitoringMode monitoringMode)
        {
            lock (syncRoot) {
                var previous = MonitoringMode;
                MonitoringMode = monitoringMode;
                if (monitoringMode == MonitoringMode.Disabled) {
                    values.Clear();
                    events.Clear();
                    lastValue = null;
                }
                return previous;
            }
        }
        #endregion

        #region Data changes
        /// <summary>Reads the node of the item and queues the value when it changed.</summary>
        public virtual void Sample(ServerSystemContext context)
        {
            if (IsEventItem || MonitoringMode == MonitoringMode.Disabled) {
                return;
            }
            var handle = ManagerHandle as NodeHandle;
            var node = handle?.Node;
            if (node == null) {
                return;
            }
            var value = new DataValue();
            ServiceResult result;
            try {
                result = node.ReadAttribute(context, AttributeId, IndexRange, DataEncoding, value);
            }
            catch (Exception e) {
                result = new ServiceResult(e);
            }
            QueueValue(value, ServiceResult.IsBad(result) ? result : null);
        }

        /// <summary>Queues the value when it differs from the last one (by the data change filter's trigger).</summary>
        public void QueueValue(DataValue value, ServiceResult error)
        {
            if (value == null) {
                value = new DataValue();
            }
            if (error != null && ServiceResult.IsBad(error)) {
                value = new DataValue(error.StatusCode);
            }
            if (value.ServerTimestamp == DateTime.MinValue) {
                value.ServerTimestamp = DateTime.UtcNow;
            }

            lock (syncRoot) {
                if (MonitoringMode == MonitoringMode.Disabled) {
                    return;
                }
                if (lastValue != null && !HasChanged(lastValue, value)) {
                    return;
                }
                lastValue = value;
                // When the queue is full, this stub drops a value either silently (DiscardOldest
                // removes the oldest queued value) or by ignoring the new one. It never sets the
                // Overflow bit in the status code of a kept value. The OPC UA stack, by contrast,
                // sets that bit when values are discarded from a queue larger than one, so a
                // client there can see that samples were lost.
                if (values.Count >= QueueSize) {
                    if (DiscardOldest) {
                        values.Dequeue();
                    }
                    else {
                        return;
                    }
                }
                values.Enqueue(value);
            }
        }

        private bool HasChanged(DataValue last, DataValue value)
        {
            if (last.StatusCode != value.StatusCode) {
                return true;
            }
            var trigger = DataChangeFilter != null ? DataChangeFilter.Trigger : DataChangeTrigger.StatusValue;
            if (trigger == DataChangeTrigger.Status) {
                return false;
            }
            if (trigger == DataChangeTrigger.StatusValueTimestamp && last.SourceTimestamp != value.SourceTimestamp) {
                return true;
            }
            return !Utils.IsEqual(last.Value, value.Value) && !WithinDeadband(last.Value, value.Value);
        }

        // the deadband types of a data change filter.
        private const uint DeadbandNone = 0, DeadbandPercent = 2;

        /// <summary>Whether a numeric value (or each element of an array) moved no more than the filter's deadband.</summary>
        private bool WithinDeadband(object last, object value)
        {
            var filter = DataChangeFilter;
            if (filter == null || filter.DeadbandType == DeadbandNone) {
                return false;
            }
            var deadband = filter.DeadbandValue;
            if (filter.DeadbandType == DeadbandPercent) {
                var range = Range ?? ((ManagerHandle as NodeHandle)?.Node as BaseAnalogState)?.EURange?.Value;
                if (range == null) {
                    return false;
                }
                deadband = deadband / 100.0 * Math.Abs(range.High - range.Low);
            }
            var lastArray = last as Array;
            var array = value as Array;
            if (lastArray != null || array != null) {
                if (lastArray == null || array == null || lastArray.Length != array.Length) {
                    return false;
                }
                for (var i = 0; i < array.Length; i++) {
                    if (!WithinDeadband(lastArray.GetValue(i), array.GetValue(i), deadband)) {
                        return false;
                    }
                }
                return true;
            }
            return WithinDeadband(last, value, deadband);
        }

        private static bool WithinDeadband(object last, object value, double deadband)
        {
            if (!(last is IConvertible) || !(value is IConvertible) || last is string || value is string || last is bool || value is bool || last is DateTime || value is DateTime) {
                return false;
            }
            try {
                return Math.Abs(Convert.ToDouble(value) - Convert.ToDouble(last)) <= deadband;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>Moves the queued values into the notification list.</summary>
        public virtual bool Publish(OperationContext context, Queue<MonitoredItemNotification> notifications, Queue<DiagnosticInfo> diagnostics)
        {
            lock (syncRoot) {
                if (MonitoringMode != MonitoringMode.Reporting) {
                    return false;
                }
                while (values.Count > 0) {
                    var value = values.Dequeue();
                    var copy = new DataValue(value.WrappedValue, value.StatusCode);
                    if (TimestampsToReturn == TimestampsToReturn.Source || TimestampsToReturn == TimestampsToReturn.Both) {
                        copy.SourceTimestamp = value.SourceTimestamp;
                        copy.SourcePicoseconds = value.SourcePicoseconds;
                    }
                    if (TimestampsToReturn == TimestampsToReturn.Server || TimestampsToReturn == TimestampsToReturn.Both) {
                        copy.ServerTimestamp = value.ServerTimestamp;
                        copy.ServerPicoseconds = value.ServerPicoseconds;
                    }
                    var notification = new MonitoredItemNotification();
                    notification.ClientHandle = ClientHandle;
                    notification.Value = copy;
                    notifications.Enqueue(notification);
                    diagnostics?.Enqueue(null);
                }
                return true;
            }
        }
        #endregion

        #region Events
        /// <summary>Queues the fields the event filter selects of an event its where clause lets through (the node manager hands on the events of the monitored node).</summary>
        public void QueueEvent(IFilterTarget instance)
        {
            if (!IsEventItem || instance == null || MonitoringMode == MonitoringMode.Disabled) {
                return;
            }

            var filterContext = new FilterContext(Server.NamespaceUris, Server.TypeTree, Session?.PreferredLocales);

            var filter = EventFilter;
            if (filter != null && filter.WhereClause != null && !filter.WhereClause.Evaluate(filterContext, instance)) {
                return;
            }

            var fields = new EventFieldList();
            fields.ClientHandle = ClientHandle;
            if (filter != null && filter.SelectClauses != null) {
                foreach (var clause in filter.SelectClauses) {
                    object value = null;
                    try {
                        value = instance.GetAttributeValue(filterContext, clause.TypeDefinitionId, clause.BrowsePath, clause.AttributeId, NumericRange.Parse(clause.IndexRange));
                    }
                    catch (Exception) {
                        value = null;
                    }
                    fields.EventFields.Add(value != null ? new Variant(value) : Variant.Null);
                }
            }

            lock (syncRoot) {
                // When the event queue is full, this stub only drops an event: the oldest queued
                // one or the new one. It adds no notice that this happened. The OPC UA stack, by
                // contrast, places an EventQueueOverflowEventType event in the queue when events
                // are discarded, so the client learns that some were lost.
                if (events.Count >= QueueSize && QueueSize > 0) {
                    if (DiscardOldest) {
                        events.Dequeue();
                    }
                    else {
                        return;
                    }
                }
                events.Enqueue(fields);
            }
        }

        /// <summary>Moves the queued events into the notification list.</summary>
        public virtual bool Publish(OperationContext context, Queue<EventFieldList> notifications)
        {
            lock (syncRoot) {
                if (MonitoringMode != MonitoringMode.Reporting) {
                    return false;
                }
                while (events.Count > 0) {
                    notifications.Enqueue(events.Dequeue());
                }
                return true;
            }
        }
        #endregion
    }
}

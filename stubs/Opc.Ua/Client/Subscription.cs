// Stand-in of the OPC UA stack, written from this project's callers: the client's subscriptions and
// monitored items. The session's publish loop hands each notification message to its subscription,
// which passes the values and events to its monitored items and to the fast callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Opc.Ua.Client
{
    #region Events

    /// <summary>What changed in a subscription.</summary>
    [Flags]
    public enum SubscriptionChangeMask
    {
        None = 0x00,
        Created = 0x01,
        Deleted = 0x02,
        Modified = 0x04,
        ItemsAdded = 0x08,
        ItemsRemoved = 0x10,
        ItemsCreated = 0x20,
        ItemsDeleted = 0x40,
        ItemsModified = 0x80
    }

    public partial class SubscriptionStateChangedEventArgs : EventArgs
    {
        public SubscriptionStateChangedEventArgs(SubscriptionChangeMask changeMask)
        {
            Status = changeMask;
        }

        public SubscriptionChangeMask Status { get; }
    }

    public delegate void SubscriptionStateChangedEventHandler(Subscription subscription, SubscriptionStateChangedEventArgs e);

    public delegate void FastDataChangeNotificationEventHandler(Subscription subscription, DataChangeNotification notification, IList<string> stringTable);

    public delegate void FastEventNotificationEventHandler(Subscription subscription, EventNotificationList notification, IList<string> stringTable);

    public partial class MonitoredItemNotificationEventArgs : EventArgs
    {
        public MonitoredItemNotificationEventArgs(IEncodeable notificationValue)
        {
            NotificationValue = notificationValue;
        }

        /// <summary>A MonitoredItemNotification (data change) or an EventFieldList (event).</summary>
        public IEncodeable NotificationValue { get; }
    }

    public delegate void MonitoredItemNotificationEventHandler(MonitoredItem monitoredItem, MonitoredItemNotificationEventArgs e);

    #endregion

    /// <summary>A subscription of a session.</summary>
    public partial class Subscription
    {
        #region Fields

        private readonly object syncRoot = new object();
        private readonly List<MonitoredItem> items = new List<MonitoredItem>();
        private readonly List<MonitoredItem> removed = new List<MonitoredItem>();
        private readonly LinkedList<NotificationMessage> messages = new LinkedList<NotificationMessage>();
        private DateTime lastReceived = DateTime.MinValue;
        private bool publishingStopped;

        #endregion

        #region Constructors

        public Subscription()
        {
            DisplayName = "Subscription";
            PublishingInterval = 1000;
            KeepAliveCount = 10;
            LifetimeCount = 1000;
            MaxNotificationsPerPublish = 1000;
            PublishingEnabled = true;
            TimestampsToReturn = TimestampsToReturn.Both;
            MaxMessageCount = 10;
            SynchronizationContext = SynchronizationContext.Current;
        }

        #endregion

        #region Settings

        public string DisplayName { get; set; }

        public int PublishingInterval { get; set; }

        public uint KeepAliveCount { get; set; }

        public uint LifetimeCount { get; set; }

        public uint MinLifetimeInterval { get; set; }

        public uint MaxNotificationsPerPublish { get; set; }

        public bool PublishingEnabled { get; set; }

        public byte Priority { get; set; }

        public TimestampsToReturn TimestampsToReturn { get; set; }

        /// <summary>The number of notification messages kept in Notifications.</summary>
        public int MaxMessageCount { get; set; }

        public bool DisableMonitoredItemCache { get; set; }

        public object Handle { get; set; }

        /// <summary>The SDK's wrapper of this subscription.</summary>
        public object Container { get; set; }

        /// <summary>Runs the delivery of notifications (null: on the publishing thread).</summary>
        public Action<Action> Scheduler { get; set; }

        public bool SchedulerIsContextSensitive { get; set; }

        public SynchronizationContext SynchronizationContext { get; set; }

        public FastDataChangeNotificationEventHandler FastDataChangeCallback { get; set; }

        public FastEventNotificationEventHandler FastEventCallback { get; set; }

        public event SubscriptionStateChangedEventHandler StateChanged;

        public event EventHandler PublishStatusChanged;

        #endregion

        #region State

        public Session Session { get; internal set; }

        public uint Id { get; private set; }

        public bool Created => Id != 0;

        public double CurrentPublishingInterval { get; private set; }

        public uint CurrentKeepAliveCount { get; private set; }

        public uint CurrentLifetimeCount { get; private set; }

        public byte CurrentPriority { get; private set; }

        public bool CurrentPublishingEnabled { get; private set; }

        public bool ChangesPending
        {
            get
            {
                lock (syncRoot)
                    return removed.Count > 0 || items.Any(i => !i.Created || i.AttributesModified);
            }
        }

        public IEnumerable<MonitoredItem> MonitoredItems
        {
            get { lock (syncRoot) return items.ToArray(); }
        }

        public uint MonitoredItemCount
        {
            get { lock (syncRoot) return (uint)items.Count; }
        }

        public NotificationMessage LastNotification
        {
            get { lock (syncRoot) return messages.Last?.Value; }
        }

        public DateTime LastNotificationTime { get; private set; }

        public IEnumerable<NotificationMessage> Notifications
        {
            get { lock (syncRoot) return messages.ToArray(); }
        }

        public DateTime PublishTime { get; private set; }

        public uint SequenceNumber { get; private set; }

        /// <summary>True when no message or keep-alive came for longer than the keep-alive period allows.</summary>
        public bool PublishingStopped
        {
            get
            {
                if (!Created || lastReceived == DateTime.MinValue)
                    return false;

                double period = CurrentPublishingInterval * Math.Max(1, CurrentKeepAliveCount);
                return (DateTime.UtcNow - lastReceived).TotalMilliseconds > period + Math.Max(1000, CurrentPublishingInterval);
            }
        }

        #endregion

        #region Items

        public void AddItem(MonitoredItem monitoredItem)
        {
            if (monitoredItem == null)
                throw new ArgumentNullException(nameof(monitoredItem));

            lock (syncRoot)
            {
                if (items.Contains(monitoredItem))
                    return;

                items.Add(monitoredItem);
                removed.Remove(monitoredItem);
                monitoredItem.Subscription = this;
            }

            RaiseStateChanged(SubscriptionChangeMask.ItemsAdded);
        }

        public void AddItems(IEnumerable<MonitoredItem> monitoredItems)
        {
            if (monitoredItems == null)
                throw new ArgumentNullException(nameof(monitoredItems));

            bool added = false;

            lock (syncRoot)
            {
                foreach (var monitoredItem in monitoredItems)
                {
                    if (monitoredItem == null || items.Contains(monitoredItem))
                        continue;

                    items.Add(monitoredItem);
                    removed.Remove(monitoredItem);
                    monitoredItem.Subscription = this;
                    added = true;
                }
            }

            if (added)
                RaiseStateChanged(SubscriptionChangeMask.ItemsAdded);
        }

        public void RemoveItem(MonitoredItem monitoredItem)
        {
            RemoveItems(new[] { monitoredItem });
        }

        public void RemoveItems(IEnumerable<MonitoredItem> monitoredItems)
        {
            if (monitoredItems == null)
                throw new ArgumentNullException(nameof(monitoredItems));

            bool changed = false;

            lock (syncRoot)
            {
                foreach (var monitoredItem in monitoredItems)
                {
                    if (monitoredItem == null || !items.Remove(monitoredItem))
                        continue;

                    if (monitoredItem.Created)
                        removed.Add(monitoredItem);

                    monitoredItem.Subscription = null;
                    changed = true;
                }
            }

            if (changed)
                RaiseStateChanged(SubscriptionChangeMask.ItemsRemoved);
        }

        #endregion

        #region Services

        private Session RequireSession()
        {
            var session = Session;

            if (session == null)
                throw new ServiceResultException(StatusCodes.BadSessionIdInvalid, "The subscription is not added to a session.");

            return session;
        }

        private void Revise()
        {
            if (MinLifetimeInterval > 0 && PublishingInterval > 0 && LifetimeCount * (double)PublishingInterval < MinLifetimeInterval)
                LifetimeCount = (uint)Math.Ceiling(MinLifetimeInterval / (double)PublishingInterval);

            if (LifetimeCount < KeepAliveCount * 3)
                LifetimeCount = KeepAliveCount * 3;
        }

        /// <summary>Creates the subscription on the server, then its monitored items.</summary>
        public void Create()
        {
            if (Created)
                throw new ServiceResultException(StatusCodes.BadInvalidState, "The subscription is already created.");

            var session = RequireSession();
            Revise();

            session.CreateSubscription(null, PublishingInterval, LifetimeCount, KeepAliveCount, MaxNotificationsPerPublish, PublishingEnabled, Priority,
                out uint subscriptionId, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedKeepAliveCount);

            Id = subscriptionId;
            CurrentPublishingInterval = revisedPublishingInterval;
            CurrentLifetimeCount = revisedLifetimeCount;
            CurrentKeepAliveCount = revisedKeepAliveCount;
            CurrentPriority = Priority;
            CurrentPublishingEnabled = PublishingEnabled;
            lastReceived = DateTime.UtcNow;

            RaiseStateChanged(SubscriptionChangeMask.Created);
            session.StartPublishing();
            CreateItems();
        }

        /// <summary>Forgets the server's subscription (after a new session was created for it).</summary>
        internal void ResetCreated()
        {
            Id = 0;

            lock (syncRoot)
            {
                removed.Clear();
                foreach (var item in items)
                    item.ResetCreated();
            }
        }

        /// <summary>Deletes the subscription on the server (errors are ignored when silent).</summary>
        public void Delete(bool silent)
        {
            if (!Created)
                return;

            try
            {
                var ids = new UInt32Collection { Id };
                RequireSession().DeleteSubscriptions(null, ids, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos);
            }
            catch (ServiceResultException)
            {
                if (!silent)
                    throw;
            }
            finally
            {
                ResetCreated();
            }

            RaiseStateChanged(SubscriptionChangeMask.Deleted);
        }

        /// <summary>Sends the changed settings to the server.</summary>
        public void Modify()
        {
            if (!Created)
                throw new ServiceResultException(StatusCodes.BadSubscriptionIdInvalid, "The subscription is not created.");

            Revise();

            RequireSession().ModifySubscription(null, Id, PublishingInterval, LifetimeCount, KeepAliveCount, MaxNotificationsPerPublish, Priority,
                out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedKeepAliveCount);

            CurrentPublishingInterval = revisedPublishingInterval;
            CurrentLifetimeCount = revisedLifetimeCount;
            CurrentKeepAliveCount = revisedKeepAliveCount;
            CurrentPriority = Priority;

            RaiseStateChanged(SubscriptionChangeMask.Modified);
        }

        public void SetPublishingMode(bool enabled)
        {
            if (!Created)
                throw new ServiceResultException(StatusCodes.BadSubscriptionIdInvalid, "The subscription is not created.");

            var ids = new UInt32Collection { Id };
            RequireSession().SetPublishingMode(null, enabled, ids, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos);
            ClientBase.ValidateResponse(results, ids);

            if (StatusCode.IsBad(results[0]))
                throw new ServiceResultException(new ServiceResult(results[0]));

            PublishingEnabled = enabled;
            CurrentPublishingEnabled = enabled;
            RaiseStateChanged(SubscriptionChangeMask.Modified);
        }

        /// <summary>Deletes the removed items, creates the new ones and modifies the changed ones.</summary>
        public void ApplyChanges()
        {
            DeleteItems();
            ModifyItems();
            CreateItems();
        }

        private void DeleteItems()
        {
            MonitoredItem[] toDelete;

            lock (syncRoot)
            {
                toDelete = removed.ToArray();
                removed.Clear();
            }

            if (toDelete.Length == 0 || !Created)
                return;

            var ids = new UInt32Collection(toDelete.Select(i => i.Status.Id));
            RequireSession().DeleteMonitoredItems(null, Id, ids, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos);

            foreach (var item in toDelete)
                item.ResetCreated();

            RaiseStateChanged(SubscriptionChangeMask.ItemsDeleted);
        }

        private void CreateItems()
        {
            if (!Created)
                return;

            MonitoredItem[] toCreate;

            lock (syncRoot)
                toCreate = items.Where(i => !i.Created).ToArray();

            if (toCreate.Length == 0)
                return;

            var requests = new MonitoredItemCreateRequestCollection();

            foreach (var item in toCreate)
            {
                requests.Add(new MonitoredItemCreateRequest {
                    ItemToMonitor = item.GetReadValueId(),
                    MonitoringMode = item.MonitoringMode,
                    RequestedParameters = item.GetParameters()
                });
            }

            RequireSession().CreateMonitoredItems(null, Id, TimestampsToReturn, requests, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos);
            ClientBase.ValidateResponse(results, requests);

            for (int i = 0; i < toCreate.Length; i++)
                toCreate[i].SetCreateResult(requests[i], results[i]);

            RaiseStateChanged(SubscriptionChangeMask.ItemsCreated);
        }

        private void ModifyItems()
        {
            if (!Created)
                return;

            MonitoredItem[] toModify;

            lock (syncRoot)
                toModify = items.Where(i => i.Created && i.AttributesModified).ToArray();

            if (toModify.Length == 0)
                return;

            var requests = new MonitoredItemModifyRequestCollection();

            foreach (var item in toModify)
                requests.Add(new MonitoredItemModifyRequest { MonitoredItemId = item.Status.Id, RequestedParameters = item.GetParameters() });

            RequireSession().ModifyMonitoredItems(null, Id, TimestampsToReturn, requests, out MonitoredItemModifyResultCollection results, out DiagnosticInfoCollection diagnosticInfos);
            ClientBase.ValidateResponse(results, requests);

            for (int i = 0; i < toModify.Length; i++)
                toModify[i].SetModifyResult(requests[i], results[i]);

            RaiseStateChanged(SubscriptionChangeMask.ItemsModified);
        }

        /// <summary>Sets the monitoring mode of created items; one result per item.</summary>
        public List<ServiceResult> SetMonitoringMode(MonitoringMode monitoringMode, IList<MonitoredItem> monitoredItems)
        {
            var errors = new List<ServiceResult>();

            if (monitoredItems == null || monitoredItems.Count == 0)
                return errors;

            var ids = new UInt32Collection(monitoredItems.Select(i => i.Status.Id));
            RequireSession().SetMonitoringMode(null, Id, monitoringMode, ids, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos);
            ClientBase.ValidateResponse(results, ids);

            for (int i = 0; i < monitoredItems.Count; i++)
            {
                if (StatusCode.IsGood(results[i]))
                {
                    monitoredItems[i].MonitoringMode = monitoringMode;
                    monitoredItems[i].Status.SetMonitoringMode(monitoringMode);
                    errors.Add(ServiceResult.Good);
                }
                else
                {
                    errors.Add(new ServiceResult(results[i]));
                }
            }

            RaiseStateChanged(SubscriptionChangeMask.ItemsModified);
            return errors;
        }

        /// <summary>Asks the server to send the current state of its conditions (ConditionType.ConditionRefresh).</summary>
        public void ConditionRefresh()
        {
            var methodsToCall = new CallMethodRequestCollection {
                new CallMethodRequest {
                    ObjectId = new NodeId(2782u),
                    MethodId = new NodeId(3875u),
                    InputArguments = new VariantCollection { new Variant(Id) }
                }
            };

            RequireSession().Call(null, methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos);
            ClientBase.ValidateResponse(results, methodsToCall);

            if (StatusCode.IsBad(results[0].StatusCode))
                throw new ServiceResultException(new ServiceResult(results[0].StatusCode));
        }

        #endregion

        #region Notifications

        /// <summary>Keeps the message and delivers its data changes and events.</summary>
        internal void SaveMessage(NotificationMessage message, IList<string> stringTable)
        {
            lastReceived = DateTime.UtcNow;

            if (message.NotificationData == null || message.NotificationData.Count == 0)
                return;

            // Each message is stored and delivered as soon as it arrives, in arrival order. This
            // stub does not track sequence numbers, so it does not reorder out-of-order messages
            // and does not request missing ones again. The OPC UA .NET Standard client differs: it
            // sorts incoming messages by sequence number and asks the server to republish any gaps
            // before it processes them.
            lock (syncRoot)
            {
                messages.AddLast(message);
                while (messages.Count > Math.Max(1, MaxMessageCount))
                    messages.RemoveFirst();

                LastNotificationTime = DateTime.UtcNow;
                PublishTime = message.PublishTime;
                SequenceNumber = message.SequenceNumber;
            }

            Action deliver = () => Deliver(message, stringTable);
            var scheduler = Scheduler;

            if (scheduler != null)
                scheduler(deliver);
            else
                deliver();
        }

        private void Deliver(NotificationMessage message, IList<string> stringTable)
        {
            foreach (var data in message.NotificationData)
            {
                try
                {
                    if (data?.Body is DataChangeNotification dataChanges)
                    {
                        foreach (var notification in dataChanges.MonitoredItems)
                            FindItem(notification.ClientHandle)?.SaveValue(notification, message);

                        FastDataChangeCallback?.Invoke(this, dataChanges, stringTable);
                    }
                    else if (data?.Body is EventNotificationList events)
                    {
                        foreach (var fields in events.Events)
                            FindItem(fields.ClientHandle)?.SaveValue(fields, message);

                        FastEventCallback?.Invoke(this, events, stringTable);
                    }
                }
                catch (Exception e)
                {
                    Utils.Trace(e, "Unexpected error while delivering a notification.");
                }
            }
        }

        private MonitoredItem FindItem(uint clientHandle)
        {
            lock (syncRoot)
                return items.FirstOrDefault(i => i.ClientHandle == clientHandle);
        }

        /// <summary>Raises PublishStatusChanged when publishing stopped or resumed.</summary>
        internal void CheckPublishStatus()
        {
            bool stopped = PublishingStopped;

            if (stopped != publishingStopped)
            {
                publishingStopped = stopped;
                PublishStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void RaiseStateChanged(SubscriptionChangeMask changeMask)
        {
            StateChanged?.Invoke(this, new SubscriptionStateChangedEventArgs(changeMask));
        }

        #endregion
    }

    /// <summary>The state of a monitored item on the server, as the last create, modify or mode change left it.</summary>
    public partial class MonitoredItemStatus
    {
        public uint Id { get; private set; }

        public bool Created => Id != 0;

        public ServiceResult Error { get; private set; }

        public NodeId NodeId { get; private set; }

        public uint AttributeId { get; private set; }

        public string IndexRange { get; private set; }

        public QualifiedName DataEncoding { get; private set; }

        public MonitoringMode MonitoringMode { get; private set; }

        public uint ClientHandle { get; private set; }

        public double SamplingInterval { get; private set; }

        public MonitoringFilter Filter { get; private set; }

        public MonitoringFilterResult FilterResult { get; private set; }

        public uint QueueSize { get; private set; }

        public bool DiscardOldest { get; private set; }

        internal void SetCreateResult(MonitoredItemCreateRequest request, MonitoredItemCreateResult result)
        {
            var item = request.ItemToMonitor;
            var parameters = request.RequestedParameters;

            Error = StatusCode.IsBad(result.StatusCode) ? new ServiceResult(result.StatusCode) : null;
            Id = Error == null ? result.MonitoredItemId : 0;
            NodeId = item.NodeId;
            AttributeId = item.AttributeId;
            IndexRange = item.IndexRange;
            DataEncoding = item.DataEncoding;
            MonitoringMode = request.MonitoringMode;
            SetParameters(parameters, result.RevisedSamplingInterval, result.RevisedQueueSize, result.FilterResult);
        }

        internal void SetModifyResult(MonitoredItemModifyRequest request, MonitoredItemModifyResult result)
        {
            Error = StatusCode.IsBad(result.StatusCode) ? new ServiceResult(result.StatusCode) : null;

            if (Error == null)
                SetParameters(request.RequestedParameters, result.RevisedSamplingInterval, result.RevisedQueueSize, result.FilterResult);
        }

        private void SetParameters(MonitoringParameters parameters, double samplingInterval, uint queueSize, ExtensionObject filterResult)
        {
            ClientHandle = parameters.ClientHandle;
            SamplingInterval = samplingInterval;
            QueueSize = queueSize;
            DiscardOldest = parameters.DiscardOldest;
            Filter = parameters.Filter?.Body as MonitoringFilter;
            FilterResult = filterResult?.Body as MonitoringFilterResult;
        }

        internal void SetMonitoringMode(MonitoringMode monitoringMode)
        {
            MonitoringMode = monitoringMode;
        }

        internal void Reset()
        {
            Id = 0;
        }
    }

    /// <summary>A value or event source of a subscription.</summary>
    public partial class MonitoredItem
    {
        private static long lastClientHandle;
        private readonly object syncRoot = new object();
        private readonly Queue<IEncodeable> cache = new Queue<IEncodeable>();
        private NodeId startNodeId;
        private uint attributeId = Attributes.Value;
        private string indexRange;
        private QualifiedName encoding;
        private int samplingInterval = -1;
        private MonitoringFilter filter;
        private uint queueSize = 1;
        private bool discardOldest = true;

        public MonitoredItem()
        {
            ClientHandle = (uint)Interlocked.Increment(ref lastClientHandle);
            DisplayName = "MonitoredItem";
            MonitoringMode = MonitoringMode.Reporting;
            NodeClass = NodeClass.Variable;
            CacheQueueSize = 1;
            Status = new MonitoredItemStatus();
        }

        #region Settings

        public string DisplayName { get; set; }

        public uint ClientHandle { get; }

        public NodeId StartNodeId
        {
            get { return startNodeId; }
            set { startNodeId = value; AttributesModified = true; }
        }

        /// <summary>A browse path from StartNodeId (this stand-in monitors StartNodeId itself).</summary>
        public string RelativePath { get; set; }

        public NodeClass NodeClass { get; set; }

        public uint AttributeId
        {
            get { return attributeId; }
            set { attributeId = value; AttributesModified = true; }
        }

        public string IndexRange
        {
            get { return indexRange; }
            set { indexRange = value; AttributesModified = true; }
        }

        public QualifiedName Encoding
        {
            get { return encoding; }
            set { encoding = value; AttributesModified = true; }
        }

        public MonitoringMode MonitoringMode { get; set; }

        public int SamplingInterval
        {
            get { return samplingInterval; }
            set { samplingInterval = value; AttributesModified = true; }
        }

        public MonitoringFilter Filter
        {
            get { return filter; }
            set { filter = value; AttributesModified = true; }
        }

        public uint QueueSize
        {
            get { return queueSize; }
            set { queueSize = value; AttributesModified = true; }
        }

        public bool DiscardOldest
        {
            get { return discardOldest; }
            set { discardOldest = value; AttributesModified = true; }
        }

        /// <summary>The number of values or events kept in the item's cache.</summary>
        public int CacheQueueSize { get; set; }

        public object Handle { get; set; }

        /// <summary>The SDK's wrapper of this item.</summary>
        public object Container { get; set; }

        public event MonitoredItemNotificationEventHandler Notification;

        #endregion

        #region State

        public Subscription Subscription { get; internal set; }

        public MonitoredItemStatus Status { get; }

        public bool Created => Status.Created;

        /// <summary>True when a setting changed after the item was created (ApplyChanges sends it).</summary>
        public bool AttributesModified { get; private set; } = true;

        public NodeId ResolvedNodeId => StartNodeId;

        /// <summary>The last MonitoredItemNotification or EventFieldList.</summary>
        public IEncodeable LastValue { get; private set; }

        public NotificationMessage LastMessage { get; private set; }

        /// <summary>The cached values or events, oldest first (emptied by the call).</summary>
        public IList<IEncodeable> DequeueValues()
        {
            lock (syncRoot)
            {
                var values = cache.ToList();
                cache.Clear();
                return values;
            }
        }

        #endregion

        #region Internal

        internal ReadValueId GetReadValueId()
        {
            return new ReadValueId {
                NodeId = ResolvedNodeId,
                AttributeId = AttributeId,
                IndexRange = IndexRange,
                DataEncoding = Encoding
            };
        }

        internal MonitoringParameters GetParameters()
        {
            return new MonitoringParameters {
                ClientHandle = ClientHandle,
                SamplingInterval = SamplingInterval,
                Filter = Filter != null ? new ExtensionObject(Filter) : AttributeId == Attributes.EventNotifier ? new ExtensionObject(DefaultEventFilter()) : null,
                QueueSize = QueueSize,
                DiscardOldest = DiscardOldest
            };
        }

        // "typeId:path,path,..." per condition type: the state fields a condition event carries.
        private const string ConditionFields =
            "2782:ConditionName,BranchId,Retain,EnabledState/Id,Quality,LastSeverity,Comment,ClientUserId,ConditionClassId,ConditionClassName;" +
            "2881:AckedState/Id,ConfirmedState/Id;" +
            "2915:ActiveState/Id,SuppressedState/Id,SuppressedOrShelved,InputNode,MaxTimeShelved,ShelvingState/CurrentState/Id;" +
            "2830:DialogState/Id,Prompt,ResponseOptionSet,DefaultResponse,OkResponse,CancelResponse,LastResponse;" +
            "9341:LimitState/CurrentState/Id";

        /// <summary>
        /// The filter an event item without one uses: the base event type's common fields, the node id of a
        /// condition (the object its methods are called on) and the state fields of the condition types.
        /// </summary>
        private static EventFilter DefaultEventFilter()
        {
            var filter = new EventFilter();
            foreach (var name in new[] { BrowseNames.EventId, BrowseNames.EventType, BrowseNames.SourceNode, BrowseNames.SourceName, BrowseNames.Time, BrowseNames.ReceiveTime, BrowseNames.Message, BrowseNames.Severity })
                filter.SelectClauses.Add(new SimpleAttributeOperand { TypeDefinitionId = ObjectTypeIds.BaseEventType, BrowsePath = new QualifiedNameCollection { new QualifiedName(name) }, AttributeId = Attributes.Value });
            filter.SelectClauses.Add(new SimpleAttributeOperand { TypeDefinitionId = ObjectTypeIds.ConditionType, BrowsePath = new QualifiedNameCollection(), AttributeId = Attributes.NodeId });
            foreach (var entry in ConditionFields.Split(';')) {
                var typeId = new NodeId(UInt32.Parse(entry.Substring(0, entry.IndexOf(':'))));
                foreach (var path in entry.Substring(entry.IndexOf(':') + 1).Split(',')) {
                    var browsePath = new QualifiedNameCollection();
                    foreach (var name in path.Split('/'))
                        browsePath.Add(new QualifiedName(name));
                    filter.SelectClauses.Add(new SimpleAttributeOperand { TypeDefinitionId = typeId, BrowsePath = browsePath, AttributeId = Attributes.Value });
                }
            }
            return filter;
        }

        internal void SetCreateResult(MonitoredItemCreateRequest request, MonitoredItemCreateResult result)
        {
            Status.SetCreateResult(request, result);
            AttributesModified = !Status.Created;
        }

        internal void SetModifyResult(MonitoredItemModifyRequest request, MonitoredItemModifyResult result)
        {
            Status.SetModifyResult(request, result);
            AttributesModified = false;
        }

        internal void ResetCreated()
        {
            Status.Reset();
            AttributesModified = true;
        }

        internal void SaveValue(IEncodeable value, NotificationMessage message)
        {
            lock (syncRoot)
            {
                LastValue = value;
                LastMessage = message;

                if (!(Subscription?.DisableMonitoredItemCache ?? false))
                {
                    cache.Enqueue(value);
                    while (cache.Count > Math.Max(1, CacheQueueSize))
                        cache.Dequeue();
                }
            }

            Notification?.Invoke(this, new MonitoredItemNotificationEventArgs(value));
        }

        #endregion
    }
}

// Stand-in of the OPC UA stack, written from this project's callers.
// Publish blocks the calling (client) thread until a subscription of its session has notifications
// or a keep-alive is due; sampling happens when a subscription's publishing interval elapses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Opc.Ua.Server
{
    public delegate void SubscriptionEventHandler(Subscription subscription, bool deleted);

    /// <summary>A subscription of a session.</summary>
    public partial interface ISubscription
    {
        uint Id { get; }
        Session Session { get; }
        double PublishingInterval { get; }
    }

    /// <summary>The server side of a subscription: its monitored items and its notification messages.</summary>
    public partial class Subscription : ISubscription, IDisposable
    {
        private const int MaxRetainedMessages = 10;
        private readonly object syncRoot = new object();
        private readonly Dictionary<uint, MonitoredItem> monitoredItems = new Dictionary<uint, MonitoredItem>();
        private readonly List<NotificationMessage> sentMessages = new List<NotificationMessage>();
        private uint sequenceNumber;
        private uint keepAliveCounter;
        private DateTime nextPublishTime;
        private static long lastMonitoredItemId;

        public Subscription(IServerInternal server, Session session, uint subscriptionId, double publishingInterval, uint maxLifetimeCount, uint maxKeepAliveCount, uint maxNotificationsPerPublish, byte priority, bool publishingEnabled)
        {
            Server = server;
            Session = session;
            Id = subscriptionId;
            Diagnostics = new SubscriptionDiagnosticsDataType();
            Diagnostics.SubscriptionId = subscriptionId;
            Diagnostics.SessionId = session?.Id;
            SetParameters(publishingInterval, maxLifetimeCount, maxKeepAliveCount, maxNotificationsPerPublish, priority);
            PublishingEnabled = publishingEnabled;
            nextPublishTime = DateTime.UtcNow.AddMilliseconds(publishingInterval);
        }

        #region Properties
        public IServerInternal Server { get; private set; }
        public Session Session { get; private set; }
        public uint Id { get; private set; }
        public object Handle { get; set; }
        public double PublishingInterval { get; private set; }
        /// <summary>
        /// LifetimeCount is only stored and reported in this stub. No code here deletes a
        /// subscription after that many publishing intervals pass without a Publish call, although
        /// OPC UA requires the server to expire it then.
        /// </summary>
        public uint LifetimeCount { get; private set; }
        public uint MaxKeepAliveCount { get; private set; }
        /// <summary>
        /// MaxNotificationsPerPublish is only stored and reported. TryPublish puts every queued
        /// notification into one message, and Publish always sets moreNotifications to false. OPC
        /// UA instead limits a message to this many notifications, with zero meaning no limit, and
        /// signals the rest through moreNotifications.
        /// </summary>
        public uint MaxNotificationsPerPublish { get; private set; }
        public byte Priority { get; private set; }
        public bool PublishingEnabled
        {
            get { return Diagnostics.PublishingEnabled; }
            private set { Diagnostics.PublishingEnabled = value; }
        }
        public SubscriptionDiagnosticsDataType Diagnostics { get; private set; }
        public bool IsDeleted { get; private set; }

        public int MonitoredItemCount
        {
            get { lock (syncRoot) { return monitoredItems.Count; } }
        }

        internal DateTime NextPublishTime
        {
            get { return nextPublishTime; }
        }
        #endregion

        private void SetParameters(double publishingInterval, uint lifetimeCount, uint maxKeepAliveCount, uint maxNotificationsPerPublish, byte priority)
        {
            PublishingInterval = publishingInterval < 50 ? 50 : publishingInterval;
            MaxKeepAliveCount = maxKeepAliveCount == 0 ? 10 : maxKeepAliveCount;
            LifetimeCount = lifetimeCount < 3 * MaxKeepAliveCount ? 3 * MaxKeepAliveCount : lifetimeCount;
            MaxNotificationsPerPublish = maxNotificationsPerPublish;
            Priority = priority;
            Diagnostics.PublishingInterval = PublishingInterval;
            Diagnostics.MaxKeepAliveCount = MaxKeepAliveCount;
            Diagnostics.MaxLifetimeCount = LifetimeCount;
            Diagnostics.MaxNotificationsPerPublish = MaxNotificationsPerPublish;
            Diagnostics.Priority = Priority;
        }

        #region Subscription changes
        public void Modify(OperationContext context, double publishingInterval, uint maxLifetimeCount, uint maxKeepAliveCount, uint maxNotificationsPerPublish, byte priority)
        {
            lock (syncRoot) {
                SetParameters(publishingInterval, maxLifetimeCount, maxKeepAliveCount, maxNotificationsPerPublish, priority);
                Diagnostics.ModifyCount++;
            }
        }

        public void SetPublishingMode(OperationContext context, bool publishingEnabled)
        {
            lock (syncRoot) {
                PublishingEnabled = publishingEnabled;
                if (publishingEnabled) {
                    Diagnostics.EnableCount++;
                }
                else {
                    Diagnostics.DisableCount++;
                }
            }
        }
        #endregion

        #region Monitored items
        internal static uint NextMonitoredItemId()
        {
            return (uint)Interlocked.Increment(ref lastMonitoredItemId);
        }

        public void CreateMonitoredItems(OperationContext context, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequestCollection itemsToCreate, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var count = itemsToCreate.Count;
            var errors = new List<ServiceResult>(new ServiceResult[count]);
            var filterResults = new List<MonitoringFilterResult>(new MonitoringFilterResult[count]);
            var items = new List<IMonitoredItem>(new IMonitoredItem[count]);

            Server.NodeManager.CreateMonitoredItems(context, Id, PublishingInterval, timestampsToReturn, itemsToCreate, errors, filterResults, items);

            results = new MonitoredItemCreateResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            var diagnosticsExist = false;

            for (var i = 0; i < count; i++) {
                var result = new MonitoredItemCreateResult();
                var error = errors[i];
                var item = items[i] as MonitoredItem;
                if (item != null && (error == null || ServiceResult.IsGood(error))) {
                    lock (syncRoot) {
                        monitoredItems[item.Id] = item;
                    }
                    result.MonitoredItemId = item.Id;
                    result.RevisedSamplingInterval = item.SamplingInterval;
                    result.RevisedQueueSize = item.QueueSize;
                    result.StatusCode = StatusCodes.Good;
                    if (filterResults[i] != null) {
                        result.FilterResult = new ExtensionObject(filterResults[i]);
                    }
                    item.Sample(Server.DefaultSystemContext.Copy(context));
                    diagnosticInfos.Add(null);
                }
                else {
                    result.StatusCode = error != null ? error.StatusCode : (StatusCode)StatusCodes.BadNodeIdUnknown;
                    if ((context.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0 && error != null) {
                        diagnosticInfos.Add(ServerUtils.CreateDiagnosticInfo(Server, context, error));
                        diagnosticsExist = true;
                    }
                    else {
                        diagnosticInfos.Add(null);
                    }
                }
                results.Add(result);
            }

            lock (syncRoot) {
                Diagnostics.MonitoredItemCount = (uint)monitoredItems.Count;
            }
            if (!diagnosticsExist) {
                diagnosticInfos.Clear();
            }
        }

        /// <summary>
        /// Sends the retained conditions to the event items again, between a RefreshStart and a RefreshEnd event
        /// (ConditionType.ConditionRefresh).
        /// </summary>
        public ServiceResult ConditionRefresh(OperationContext context)
        {
            List<MonitoredItem> items;
            lock (syncRoot) {
                items = monitoredItems.Values.Where(item => item.IsEventItem && item.MonitoringMode != MonitoringMode.Disabled).ToList();
            }
            var systemContext = Server.DefaultSystemContext.Copy(context);
            QueueRefreshEvent(systemContext, items, ObjectTypeIds.RefreshStartEventType);
            foreach (var group in items.GroupBy(item => item.NodeManager)) {
                var result = (group.Key as CustomNodeManager2)?.ConditionRefresh(context, group.Cast<IEventMonitoredItem>().ToList());
                if (ServiceResult.IsBad(result)) {
                    return result;
                }
            }
            QueueRefreshEvent(systemContext, items, ObjectTypeIds.RefreshEndEventType);
            return ServiceResult.Good;
        }

        private void QueueRefreshEvent(ISystemContext context, List<MonitoredItem> items, NodeId eventTypeId)
        {
            var e = new BaseEventState(null);
            e.TypeDefinitionId = eventTypeId;
            e.Initialize(context, (Server as ServerInternalData)?.ServerObject, EventSeverity.Low, new LocalizedText(eventTypeId == ObjectTypeIds.RefreshStartEventType ? "RefreshStart" : "RefreshEnd"));
            var snapshot = new InstanceStateSnapshot();
            snapshot.Initialize(context, e);
            foreach (var item in items) {
                item.QueueEvent(snapshot);
            }
        }

        public void ModifyMonitoredItems(OperationContext context, TimestampsToReturn timestampsToReturn, MonitoredItemModifyRequestCollection itemsToModify, out MonitoredItemModifyResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var count = itemsToModify.Count;
            var errors = new List<ServiceResult>(new ServiceResult[count]);
            var filterResults = new List<MonitoringFilterResult>(new MonitoringFilterResult[count]);
            var items = new List<IMonitoredItem>(new IMonitoredItem[count]);

            lock (syncRoot) {
                for (var i = 0; i < count; i++) {
                    MonitoredItem item;
                    if (monitoredItems.TryGetValue(itemsToModify[i].MonitoredItemId, out item)) {
                        items[i] = item;
                    }
                    else {
                        errors[i] = new ServiceResult(StatusCodes.BadMonitoredItemIdInvalid);
                    }
                }
            }

            Server.NodeManager.ModifyMonitoredItems(context, timestampsToReturn, items, itemsToModify, errors, filterResults);

            results = new MonitoredItemModifyResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            for (var i = 0; i < count; i++) {
                var result = new MonitoredItemModifyResult();
                var item = items[i] as MonitoredItem;
                result.StatusCode = errors[i] != null ? errors[i].StatusCode : (StatusCode)StatusCodes.Good;
                if (item != null) {
                    result.RevisedSamplingInterval = item.SamplingInterval;
                    result.RevisedQueueSize = item.QueueSize;
                }
                results.Add(result);
            }
        }

        public void SetMonitoringMode(OperationContext context, MonitoringMode monitoringMode, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var count = monitoredItemIds.Count;
            var errors = new List<ServiceResult>(new ServiceResult[count]);
            var items = new List<IMonitoredItem>(new IMonitoredItem[count]);
            lock (syncRoot) {
                for (var i = 0; i < count; i++) {
                    MonitoredItem item;
                    if (monitoredItems.TryGetValue(monitoredItemIds[i], out item)) {
                        items[i] = item;
                    }
                    else {
                        errors[i] = new ServiceResult(StatusCodes.BadMonitoredItemIdInvalid);
                    }
                }
            }

            Server.NodeManager.SetMonitoringMode(context, monitoringMode, items, errors);

            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            for (var i = 0; i < count; i++) {
                results.Add(errors[i] != null ? errors[i].StatusCode : (StatusCode)StatusCodes.Good);
            }
        }

        public void DeleteMonitoredItems(OperationContext context, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var count = monitoredItemIds.Count;
            var errors = new List<ServiceResult>(new ServiceResult[count]);
            var items = new List<IMonitoredItem>(new IMonitoredItem[count]);
            var processed = new List<bool>(new bool[count]);
            lock (syncRoot) {
                for (var i = 0; i < count; i++) {
                    MonitoredItem item;
                    if (monitoredItems.TryGetValue(monitoredItemIds[i], out item)) {
                        items[i] = item;
                        monitoredItems.Remove(item.Id);
                    }
                    else {
                        errors[i] = new ServiceResult(StatusCodes.BadMonitoredItemIdInvalid);
                    }
                }
                Diagnostics.MonitoredItemCount = (uint)monitoredItems.Count;
            }

            Server.NodeManager.DeleteMonitoredItems(context, Id, items, errors);

            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            for (var i = 0; i < count; i++) {
                results.Add(errors[i] != null ? errors[i].StatusCode : (StatusCode)StatusCodes.Good);
            }
        }

        /// <summary>Deletes all monitored items (the subscription goes away).</summary>
        internal void DeleteAllItems(OperationContext context)
        {
            var ids = new UInt32Collection();
            lock (syncRoot) {
                ids.AddRange(monitoredItems.Keys);
            }
            if (ids.Count > 0) {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                DeleteMonitoredItems(context, ids, out results, out diagnosticInfos);
            }
        }
        #endregion

        #region Publishing
        /// <summary>
        /// Samples and collects the notifications when the publishing interval has elapsed; returns a
        /// message (data, events or a keep-alive) or null when none is due.
        /// </summary>
        internal NotificationMessage TryPublish(OperationContext context, DateTime now)
        {
            lock (syncRoot) {
                if (IsDeleted || now < nextPublishTime) {
                    return null;
                }
                while (nextPublishTime <= now) {
                    nextPublishTime = nextPublishTime.AddMilliseconds(PublishingInterval);
                }

                var systemContext = Server.DefaultSystemContext.Copy(context);
                var dataChanges = new Queue<MonitoredItemNotification>();
                var events = new Queue<EventFieldList>();
                foreach (var item in monitoredItems.Values) {
                    item.Sample(systemContext);
                    if (PublishingEnabled) {
                        if (item.IsEventItem) {
                            item.Publish(context, events);
                        }
                        else {
                            item.Publish(context, dataChanges, null);
                        }
                    }
                }

                if (dataChanges.Count == 0 && events.Count == 0) {
                    keepAliveCounter++;
                    if (keepAliveCounter < MaxKeepAliveCount) {
                        return null;
                    }
                    keepAliveCounter = 0;
                    // a keep-alive carries the next sequence number and no data.
                    var keepAlive = new NotificationMessage();
                    keepAlive.SequenceNumber = sequenceNumber + 1;
                    keepAlive.PublishTime = now;
                    return keepAlive;
                }

                keepAliveCounter = 0;
                var message = new NotificationMessage();
                message.SequenceNumber = ++sequenceNumber;
                message.PublishTime = now;
                if (dataChanges.Count > 0) {
                    var notification = new DataChangeNotification();
                    notification.MonitoredItems.AddRange(dataChanges);
                    message.NotificationData.Add(new ExtensionObject(notification));
                }
                if (events.Count > 0) {
                    var notification = new EventNotificationList();
                    notification.Events.AddRange(events);
                    message.NotificationData.Add(new ExtensionObject(notification));
                }
                sentMessages.Add(message);
                if (sentMessages.Count > MaxRetainedMessages) {
                    sentMessages.RemoveAt(0);
                }
                Diagnostics.PublishRequestCount++;
                Diagnostics.NotificationsCount++;
                return message;
            }
        }

        /// <summary>Drops the acknowledged message.</summary>
        internal StatusCode Acknowledge(uint sequenceNumber)
        {
            lock (syncRoot) {
                for (var i = 0; i < sentMessages.Count; i++) {
                    if (sentMessages[i].SequenceNumber == sequenceNumber) {
                        sentMessages.RemoveAt(i);
                        return StatusCodes.Good;
                    }
                }
            }
            return StatusCodes.BadSequenceNumberUnknown;
        }

        /// <summary>The sequence numbers of the messages not acknowledged yet.</summary>
        internal UInt32Collection AvailableSequenceNumbers()
        {
            var numbers = new UInt32Collection();
            lock (syncRoot) {
                foreach (var message in sentMessages) {
                    numbers.Add(message.SequenceNumber);
                }
            }
            return numbers;
        }

        public NotificationMessage Republish(OperationContext context, uint retransmitSequenceNumber)
        {
            lock (syncRoot) {
                Diagnostics.RepublishRequestCount++;
                foreach (var message in sentMessages) {
                    if (message.SequenceNumber == retransmitSequenceNumber) {
                        return message;
                    }
                }
            }
            throw new ServiceResultException(StatusCodes.BadMessageNotAvailable);
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsDeleted = true;
        }
    }

    /// <summary>Manages the subscriptions of a server.</summary>
    public partial interface ISubscriptionManager
    {
        event SubscriptionEventHandler SubscriptionCreated;
        event SubscriptionEventHandler SubscriptionDeleted;
        IList<Subscription> GetSubscriptions();
    }

    /// <summary>Creates subscriptions, hands their service calls on and answers Publish.</summary>
    public partial class SubscriptionManager : ISubscriptionManager, IDisposable
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<uint, Subscription> subscriptions = new Dictionary<uint, Subscription>();
        private readonly AutoResetEvent publishEvent = new AutoResetEvent(false);
        private long lastSubscriptionId;

        /// <summary>
        /// The configuration argument is ignored in this stub, and the limits get fixed values. The
        /// OPC UA stack's SubscriptionManager reads its minimum and maximum publishing interval and
        /// its maximum subscription count from the server configuration.
        /// </summary>
        public SubscriptionManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            Server = server;
            Configuration = configuration;
            MinPublishingInterval = 50;
            MaxPublishingInterval = 3600000;
            MaxSubscriptionCount = 1000;
        }

        protected IServerInternal Server { get; private set; }
        protected ApplicationConfiguration Configuration { get; private set; }
        public double MinPublishingInterval { get; set; }
        public double MaxPublishingInterval { get; set; }
        public int MaxSubscriptionCount { get; set; }

        public event SubscriptionEventHandler SubscriptionCreated;
        public event SubscriptionEventHandler SubscriptionDeleted;

        /// <summary>
        /// Startup does nothing in this stub, unlike the OPC UA stack, which starts a background
        /// task that drives publishing and subscription lifetimes. Here TryPublish is reached only
        /// from Publish, so items are sampled only while some client thread is waiting in Publish.
        /// </summary>
        public virtual void Startup()
        {
        }

        public virtual void Shutdown()
        {
            foreach (var subscription in GetSubscriptions()) {
                DeleteSubscription(null, subscription);
            }
            publishEvent.Set();
        }

        public IList<Subscription> GetSubscriptions()
        {
            lock (syncRoot) {
                return new List<Subscription>(subscriptions.Values);
            }
        }

        private Subscription Find(OperationContext context, uint subscriptionId)
        {
            lock (syncRoot) {
                Subscription subscription;
                if (!subscriptions.TryGetValue(subscriptionId, out subscription) || (context?.Session != null && subscription.Session != context.Session)) {
                    throw new ServiceResultException(StatusCodes.BadSubscriptionIdInvalid);
                }
                return subscription;
            }
        }

        #region Subscription services
        public virtual void CreateSubscription(OperationContext context, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, bool publishingEnabled, byte priority, out uint subscriptionId, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            lock (syncRoot) {
                if (subscriptions.Count >= MaxSubscriptionCount) {
                    throw new ServiceResultException(StatusCodes.BadTooManySubscriptions);
                }
            }

            var interval = Math.Max(MinPublishingInterval, Math.Min(MaxPublishingInterval, requestedPublishingInterval));
            subscriptionId = (uint)Interlocked.Increment(ref lastSubscriptionId);
            var subscription = new Subscription(Server, context.Session, subscriptionId, interval, requestedLifetimeCount, requestedMaxKeepAliveCount, maxNotificationsPerPublish, priority, publishingEnabled);

            lock (syncRoot) {
                subscriptions[subscriptionId] = subscription;
            }
            context.Session?.Subscriptions.Add(subscription);

            lock (Server.DiagnosticsWriteLock) {
                Server.ServerDiagnostics.CurrentSubscriptionCount++;
                Server.ServerDiagnostics.CumulatedSubscriptionCount++;
            }

            revisedPublishingInterval = subscription.PublishingInterval;
            revisedLifetimeCount = subscription.LifetimeCount;
            revisedMaxKeepAliveCount = subscription.MaxKeepAliveCount;

            SubscriptionCreated?.Invoke(subscription, false);
        }

        public virtual void ModifySubscription(OperationContext context, uint subscriptionId, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, byte priority, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            var subscription = Find(context, subscriptionId);
            var interval = Math.Max(MinPublishingInterval, Math.Min(MaxPublishingInterval, requestedPublishingInterval));
            subscription.Modify(context, interval, requestedLifetimeCount, requestedMaxKeepAliveCount, maxNotificationsPerPublish, priority);
            revisedPublishingInterval = subscription.PublishingInterval;
            revisedLifetimeCount = subscription.LifetimeCount;
            revisedMaxKeepAliveCount = subscription.MaxKeepAliveCount;
        }

        public virtual void SetPublishingMode(OperationContext context, bool publishingEnabled, UInt32Collection subscriptionIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            foreach (var id in subscriptionIds) {
                try {
                    Find(context, id).SetPublishingMode(context, publishingEnabled);
                    results.Add(StatusCodes.Good);
                }
                catch (ServiceResultException e) {
                    results.Add(e.StatusCode);
                }
            }
        }

        public virtual void DeleteSubscriptions(OperationContext context, UInt32Collection subscriptionIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();
            foreach (var id in subscriptionIds) {
                try {
                    DeleteSubscription(context, Find(context, id));
                    results.Add(StatusCodes.Good);
                }
                catch (ServiceResultException e) {
                    results.Add(e.StatusCode);
                }
            }
        }

        private void DeleteSubscription(OperationContext context, Subscription subscription)
        {
            lock (syncRoot) {
                if (!subscriptions.Remove(subscription.Id)) {
                    return;
                }
            }
            subscription.Session?.Subscriptions.Remove(subscription);
            subscription.DeleteAllItems(context ?? new OperationContext(subscription.Session, DiagnosticsMasks.None));
            lock (Server.DiagnosticsWriteLock) {
                Server.ServerDiagnostics.CurrentSubscriptionCount--;
            }
            SubscriptionDeleted?.Invoke(subscription, true);
            subscription.Dispose();
            publishEvent.Set();
        }

        /// <summary>Called when a session closes.</summary>
        public virtual void SessionClosing(Session session, bool deleteSubscriptions)
        {
            foreach (var subscription in GetSubscriptions()) {
                if (subscription.Session == session && deleteSubscriptions) {
                    DeleteSubscription(null, subscription);
                }
            }
        }
        #endregion

        #region Monitored item services
        public virtual void CreateMonitoredItems(OperationContext context, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequestCollection itemsToCreate, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            Find(context, subscriptionId).CreateMonitoredItems(context, timestampsToReturn, itemsToCreate, out results, out diagnosticInfos);
        }

        public virtual void ModifyMonitoredItems(OperationContext context, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemModifyRequestCollection itemsToModify, out MonitoredItemModifyResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            Find(context, subscriptionId).ModifyMonitoredItems(context, timestampsToReturn, itemsToModify, out results, out diagnosticInfos);
        }

        public virtual void SetMonitoringMode(OperationContext context, uint subscriptionId, MonitoringMode monitoringMode, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            Find(context, subscriptionId).SetMonitoringMode(context, monitoringMode, monitoredItemIds, out results, out diagnosticInfos);
        }

        public virtual void DeleteMonitoredItems(OperationContext context, uint subscriptionId, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            Find(context, subscriptionId).DeleteMonitoredItems(context, monitoredItemIds, out results, out diagnosticInfos);
        }
        #endregion

        #region Publish
        /// <summary>Wakes waiting Publish calls (an event was reported, a subscription went away).</summary>
        internal void SignalPublish()
        {
            publishEvent.Set();
        }

        /// <summary>
        /// Acknowledges the messages and waits until a subscription of the session has a message
        /// (data, events or a keep-alive), at most until the request's deadline.
        /// </summary>
        public virtual NotificationMessage Publish(OperationContext context, SubscriptionAcknowledgementCollection subscriptionAcknowledgements, out uint subscriptionId, out UInt32Collection availableSequenceNumbers, out bool moreNotifications, out StatusCodeCollection acknowledgeResults, out DiagnosticInfoCollection acknowledgeDiagnosticInfos)
        {
            acknowledgeResults = new StatusCodeCollection();
            acknowledgeDiagnosticInfos = new DiagnosticInfoCollection();
            if (subscriptionAcknowledgements != null) {
                foreach (var acknowledgement in subscriptionAcknowledgements) {
                    Subscription subscription;
                    lock (syncRoot) {
                        subscriptions.TryGetValue(acknowledgement.SubscriptionId, out subscription);
                    }
                    acknowledgeResults.Add(subscription != null ? subscription.Acknowledge(acknowledgement.SequenceNumber) : (StatusCode)StatusCodes.BadSubscriptionIdInvalid);
                }
            }

            var deadline = context.OperationDeadline;
            var limit = DateTime.UtcNow.AddMinutes(1);
            if (deadline > limit) {
                deadline = limit;
            }

            while (true) {
                var own = new List<Subscription>();
                foreach (var subscription in GetSubscriptions()) {
                    if (subscription.Session == context.Session) {
                        own.Add(subscription);
                    }
                }
                if (own.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNoSubscription);
                }
                own.Sort((a, b) => b.Priority.CompareTo(a.Priority));

                var now = DateTime.UtcNow;
                var wait = TimeSpan.FromMilliseconds(MaxPublishingInterval);
                foreach (var subscription in own) {
                    var message = subscription.TryPublish(context, now);
                    if (message != null) {
                        subscriptionId = subscription.Id;
                        availableSequenceNumbers = subscription.AvailableSequenceNumbers();
                        moreNotifications = false;
                        return message;
                    }
                    var left = subscription.NextPublishTime - now;
                    if (left < wait) {
                        wait = left;
                    }
                }

                if (context.Session != null && context.Session.IsClosed) {
                    throw new ServiceResultException(StatusCodes.BadSessionClosed);
                }
                if (now >= deadline) {
                    throw new ServiceResultException(StatusCodes.BadTimeout);
                }
                if (wait < TimeSpan.FromMilliseconds(1)) {
                    wait = TimeSpan.FromMilliseconds(1);
                }
                publishEvent.WaitOne(wait);
            }
        }

        public virtual NotificationMessage Republish(OperationContext context, uint subscriptionId, uint retransmitSequenceNumber)
        {
            return Find(context, subscriptionId).Republish(context, retransmitSequenceNumber);
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            publishEvent.Set();
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a collection of monitored items.
    /// </summary>
    public class OpcSubscription : IOpcContainer<Ua.Client.Subscription>, IOpcContainer, Ua.IStackObjectContainer<Ua.Client.Subscription>
    {
        private readonly OpcMonitoredItemCollection monitoredItems;
        private readonly object syncRoot;
        private readonly OpcClient client;
        private readonly OpcMonitoredItemReadOnlyCollection roMonitoredItems;
        private OpcNotification cachedLastNotification;
        private bool isPublishing;
        private OpcSubscriptionChangedEventHandler changedDelegate;
        private OpcDataChangeReceivedEventHandler dataChangeReceivedDelegate;
        private OpcEventReceivedEventHandler eventReceivedDelegate;
        private EventHandler isPublishingChangedDelegate;
        private OpcNotificationReceivedEventHandler notificationReceivedDelegate;
        private OpcDataChangeReceivedCallback dataChangedDelegate;
        private OpcEventReceivedCallback eventDelegate;

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private volatile Ua.Client.Subscription content;

        /// <summary>
        /// Occures when the value of a subscription changed or any items in the collection
        /// has been removed or added, <see cref="MonitoredItems"/>, <see cref="CurrentKeepAliveCount"/>,
        /// <see cref="CurrentLifetimeCount"/>, <see cref="CurrentPriority"/>, <see cref="CurrentPublishingInterval"/>.
        /// </summary>
        public event OpcSubscriptionChangedEventHandler Changed
        {
            // Lock-free subscription: the delegate is rebuilt and published with CompareExchange.
            // If another thread changed the field in between, the loop retries with the new value,
            // so no concurrent add is lost. The same pattern is used for every event below.
            add
            {
                OpcSubscriptionChangedEventHandler original;
                OpcSubscriptionChangedEventHandler current = this.changedDelegate;

                do
                {
                    original = current;
                    OpcSubscriptionChangedEventHandler updated = (OpcSubscriptionChangedEventHandler)
                        Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref this.changedDelegate, updated, original);
                }
                while (current != (object)original);
            }
            remove
            {
                OpcSubscriptionChangedEventHandler original;
                OpcSubscriptionChangedEventHandler current = this.changedDelegate;

                do
                {
                    original = current;
                    OpcSubscriptionChangedEventHandler updated = (OpcSubscriptionChangedEventHandler)
                        Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.changedDelegate, updated, original);
                }
                while (current != (object)original);
            }
        }

        /// <summary>
        /// Occurs when monitored item of a subscription received data changes. This event
        /// will be triggered by the <see cref="OpcClient"/> that handles the <see cref="OpcSubscription"/>.
        /// In order to prevent the client from triggering the event again, the <see cref="OpcDataChangeReceivedEventArgs.Handled"/>
        /// value must be set to <see langword="true"/>.
        /// </summary>
        public event OpcDataChangeReceivedEventHandler DataChangeReceived
        {
            add
            {
                OpcDataChangeReceivedEventHandler original;
                OpcDataChangeReceivedEventHandler current = this.dataChangeReceivedDelegate;

                do
                {
                    original = current;
                    OpcDataChangeReceivedEventHandler updated = (OpcDataChangeReceivedEventHandler)
                        Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref this.dataChangeReceivedDelegate, updated, original);
                }
                while (current != (object)original);
            }
            remove
            {
                OpcDataChangeReceivedEventHandler original;
                OpcDataChangeReceivedEventHandler current = this.dataChangeReceivedDelegate;

                do
                {
                    original = current;
                    OpcDataChangeReceivedEventHandler updated = (OpcDataChangeReceivedEventHandler)
                        Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.dataChangeReceivedDelegate, updated, original);
                }
                while (current != (object)original);
            }
        }

        /// <summary>
        /// Occurs when monitored item of a subscription received any event. This event
        /// will be triggered by the <see cref="OpcClient"/> that handles the <see cref="OpcSubscription"/>.
        /// In order to prevent the client from triggering the event again, the <see cref="OpcEventReceivedEventArgs.Handled"/>
        /// value must be set to <see langword="true"/>.
        /// </summary>
        public event OpcEventReceivedEventHandler EventReceived
        {
            add
            {
                OpcEventReceivedEventHandler original;
                OpcEventReceivedEventHandler current = this.eventReceivedDelegate;

                do
                {
                    original = current;
                    OpcEventReceivedEventHandler updated = (OpcEventReceivedEventHandler)
                        Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref this.eventReceivedDelegate, updated, original);
                }
                while (current != (object)original);
            }
            remove
            {
                OpcEventReceivedEventHandler original;
                OpcEventReceivedEventHandler current = this.eventReceivedDelegate;

                do
                {
                    original = current;
                    OpcEventReceivedEventHandler updated = (OpcEventReceivedEventHandler)
                        Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.eventReceivedDelegate, updated, original);
                }
                while (current != (object)original);
            }
        }

        /// <summary>
        /// Occurs when the value on <see cref="IsPublishing"/> changed.
        /// </summary>
        public event EventHandler IsPublishingChanged
        {
            add
            {
                EventHandler original;
                EventHandler current = this.isPublishingChangedDelegate;

                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)
                        Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref this.isPublishingChangedDelegate, updated, original);
                }
                while (current != (object)original);
            }
            remove
            {
                EventHandler original;
                EventHandler current = this.isPublishingChangedDelegate;

                do
                {
                    original = current;
                    EventHandler updated = (EventHandler)
                        Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.isPublishingChangedDelegate, updated, original);
                }
                while (current != (object)original);
            }
        }

        /// <summary>
        /// Occurs when a notification has been received for the subscription.
        /// </summary>
        public event OpcNotificationReceivedEventHandler NotificationReceived
        {
            add
            {
                OpcNotificationReceivedEventHandler original;
                OpcNotificationReceivedEventHandler current = this.notificationReceivedDelegate;

                do
                {
                    original = current;
                    OpcNotificationReceivedEventHandler updated = (OpcNotificationReceivedEventHandler)
                        Delegate.Combine(original, value);
                    current = Interlocked.CompareExchange(ref this.notificationReceivedDelegate, updated, original);
                }
                while (current != (object)original);
            }
            remove
            {
                OpcNotificationReceivedEventHandler original;
                OpcNotificationReceivedEventHandler current = this.notificationReceivedDelegate;

                do
                {
                    original = current;
                    OpcNotificationReceivedEventHandler updated = (OpcNotificationReceivedEventHandler)
                        Delegate.Remove(original, value);
                    current = Interlocked.CompareExchange(ref this.notificationReceivedDelegate, updated, original);
                }
                while (current != (object)original);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscription"/> class with the associated
        /// client that will handle the server subscription.
        /// </summary>
        /// <param name="client">A pre-configured <see cref="OpcClient"/>.</param>
        internal OpcSubscription(OpcClient client)
            : this(client, new Ua.Client.Subscription())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscription"/> class with the associated
        /// client that will handle the server subscription.
        /// </summary>
        /// <param name="client">A pre-configured <see cref="OpcClient"/>.</param>
        /// <param name="content">A pre-configured <see cref="Ua.Client.Subscription"/>.</param>
        internal OpcSubscription(OpcClient client, Ua.Client.Subscription content)
        {
            ArgumentGuard.NotNull(client, nameof(client), false);
            ArgumentGuard.NotNull(content, nameof(content), false);

            this.client = client;

            this.syncRoot = new Object();

            SetContent(content);

            this.monitoredItems = new OpcMonitoredItemCollection();
            this.roMonitoredItems = new OpcMonitoredItemReadOnlyCollection(this.monitoredItems);

            //
            // Set default options.
            //
            this.KeepAliveCount = 10;
            // These defaults only set requested values on the local content. The server sees them
            // when the subscription is created or when ApplyChanges runs.
            this.LifetimeCount = 100;
            this.MaxNotificationsPerPublish = 1000;
            this.PublishingIsEnabled = true;
            this.TimestampsToReturn = OpcTimestampsToReturn.Both;
            this.UseMonitoredItemDataCache = true;

            // This seeds the cached publishing state from the content so that the first
            // OnPublishStatusChanged raises IsPublishingChanged only on a real transition.
            this.isPublishing = this.IsPublishing;
        }

        /// <summary>
        /// Gets the <see cref="OpcClient"/> that handles the subscription.
        /// </summary>
        public OpcClient Client
        {
            get { return this.client; }
        }

        Ua.Client.Subscription IOpcContainer<Ua.Client.Subscription>.Content
        {
            get { return this.content; }
        }

        object IOpcContainer.Content
        {
            get { return this.content; }
        }

        /// <summary>
        /// Gets the current keep alive count of the subscription.
        /// </summary>
        public long CurrentKeepAliveCount
            => this.content.CurrentKeepAliveCount;

        /// <summary>
        /// Gets the current lifetime count of the subscription.
        /// </summary>
        public long CurrentLifetimeCount
            => this.content.CurrentLifetimeCount;

        /// <summary>
        /// Gets the current priority of the subscription.
        /// </summary>
        public int CurrentPriority
            => this.content.CurrentPriority;

        /// <summary>
        /// Gets the current state of the <see cref="PublishingIsEnabled"/> property.
        /// </summary>
        public bool CurrentPublishingIsEnabled
            => this.content.CurrentPublishingEnabled;

        /// <summary>
        /// Gets the current publishing interval of the subscription.
        /// </summary>
        public double CurrentPublishingInterval
            => this.content.CurrentPublishingInterval;

        /// <summary>
        /// Gets or sets the display name of the subscription.
        /// </summary>
        public string DisplayName
        {
            get { return this.content.DisplayName; }
            set { this.content.DisplayName = value; }
        }

        /// <summary>
        /// Gets a value indicating whether the current subscription has any pending changes.
        /// </summary>
        public bool HasPendingChanges
            => this.content.ChangesPending;

        /// <summary>
        /// Gets the unique identifier of the subscription on server-side.
        /// </summary>
        public long Id
            => this.content.Id;

        /// <summary>
        /// Gets a value indicating whether the underlying subscription exists on the server-side.
        /// </summary>
        public bool IsCreated
            => this.content.Created;

        /// <summary>
        /// Gets a value indicating whether publishing is enabled on server-side.
        /// </summary>
        public bool IsPublishing
            => !this.content.PublishingStopped;

        /// <summary>
        /// Gets or sets the requested keep alive count for the subscription. Effective on server
        /// after calling <see cref="ApplyChanges()"/>.
        /// </summary>
        public long KeepAliveCount
        {
            get { return this.content.KeepAliveCount; }
            // The value is cast to uint without a check, so a negative or oversized long wraps
            // around. For example, -1 becomes 4294967295. LifetimeCount,
            // MaxNotificationsPerPublish and MinLifetimeInterval are cast the same way.
            set { this.content.KeepAliveCount = (uint)value; }
        }

        /// <summary>
        /// Gets the last notification received by the subscription.
        /// </summary>
        public OpcNotification LastNotification
        {
            get
            {
                // A wrapper is built only when the stack reports a different message than the one
                // cached. Repeated reads of an unchanged message therefore return the same
                // OpcNotification instance. A null message clears the cache.
                var message = this.content.LastNotification;

                if (message == null)
                {
                    this.cachedLastNotification = null;
                }
                else if (ContainerUnwrapper.ContentOrDefault<NotificationMessage>(this.cachedLastNotification) != message)
                {
                    this.cachedLastNotification = new OpcNotification(message);
                }

                return this.cachedLastNotification;
            }
        }

        /// <summary>
        /// Gets the time of the last notification received by the subscription.
        /// </summary>
        public DateTime? LastNotificationTime
        {
            get
            {
                var time = this.content.LastNotificationTime;
                // DateTime.MinValue means that nothing has been received yet, and it is reported
                // as null. PublishTime uses the same rule.
                if (time == DateTime.MinValue) return null;
                return time;
            }
        }

        /// <summary>
        /// Gets or sets the requested lifetime count for the subscription. Effective on server
        /// after calling <see cref="ApplyChanges()"/>.
        /// </summary>
        public long LifetimeCount
        {
            get { return this.content.LifetimeCount; }
            set { this.content.LifetimeCount = (uint)value; }
        }

        /// <summary>
        /// Gets or sets the max amount of messages of the subscription.
        /// </summary>
        public int MaxMessageCount
        {
            get { return this.content.MaxMessageCount; }
            set { this.content.MaxMessageCount = value; }
        }

        /// <summary>
        /// Gets or sets the requested max notifications per publish for the subscription.
        /// </summary>
        public long MaxNotificationsPerPublish
        {
            get { return this.content.MaxNotificationsPerPublish; }
            set { this.content.MaxNotificationsPerPublish = (uint)value; }
        }

        /// <summary>
        /// Gets or sets the minimal lifetime of a publish request.
        /// </summary>
        public long MinLifetimeInterval
        {
            get { return this.content.MinLifetimeInterval; }
            set { this.content.MinLifetimeInterval = (uint)value; }
        }

        /// <summary>
        /// Gets the collection of monitored items for the subscription.
        /// </summary>
        public OpcMonitoredItemReadOnlyCollection MonitoredItems
        {
            get { return this.roMonitoredItems; }
        }

        /// <summary>
        /// Gets the notifications publishes by a subscription on server-side.
        /// </summary>
        public IEnumerable<OpcNotification> Notifications
        {
            // A new wrapper array is built on every read, so the wrappers are a snapshot and are
            // not the same instances across reads.
            get { return this.content.Notifications.Select(p => new OpcNotification(p)).ToArray(); }
        }

        /// <summary>
        /// Gets or sets the priority of the subscription.
        /// </summary>
        public int Priority
        {
            get { return this.content.Priority; }
            // The value is narrowed to byte, so only the low 8 bits are kept. For example, 300
            // becomes 44.
            set { this.content.Priority = (byte)value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether publishing is enabled for the subscription
        /// on server-side.
        /// </summary>
        public bool PublishingIsEnabled
        {
            get { return this.content.PublishingEnabled; }
            set { this.content.PublishingEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the requested publishing interval for the subscription.
        /// </summary>
        public int PublishingInterval
        {
            get { return this.content.PublishingInterval; }
            set { this.content.PublishingInterval = value; }
        }

        /// <summary>
        /// Gets the time of the last publish receivend on server-side of the subscription.
        /// </summary>
        public DateTime? PublishTime
        {
            get
            {
                var time = this.content.PublishTime;
                if (time == DateTime.MinValue) return null;
                return time;
            }
        }

        public OpcDataChangeReceivedCallback ReceivedDataChangeCallback
        {
            get { return this.dataChangedDelegate; }
            set { this.dataChangedDelegate = value; }
        }

        public OpcEventReceivedCallback ReceivedEventCallback
        {
            get { return this.eventDelegate; }
            set { this.eventDelegate = value; }
        }

        /// <summary>
        /// Gets the last sequence number publishes by the subscription on server-side.
        /// </summary>
        public long? SequenceNumber
        {
            get
            {
                var sequenceNumber = this.content.SequenceNumber;
                // A sequence number of 0 means that nothing has been published yet, and it is
                // reported as null.
                if (sequenceNumber == 0) return null;
                return sequenceNumber;
            }
        }

        /// <summary>
        /// Gets or sets an arbitrary value for attaching a user-defined object to the subscription.
        /// </summary>
        public object Tag
        {
            get { return this.content.Handle; }
            set { this.content.Handle = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcTimestampsToReturn"/> for the publish request.
        /// </summary>
        public OpcTimestampsToReturn TimestampsToReturn
        {
            get { return (OpcTimestampsToReturn)this.content.TimestampsToReturn; }
            set { this.content.TimestampsToReturn = (Ua.TimestampsToReturn)value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether monitored item cache is being
        /// used for storing notifications.
        /// </summary>
        public bool UseMonitoredItemDataCache
        {
            get { return !this.content.DisableMonitoredItemCache; }
            set { this.content.DisableMonitoredItemCache = !value; }
        }

        /// <summary>
        /// Adds a monitored item to the collection.
        /// </summary>
        /// <param name="item"></param>
        public void AddMonitoredItem(OpcMonitoredItem item)
        {
            ArgumentGuard.NotNull(item, nameof(item), false);

            lock (this.syncRoot)
            {
                // An item belongs to at most one subscription, so it is first detached from any
                // other subscription it belongs to. An item that is already part of this
                // subscription is left in place.
                var parent = item.Subscription;
                if (parent != null && parent != this)
                {
                    parent.RemoveMonitoredItem(item);
                }

                var namespaceResolver = ServiceLocator.Resolve<IOpcNamespaceResolver>(this.Client);

                // Namespace references in the node id are resolved against the client before the
                // stack item is registered, so the server receives a resolved id.
                item.NodeId = item.NodeId.Resolve(namespaceResolver);

                this.content.AddItem(ContainerUnwrapper.ContentOrDefault<Ua.Client.MonitoredItem>(item));

                // The lookup is keyed by ClientID, so adding the same item twice keeps only one
                // entry and sets the owner only once.
                if (!this.monitoredItems.Contains(item.ClientID))
                {
                    this.monitoredItems.Add(item);
                    item.SetSubscription(this);
                }
            }
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId)
            => AddMonitoredItem(nodeId, OpcAttribute.Value);

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcDataChangeReceivedEventHandler received)
            => AddMonitoredItem(nodeId, OpcAttribute.Value, received);

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcEventReceivedEventHandler received)
            => AddMonitoredItem(nodeId, OpcAttribute.EventNotifier, received);

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute)
            => AddMonitoredItem(nodeId, attribute, default(OpcMonitoringFilter));

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received)
            => AddMonitoredItem(nodeId, attribute, default(OpcDataChangeFilter), received);

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
            => AddMonitoredItem(nodeId, attribute, default(OpcEventFilter), received);

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcMonitoringFilter filter)
            => AddMonitoredItem(nodeId, OpcAttribute.Value, filter);

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received)
            => AddMonitoredItem(nodeId, OpcAttribute.Value, filter, received);

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
            => AddMonitoredItem(nodeId, OpcAttribute.EventNotifier, filter, received);

        /// <summary>
        /// Adds a monitored item to the subscription, identified by the attribute, the node
        /// and a filter.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the item to track.</param>
        /// <param name="attribute">The attribute of a node to track, such as Value, Quality, EventNotifier...</param>
        /// <param name="filter">The <see cref="OpcMonitoringFilter"/> to apply to the item.</param>
        /// <returns></returns>
        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcMonitoringFilter filter)
        {
            ArgumentGuard.NotNull(nodeId, nameof(nodeId), false);
            
            var item = new OpcMonitoredItem(nodeId, attribute, filter);
            AddMonitoredItem(item);

            return item;
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received)
        {
            var item = AddMonitoredItem(nodeId, attribute, filter);
            if (received != null)
            {
                item.DataChangeReceived += received;
            }
            return item;
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var item = AddMonitoredItem(nodeId, attribute, filter);
            if (received != null)
            {
                item.EventReceived += received;
            }
            return item;
        }

        /// <summary>
        /// Adds a collection of monitored items to the subscription's collection.
        /// </summary>
        /// <param name="items">An enumerable containing all <see cref="OpcMonitoredItem"/>
        /// to add.</param>
        public void AddMonitoredItem(IEnumerable<OpcMonitoredItem> items)
        {
            ArgumentGuard.NotNull(items, nameof(items), false);

            lock (this.syncRoot)
            {
                // All items owned by other subscriptions are removed in one batch per owner, and
                // RemoveMonitoredItem is called on each owning subscription. Null entries are
                // skipped throughout.
                foreach (var group in items.Where(p => p != null).Select(p => new { Item = p, Parent = p.Subscription })
                                         .Where(p => p.Parent != null && p.Parent != this)
                                         .GroupBy(p => p.Parent, p => p.Item).ToArray())
                {
                    group.Key.RemoveMonitoredItem(group);
                }

                var namespaceResolver = ServiceLocator.Resolve<IOpcNamespaceResolver>(this.Client);

                // The items sequence is enumerated several times, so a sequence that yields
                // different items on each pass can add items that were never resolved or tracked.
                foreach (var item in items)
                {
                    if (item != null)
                    {
                        item.NodeId = item.NodeId.Resolve(namespaceResolver);
                    }
                }

                this.content.AddItems(items.Where(p => p != null).Select(p => ContainerUnwrapper.ContentOrDefault<Ua.Client.MonitoredItem>(p)));

                foreach (var item in items)
                {
                    if (item != null && !this.monitoredItems.Contains(item.ClientID))
                    {
                        this.monitoredItems.Add(item);
                        item.SetSubscription(this);
                    }
                }
            }
        }

        public void AddMonitoredItem(params OpcMonitoredItem[] items)
            => AddMonitoredItem((IEnumerable<OpcMonitoredItem>)items);

        /// <summary>
        /// Persists changes made to the subscription on server-side.
        /// </summary>
        public void ApplyChanges()
        {
            // Changes can only be sent to a subscription that exists on the server. Before
            // creation this throws InvalidOperationException. StartPublishing, StopPublishing,
            // RefreshConditions, ChangeMonitoringMode and Unsubscribe follow the same rule.
            EnsureCreated();

            lock (this.syncRoot)
            {
                try
                {
                    // Pending item changes are applied first, and then the subscription settings
                    // are modified on the server. A failure in either step is wrapped in
                    // OpcException, and the Modify failure is tagged with its service type.
                    this.content.ApplyChanges();
                }
                catch (ServiceResultException ex)
                {
                    throw new OpcException(this.Client.SystemContext, ex);
                }

                try
                {
                    this.content.Modify();
                }
                catch (ServiceResultException ex)
                {
                    throw new OpcException(this.Client.SystemContext, ex, ServiceType.Modify);
                }
            }
        }

        /// <summary>
        /// Changes the monitoring mode for all items of the subscription.
        /// </summary>
        /// <param name="monitoringMode">The <see cref="OpcMonitoringMode"/> to set.</param>
        public void ChangeMonitoringMode(OpcMonitoringMode monitoringMode)
            => ChangeMonitoringMode(monitoringMode, this.monitoredItems);

        /// <summary>
        /// Changes the monitoring mode for a collection of items.
        /// </summary>
        /// <param name="monitoringMode">The <see cref="OpcMonitoringMode"/> to set on the items.</param>
        /// <param name="items">A collection of items.</param>
        public void ChangeMonitoringMode(OpcMonitoringMode monitoringMode, IEnumerable<OpcMonitoredItem> items)
        {
            ArgumentGuard.NotNull(items, nameof(items), false);

            EnsureCreated();

            lock (this.syncRoot)
            {
                // The item wrappers are unwrapped once into an array under the lock, so the
                // service call sees a fixed set. Null entries are ignored.
                var contents = items.Where(p => p != null).Select(p => ContainerUnwrapper.ContentOrDefault<Ua.Client.MonitoredItem>(p)).ToArray();

                try
                {
                    this.content.SetMonitoringMode((Ua.MonitoringMode)monitoringMode, contents);
                }
                catch (ServiceResultException ex)
                {
                    throw new OpcException(this.Client.SystemContext, ex, ServiceType.SetMonitoringMode);
                }
            }
        }

        public void ChangeMonitoringMode(OpcMonitoringMode monitoringMode, params OpcMonitoredItem[] items)
        {
            // An empty params call applies the mode to every item of the subscription and not to
            // none of them.
            if (items.Length == 0)
            {
                ChangeMonitoringMode(monitoringMode, this.monitoredItems);
            }
            else
            {
                ChangeMonitoringMode(monitoringMode, (IEnumerable<OpcMonitoredItem>)items);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerHidden]
        Ua.ITransition<Ua.Client.Subscription> Ua.IStackObjectContainer<Ua.Client.Subscription>.ExchangeContent(Ua.Client.Subscription value)
                    => new Ua.DelegateTransition<Ua.Client.Subscription>(this.content, value, SetContent);

        public OpcMonitoredItem GetMonitoredItem(OpcDataChangeDataSetItem dataChange)
        {
            ArgumentGuard.NotNull(dataChange, nameof(dataChange), false);

            lock (this.syncRoot)
            {
                if (this.monitoredItems.Contains(dataChange.ClientID))
                {
                    return this.monitoredItems[dataChange.ClientID];
                }
            }

            return null;
        }

        public void RemoveMonitoredItem(OpcMonitoredItem item)
        {
            ArgumentGuard.NotNull(item, nameof(item), false);

            lock (this.syncRoot)
            {
                // The stack item is removed even when this wrapper does not track the item. The
                // owner is cleared only when the ClientID entry was actually removed.
                this.content.RemoveItem(ContainerUnwrapper.ContentOrDefault<Ua.Client.MonitoredItem>(item));

                if (this.monitoredItems.Remove(item.ClientID))
                {
                    item.SetSubscription(null);
                }
            }
        }

        public void RemoveMonitoredItem(IEnumerable<OpcMonitoredItem> items)
        {
            ArgumentGuard.NotNull(items, nameof(items), false);

            lock (this.syncRoot)
            {
                // This query is lazy and is enumerated by RemoveItems while the lock is held.
                var contents = items.Where(p => p != null).Select(p => ContainerUnwrapper.ContentOrDefault<Ua.Client.MonitoredItem>(p));
                this.content.RemoveItems(contents);

                foreach (var item in items)
                {
                    if (item != null && this.monitoredItems.Remove(item.ClientID))
                    {
                        item.SetSubscription(null);
                    }
                }
            }
        }

        public void RemoveMonitoredItem(params OpcMonitoredItem[] items)
            => RemoveMonitoredItem((IEnumerable<OpcMonitoredItem>)items);

        /// <summary>
        /// Starts publishing the monitored items for the subscription.
        /// </summary>
        public void StartPublishing()
        {
            EnsureCreated();

            try
            {
                this.content.SetPublishingMode(true);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(this.Client.SystemContext, ex);
            }
        }

        /// <summary>
        /// Stops publishing the monitored items for the subscription.
        /// </summary>
        public void StopPublishing()
        {
            EnsureCreated();

            try
            {
                this.content.SetPublishingMode(false);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(this.Client.SystemContext, ex);
            }
        }

        /// <summary>
        /// Requests server to refresh conditions, such as events and event occurences.
        /// </summary>
        public void RefreshConditions()
        {
            EnsureCreated();

            try
            {
                this.content.ConditionRefresh();
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(this.Client.SystemContext, ex);
            }
        }

        /// <summary>
        /// Returns a string that represents the subscription.
        /// </summary>
        /// <returns>A string that represents the current <see cref="OpcSubscription"/>.</returns>
        public override string ToString()
        {
            return string.Format(
                "#{0} (Publishing={1}, Interval={2}ms)",
                DisplayName ?? "<no name>",
                CurrentPublishingIsEnabled ? "enabled" : "disabled",
                CurrentPublishingInterval
                );
        }

        /// <summary>
        /// Unsubscribes the subscription from the client and tries to
        /// remove the item, respectively the subscription, from the
        /// server-side.
        /// </summary>
        public void Unsubscribe()
        {
            EnsureCreated();

            OpcClient client = this.Client;
            // The subscription is deleted on the server only while the client still lists it.
            // Calling this again after unregistering does nothing beyond the creation check.
            if (client.Subscriptions.Contains(this))
            {
                // The server delete runs before unregistering, so if it throws, the client keeps
                // the subscription registered.
                this.DeleteOnServer();
                client.UnregisterSubscription(this);
            }
        }

        /// <summary>
        /// Requests the subscription to be created on the server object.
        /// </summary>
        internal void CreateOnServer()
        {
            lock (this.syncRoot)
            {
                // Creating the subscription again is a no-op, so repeated calls are allowed.
                if (!this.content.Created)
                {
                    try
                    {
                        this.content.Create();
                    }
                    catch (ServiceResultException ex)
                    {
                        throw new OpcException(this.Client.SystemContext, ex, ServiceType.Create);
                    }
                }
            }
        }

        /// <summary>
        /// Requests the subscription to be deleted from server.
        /// </summary>
        internal void DeleteOnServer()
        {
            try
            {
                // The delete is called with false. If it fails, the stack exception is wrapped in
                // OpcException with the Delete service type.
                this.content.Delete(false);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(this.Client.SystemContext, ex, ServiceType.Delete);
            }
        }

        /// <summary>
        /// Raises the <see cref="DataChangeReceived"/> event and forwards it to the
        /// <see cref="OpcClient"/> unless it has been handled.
        /// </summary>
        /// <param name="e">The <see cref="OpcDataChangeReceivedEventArgs"/> instance containing
        /// the event operation.</param>
        internal void DispatchDataChange(OpcDataChangeReceivedEventArgs e)
        {
            // Subscription handlers run first. If a handler sets Handled, the client-wide event is
            // not raised. DispatchEvent follows the same rule.
            OnDataChangeReceived(e);

            if (!e.Handled)
            {
                Client.RaiseDataChangeReceived(e);
            }
        }

        /// <summary>
        /// Raises the <see cref="EventReceived"/> event and forwards it to the
        /// <see cref="OpcClient"/> unless it has been handled.
        /// </summary>
        /// <param name="e">The <see cref="OpcEventReceivedEventArgs"/> instance containing
        /// the event operation.</param>
        internal void DispatchEvent(OpcEventReceivedEventArgs e)
        {
            OnEventReceived(e);

            if (!e.Handled)
            {
                Client.RaiseEventReceived(e);
            }
        }

        internal void DispatchNotification(OpcNotification notification)
        {
            OnNotificationReceived(new OpcNotificationReceivedEventArgs(this, notification));
        }

        /// <summary>
        /// Raises the <see cref="Changed"/> event.
        /// </summary>
        /// <param name="e">The <see cref="OpcSubscriptionChangedEventArgs"/> instance containing
        /// the event operation.</param>
        protected virtual void OnChanged(OpcSubscriptionChangedEventArgs e)
        {
            this.changedDelegate?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="DataChangeReceived"/> event.
        /// </summary>
        /// <param name="e">The <see cref="OpcDataChangeReceivedEventArgs"/> instance containing
        /// the event operation.</param>
        protected virtual void OnDataChangeReceived(OpcDataChangeReceivedEventArgs e)
        {
            this.dataChangeReceivedDelegate?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="EventReceived"/> event.
        /// </summary>
        /// <param name="e">The <see cref="OpcEventReceivedEventArgs"/> instance containing
        /// the event operation.</param>
        protected virtual void OnEventReceived(OpcEventReceivedEventArgs e)
        {
            this.eventReceivedDelegate?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="IsPublishingChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing
        /// the event operation.</param>
        protected virtual void OnIsPublishingChanged(EventArgs e)
        {
            this.isPublishingChangedDelegate?.Invoke(this, e);
        }

        /// <summary>
        /// Raises the <see cref="NotificationReceived"/> event.
        /// </summary>
        /// <param name="e">Data about the event received.</param>
        protected virtual void OnNotificationReceived(OpcNotificationReceivedEventArgs e)
        {
            this.notificationReceivedDelegate?.Invoke(this, e);
        }

        /// <summary>
        /// Sets the content of the subscription.
        /// </summary>
        /// <param name="value"></param>
        private void SetContent(Ua.Client.Subscription value)
        {
            // Swapping the wrapped stack subscription moves every hook from the old object to the
            // new one, so the old object stops raising events into this wrapper and the new one
            // raises them exactly once. Passing the same instance again does nothing.
            if (this.content != value)
            {
                lock (this.syncRoot)
                {
                    // Only the very first call from the constructor finds no previous content.
                    // Every later swap detaches the handlers, the fast callbacks, the scheduler
                    // and the back reference, so a replaced subscription keeps no link to this
                    // wrapper.
                    if (this.content != null)
                    {
                        this.content.StateChanged -= OnChanged;
                        this.content.PublishStatusChanged -= OnPublishStatusChanged;
                        this.content.FastDataChangeCallback = null;
                        this.content.FastEventCallback = null;
                        this.content.Scheduler = null;
                        this.content.SchedulerIsContextSensitive = false;
                        this.content.Container = null;
                    }

                    this.content = value;

                    // The handler is removed before it is added so that the same handler is never
                    // registered twice, even if the new content already carries it from an earlier
                    // attach.
                    this.content.StateChanged -= OnChanged;
                    this.content.StateChanged += OnChanged;

                    this.content.PublishStatusChanged -= OnPublishStatusChanged;
                    this.content.PublishStatusChanged += OnPublishStatusChanged;

                    // The fast callbacks go to the private overloads, which turn the stack
                    // notifications into data set items for ReceivedDataChangeCallback and
                    // ReceivedEventCallback. They do not go through the DataChangeReceived or
                    // EventReceived events.
                    this.content.FastDataChangeCallback = OnDataChangeReceived;
                    this.content.FastEventCallback = OnEventReceived;

                    Boolean isContextSensitive;
                    // The scheduler is chosen from the synchronization context of the content. The
                    // out flag reports whether that scheduler depends on the context, and it is
                    // stored alongside the scheduler so the two always match.
                    this.content.Scheduler = OpcTaskSchedule.QueryScheduler(this.content.SynchronizationContext, out isContextSensitive).Invoke;
                    this.content.SchedulerIsContextSensitive = isContextSensitive;

                    // The back reference lets code that holds only the stack subscription find
                    // this wrapper. It is cleared above on every swap.
                    this.content.Container = this;
                }
            }
        }

        private void EnsureCreated()
        {
            if (!this.content.Created)
            {
                throw new InvalidOperationException(Resources.OpcSubscription_NotCreated);
            }
        }

        /// <summary>
        /// This runs under syncRoot so that two concurrent status callbacks cannot both see a
        /// difference and raise IsPublishingChanged twice for a single transition.
        /// </summary>
        private void OnPublishStatusChanged(object sender, EventArgs e)
        {
            lock (this.syncRoot)
            {
                var current = this.IsPublishing;
                if (this.isPublishing != current)
                {
                    this.isPublishing = current;
                    this.OnIsPublishingChanged(EventArgs.Empty);
                }
            }
        }

        private void OnChanged(Ua.Client.Subscription sender, Ua.Client.SubscriptionStateChangedEventArgs e)
        {
            // The stack status is cast directly to OpcSubscriptionChanges, which relies on the two
            // flag sets sharing the same numeric values.
            this.OnChanged(new OpcSubscriptionChangedEventArgs((OpcSubscriptionChanges)e.Status));
        }

        private void OnDataChangeReceived(Ua.Client.Subscription item, DataChangeNotification notification, IList<String> args)
        {
            // The sequence is lazy, so each enumeration by the callback builds new data set items.
            var items = notification.MonitoredItems
                            .Select(p => new OpcDataChangeDataSetItem(p));

            this.dataChangedDelegate?.Invoke(items);
        }

        private void OnEventReceived(Ua.Client.Subscription item, EventNotificationList notification, IList<String> args)
        {
            var items = notification.Events
                            .Select(p => new OpcEventDataSetItem(p));

            this.eventDelegate?.Invoke(items);
        }
    }
}

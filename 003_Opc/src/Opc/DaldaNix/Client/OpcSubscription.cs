using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a containment unit for monitored items.
    /// </summary>
    public class OpcSubscription :
        IOpcContainer<Subscription>,
        IOpcContainer,
        IStackObjectContainer<Subscription>
    {
        private readonly OpcMonitoredItemCollection monitoredItems;
        private readonly object monitorLock;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private volatile Subscription subscription;

        private OpcNotification lastNotification;
        private bool isPublishing;

        /// <summary>
        /// Occurs when the subscription has changed.
        /// </summary>
        public event OpcSubscriptionChangedEventHandler Changed;

        /// <summary>
        /// Occurs when monitored item data change notifications are received.
        /// </summary>
        public event OpcDataChangeReceivedEventHandler DataChangeReceived;

        /// <summary>
        /// Occurs when monitored item event notifications are received.
        /// </summary>
        public event OpcEventReceivedEventHandler EventReceived;
        /// <summary>
        /// Occurs when the value of the <see cref="IsPublishing"/> property has changed.
        /// </summary>
        public event EventHandler IsPublishingChanged;
        /// <summary>
        /// Occurs when the subscription receives a notification.
        /// </summary>
        public event OpcNotificationReceivedEventHandler NotificationReceived;

        internal OpcSubscription(OpcClient client)
            : this(client, new Subscription())
        { }

        internal OpcSubscription(OpcClient client, Subscription content)
        {
            ArgumentGuard.ThrowIfNull(client, nameof(client), false);
            ArgumentGuard.ThrowIfNull(content, nameof(content), false);

            Client = client;
            monitorLock = new object();

            // SetContent runs before monitoredItems is assigned, so nothing reached from it may
            // touch the item collection during construction.
            SetContent(content);

            monitoredItems = new OpcMonitoredItemCollection();
            MonitoredItems = new OpcMonitoredItemReadOnlyCollection(monitoredItems);

            // Defaults are written through the properties onto the stack subscription. With these
            // values the lifetime count is ten times the keep alive count, 100 against 10.
            KeepAliveCount = 10L;
            LifetimeCount = 100L;
            MaxNotificationsPerPublish = 1000L;
            PublishingIsEnabled = true;
            TimestampsToReturn = OpcTimestampsToReturn.Both;
            UseMonitoredItemDataCache = true;

            // Seeds the cached publishing state from the stack object so the first publish status
            // change raises IsPublishingChanged only when the state really differs.
            isPublishing = IsPublishing;
        }

        /// <summary>
        /// Gets current keep alive count.
        /// </summary>
        /// <value>
        /// An <see cref="long"/> that contains the current keep alive count.
        /// </value>
        public long CurrentKeepAliveCount => subscription.CurrentKeepAliveCount;
        /// <summary>
        /// Gets the current lifetime of subscription.
        /// </summary>
        /// <value>
        /// A <see cref="long"/> that contains the current lifetime value.
        /// </value>
        public long CurrentLifetimeCount => subscription.CurrentLifetimeCount;
        /// <summary>
        /// Gets the current priority of this <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// An <see cref="int"/> that contains the current priority value.
        /// </value>
        public int CurrentPriority => subscription.CurrentPriority;
        /// <summary>
        /// Gets a value indicating whether publishing is enabled at the moment.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> that represents whether publishing is enabled at the moment.
        /// </value>
        public bool CurrentPublishingIsEnabled => subscription.CurrentPublishingEnabled;
        /// <summary>
        /// Gets the current publishing interval.
        /// </summary>
        /// <value>
        /// An <see cref="double"/> that contains the current publishing interval,
        /// in milliseconds.
        /// </value>
        public double CurrentPublishingInterval => subscription.CurrentPublishingInterval;
        /// <summary>
        /// Gets the client connection associated with this object.
        /// </summary>
        /// <value>
        /// A <see cref="OpcClient"/> containing the client conection associated
        /// with this object.
        /// </value>
        public OpcClient Client { get; }

        Subscription IOpcContainer<Subscription>.Content => subscription;

        object IOpcContainer.Content => subscription;

        /// <summary>
        /// Gets the name of the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that contains the name of the subscription.
        /// </value>
        public string DisplayName
        {
            get { return subscription.DisplayName; }
            set { subscription.DisplayName = value; }
        }
        /// <summary>
        /// Gets a value indicating whether <see cref="OpcSubscription"/> have any
        /// pending changes.
        /// </summary>
        /// <value>
        /// A boolean value indicating whether the <see cref="OpcSubscription"/>
        /// has any pending changes.
        /// </value>
        public bool HasPendingChanges => subscription.ChangesPending;
        /// <summary>
        /// Gets the subscription identifier which is unique for the server.
        /// </summary>
        /// <value>
        /// An <see cref="long"/> that contains the unique subscription identifier as
        /// assigned by the server.
        /// </value>
        public long Id => subscription.Id;
        /// <summary>
        /// Gets a value indicating whether the <see cref="OpcSubscription"/> has been created.
        /// </summary>
        /// <value>
        /// A boolean value indicating whether the <see cref="OpcSubscription"/>
        /// has been created.
        /// </value>
        public bool IsCreated => subscription.Created;
        /// <summary>
        /// Gets a value indicating whether the subscription is receiving notifications from
        /// the server.
        /// </summary>
        /// <value>
        /// A boolean value indicating whether the subscription is receiving
        /// notifications from the server.
        /// </value>
        public bool IsPublishing => !subscription.PublishingStopped;
        /// <summary>
        /// Gets or sets the keep alive count of the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// A <see cref="long"/> that contains the keep alive count of
        /// the <see cref="OpcSubscription"/>.
        /// </value>
        public long KeepAliveCount
        {
            get { return subscription.KeepAliveCount; }
            // The value is cast unchecked to uint. A negative value or one above uint.MaxValue
            // wraps around; for example, -1 becomes 4294967295.
            set { subscription.KeepAliveCount = (uint)value; }
        }
        /// <summary>
        /// Gets the last notification received for the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// An <see cref="OpcNotification"/> that represents the last notification received for
        /// the <see cref="OpcSubscription"/>.
        /// </value>
        public OpcNotification LastNotification
        {
            get
            {
                var value = subscription.LastNotification;

                // The wrapper is rebuilt only when the stack's last notification is a different
                // object, so repeated reads return the same OpcNotification instance until a new
                // message arrives. A null message also clears the cached wrapper.
                if (value == null)
                    lastNotification = null;
                else if (ContainerUnwrapper.GetContent<NotificationMessage>(lastNotification) != value)
                    lastNotification = new OpcNotification(value);

                return lastNotification;
            }
        }
        /// <summary>
        /// Gets the date and time formed by the UTC time on the server when the server sent the
        /// last notification for the <see cref="OpcSubscription"/> and the time zone of the server.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> that represents the date and time formed by the UTC time on the
        /// server when the server sent the last notification for the <see cref="OpcSubscription"/>
        /// and the time zone of the server.
        /// </value>
        public DateTime? LastNotificationTime
        {
            get
            {
                var value = subscription.LastNotificationTime;

                // The stack reports DateTime.MinValue when nothing has been received yet; that is
                // surfaced as null instead of a real time.
                if (value == DateTime.MinValue)
                    return null;
                
                return value;
            }
        }

        /// <summary>
        /// Gets or sets the lifetime of subscription (in count of publishing intervals).
        /// </summary>
        /// <value>
        /// An <see cref="long"/> that contains the lifetime of subscription (in count of
        /// publishing intervals).
        /// </value>
        public long LifetimeCount
        {
            get { return subscription.LifetimeCount; }
            // The value is cast unchecked to uint, so values outside 0 to uint.MaxValue wrap.
            set { subscription.LifetimeCount = (uint)value; }
        }
        /// <summary>
        /// Gets or sets the max queue size of the queue in the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// An <see cref="int"/> that contains the max queue size of the queue
        /// in the <see cref="OpcSubscription"/>.
        /// </value>
        public int MaxMessageCount
        {
            get { return subscription.MaxMessageCount; }
            set { subscription.MaxMessageCount = value; }
        }
        /// <summary>
        /// Gets or sets the maximum number of notifications that the client wishes to 
        /// receive in a single publish response.
        /// </summary>
        /// <value>
        /// An <see cref="long"/> that contains the maximum number of notifications that
        /// the client wishes to receive in a single publish response.
        /// </value>
        public long MaxNotificationsPerPublish
        {
            get { return subscription.MaxNotificationsPerPublish; }
            // The value is cast unchecked to uint, so values outside 0 to uint.MaxValue wrap.
            set { subscription.MaxNotificationsPerPublish = (uint)value; }
        }
        /// <summary>
        /// Gets or sets the minimum lifetime for subscription in milliseconds.
        /// </summary>
        /// <value>
        /// An <see cref="long"/> that contains the minimum lifetime for subscription in
        /// milliseconds.
        /// </value>
        public long MinLifetimeInterval
        {
            get { return subscription.MinLifetimeInterval; }
            // The value is cast unchecked to uint, so values outside 0 to uint.MaxValue wrap.
            set { subscription.MinLifetimeInterval = (uint)value; }
        }
        /// <summary>
        /// Gets the checked out monitored items associated with this <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// A <see cref="IEnumerable{T}"/> containing the checked out monitored items with this
        /// <see cref="OpcSubscription"/>.
        /// </value>
        public OpcMonitoredItemReadOnlyCollection MonitoredItems { get; }
        /// <summary>
        /// Gets the notifications received for this <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// A <see cref="IEnumerable{T}"/> containing the notifications received for
        /// this <see cref="OpcSubscription"/>.
        /// </value>
        public IEnumerable<OpcNotification> Notifications
            => subscription.Notifications.Select(t => new OpcNotification(t)).ToArray();
        /// <summary>
        /// Gets or sets the priority of this <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// An <see cref="int"/> that contains the current priority value.
        /// </value>
        public int Priority
        {
            get { return subscription.Priority; }
            // The value is cast to byte, so only 0 to 255 round-trip; for example, 256 is stored
            // as 0 and 300 as 44.
            set { subscription.Priority = (byte)value; }
        }
        /// <summary>
        /// Gets or sets which publishing mode specified for this <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// A boolean value indicating whether publishing is enabled for this
        /// <see cref="OpcSubscription"/>.
        /// </value>
        public bool PublishingIsEnabled
        {
            get { return subscription.PublishingEnabled; }
            set { subscription.PublishingEnabled = value; }
        }
        /// <summary>
        /// Gets or sets the requested publishing interval.
        /// </summary>
        /// <value>
        /// An <see cref="int"/> that contains the requested publishing interval,
        /// in milliseconds.
        /// </value>
        public int PublishingInterval
        {
            get { return subscription.PublishingInterval; }
            set { subscription.PublishingInterval = value; }
        }
        /// <summary>
        /// Gets the date and time formed by the UTC time on the server at which the most recent
        /// publish response was received.
        /// </summary>
        /// <value>
        /// A <see cref="DateTime"/> that represents the date and time formed by the UTC time
        /// on the server at which the most recent publish response was received.
        /// </value>
        public DateTime? PublishTime
        {
            get
            {
                var value = subscription.PublishTime;

                // DateTime.MinValue from the stack means no publish response yet and is mapped to
                // null.
                if (value == DateTime.MinValue)
                    return null;
                
                return value;
            }
        }
        /// <summary>
        /// Gets or sets the callback that is called when this <see cref="OpcSubscription"/>
        /// receives fast data change notifications.
        /// </summary>
        /// <value>
        /// A <see cref="OpcDataChangeReceivedCallback"/> the callback that is called when
        /// this <see cref="OpcSubscription"/> receives fast data change notifications.
        /// </value>
        public OpcDataChangeReceivedCallback ReceivedDataChangeCallback { get; set; }
        /// <summary>
        /// Gets or sets the callback that is called when this <see cref="OpcSubscription"/>
        /// receives fast event notifications.
        /// </summary>
        /// <value>
        /// A <see cref="OpcEventReceivedCallback"/> the callback that is called when
        /// this <see cref="OpcSubscription"/> receives fast event notifications.
        /// </value>
        public OpcEventReceivedCallback ReceivedEventCallback { get; set; }
        /// <summary>
        /// Gets the sequence number of the last notification that has been sent from the
        /// server for the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <value>
        /// An <see cref="long"/> that contains the sequence number of the last notification
        /// that has been sent from the server for this <see cref="OpcSubscription"/>.
        /// </value>
        public long? SequenceNumber
        {
            get
            {
                var value = subscription.SequenceNumber;

                // A sequence number of 0 is treated as none received and is reported as null.
                if (value == 0)
                    return null;

                return value;
            }
        }
        /// <summary>
        /// Gets or sets the tag (handle).
        /// </summary>
        /// <value>
        /// An <see cref="object"/> that represents the attached tag.
        /// </value>
        public object Tag
        {
            get { return subscription.Handle; }
            set { subscription.Handle = value; }
        }
        /// <summary>
        /// Gets or sets the timestamps to return for the notifications from the server.
        /// </summary>
        /// <value>
        /// An <see cref="OpcTimestampsToReturn"/> that contains the timestamps to return
        /// for the notifications from the server.
        /// </value>
        public OpcTimestampsToReturn TimestampsToReturn
        {
            // The two timestamp enums are cast by numeric value, so their members must keep the
            // same numbering.
            get { return (OpcTimestampsToReturn)subscription.TimestampsToReturn; }
            set { subscription.TimestampsToReturn = (TimestampsToReturn)value; }
        }
        /// <summary>
        /// Gets or sets a value indicating whether data change notifications for this
        /// <see cref="OpcSubscription"/> use the monitored item data cache.
        /// </summary>
        /// <value>
        /// A boolean value indicating whether data change notifications for this
        /// <see cref="OpcSubscription"/> use the monitored item data cache.
        /// </value>
        public bool UseMonitoredItemDataCache
        {
            // The public flag is the inverse of the stack's disable flag, so true means the cache
            // is in use.
            get { return !subscription.DisableMonitoredItemCache; }
            set { subscription.DisableMonitoredItemCache = !value; }
        }

        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="item">
        /// A <see cref="OpcMonitoredItem"/> containing the monitored item to add to this
        /// <see cref="OpcSubscription"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">The <paramref name="item"/>
        /// is <c>null</c>.</exception>
        public void AddMonitoredItem(OpcMonitoredItem item)
        {
            ArgumentGuard.ThrowIfNull(item, nameof(item), false);

            lock (monitorLock)
            {
                // An item belongs to at most one subscription at a time. It is detached from its
                // previous owner before it is added here, which also takes that owner's lock
                // inside this one.
                var oldSubscription = item.Subscription;

                if (oldSubscription != null && oldSubscription != this)
                    oldSubscription.RemoveMonitoredItem(item);

                var namespaceResolver = ObjectExtensions.Identity<IOpcNamespaceResolver>(Client);
                // The node id is resolved against the client's namespaces before the stack item is
                // registered, so the stack sees the resolved id.
                item.NodeId = item.NodeId.Resolve(namespaceResolver);

                // The stack item is added even when the client id is already tracked. The wrapper
                // collection is guarded by the Contains check, so adding the same item twice does
                // not duplicate it or reassign its owner.
                subscription.AddItem(ContainerUnwrapper.GetContent<MonitoredItem>(item));

                if (!monitoredItems.Contains(item.ClientID))
                {
                    monitoredItems.Add(item);
                    item.AssignSubscription(this);
                }
            }
        }
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId)
            => AddMonitoredItem(nodeId, OpcAttribute.Value);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="received">
        /// A delegate that specifies the data change receiver.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcDataChangeReceivedEventHandler received)
            => AddMonitoredItem(nodeId, OpcAttribute.Value, received);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="received">
        /// A delegate that specifies the event receiver.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcEventReceivedEventHandler received)
            => AddMonitoredItem(nodeId, OpcAttribute.EventNotifier, received);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="attribute">
        /// A <see cref="OpcAttribute"/> containing the attribute to subscribe the monitored
        /// item to.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcAttribute attribute)
            => AddMonitoredItem(nodeId, attribute, (OpcMonitoringFilter)null);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="attribute">
        /// A <see cref="OpcAttribute"/> containing the attribute to subscribe the monitored
        /// item to.
        /// </param>
        /// <param name="received">
        /// A delegate that specifies the data change receiver.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcAttribute attribute,
            OpcDataChangeReceivedEventHandler received)
            => AddMonitoredItem(nodeId, attribute, (OpcDataChangeFilter)null, received);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="attribute">
        /// A <see cref="OpcAttribute"/> containing the attribute to subscribe the monitored
        /// item to.
        /// </param>
        /// <param name="received">
        /// A delegate that specifies the event receiver.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcAttribute attribute,
            OpcEventReceivedEventHandler received)
            => AddMonitoredItem(nodeId, attribute, (OpcEventFilter)null, received);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="filter">
        /// A <see cref="OpcMonitoringFilter"/> defining the monitored item filter.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcMonitoringFilter filter)
            => AddMonitoredItem(nodeId, OpcAttribute.Value, filter);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="filter">
        /// A <see cref="OpcDataChangeFilter"/> defining the monitored item filter.
        /// </param>
        /// <param name="received">
        /// A delegate that specifies the data change receiver.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcDataChangeFilter filter,
            OpcDataChangeReceivedEventHandler received)
            => AddMonitoredItem(nodeId, OpcAttribute.Value, filter, received);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="filter">
        /// A <see cref="OpcEventFilter"/> defining the monitored item filter.
        /// </param>
        /// <param name="received">
        /// A delegate that specifies the event receiver.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcEventFilter filter,
            OpcEventReceivedEventHandler received)
            => AddMonitoredItem(nodeId, OpcAttribute.EventNotifier, filter, received);
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="attribute">
        /// A <see cref="OpcAttribute"/> containing the attribute to subscribe the monitored
        /// item to.
        /// </param>
        /// <param name="filter">
        /// A <see cref="OpcMonitoringFilter"/> defining the monitored item filter.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcAttribute attribute,
            OpcMonitoringFilter filter)
        {
            ArgumentGuard.ThrowIfNull(nodeId, nameof(nodeId), false);

            var monitoredItem = new OpcMonitoredItem(nodeId, attribute, filter);
            AddMonitoredItem(monitoredItem);

            return monitoredItem;
        }
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="attribute">
        /// A <see cref="OpcAttribute"/> containing the attribute to subscribe the monitored
        /// item to.
        /// </param>
        /// <param name="filter">
        /// A <see cref="OpcDataChangeFilter"/> defining the monitored item filter.
        /// </param>
        /// <param name="received">
        /// A delegate that specifies the data change receiver.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcAttribute attribute,
            OpcDataChangeFilter filter,
            OpcDataChangeReceivedEventHandler received)
        {
            var monitoredItem = AddMonitoredItem(nodeId, attribute, (OpcMonitoringFilter)filter);

            if (received != null)
                monitoredItem.DataChangeReceived += received;

            return monitoredItem;
        }
        /// <summary>
        /// Adds a monitored item to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="nodeId">
        /// A <see cref="OpcNodeId"/> containing the node identifier of the monitored item
        /// to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <param name="attribute">
        /// A <see cref="OpcAttribute"/> containing the attribute to subscribe the monitored
        /// item to.
        /// </param>
        /// <param name="filter">
        /// A <see cref="OpcEventFilter"/> defining the monitored item filter.
        /// </param>
        /// <param name="received">
        /// A delegate that specifies the event receiver.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the newly added monitored item to
        /// this <see cref="OpcSubscription"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">The <paramref name="nodeId"/>
        /// is <c>null</c>.</exception>
        public OpcMonitoredItem AddMonitoredItem(
            OpcNodeId nodeId,
            OpcAttribute attribute,
            OpcEventFilter filter,
            OpcEventReceivedEventHandler received)
        {
            var monitoredItem = AddMonitoredItem(nodeId, attribute, (OpcMonitoringFilter)filter);

            if (received != null)
                monitoredItem.EventReceived += received;

            return monitoredItem;
        }
        /// <summary>
        /// Adds a collection of monitored items to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="items">
        /// A <see cref="IEnumerable{T}"/> of <see cref="OpcMonitoredItem"/> containing
        /// the monitored items to add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">The <paramref name="items"/>
        /// is <c>null</c>.</exception>
        public void AddMonitoredItem(IEnumerable<OpcMonitoredItem> items)
        {
            ArgumentGuard.ThrowIfNull(items, nameof(items), false);

            lock (monitorLock)
            {
                // Items owned by other subscriptions are removed through each owner's remove
                // path. Null entries are skipped here and in every later pass over the
                // sequence.
                foreach (var group in items
                    .Where(t => t != null)
                    .Select(t => new
                    {
                        Item = t,
                        Owner = t.Subscription
                    })
                    .Where(t => t.Owner != null && t.Owner != this)
                    .GroupBy(t => t.Owner)
                    .ToArray())
                    group.Key.RemoveMonitoredItem(group.Select(t => t.Item).ToArray());

                var namespaceResolver = ObjectExtensions.Identity<IOpcNamespaceResolver>(Client);
                
                // The items sequence is enumerated several times, so a lazily generated sequence
                // is re-evaluated on each pass. It must yield the same objects every time for the
                // resolved ids and ownership to line up.
                foreach (var item in items)
                    if (item != null)
                        item.NodeId = item.NodeId.Resolve(namespaceResolver);

                subscription.AddItems(items.Where(t => t != null)
                    .Select(t => ContainerUnwrapper.GetContent<MonitoredItem>(t)));

                foreach (var item in items)
                    if (item != null && !monitoredItems.Contains(item.ClientID))
                    {
                        monitoredItems.Add(item);
                        item.AssignSubscription(this);
                    }
            }
        }
        /// <summary>
        /// Adds a collection of monitored items to the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="items">
        /// A array of <see cref="OpcMonitoredItem"/> containing the monitored items to
        /// add to this <see cref="OpcSubscription"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">The <paramref name="items"/>
        /// is <c>null</c>.</exception>
        public void AddMonitoredItem(params OpcMonitoredItem[] items)
            => AddMonitoredItem((IEnumerable<OpcMonitoredItem>)items);

        /// <summary>
        /// Applies any changes to the <see cref="OpcSubscription"/> to the
        /// <see cref="OpcSubscription"/>.
        /// </summary>
        public void ApplyChanges()
        {
            // Changes can only be sent after the subscription exists on the server; otherwise
            // InvalidOperationException is thrown before any lock is taken.
            WasCreated();

            lock (monitorLock)
            {
                try
                {
                    // Item changes are applied first, and the subscription parameters are modified
                    // afterwards. If the first call fails, the stack exception is wrapped and
                    // Modify is not attempted.
                    subscription.ApplyChanges();
                }
                catch (ServiceResultException ex)
                {
                    throw new OpcException(Client.SystemContext, ex);
                }

                try
                {
                    subscription.Modify();
                }
                catch (ServiceResultException ex)
                {
                    throw new OpcException(Client.SystemContext, ex, ServiceOperation.ModifySubscription);
                }
            }
        }

        /// <summary>
        /// Changes the monitoring mode for all monitored items in the
        /// <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="monitoringMode">
        /// A <see cref="OpcMonitoringMode"/> containing the new monitoring mode to specify.
        /// </param>
        public void ChangeMonitoringMode(OpcMonitoringMode monitoringMode)
            => ChangeMonitoringMode(monitoringMode, (IEnumerable<OpcMonitoredItem>)monitoredItems);
        /// <summary>
        /// Changes the monitoring mode for specified monitored items in the
        /// <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="monitoringMode">A <see cref="OpcMonitoringMode"/> containing the new
        /// monitoring mode to specify.</param>
        /// <param name="items">
        /// A <see cref="IEnumerable{T}"/> containing the monitored items to change the
        /// monitoring mode for.
        /// </param>
        /// <exception cref="ArgumentNullException">The <paramref name="items"/>
        /// is <c>null</c>.</exception>
        public void ChangeMonitoringMode(OpcMonitoringMode monitoringMode, IEnumerable<OpcMonitoredItem> items)
        {
            ArgumentGuard.ThrowIfNull(items, nameof(items), false);

            WasCreated();

            lock (monitorLock)
            {
                // The stack items are captured into an array under the lock, so later changes to
                // the source sequence do not affect the request. Null entries are dropped.
                var content = items
                    .Where(t => t != null)
                    .Select(t => ContainerUnwrapper.GetContent<MonitoredItem>(t))
                    .ToArray();
                
                try
                {
                    subscription.SetMonitoringMode((MonitoringMode)monitoringMode, content);
                }
                catch (ServiceResultException ex)
                {
                    throw new OpcException(Client.SystemContext, ex,
                        ServiceOperation.SetMonitoringMode);
                }
            }
        }
        /// <summary>
        /// Changes the monitoring mode for specified monitored items in the
        /// <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="monitoringMode">A <see cref="OpcMonitoringMode"/> containing the new
        /// monitoring mode to specify.</param>
        /// <param name="items">
        /// A array of <see cref="OpcMonitoredItem"/> containing the monitored items to change
        /// the monitoring mode for.
        /// </param>
        /// <exception cref="ArgumentNullException">The <paramref name="items"/>
        /// is <c>null</c>.</exception>
        public void ChangeMonitoringMode(OpcMonitoringMode monitoringMode, params OpcMonitoredItem[] items)
        {
            // An empty params array, including a call with no items, means every monitored item of
            // this subscription. The IEnumerable overload given an empty sequence does not do
            // this.
            if (items.Length == 0)
                ChangeMonitoringMode(monitoringMode, (IEnumerable<OpcMonitoredItem>)monitoredItems);
            else
                ChangeMonitoringMode(monitoringMode, (IEnumerable<OpcMonitoredItem>)items);
        }

        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        ITransition<Subscription> IStackObjectContainer<Subscription>.ExchangeContent(
            Subscription content)
            => new DelegateTransition<Subscription>(subscription, content, SetContent);

        /// <summary>
        /// Gets the monitored item from the <see cref="OpcSubscription"/> that exposes the
        /// property referenced by the specified data change.
        /// </summary>
        /// <param name="dataChange">
        /// A <see cref="OpcDataChangeDataSetItem"/> containing the data change.
        /// </param>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> containing the monitored item that exposes the
        /// property referenced by the specified data change; or <c>null</c> if monitored
        /// item hasn't been found.
        /// </returns>
        public OpcMonitoredItem GetMonitoredItem(OpcDataChangeDataSetItem dataChange)
        {
            ArgumentGuard.ThrowIfNull(dataChange, nameof(dataChange), false);

            lock (monitorLock)
            {
                // Lookup is by the client id carried in the data change. An unknown id returns
                // null instead of throwing.
                if (monitoredItems.Contains(dataChange.ClientID))
                    return monitoredItems[dataChange.ClientID];

                return null;
            }
        }

        /// <summary>
        /// Removes a monitored item from the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="item">
        /// A <see cref="OpcMonitoredItem"/> containing the monitored item to remove.
        /// </param>
        /// <exception cref="ArgumentNullException">The <paramref name="item"/>
        /// is <c>null</c>.</exception>
        public void RemoveMonitoredItem(OpcMonitoredItem item)
        {
            ArgumentGuard.ThrowIfNull(item, nameof(item), false);

            lock (monitorLock)
            {
                subscription.RemoveItem(ContainerUnwrapper.GetContent<MonitoredItem>(item));

                // Ownership is cleared only if the item was tracked here. The stack-side removal
                // still runs for an untracked item.
                if (monitoredItems.Remove(item.ClientID))
                    item.AssignSubscription(null);
            }
        }
        /// <summary>
        /// Removes a collection of monitored items from the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="items">
        /// A <see cref="IEnumerable{T}"/> containing the monitored items to remove.
        /// </param>
        /// <exception cref="ArgumentNullException">The <paramref name="items"/>
        /// is <c>null</c>.</exception>
        public void RemoveMonitoredItem(IEnumerable<OpcMonitoredItem> items)
        {
            ArgumentGuard.ThrowIfNull(items, nameof(items), false);

            lock (monitorLock)
            {
                subscription.RemoveItems(items.Where(t => t != null)
                    .Select(t => ContainerUnwrapper.GetContent<MonitoredItem>(t)));

                foreach (var item in items)
                    if (item != null && monitoredItems.Remove(item.ClientID))
                        item.AssignSubscription(null);
            }
        }
        /// <summary>
        /// Removes a collection of monitored items from the <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="items">
        /// A array of <see cref="OpcMonitoredItem"/> containing the monitored items to remove.
        /// </param>
        /// <exception cref="ArgumentNullException">The <paramref name="items"/>
        /// is <c>null</c>.</exception>
        public void RemoveMonitoredItem(params OpcMonitoredItem[] items)
            => RemoveMonitoredItem((IEnumerable<OpcMonitoredItem>)items);

        /// <summary>
        /// Starts the publishing mode of this <see cref="OpcSubscription"/>.
        /// </summary>
        public void StartPublishing()
        {
            // Requires an existing server subscription; stack failures are rethrown as
            // OpcException.
            WasCreated();

            try
            {
                subscription.SetPublishingMode(true);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(Client.SystemContext, ex);
            }
        }

        /// <summary>
        /// Stops the publishing mode of this <see cref="OpcSubscription"/>.
        /// </summary>
        public void StopPublishing()
        {
            WasCreated();

            try
            {
                subscription.SetPublishingMode(false);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(Client.SystemContext, ex);
            }
        }

        /// <summary>
        /// Refreshes the alarm conditions of the <see cref="OpcSubscription"/>.
        /// </summary>
        public void RefreshConditions()
        {
            // Requires an existing server subscription, since a condition refresh is a server
            // request.
            WasCreated();

            try
            {
                subscription.ConditionRefresh();
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(Client.SystemContext, ex);
            }
        }

        /// <summary>
        /// Returns a text representation of this <see cref="OpcSubscription"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> containing the text representation of the
        /// <see cref="OpcSubscription"/>.
        /// </returns>
        public override string ToString()
            => $"{(DisplayName ?? "Subscription")}: {(CurrentPublishingIsEnabled ? "Enabled" : "Disabled")}, {CurrentPublishingInterval}ms";

        /// <summary>
        /// Unsubscribes the subscription on the underlying client.
        /// </summary>
        public void Unsubscribe()
        {
            WasCreated();

            var client = Client;

            // Only a subscription still registered with the client is deleted and unregistered; a
            // second call does nothing. Deletion comes first, so if it fails the subscription
            // stays registered.
            if (client.Subscriptions.Contains(this))
            {
                DeleteOnServer();
                client.UnregisterSubscription(this);
            }
        }

        internal void CreateOnServer()
        {
            lock (monitorLock)
            {
                // Creation is skipped when the stack object already exists on the server, so
                // repeated calls are harmless.
                if (!subscription.Created)
                {
                    try
                    {
                        subscription.Create();
                    }
                    catch (ServiceResultException ex)
                    {
                        throw new OpcException(Client.SystemContext, ex,
                            ServiceOperation.CreateSubscription);
                    }
                }
            }
        }

        internal void DeleteOnServer()
        {
            try
            {
                // Items are not deleted here; false is passed to the stack delete call.
                subscription.Delete(false);
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(Client.SystemContext, ex,
                    ServiceOperation.DeleteSubscriptions);
            }
        }

        internal void RouteDataChange(OpcDataChangeReceivedEventArgs e)
        {
            // Subscription listeners see the data change first. It reaches the client only if no
            // listener set Handled.
            OnDataChangeReceived(e);

            if (!e.Handled)
                Client.HandleDataChangeArrived(e);
        }

        internal void RouteEvent(OpcEventReceivedEventArgs e)
        {
            // Event notifications follow the same order as data changes: subscription listeners
            // first, then the client unless Handled was set.
            OnEventReceived(e);

            if (!e.Handled)
                Client.HandleEventArrived(e);
        }

        internal void RouteNotification(OpcNotification notification)
            => OnNotificationReceived(new OpcNotificationReceivedEventArgs(this, notification));

        /// <summary>
        /// Raises the <see cref="Changed"/> event.
        /// </summary>
        /// <param name="e">A <see cref="OpcSubscriptionChangedEventArgs"/> that contains
        /// event data.</param>
        protected virtual void OnChanged(OpcSubscriptionChangedEventArgs e)
            => Changed?.Invoke(this, e);

        /// <summary>
        /// Raises the <see cref="DataChangeReceived"/> event.
        /// </summary>
        /// <param name="e">A <see cref="OpcDataChangeReceivedEventArgs"/> that contains
        /// event data.</param>
        protected virtual void OnDataChangeReceived(OpcDataChangeReceivedEventArgs e)
            => DataChangeReceived?.Invoke(this, e);

        /// <summary>
        /// Raises the <see cref="EventReceived"/> event.
        /// </summary>
        /// <param name="e">A <see cref="OpcEventReceivedEventArgs"/> that contains
        /// event data.</param>
        protected virtual void OnEventReceived(OpcEventReceivedEventArgs e)
            => EventReceived?.Invoke(this, e);

        /// <summary>
        /// Raises the <see cref="IsPublishingChanged"/> event.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains event data.</param>
        protected virtual void OnIsPublishingChanged(EventArgs e)
            => IsPublishingChanged?.Invoke(this, e);

        /// <summary>
        /// Raises the <see cref="NotificationReceived"/> event.
        /// </summary>
        /// <param name="e">A <see cref="OpcNotificationReceivedEventArgs"/> that contains
        /// event data.</param>
        protected virtual void OnNotificationReceived(OpcNotificationReceivedEventArgs e)
            => NotificationReceived?.Invoke(this, e);

        /// <summary>
        /// Binds this wrapper to a stack subscription. It is called by the constructor and by
        /// content exchange, and it is the only place the subscription field is assigned.
        /// </summary>
        private void SetContent(Subscription newValue)
        {
            // Assigning the same stack object again is a no-op; the reference check happens
            // outside the lock, and the lock then guards the detach and attach sequence.
            if (subscription != newValue)
            {
                lock (monitorLock)
                {
                    // The first call from the constructor finds the field null, so detaching from
                    // a previous stack object is skipped only then. Later exchanges must detach
                    // the old object's handlers, callbacks, scheduler and container so it can no
                    // longer raise events or route callbacks into this wrapper.
                    if (subscription != null)
                    {
                        subscription.StateChanged -= HandleStateChanged;
                        subscription.PublishStatusChanged -= HandleStatusChanged;

                        subscription.FastDataChangeCallback = null;
                        subscription.FastEventCallback = null;

                        subscription.Scheduler = null;
                        subscription.SchedulerIsContextSensitive = false;

                        subscription.Container = null;
                    }

                    subscription = newValue;

                    // Unsubscribing before subscribing keeps a handler from being attached twice
                    // when the same stack object is assigned again after an earlier exchange, so
                    // each state or publish status change raises one Changed or
                    // IsPublishingChanged, not two.
                    subscription.StateChanged -= HandleStateChanged;
                    subscription.StateChanged += HandleStateChanged;
                    subscription.PublishStatusChanged -= HandleStatusChanged;
                    subscription.PublishStatusChanged += HandleStatusChanged;

                    subscription.FastDataChangeCallback = HandleDataChangeCallback;
                    subscription.FastEventCallback = HandleEventCallback;

                    // The scheduler is chosen from the stack subscription's synchronization
                    // context. The out flag tells the stack whether that scheduler depends on the
                    // context, and it is stored right after so both values always describe the
                    // same scheduler.
                    subscription.Scheduler = OpcTaskSchedule
                        .QueryScheduler(subscription.SynchronizationContext, out var schedulerIsContextSensitive).Invoke;
                    subscription.SchedulerIsContextSensitive = schedulerIsContextSensitive;

                    // The back reference lets stack-side code find this wrapper from the raw
                    // subscription. It is cleared to null on the old object during an exchange.
                    subscription.Container = this;
                }
            }
        }

        private void WasCreated()
        {
            if (!subscription.Created)
                throw new InvalidOperationException("The subscription has not yet been created.");
        }

        private void HandleStatusChanged(object sender, EventArgs e)
        {
            lock (monitorLock)
            {
                // The comparison and update happen under the lock, so concurrent status changes
                // raise IsPublishingChanged once per real transition.
                var value = IsPublishing;

                if (isPublishing != value)
                {
                    isPublishing = value;
                    OnIsPublishingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The stack's status flags are cast by numeric value, so both enums must keep matching
        /// numbering.
        /// </summary>
        private void HandleStateChanged(Subscription sender, SubscriptionStateChangedEventArgs e)
            => OnChanged(new OpcSubscriptionChangedEventArgs((OpcSubscriptionChanges)e.Status));

        private void HandleDataChangeCallback(Subscription subscription,
            DataChangeNotification notification, IList<string> stringTable)
        {
            // The projection is lazy, so the wrappers are created each time the callback
            // enumerates it. Nothing is built when no callback is set.
            var dataChanges = notification.MonitoredItems
                .Select(t => new OpcDataChangeDataSetItem(t));

            ReceivedDataChangeCallback?.Invoke(dataChanges);
        }

        private void HandleEventCallback(Subscription subscription,
            EventNotificationList notification, IList<string> stringTable)
        {
            // The projection is lazy, like the data change projection, and is only materialized by
            // the callback.
            var events = notification.Events
                .Select(t => new OpcEventDataSetItem(t));

            ReceivedEventCallback?.Invoke(events);
        }
    }
}

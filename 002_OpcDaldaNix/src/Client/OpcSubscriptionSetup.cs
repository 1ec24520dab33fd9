using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides the means to configure an <see cref="OpcSubscription"/>.
    /// </summary>
    public class OpcSubscriptionSetup
    {
        #region Private Fields

        private readonly List<OpcMonitoredItem> monitoredItems;
        private readonly OpcMonitoredItemReadOnlyCollection monitoredItemsReadOnly;

        /// <summary>
        /// These are delegate fields behind settable properties, not events. Assigning a property
        /// replaces every handler already attached, so use += through the property to add one.
        /// </summary>
        private OpcSubscriptionChangedEventHandler changedEventHandlers;
        private OpcDataChangeReceivedEventHandler dataChangeReceivedEventHandlers;
        private OpcEventReceivedEventHandler eventReceivedEventHandlers;
        private OpcNotificationReceivedEventHandler notificationReceivedEventHandlers;

        private string displayName;

        private long keepAliveCount;
        private long lifetimeCount;
        private int maxMessageCount;
        private long maxNotificationsPerPublish;
        private long minLifetimeInterval;

        private int priority;

        private bool publishingIsEnabled;
        private int publishingInterval;

        private OpcDataChangeReceivedCallback receivedDataChangeCallback;
        private OpcEventReceivedCallback receivedEventCallback;

        private OpcTimestampsToReturn timestampsToReturn;
        private bool useMonitoredItemDataCache;

        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscriptionSetup"/> class.
        /// </summary>
        public OpcSubscriptionSetup()
        {
            this.monitoredItems = new List<OpcMonitoredItem>();
            this.monitoredItemsReadOnly = new OpcMonitoredItemReadOnlyCollection(this.monitoredItems);

            // A throwaway stack Subscription is built only to read its defaults, so this setup
            // starts from the same values the stack would use.
            var subscriptionDefaults = new Subscription();

            this.DisplayName = subscriptionDefaults.DisplayName;
            this.KeepAliveCount = subscriptionDefaults.KeepAliveCount;
            this.LifetimeCount = subscriptionDefaults.LifetimeCount;
            this.MaxMessageCount = subscriptionDefaults.MaxMessageCount;
            this.MaxNotificationsPerPublish = subscriptionDefaults.MaxNotificationsPerPublish;
            this.MinLifetimeInterval = subscriptionDefaults.MinLifetimeInterval;
            this.Priority = subscriptionDefaults.Priority;
            this.PublishingInterval = subscriptionDefaults.PublishingInterval;
            // The stack stores the inverse flag (PublishingStopped), so it is negated here.
            this.PublishingIsEnabled = !subscriptionDefaults.PublishingStopped;
            this.MinLifetimeInterval = subscriptionDefaults.MinLifetimeInterval;
            // This cast maps by numeric value, so both timestamp enums must keep the same
            // numbering.
            this.TimestampsToReturn = (OpcTimestampsToReturn)subscriptionDefaults.TimestampsToReturn;
            // The stack stores DisableMonitoredItemCache, the inverse of
            // UseMonitoredItemDataCache.
            this.UseMonitoredItemDataCache = !subscriptionDefaults.DisableMonitoredItemCache;

            // These overrides must run after the copy above, or the stack defaults would overwrite
            // them. Example: KeepAliveCount ends up as 10 whatever the stack default is.
            this.KeepAliveCount = 10L;
            this.LifetimeCount = 100L;
            this.MaxNotificationsPerPublish = 1000L;
            this.PublishingIsEnabled = true;
            this.TimestampsToReturn = OpcTimestampsToReturn.Both;
            this.UseMonitoredItemDataCache = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscriptionSetup"/> class.
        /// </summary>
        /// <param name="monitoredItems">The <see cref="OpcMonitoredItem"/>s to include in the subscription.</param>
        /// <exception cref="ArgumentNullException">monitoredItems is null.</exception>
        public OpcSubscriptionSetup(IEnumerable<OpcMonitoredItem> monitoredItems) : this()
        {
            ArgumentCheck.IsNotNull(monitoredItems, nameof(monitoredItems), false);

            // Null entries are dropped and duplicates removed by Distinct, which keeps the first
            // occurrence and the input order. The list holds no duplicates from the start.
            this.monitoredItems.AddRange(monitoredItems.Where(item => item != null).Distinct());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscriptionSetup"/> class.
        /// </summary>
        /// <param name="monitoredItems">The <see cref="OpcMonitoredItem"/>s to include in the subscription.</param>
        /// <exception cref="ArgumentNullException">monitoredItems is null.</exception>
        public OpcSubscriptionSetup(params OpcMonitoredItem[] monitoredItems) : this(monitoredItems?.AsEnumerable())
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Occurs when the state of the subscription has changed.
        /// </summary>
        public OpcSubscriptionChangedEventHandler Changed
        {
            get => this.changedEventHandlers;
            set => this.changedEventHandlers = value;
        }

        /// <summary>
        /// Occurs when a notification is received from the server about a monitored item value change.
        /// </summary>
        public OpcDataChangeReceivedEventHandler DataChangeReceived
        {
            get => this.dataChangeReceivedEventHandlers;
            set => this.dataChangeReceivedEventHandlers = value;
        }

        /// <summary>
        /// Occurs when a notification is received from the server about a monitored item event.
        /// </summary>
        public OpcEventReceivedEventHandler EventReceived
        {
            get => this.eventReceivedEventHandlers;
            set => this.eventReceivedEventHandlers = value;
        }

        /// <summary>
        /// Occurs before one of the notifications events is raised.
        /// </summary>
        public OpcNotificationReceivedEventHandler NotificationReceived
        {
            get => this.notificationReceivedEventHandlers;
            set => this.notificationReceivedEventHandlers = value;
        }

        /// <summary>
        /// Gets or sets a description for the contents of the subscription.
        /// </summary>
        /// <value>
        /// The description for the contents of the subscription.
        /// </value>
        public string DisplayName
        {
            get => this.displayName;
            set => this.displayName = value;
        }

        /// <summary>
        /// Gets or sets the configured number of publish cycles providing no notifications before requesting publishes be stopped.
        /// </summary>
        /// <value>
        /// The keep alive count.
        /// </value>
        public long KeepAliveCount
        {
            get => this.keepAliveCount;
            set => this.keepAliveCount = value;
        }

        /// <summary>
        /// Gets or sets the configured lifetime in number of publishing cycles for the subscription.
        /// </summary>
        /// <value>
        /// The lifetime count.
        /// </value>
        public long LifetimeCount
        {
            get => this.lifetimeCount;
            set => this.lifetimeCount = value;
        }

        /// <summary>
        /// Gets or sets the maximum number of notification messages that the subscription will preserve 
        /// to allow a republish request to be processed.
        /// </summary>
        /// <value>
        /// The maximum number of notification messages.
        /// </value>
        public int MaxMessageCount
        {
            get => this.maxMessageCount;
            set => this.maxMessageCount = value;
        }

        /// <summary>
        /// Gets or sets the maximum number of notifications that the client wishes to receive in a publish response message.
        /// </summary>
        /// <value>
        /// The maximum notifications per publish.
        /// </value>
        public long MaxNotificationsPerPublish
        {
            get => this.maxNotificationsPerPublish;
            set => this.maxNotificationsPerPublish = value;
        }

        /// <summary>
        /// Gets or sets the duration in milliseconds that the subscription will stay open without a publish request being sent by the Client.
        /// </summary>
        /// <value>
        /// The minimum subscription lifetime in milliseconds.
        /// </value>
        public long MinLifetimeInterval
        {
            get => this.minLifetimeInterval;
            set => this.minLifetimeInterval = value;
        }

        /// <summary>
        /// Gets a <see cref="OpcMonitoredItemReadOnlyCollection"/> of the <see cref="OpcMonitoredItem"/>s included in the subscription.
        /// </summary>
        /// <value>
        /// The monitored items included in the subscription.
        /// </value>
        public OpcMonitoredItemReadOnlyCollection MonitoredItems => this.monitoredItemsReadOnly;

        /// <summary>
        /// Gets or sets the priority assigned to the subscription. 
        /// Subscriptions with a higher priority should receive publish responses before subscriptions with a lower priority. 
        /// Likewise if there is a constraint on the number of notifications per second that the subscription can tolerate 
        /// then the disposition of notifications messages should be made using priority.
        /// </summary>
        /// <value>
        /// The priority.
        /// </value>
        public int Priority
        {
            get => this.priority;
            set => this.priority = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether publishing is enabled.
        /// </summary>
        /// <value>
        /// The publishing state.
        /// </value>
        public bool PublishingIsEnabled
        {
            get => this.publishingIsEnabled;
            set => this.publishingIsEnabled = value;
        }

        /// <summary>
        /// Gets or sets the interval in milliseconds of the subscription's publish cycle.
        /// </summary>
        /// <value>
        /// The publishing interval in milliseconds.
        /// </value>
        public int PublishingInterval
        {
            get => this.publishingInterval;
            set => this.publishingInterval = value;
        }

        /// <summary>
        /// Gets or sets the callback function to invoke when monitored items have changed values.
        /// </summary>
        /// <value>
        /// The callback function.
        /// </value>
        public OpcDataChangeReceivedCallback ReceivedDataChangeCallback
        {
            get => this.receivedDataChangeCallback;
            set => this.receivedDataChangeCallback = value;
        }

        /// <summary>
        /// Gets or sets the callback function to invoke when monitored items have received events.
        /// </summary>
        /// <value>
        /// The callback function.
        /// </value>
        public OpcEventReceivedCallback ReceivedEventCallback
        {
            get => this.receivedEventCallback;
            set => this.receivedEventCallback = value;
        }

        /// <summary>
        /// Gets or sets a value indicating which timestamps to return from a server.
        /// </summary>
        /// <value>
        /// The type of the return timestamp.
        /// </value>
        public OpcTimestampsToReturn TimestampsToReturn
        {
            get => this.timestampsToReturn;
            set => this.timestampsToReturn = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the subscription will use the Client or Server cache if TRUE it uses the Client cache.
        /// </summary>
        /// <value>
        /// A value of <see langword="true"/> means the client view cache; a value of <see langword="false"/> means the server is used.
        /// </value>
        public bool UseMonitoredItemDataCache
        {
            get => this.useMonitoredItemDataCache;
            set => this.useMonitoredItemDataCache = value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// A null item throws, and an item already in the list (by Equals) is ignored. This keeps
        /// the list free of duplicates.
        /// </summary>
        public void AddMonitoredItem(OpcMonitoredItem item)
        {
            ArgumentCheck.IsNotNull(item, nameof(item), false);

            if (!this.monitoredItems.Contains(item))
            {
                this.monitoredItems.Add(item);
            }
        }

        /// <summary>
        /// Overloads without an attribute use Value for data-change monitoring and EventNotifier
        /// for event monitoring.
        /// </summary>
        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId)
        {
            return this.AddMonitoredItem(nodeId, OpcAttribute.Value);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcDataChangeReceivedEventHandler received)
        {
            return this.AddMonitoredItem(nodeId, OpcAttribute.Value, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcEventReceivedEventHandler received)
        {
            return this.AddMonitoredItem(nodeId, OpcAttribute.EventNotifier, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute)
        {
            return this.AddMonitoredItem(nodeId, attribute, (OpcMonitoringFilter)null);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received)
        {
            return this.AddMonitoredItem(nodeId, attribute, (OpcDataChangeFilter)null, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            return this.AddMonitoredItem(nodeId, attribute, (OpcEventFilter)null, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcMonitoringFilter filter)
        {
            return this.AddMonitoredItem(nodeId, OpcAttribute.Value, filter);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received)
        {
            return this.AddMonitoredItem(nodeId, OpcAttribute.Value, filter, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            return this.AddMonitoredItem(nodeId, OpcAttribute.EventNotifier, filter, received);
        }

        /// <summary>
        /// A new item is built on every call. Whether a second call for the same node adds another
        /// entry depends on OpcMonitoredItem equality, because the add goes through the Contains
        /// check. The item returned is always the one just built.
        /// </summary>
        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcMonitoringFilter filter)
        {
            ArgumentCheck.IsNotNull(nodeId, nameof(nodeId), false);

            var monitoredItem = new OpcMonitoredItem(nodeId, attribute, filter);
            this.AddMonitoredItem(monitoredItem);

            return monitoredItem;
        }

        /// <summary>
        /// The handler is attached only after the item is in the list. A null handler leaves the
        /// item without a data-change handler.
        /// </summary>
        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received)
        {
            var item = this.AddMonitoredItem(nodeId, attribute, (OpcMonitoringFilter)filter);

            if (received != null)
            {
                item.DataChangeReceived += received;
            }

            return item;
        }

        /// <summary>
        /// Same as the data-change overload, but the handler goes to EventReceived.
        /// </summary>
        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            var item = this.AddMonitoredItem(nodeId, attribute, (OpcMonitoringFilter)filter);

            if (received != null)
            {
                item.EventReceived += received;
            }

            return item;
        }

        /// <summary>
        /// Unlike the single-item overload, null entries are skipped silently. Duplicates inside
        /// the input also collapse, because Contains checks the list as it grows.
        /// </summary>
        public void AddMonitoredItem(IEnumerable<OpcMonitoredItem> items)
        {
            ArgumentCheck.IsNotNull(items, nameof(items), false);

            foreach (var item in items)
            {
                if (item != null && !this.monitoredItems.Contains(item))
                {
                    this.monitoredItems.Add(item);
                }
            }
        }

        /// <summary>
        /// The ?. passes null on to the enumerable overload, which rejects it through the argument
        /// check.
        /// </summary>
        public void AddMonitoredItem(params OpcMonitoredItem[] items)
        {
            this.AddMonitoredItem(items?.AsEnumerable());
        }

        /// <summary>
        /// Remove drops only the first match and does nothing if the item is absent. One call is
        /// enough because the list never holds duplicates.
        /// </summary>
        public void RemoveMonitoredItem(OpcMonitoredItem item)
        {
            ArgumentCheck.IsNotNull(item, nameof(item), false);
            this.monitoredItems.Remove(item);
        }

        /// <summary>
        /// A null sequence throws, but null entries are skipped. Items not in the list are ignored.
        /// </summary>
        public void RemoveMonitoredItem(IEnumerable<OpcMonitoredItem> items)
        {
            ArgumentCheck.IsNotNull(items, nameof(items), false);

            foreach (var item in items)
            {
                if (item != null)
                {
                    this.monitoredItems.Remove(item);
                }
            }
        }

        public void RemoveMonitoredItem(params OpcMonitoredItem[] items)
        {
            this.RemoveMonitoredItem(items.AsEnumerable());
        }

        public override string ToString()
        {
            // Example: DisplayName "Sub", publishing enabled, interval 1000 gives "[Sub, on,
            // 1000]". A null name prints as "(null)".
            return string.Concat("[", (this.DisplayName ?? "(null)"), ", ", (this.PublishingIsEnabled ? "on" : "off"), ", ", this.PublishingInterval, "]");
        }

        #endregion
    }
}

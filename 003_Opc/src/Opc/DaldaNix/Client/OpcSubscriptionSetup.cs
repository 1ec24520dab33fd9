/*
 * Collects the settings, event handlers and monitored items that describe an OPC UA subscription
 * before it is created. Its defaults start from a fresh stack Subscription, and then several
 * values are replaced with the library's own. Monitored items live in one private list that the
 * MonitoredItems property exposes read-only. The many AddMonitoredItem overloads fill in a default
 * attribute, filter or handler and then call the overload that builds an OpcMonitoredItem and adds
 * it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    public class OpcSubscriptionSetup
    {
        private readonly List<OpcMonitoredItem> monitoredItems;
        /// <summary>
        /// Wraps the same list instance, so items added or removed later show up through
        /// MonitoredItems without building a new wrapper.
        /// </summary>
        private readonly OpcMonitoredItemReadOnlyCollection monitoredItemsAsReadOnly;

        public OpcSubscriptionSetup()
        {
            this.monitoredItems = new List<OpcMonitoredItem>();
            this.monitoredItemsAsReadOnly = new OpcMonitoredItemReadOnlyCollection(monitoredItems);

            // A throwaway Subscription supplies the stack's defaults for every setting that is not
            // replaced below.
            var subscription = new Subscription();

            this.DisplayName = subscription.DisplayName;
            this.KeepAliveCount = subscription.KeepAliveCount;
            this.LifetimeCount = subscription.LifetimeCount;
            this.MaxMessageCount = subscription.MaxMessageCount;
            this.MaxNotificationsPerPublish = subscription.MaxNotificationsPerPublish;
            this.MinLifetimeInterval = subscription.MinLifetimeInterval;
            this.Priority = subscription.Priority;
            this.PublishingInterval = subscription.PublishingInterval;
            this.PublishingIsEnabled = !subscription.PublishingStopped;
            this.MinLifetimeInterval = subscription.MinLifetimeInterval;
            this.TimestampsToReturn = (OpcTimestampsToReturn)subscription.TimestampsToReturn;
            this.UseMonitoredItemDataCache = !subscription.DisableMonitoredItemCache;

            // These assignments replace the values just copied: keep-alive 10, lifetime 100, 1000
            // notifications per publish, publishing on, both timestamps, and the item cache on.
            this.KeepAliveCount = 10;
            this.LifetimeCount = 100;
            this.MaxNotificationsPerPublish = 1000;
            this.PublishingIsEnabled = true;
            this.TimestampsToReturn = OpcTimestampsToReturn.Both;
            this.UseMonitoredItemDataCache = true;
        }

        public OpcSubscriptionSetup(IEnumerable<OpcMonitoredItem> monitoredItems)
            : this()
        {
            Assert.NotNull(monitoredItems, nameof(monitoredItems), false);

            // Null entries are dropped and duplicates are removed by Distinct under the items'
            // equality, so repeats in the input are added once.
            this.monitoredItems.AddRange(monitoredItems
                .Where(item => item != null)
                .Distinct());
        }

        /// <summary>
        /// A null array reaches the enumerable constructor as null and is rejected there by
        /// Assert.NotNull.
        /// </summary>
        public OpcSubscriptionSetup(params OpcMonitoredItem[] monitoredItems)
            : this(monitoredItems?.AsEnumerable())
        {
        }

        public OpcSubscriptionChangedEventHandler Changed { get; set; }

        public OpcDataChangeReceivedEventHandler DataChangeReceived { get; set; }

        public OpcEventReceivedEventHandler EventReceived { get; set; }

        public OpcNotificationFailedEventHandler NotificationFailed { get; set; }

        public OpcNotificationReceivedEventHandler NotificationReceived { get; set; }

        public string DisplayName { get; set; }

        public long KeepAliveCount { get; set; }

        public long LifetimeCount { get; set; }

        public int MaxMessageCount { get; set; }

        public long MaxNotificationsPerPublish { get; set; }

        public long MinLifetimeInterval { get; set; }

        public OpcMonitoredItemReadOnlyCollection MonitoredItems => monitoredItemsAsReadOnly;

        public int Priority { get; set; }

        public bool PublishingIsEnabled { get; set; }

        public int PublishingInterval { get; set; }

        public OpcDataChangeReceivedCallback ReceivedDataChangeCallback { get; set; }

        public OpcEventReceivedCallback ReceivedEventCallback { get; set; }

        public OpcTimestampsToReturn TimestampsToReturn { get; set; }

        public bool UseMonitoredItemDataCache { get; set; }

        public void AddMonitoredItem(OpcMonitoredItem item)
        {
            Assert.NotNull(item, nameof(item), false);

            // Membership uses List.Contains, that is the item's Equals. An equal item already in
            // the list makes this call do nothing.
            if (!monitoredItems.Contains(item))
            {
                monitoredItems.Add(item);
            }
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId)
        {
            return AddMonitoredItem(nodeId, OpcAttribute.Value);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcDataChangeReceivedEventHandler received)
        {
            return AddMonitoredItem(nodeId, OpcAttribute.Value, received);
        }

        /// <summary>
        /// Event handlers default to the EventNotifier attribute, while data-change handlers
        /// default to Value.
        /// </summary>
        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcEventReceivedEventHandler received)
        {
            return AddMonitoredItem(nodeId, OpcAttribute.EventNotifier, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute)
        {
            return AddMonitoredItem(nodeId, attribute, (OpcMonitoringFilter)null);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeReceivedEventHandler received)
        {
            return AddMonitoredItem(nodeId, attribute, null, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcEventReceivedEventHandler received)
        {
            return AddMonitoredItem(nodeId, attribute, null, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcMonitoringFilter filter)
        {
            return AddMonitoredItem(nodeId, OpcAttribute.Value, filter);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received)
        {
            return AddMonitoredItem(nodeId, OpcAttribute.Value, filter, received);
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcEventFilter filter, OpcEventReceivedEventHandler received)
        {
            return AddMonitoredItem(nodeId, OpcAttribute.EventNotifier, filter, received);
        }

        /// <summary>
        /// Every nodeId overload ends here. It always returns the newly built item, even when an
        /// equal item was already listed and the new one was not added.
        /// </summary>
        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcMonitoringFilter filter)
        {
            Assert.NotNull(nodeId, nameof(nodeId), false);

            var item = new OpcMonitoredItem(nodeId, attribute, filter);

            AddMonitoredItem(item);

            return item;
        }

        public OpcMonitoredItem AddMonitoredItem(OpcNodeId nodeId, OpcAttribute attribute, OpcDataChangeFilter filter, OpcDataChangeReceivedEventHandler received)
        {
            var item = AddMonitoredItem(nodeId, attribute, filter);

            // A null handler is allowed and simply leaves the item without a subscriber.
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
        /// Unlike the single-item overload, which passes each item to Assert.NotNull, this overload
        /// silently skips null entries. It also skips items already present, including repeats
        /// within the same input.
        /// </summary>
        public void AddMonitoredItem(IEnumerable<OpcMonitoredItem> items)
        {
            Assert.NotNull(items, nameof(items), false);

            foreach (var item in items)
            {
                if (item != null && !monitoredItems.Contains(item))
                {
                    monitoredItems.Add(item);
                }
            }
        }

        public void AddMonitoredItem(params OpcMonitoredItem[] items)
        {
            AddMonitoredItem(items?.AsEnumerable());
        }

        public void RemoveMonitoredItem(OpcMonitoredItem item)
        {
            Assert.NotNull(item, nameof(item), false);

            // List.Remove drops only the first equal entry. An item that is not listed is ignored.
            monitoredItems.Remove(item);
        }

        public void RemoveMonitoredItem(IEnumerable<OpcMonitoredItem> items)
        {
            Assert.NotNull(items, nameof(items), false);

            foreach (var item in items)
            {
                if (item != null)
                {
                    monitoredItems.Remove(item);
                }
            }
        }

        public void RemoveMonitoredItem(params OpcMonitoredItem[] items)
        {
            // The array goes to the enumerable overload, where a null array reaches
            // Assert.NotNull.
            RemoveMonitoredItem(items.AsEnumerable());
        }

        public override string ToString()
        {
            // A setup with no display name, publishing enabled and a 500 ms interval prints as
            // "Subscription: Enabled, 500ms".
            return string.Format(
                "{0}: {1}, {2}ms",
                this.DisplayName ?? "Subscription",
                this.PublishingIsEnabled ? "Enabled" : "Disabled",
                this.PublishingInterval);
        }
    }
}

using System;
using System.Diagnostics;

namespace Opc.DaldaNix {

    /// <summary>
    /// Represents a collection of notification data items of the same kind.
    /// </summary>
    [DebuggerDisplay("Items = {Items.Count}")]
    public abstract class OpcNotificationDataSet<T> : IOpcNotificationDataSet, IOpcContainer<Opc.Ua.NotificationData> where T : OpcNotificationDataSetItem {
        readonly Opc.Ua.NotificationData content;

        readonly OpcNotificationDataSetItemCollection<T> items;
        readonly OpcNotificationDataSetItemReadOnlyCollection<T> itemsRO;

        readonly OpcNotification notification;

        /// <summary>Initializes a new instance of the <see cref="OpcNotificationDataSet{T}"/> class.</summary>
        /// <param name="content">The native implementation of the notification data set.</param>
        /// <param name="notification">A reference to the data set owner.</param>
        protected OpcNotificationDataSet(Opc.Ua.NotificationData content, OpcNotification notification) {
            // Both arguments are required; Notification and the explicit Content accessors return
            // these fields without any check.
            Guard.ThrowIfNullDeep(content, nameof(content), false);
            Guard.ThrowIfNullDeep(notification, nameof(notification), false);

            this.content = content;
            this.notification = notification;

            this.items = new OpcNotificationDataSetItemCollection<T>();
            // The read-only view shares the list, so items added by LoadItems appear through
            // Items.
            this.itemsRO = new OpcNotificationDataSetItemReadOnlyCollection<T>(this.items);
        }

        Object IOpcContainer.Content => this.content;
        Opc.Ua.NotificationData IOpcContainer<Opc.Ua.NotificationData>.Content => this.content;


        /// <summary>Gets a collection of data set items being related to this data set.</summary>
        public OpcNotificationDataSetItemReadOnlyCollection<T> Items {
            get {
                // Loading is lazy and happens on first access. While the list stays empty,
                // LoadItems is called again on every read, so an override must tolerate repeated
                // calls on an empty list.
                if (this.items.Count == 0)
                    LoadItems(this.items);

                return this.itemsRO;
            }
        }

        /// <summary>Gets an instance of the application notification which is the owner of this data set.</summary>
        public OpcNotification Notification =>
            this.notification;


        /// <summary>Loads a collection of data set items being related to this data set.</summary>
        /// <param name="items">The collection that holds data set items.</param>
        protected virtual void LoadItems(OpcNotificationDataSetItemCollection<T> items) {
        }
    }
}

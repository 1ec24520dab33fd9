using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the base notification data container.
    /// </summary>
    [DebuggerDisplay("Items = {Items.Count}")]
    public abstract class OpcNotificationDataSet<T> : IOpcNotificationDataSet, IOpcContainer<NotificationData>
        where T : OpcNotificationDataSetItem
    {
        private NotificationData content;
        private OpcNotificationDataSetItemCollection<T> items;
        private OpcNotificationDataSetItemReadOnlyCollection<T> itemsReadOnly;
        private OpcNotification notification;


        /// <summary>
        /// Initializes a new instance of <see cref="OpcNotificationDataSet{T}"/>
        /// with the specified data objects.
        /// </summary>
        /// <param name="content">
        /// The encoded data.
        /// </param>
        /// <param name="notification">
        /// The notification object that contains this instance.
        /// </param>
        protected OpcNotificationDataSet(NotificationData content, OpcNotification notification)
        {
            // Both the encoded data and the owning notification are required, so Notification is
            // never null on a data set.
            ArgumentGuard.InParameter(content, nameof(content), false);
            ArgumentGuard.InParameter(notification, nameof(notification), false);

            this.content = content;
            this.notification = notification;
            this.items = new OpcNotificationDataSetItemCollection<T>();
            this.itemsReadOnly = new OpcNotificationDataSetItemReadOnlyCollection<T>(items);
        }


        object IOpcContainer.Content => this.content;
        NotificationData IOpcContainer<NotificationData>.Content => this.content;

        /// <summary>
        /// Gets the collection of the data set items contained in this instance.
        /// </summary>
        public OpcNotificationDataSetItemReadOnlyCollection<T> Items
        {
            get
            {
                // Items are loaded lazily on the first read. If LoadItems adds nothing, as in the
                // default empty override, every later read calls it again, so an override must
                // tolerate repeated calls on an empty collection.
                if (this.items.Count == 0)
                {
                    this.LoadItems(this.items);
                }

                return this.itemsReadOnly;
            }
        }

        /// <summary>
        /// Gets the notification object that contains this instance.
        /// </summary>
        public OpcNotification Notification => this.notification;


        /// <summary>
        /// When overridden, loads the data set items from the encoded notification data object.
        /// </summary>
        /// <param name="items">
        /// The collection for storing the resulting data set items.
        /// </param>
        protected virtual void LoadItems(OpcNotificationDataSetItemCollection<T> items)
        {
        }
    }
}

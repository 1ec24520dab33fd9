using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an <see cref="Opc.Ua"/> <see cref="NotificationMessage"/> object.
    /// </summary>
    [DebuggerDisplay("#{SequenceNumber}, PublishTime = {PublishTime}")]
    public class OpcNotification : IOpcContainer<NotificationMessage>
    {
        private NotificationMessage content;
        private OpcNotificationDataSetCollection items;
        private OpcNotificationDataSetReadOnlyCollection itemsReadOnly;


        /// <summary>
        /// A notification always wraps one server NotificationMessage. Its data sets are built
        /// lazily on the first read of Data, not in this constructor.
        /// </summary>
        internal OpcNotification(NotificationMessage content)
        {
            ArgumentGuard.InParameter(content, nameof(content), false);

            this.content = content;
            this.items = new OpcNotificationDataSetCollection();
            // The read-only view wraps the same list, so items that LoadItems adds later show up
            // through it without building a new wrapper.
            this.itemsReadOnly = new OpcNotificationDataSetReadOnlyCollection(items);
        }


        NotificationMessage IOpcContainer<NotificationMessage>.Content => this.content;
        object IOpcContainer.Content => this.content;


        /// <summary>
        /// Gets the collection of the notification data sets contained in this instance.
        /// </summary>
        public OpcNotificationDataSetReadOnlyCollection Data
        {
            get
            {
                // Loading happens only while the list is empty. If the message carries no
                // data-change or event bodies, the list stays empty and every read of Data scans
                // the message again, which is harmless but repeats the work.
                if (this.items.Count == 0)
                {
                    this.LoadItems();
                }

                return this.itemsReadOnly;
            }
        }

        /// <summary>
        /// Gets the publish time information for this notification.
        /// </summary>
        /// <remarks>
        /// Publish time provides the time stamp at which the server placed this notification message into
        /// the message queue. If <see cref="PublishTime"/> is <see langword="null"/>,
        /// the publish time is unspecified. This might be the result of the server not
        /// having access to high accuracy timer that has been synchronized to a recent time.
        /// </remarks>
        public DateTime? PublishTime
        {
            get
            {
                var time = this.content.PublishTime;

                // DateTime.MinValue counts as "not set", so callers see null in place of a fake
                // timestamp.
                if (time == DateTime.MinValue)
                {
                    return null;
                }

                return time;
            }
        }

        /// <summary>
        /// Gets the sequence number of the associated notification message sent
        /// by the server-side subscription.
        /// </summary>
        /// <remarks>
        /// The sequence number enables clients to detect a gap in messages received
        /// from a server-side subscription. To put this into perspective, a subscription on a
        /// server sends messages continuously without any notion of messages being
        /// acknowledged by the client of that subscription. If a client discovers a gap in
        /// the sequence, functions such as republishing messages can be employed to
        /// recover those messages. A reliable way to restore missing event or
        /// data messages is to re-synchronize all lagging monitored items of a
        /// subscription. This is achieved by using methods such as <see cref="OpcSession.ResetMonitoredItems(OpcMonitoredItemCollection)"/>
        /// or <see cref="OpcClient.ResetMonitoredItems(OpcMonitoredItemCollection)"/> and
        /// specifying the monitored items using the <see cref="OpcMonitoredItemCollection"/>
        /// type.
        /// </remarks>
        public long SequenceNumber => this.content.SequenceNumber;

        /// <summary>
        /// Returns a collection of the data change data set items contained in this instance.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> of <see cref="OpcDataChangeDataSetItem"/> objects,
        /// which is used to enumerate the items.
        /// </returns>
        public IEnumerable<OpcDataChangeDataSetItem> GetDataChanges() =>
            this.Data.OfType<OpcDataChangeDataSet>().SelectMany(set => set.Items);

        /// <summary>
        /// Returns a collection of the event data set items contained in this instance.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> of <see cref="OpcEventDataSetItem"/> objects,
        /// which is used to enumerate the items.
        /// </returns>
        public IEnumerable<OpcEventDataSetItem> GetEvents() =>
            this.Data.OfType<OpcEventDataSet>().SelectMany(set => set.Items);


        /// <summary>
        /// Only DataChangeNotification and EventNotificationList bodies become data sets. Any other
        /// body type, or a null body, is skipped without an error, and the sets keep the order of
        /// the message.
        /// </summary>
        private void LoadItems()
        {
            var notificationDataObjects = this.content.NotificationData;

            foreach (var notificationDataObject in notificationDataObjects)
            {
                var contentObject = notificationDataObject.Body;

                if (contentObject is DataChangeNotification data)
                {
                    this.items.Add(new OpcDataChangeDataSet(data, this));
                }
                else if (contentObject is EventNotificationList eventList)
                {
                    this.items.Add(new OpcEventDataSet(eventList, this));
                }
            }
        }
    }
}

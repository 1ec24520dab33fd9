using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents an application notification that contains a collection of data change and event data sets.
    /// </summary>
    [DebuggerDisplay("#{SequenceNumber}, PublishTime = {PublishTime}")]
    public class OpcNotification : IOpcContainer<Opc.Ua.NotificationMessage> {
        readonly Opc.Ua.NotificationMessage content;

        readonly OpcNotificationDataSetCollection items;
        readonly OpcNotificationDataSetReadOnlyCollection itemsRO;

        /// <summary>Initializes a new instance of the <see cref="OpcNotification"/> class.</summary>
        internal OpcNotification(Opc.Ua.NotificationMessage content) {
            // The wrapped message is read by every property, so a null is rejected here rather
            // than failing later.
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.content = content;
            this.items = new OpcNotificationDataSetCollection();
            // The read-only view wraps the live list, so the items added later by LoadItems show
            // up in it without building a new wrapper.
            this.itemsRO = new OpcNotificationDataSetReadOnlyCollection(items);
        }

        Opc.Ua.NotificationMessage IOpcContainer<Opc.Ua.NotificationMessage>.Content => this.content;
        Object IOpcContainer.Content => this.content;


        /// <summary>Gets a collection of data sets related to this application notification.</summary>
        public OpcNotificationDataSetReadOnlyCollection Data {
            get {
                // Data sets are built lazily on first access. A message with no data change or
                // event bodies stays empty and is scanned again on every read, which adds nothing.
                if (this.items.Count == 0)
                    LoadItems();

                return this.itemsRO;
            }
        }

        /// <summary>Gets the time at which the application notification was published.</summary>
        public DateTime? PublishTime {
            get {
                var publishTime = this.content.PublishTime;
                // An unset publish time shows up as DateTime.MinValue and is reported as null
                // instead.
                return publishTime == DateTime.MinValue
                    ? (DateTime?)null
                    : (DateTime?)publishTime;
            }
        }
        
        /// <summary>Gets the sequence number of this application notification.</summary>
        public Int64 SequenceNumber => 
            this.content.SequenceNumber;


        /// <summary>Returns a collection of data change items contained in this application notifications.</summary>
        public IEnumerable<OpcDataChangeDataSetItem> GetDataChanges() =>
            Data.OfType<OpcDataChangeDataSet>().SelectMany(x => x.Items);

        /// <summary>Returns a collection of events contained in this application notifications.</summary>
        public IEnumerable<OpcEventDataSetItem> GetEvents() =>
            Data.OfType<OpcEventDataSet>().SelectMany(x => x.Items);


        void LoadItems() {
            foreach (var items in this.content.NotificationData) {
                // Any body that is neither a data change nor an event list is skipped, so Data can
                // hold fewer sets than NotificationData.
                var content = items.Body;

                if (content is Opc.Ua.DataChangeNotification dataChange) {
                    this.items.Add(
                        new OpcDataChangeDataSet(dataChange, this));
                }
                else if (content is Opc.Ua.EventNotificationList eventList) {
                    this.items.Add(
                        new OpcEventDataSet(eventList, this));
                }
            }
        }
    }
}

/*
 * Presents one DataChangeNotification as a data set of items. The notification is passed to the
 * base class and also kept here, and LoadItems adds one item for each entry in its MonitoredItems.
 * Each item shares this set's Notification.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Describes a set of data change notifications.
    /// </summary>
    [DebuggerDisplay("Changes = {Items.Count}")]
    public class OpcDataChangeDataSet : OpcNotificationDataSet<OpcDataChangeDataSetItem>, IOpcContainer<DataChangeNotification>
    {
        /// <summary>
        /// Kept alongside the base copy so that LoadItems and the explicit interface property can
        /// read the typed notification.
        /// </summary>
        private readonly DataChangeNotification content;

        internal OpcDataChangeDataSet(
            DataChangeNotification content,
            OpcNotification notification)
            : base(content, notification)
        {
            this.content = content;
        }

        /// <summary>
        /// Initializes the collection of <see cref="OpcDataChangeDataSetItem"/>.
        /// </summary>
        /// <param name="items">The collection of <see cref="OpcDataChangeDataSetItem"/>.</param>
        protected override void LoadItems(OpcNotificationDataSetItemCollection<OpcDataChangeDataSetItem> items)
        {
            // Read once before the loop, so every item receives the same notification reference.
            var notification = this.Notification;

            foreach (var content in this.content.MonitoredItems)
            {
                // Items are added in the same order as MonitoredItems; an empty list leaves the
                // collection empty.
                items.Add(new OpcDataChangeDataSetItem(content, notification));
            }
        }

        DataChangeNotification IOpcContainer<DataChangeNotification>.Content => this.content;
    }
}

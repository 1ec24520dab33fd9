/*
 * Wraps an EventNotificationList as a notification data set with one OpcEventDataSetItem per event
 * field list, and keeps the raw list reachable through the explicit IOpcContainer content.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Events = {Items.Count}")]
    public class OpcEventDataSet : OpcNotificationDataSet<OpcEventDataSetItem>, IOpcContainer<EventNotificationList>
    {
        private readonly EventNotificationList _content;

        internal OpcEventDataSet(EventNotificationList content, OpcNotification notification)
            : base(content, notification)
        {
            _content = content;
        }

        EventNotificationList IOpcContainer<EventNotificationList>.Content
            => _content;

        protected override void LoadItems(
            OpcNotificationDataSetItemCollection<OpcEventDataSetItem> items)
        {
            OpcNotification notification = Notification;

            // Every item gets the same notification, which is read once before the loop.
            foreach (EventFieldList itemContent in _content.Events)
            {
                items.Add(new OpcEventDataSetItem(itemContent, notification));
            }
        }
    }
}

/*
 * Wraps a stack event notification list as a data set and turns each event field list into an
 * OpcEventDataSetItem.
 */
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>Provides data changes collected in a data set.</summary>
    [DebuggerDisplay("Events = {Items.Count}")]
    public class OpcEventDataSet : OpcNotificationDataSet<OpcEventDataSetItem>, IOpcContainer<Opc.Ua.EventNotificationList>
    {
        private readonly Opc.Ua.EventNotificationList content;

        internal OpcEventDataSet(Opc.Ua.EventNotificationList content, OpcNotification container) : base(content, container)
        {
            this.content = content;
        }

        Opc.Ua.EventNotificationList IOpcContainer<Opc.Ua.EventNotificationList>.Content => content;

        protected override void LoadItems(OpcNotificationDataSetItemCollection<OpcEventDataSetItem> items)
        {
            var notification = Notification;
            // An empty Events list yields no items.
            var collection2 = content.Events;
            foreach (var item in collection2)
            {
                // Every item gets this data set's notification; an item only builds its own
                // fallback notification from its field list message when this one is null.
                items.Add(new OpcEventDataSetItem(item, notification));
            }
        }
    }
}

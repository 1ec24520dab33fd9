/*
 * Wraps a DataChangeNotification as a data set with one item per entry in its MonitoredItems. The
 * raw notification stays reachable only through the explicit IOpcContainer interface.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("Changes = {Items.Count}")]
    public class OpcDataChangeDataSet
        : OpcNotificationDataSet<OpcDataChangeDataSetItem>,
          IOpcContainer<DataChangeNotification>
    {
        private readonly DataChangeNotification m_content;

        internal OpcDataChangeDataSet(DataChangeNotification content, OpcNotification notification)
            : base(content, notification)
        {
            this.m_content = content;
        }

        DataChangeNotification IOpcContainer<DataChangeNotification>.Content
        {
            get { return this.m_content; }
        }

        /// <summary>
        /// Fills the collection the base passes in, in MonitoredItems order. Each item receives the
        /// same notification object, which is read once before the loop.
        /// </summary>
        protected override void LoadItems(OpcNotificationDataSetItemCollection<OpcDataChangeDataSetItem> items)
        {
            var notification = this.Notification;

            foreach (var item in this.m_content.MonitoredItems)
            {
                items.Add(new OpcDataChangeDataSetItem(item, notification));
            }
        }
    }
}

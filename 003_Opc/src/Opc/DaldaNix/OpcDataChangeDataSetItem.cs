/*
 * Wraps one MonitoredItemNotification from a data change and exposes its client handle, its owning
 * notification and its value as an OpcValue. Both the notification and the value are built lazily
 * on first read and then cached, so later reads return the same objects.
 */
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("{Notification.PublishTime}, Value = {Value}")]
    public class OpcDataChangeDataSetItem
        : OpcNotificationDataSetItem,
          IOpcContainer<MonitoredItemNotification>
    {
        private readonly MonitoredItemNotification m_content;

        private OpcValue m_value;

        internal OpcDataChangeDataSetItem(MonitoredItemNotification content)
            : base(content)
        {
            this.m_content = content;
        }

        internal OpcDataChangeDataSetItem(MonitoredItemNotification content, OpcNotification notification)
            : base(content, notification)
        {
            this.m_content = content;
        }

        public long ClientID
        {
            get { return this.m_content.ClientHandle; }
        }

        MonitoredItemNotification IOpcContainer<MonitoredItemNotification>.Content
        {
            get { return this.m_content; }
        }

        public override OpcNotification Notification
        {
            get
            {
                // An item built without a notification makes one from the raw item's Message on
                // first read. It stores that in the base, so later reads reuse it instead of
                // building another.
                var value = base.Notification;

                if (value == null)
                {
                    value = new OpcNotification(this.m_content.Message);
                    base.Notification = value;
                }

                return value;
            }
        }

        public OpcValue Value
        {
            get
            {
                // The OpcValue wrapper is built once on first access and reused after that.
                if (this.m_value == null)
                {
                    this.m_value = new OpcValue(this.m_content.Value);
                }

                return this.m_value;
            }
        }
    }
}

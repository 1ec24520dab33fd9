/*
 * Wraps one MonitoredItemNotification and exposes its client handle, notification and value.
 * Notification and Value are built only when first read. When the base class holds no
 * notification, as after the single-argument constructor, the getter builds one from the content's
 * Message and hands it to the base setter. Value wraps the raw value in an OpcValue once and
 * returns that cached wrapper afterwards.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Describes the content of a publication from a subscription.
    /// </summary>
    [DebuggerDisplay("{Notification.PublishTime}, Value = {Value}")]
    public class OpcDataChangeDataSetItem : OpcNotificationDataSetItem, IOpcContainer<MonitoredItemNotification>
    {
        private readonly MonitoredItemNotification content;
        /// <summary>
        /// Stays null until Value is first read.
        /// </summary>
        private OpcValue value;

        /// <summary>
        /// Used when no notification is at hand, so the Notification getter must derive one from
        /// content.
        /// </summary>
        internal OpcDataChangeDataSetItem(MonitoredItemNotification content)
            : base(content)
        {
            this.content = content;
        }

        internal OpcDataChangeDataSetItem(MonitoredItemNotification content, OpcNotification notification)
            : base(content, notification)
        {
            this.content = content;
        }

        /// <summary>
        /// The encapsulated monitored modelItem identifier.
        /// </summary>
        public long ClientID => this.content.ClientHandle;

        /// <summary>
        /// The notification content.
        /// </summary>
        public override OpcNotification Notification
        {
            get
            {
                var notification = base.Notification;
                // A notification passed to the second constructor takes this branch's place and is
                // returned unchanged.
                if (notification is null)
                {
                    notification = new OpcNotification(this.content.Message);

                    base.Notification = notification;
                }

                return notification;
            }
        }

        /// <summary>
        /// The data value reported by the monitored item.
        /// </summary>
        public OpcValue Value
        {
            get
            {
                if (this.value is null)
                {
                    // The wrapper is created only once, so later reads return the same instance.
                    this.value = new OpcValue(this.content.Value);
                }

                return this.value;
            }
        }

        MonitoredItemNotification IOpcContainer<MonitoredItemNotification>.Content => this.content;
    }
}

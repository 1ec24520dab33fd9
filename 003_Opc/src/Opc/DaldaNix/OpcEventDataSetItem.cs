using System;
using System.Diagnostics;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>Represents the arguments used to raise an event when a monitored OPC UA event node changes.</summary>
    [DebuggerDisplay("{Notification.PublishTime}, Fields = {Fields.Count}")]
    public class OpcEventDataSetItem : OpcNotificationDataSetItem, IOpcContainer<EventFieldList>
    {
        private readonly EventFieldList content;

        /// <summary>
        /// Created without a container; Notification then builds one on first access.
        /// </summary>
        internal OpcEventDataSetItem(EventFieldList content) : base(content)
        {
            this.content = content;
        }

        internal OpcEventDataSetItem(EventFieldList content, OpcNotification container) : base(content, container)
        {
            this.content = content;
        }

        /// <summary>Gets the client ID based on the values supplied for the subscription by the subscriber.</summary>
        /// <value>The client ID of the <see cref="OpcEventDataSetItem"/>.</value>
        public long ClientID => content.ClientHandle;

        EventFieldList IOpcContainer<EventFieldList>.Content => content;

        /// <summary>Gets the event fields based on the selection and order described by an <c>OpcEventNodeView</c>.</summary>
        /// <value>The event fields based on the selection and order described by an <c>OpcEventNodeView</c>.</value>
        [CLSCompliant(false)]
        public VariantCollection Fields => content.EventFields;

        public override OpcNotification Notification
        {
            get
            {
                var notification = base.Notification;
                if (notification == null)
                {
                    // If the event data set item does not have an explicit notification instance, then a notification is
                    // created from the message of the event field list as fallback to ensure that the notification isn't a null reference.
                    notification = new OpcNotification(content.Message);
                    // Cached so repeated reads return the same notification instance.
                    base.Notification = notification;
                }
                return notification;
            }
        }
    }
}

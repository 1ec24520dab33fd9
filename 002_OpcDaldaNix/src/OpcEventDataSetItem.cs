using Opc.Ua;

namespace Opc.DaldaNix
{
    using System.Diagnostics;

    /// <summary>
    /// Represents an event as it was sent for a specific monitored item.
    /// </summary>
    [DebuggerDisplay("{Notification.PublishTime}, Fields = {Fields.Count}")]
    public class OpcEventDataSetItem : OpcNotificationDataSetItem, IOpcContainer<EventFieldList>
    {
        /// <summary>
        /// Same object as the base content; kept typed so the field list and client handle can be
        /// read without casting.
        /// </summary>
        EventFieldList m_fields;

        internal OpcEventDataSetItem(EventFieldList content)
            : base(content)
        {
            m_fields = content;
        }

        internal OpcEventDataSetItem(EventFieldList content, OpcNotification notification)
            : base(content, notification)
        {
            m_fields = content;
        }

        /// <summary>
        /// Gets the client monitored item handle.
        /// </summary>
        public long ClientID
            => m_fields.ClientHandle;

        EventFieldList IOpcContainer<EventFieldList>.Content
            => m_fields;

        /// <summary>
        /// Gets the fields as they have been selected in the event filter.
        /// </summary>
        [System.CLSCompliant(false)]
        public VariantCollection Fields
            => m_fields.EventFields;

        /// <summary>
        /// Gets the properties of the containing notification.
        /// </summary>
        public override OpcNotification Notification
        {
            // The notification is created lazily from the field list's own message the first time
            // it is requested when none was passed in, then stored in the base so later calls
            // return the same instance.
            get
            {
                var notification = base.Notification;

                if (notification == null)
                {
                    // m_fields.Message is the enclosing notification message, so events from one
                    // publish share its publish time and sequence data.
                    notification = new OpcNotification(m_fields.Message);
                    base.Notification = notification;
                }

                return notification;
            }
        }
    }
}

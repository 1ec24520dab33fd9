using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an abstract base class for a notification data item.
    /// </summary>
    public abstract class OpcNotificationDataSetItem : IOpcContainer
    {
        private IEncodeable content;
        private OpcNotification notification;

        /// <summary>
        /// Initializes a new instance of <see cref="OpcNotificationDataSetItem"/>.
        /// </summary>
        /// <param name="content">
        /// The encoded object to retrieve.
        /// </param>
        [CLSCompliant(false)]
        protected OpcNotificationDataSetItem(IEncodeable content)
        {
            // Content is required, while the notification is not. A derived class may use this
            // overload and assign Notification later through the protected setter.
            ArgumentGuard.InParameter(content, nameof(content), false);

            this.content = content;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcNotificationDataSetItem"/>.
        /// </summary>
        /// <param name="content">
        /// The encoded object to retrieve.
        /// </param>
        /// <param name="notification">
        /// The notification object that contains this instance.
        /// </param>
        [CLSCompliant(false)]
        protected OpcNotificationDataSetItem(IEncodeable content, OpcNotification notification) :
            this(content)
        {
            // When this overload is used the owning notification must be non-null, unlike the
            // single-argument constructor.
            ArgumentGuard.InParameter(notification, nameof(notification), false);

            this.notification = notification;
        }


        object IOpcContainer.Content => this.content;

        /// <summary>
        /// Gets the notification object that contains this instance.
        /// </summary>
        public virtual OpcNotification Notification
        {
            get { return this.notification; }
            protected set { this.notification = value; }
        }
    }
}

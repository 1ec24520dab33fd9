using System;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a base notification data set item.
    /// </summary>
    public abstract class OpcNotificationDataSetItem : IOpcContainer {
        Opc.Ua.IEncodeable content;
        OpcNotification notification;

        /// <summary>Initializes a new instance of the <see cref="OpcNotificationDataSetItem"/> class.</summary>
        [SuppressMessage("Maintainability", "CA1062:Validate arguments of public methods", Justification = "Argument validation is performed.")]
        [CLSCompliant(false)]
        protected OpcNotificationDataSetItem(Opc.Ua.IEncodeable content) {
            // The content is required in both constructor paths; the two-argument constructor
            // chains here first, so a null content is rejected before the notification is checked.
            Guard.ThrowIfNullDeep(content, nameof(content), false);
            this.content = content;
        }

        /// <summary>Initializes a new instance of the <see cref="OpcNotificationDataSetItem"/> class.</summary>
        [SuppressMessage("Maintainability", "CA1062:Validate arguments of public methods", Justification = "Argument validation is performed by the 'OpcNotificationDataSetItem(Opc.Ua.IEncodeable)' base constructor.")]
        [CLSCompliant(false)]
        protected OpcNotificationDataSetItem(Opc.Ua.IEncodeable content, OpcNotification notification) : this(content) {
            Guard.ThrowIfNullDeep(notification, nameof(notification), false);
            this.notification = notification;
        }


        Object IOpcContainer.Content => this.content;

        /// <summary>Gets the instance of the notification or <c>null</c> if the instance does not exist.</summary>
        public virtual OpcNotification Notification {
            get => this.notification;
            // The setter is protected so that derived items can attach their owner after
            // construction through the one-argument constructor.
            protected set => this.notification = value;
        }
    }
}

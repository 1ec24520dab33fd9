using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides data for events that are raised when a notification for an underlying
    /// sample item is received.
    /// </summary>
    public class OpcNotificationReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are set only in the constructor and are never null after it.
        /// </summary>
        private OpcNotification _notification;
        private OpcSubscription _subscription;

        /// <summary>
        /// Initializes an instance of the <see cref="OpcNotificationReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="subscription">The subscription instance.</param>
        /// <param name="notification">The notification value.</param>
        public OpcNotificationReceivedEventArgs(OpcSubscription subscription, OpcNotification notification)
        {
            // Both arguments are required, so handlers can use Notification and Subscription
            // without null checks.
            ArgumentGuard.ThrowIfNullDeep(subscription, nameof(subscription), false);
            ArgumentGuard.ThrowIfNullDeep(notification, nameof(notification), false);

            _subscription = subscription;
            _notification = notification;
        }

        /// <summary>
        /// Gets the notification information.
        /// </summary>
        /// <returns>
        /// The notification.
        /// </returns>
        public OpcNotification Notification
            => _notification;

        /// <summary>
        /// Gets the subscription information.
        /// </summary>
        /// <returns>
        /// The subscription.
        /// </returns>
        public OpcSubscription Subscription
            => _subscription;
    }
}

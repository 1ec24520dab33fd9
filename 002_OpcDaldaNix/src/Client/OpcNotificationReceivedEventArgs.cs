using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Provides information about an receiving notification received event.
    /// </summary>
    public class OpcNotificationReceivedEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// Set only in the constructor, where nulls are rejected, so both properties are never
        /// null.
        /// </summary>
        private OpcNotification _notification;
        private OpcSubscription _subscription;

        #endregion

        #region Construction

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcNotificationReceivedEventArgs" />
        ///     class using the specified subscription and object.
        /// </summary>
        /// <param name="subscription">
        ///     The <see cref="OpcSubscription" /> containing the notification.
        /// </param>
        /// <param name="notification">
        ///     The received <see cref="OpcNotification" />.
        /// </param>
        public OpcNotificationReceivedEventArgs(
            OpcSubscription subscription,
            OpcNotification notification)
        {
            // Handlers can rely on both arguments being present.
            ArgumentGuard.ArgumentNotNull(subscription, nameof(subscription));
            ArgumentGuard.ArgumentNotNull(notification, nameof(notification));

            _subscription = subscription;
            _notification = notification;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the received <see cref="OpcNotification" /> instance.
        /// </summary>
        public OpcNotification Notification => _notification;

        /// <summary>
        ///     Gets the <see cref="OpcSubscription" /> containing the notification.
        /// </summary>
        public OpcSubscription Subscription => _subscription;

        #endregion
    }
}

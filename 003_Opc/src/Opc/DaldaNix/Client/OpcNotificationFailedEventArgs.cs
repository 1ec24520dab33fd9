using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides data for the <see cref="OpcSubscription.NotificationFailed"/> event.
    /// </summary>
    /// <remarks>
    /// Instances of this class contain all relevant event data that results
    /// from a failed notification.
    /// </remarks>
    public class OpcNotificationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// The subscription may be null, but an exception is required.
        /// </summary>
        internal OpcNotificationFailedEventArgs(OpcSubscription subscription, OpcException exception)
        {
            Validate.ArgumentNull(exception, nameof(exception));

            this.Subscription = subscription;
            this.Exception = exception;
        }

        /// <summary>
        /// The exception that interrupted notifications on the server.
        /// </summary>
        /// <remarks>
        /// This property contains the exception that resulted in a failed notification.
        /// </remarks>
        public OpcException Exception { get; }

        /// <summary>
        /// Indicates whether or not the event has been handled or not.
        /// </summary>
        public Boolean Handled { get; set; }

        /// <summary>
        /// The subscription for which the notification failed.
        /// </summary>
        public OpcSubscription Subscription { get; }
    }
}

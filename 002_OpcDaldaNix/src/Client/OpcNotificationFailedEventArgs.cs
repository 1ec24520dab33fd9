/*
 * Carries the data for a failed subscription notification: the subscription (which may be null)
 * and the required exception. Handled is a settable flag that handlers can use to mark the failure
 * as dealt with.
 */
using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The event data for the <see cref="OpcClient.NotificationFailed"/> notification.
    /// </summary>
    public class OpcNotificationFailedEventArgs:
        EventArgs
    {
        //--------------------------------------------------------------------------------
        // Constructors
        internal OpcNotificationFailedEventArgs(OpcSubscription subscription, OpcException exception)
        {
            ThrowIf.Argument.IsNull(exception, nameof(exception));

            Subscription = subscription;
            Exception = exception;
        }

        //--------------------------------------------------------------------------------
        // Properties
        public OpcException Exception { get; }

        public Boolean Handled { get; set; }

        public OpcSubscription Subscription { get; }
    }
}

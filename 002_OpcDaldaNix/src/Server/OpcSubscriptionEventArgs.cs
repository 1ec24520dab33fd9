namespace Opc.DaldaNix.Server {
    using System;

    /// <summary>
    /// Provides data for all server events concerning management and maintenance of an <see cref="OpcSubscription"/>.
    /// </summary>
    public class OpcSubscriptionEventArgs : EventArgs {
        /// <summary>
        /// Set once and readonly, so Subscription is never null for handlers.
        /// </summary>
        private readonly OpcSubscription subscription;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscriptionEventArgs"/> class.
        /// </summary>
        /// <param name="subscription">The <see cref="OpcSubscription"/> associated with the event.</param>
        public OpcSubscriptionEventArgs(OpcSubscription subscription) {
            // Null is rejected so that event handlers can rely on Subscription being set.
            ArgumentValidator.Ensure(subscription, "subscription", false);

            this.subscription = subscription;
        }

        /// <summary>
        /// Gets the <see cref="OpcSubscription"/> associated with this event.
        /// </summary>
        public OpcSubscription Subscription {
            get { return subscription; }
        }
    }
}

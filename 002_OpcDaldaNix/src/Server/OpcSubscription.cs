namespace Opc.DaldaNix.Server {
    using System;
    using Opc.Ua;
    using Opc.Ua.Server;

    /// <summary>
    /// An OPC UA subscription.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Id = {Id}, Session = {Session.Id} ({Session.Name})")]
    public class OpcSubscription :
        IOpcContainer<Subscription>, IOpcContainer, IDisposable {

        /// <summary>
        /// Wraps exactly one stack Subscription. The wrapper is stored in that subscription's
        /// Handle, so one stack object maps back to this same wrapper.
        /// </summary>
        private readonly Subscription subscription;
        private readonly OpcSubscriptionDiagnostics diagnostics;

        /// <summary>
        /// Private so that instances come only from the implicit conversion, which reuses the
        /// wrapper already stored in Handle.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        private OpcSubscription(Subscription subscription) {
            ArgumentValidator.Ensure(subscription, "subscription", false);

            this.subscription = subscription;
            // Storing the wrapper in Handle lets the implicit conversion return this same instance
            // later, instead of building a second wrapper with its own diagnostics object.
            this.subscription.Handle = this;
            // The diagnostics wrapper is created once per subscription and holds the stack's
            // diagnostics record by reference.
            this.diagnostics = new OpcSubscriptionDiagnostics(this.subscription.Diagnostics);
        }

        Subscription IOpcContainer<Subscription>.Content { get { return subscription; } }

        object IOpcContainer.Content { get { return subscription; } }

        /// <summary>
        /// Gets diagnostic information for the current <see cref="OpcSubscription"/> instance.
        /// </summary>
        public OpcSubscriptionDiagnostics Diagnostics { get { return diagnostics; } }

        /// <summary>
        /// Gets the unique identifier for the <see cref="OpcSubscription"/>.
        /// </summary>
        public int Id { get { return (int)subscription.Id; } }

        /// <summary>
        /// Gets the number of <see cref="OpcMonitoredItem"/> objects assigned to the <see cref="OpcSubscription"/>.
        /// </summary>
        public int MonitoredItemsCount { get { return subscription.MonitoredItemCount; } }

        /// <summary>
        /// Gets the priority of this <see cref="OpcSubscription"/>.
        /// </summary>
        public int Priority { get { return subscription.Priority; } }

        /// <summary>
        /// Gets the interval in milliseconds with which the <see cref="OpcSubscription"/> publishes an update to the client application.
        /// </summary>
        public double PublishingInterval { get { return subscription.PublishingInterval; } }

        /// <summary>
        /// Gets if the <see cref="OpcSubscription"/> is able to send notifications.
        /// </summary>
        public bool PublishingIsEnabled { get { return subscription.Diagnostics.PublishingEnabled; } }

        /// <summary>
        /// Identifies the <see cref="OpcSession"/> assigned to the <see cref="OpcSubscription"/>.
        /// </summary>
        public OpcSession Session { get { return (OpcSession)subscription.Session; } }

        /// <summary>
        /// Converts a <see cref="Subscription"/> to an <see cref="OpcSubscription"/>.
        /// </summary>
        /// <param name="value">The <see cref="Subscription"/> to convert to an <see cref="OpcSubscription"/> instance.</param>
        /// <returns>An <see cref="OpcSubscription"/> instance converted from the <paramref name="value"/> parameter.</returns>
        [System.Diagnostics.DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcSubscription(Subscription value) {
            // A null Subscription converts to a null OpcSubscription instead of throwing.
            if (value == null) {
                return null;
            }

            // Reuses a wrapper already attached to the Handle. Any other Handle value is not an
            // OpcSubscription, so a new wrapper is built and replaces it in the constructor.
            var result = value.Handle as OpcSubscription;
            
            if (result != null) {
                return result;
            }

            return new OpcSubscription(value);
        }

        /// <summary>
        /// Converts an <see cref="OpcSubscription"/> to a <see cref="Subscription"/>.
        /// </summary>
        /// <param name="value">The <see cref="OpcSubscription"/> to convert to a <see cref="Subscription"/> instance.</param>
        /// <returns>A <see cref="Subscription"/> instance converted from the <paramref name="value"/> parameter.</returns>
        [CLSCompliant(false)]
        [System.Diagnostics.DebuggerStepThrough]
        public static explicit operator Subscription(OpcSubscription value) {
            // A null wrapper converts to a null Subscription instead of throwing.
            if (value == null) {
                return null;
            }

            return value.subscription;
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this instance and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing) {
            // Disposing the wrapper also disposes the stack subscription it wraps. There is no
            // finalizer work, so the disposing false path does nothing.
            if (disposing && subscription != null) {
                subscription.Dispose();
            }
        }
    }
}

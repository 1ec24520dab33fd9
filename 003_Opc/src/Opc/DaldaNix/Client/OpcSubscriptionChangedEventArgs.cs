using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides data for the event that is raised when an <see cref="OpcSubscription"/>
    /// instance has been changed.
    /// </summary>
    public class OpcSubscriptionChangedEventArgs : EventArgs
    {
        private OpcSubscriptionChanges changes;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscriptionChangedEventArgs"/>
        /// class with the specified subscription changes.
        /// </summary>
        /// <param name="changes">The changes that have been applied to an
        /// <see cref="OpcSubscription"/> instance.</param>
        public OpcSubscriptionChangedEventArgs(OpcSubscriptionChanges changes)
        {
            // The value is stored as passed, with no null check, so Changes returns whatever the
            // raiser supplied, including null or a default value.
            this.changes = changes;
        }

        /// <summary>
        /// Gets the changes that have been applied to an <see cref="OpcSubscription"/> instance.
        /// </summary>
        public OpcSubscriptionChanges Changes
        {
            // The same stored value is returned on every read; handlers that share one instance
            // all see the same changes.
            get { return this.changes; }
        }
    }
}

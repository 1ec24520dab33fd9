using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides data for the <see cref="OpcSubscription.Changed"/> event.
    /// </summary>
    public class OpcSubscriptionChangedEventArgs : EventArgs
    {
        private readonly OpcSubscriptionChanges changes;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcSubscriptionChangedEventArgs"/> class.
        /// </summary>
        public OpcSubscriptionChangedEventArgs(OpcSubscriptionChanges changes)
        {
            // The value is stored as given and never changes, so every handler of one event sees
            // the same flags.
            this.changes = changes;
        }

        /// <summary>
        /// Gets a bitmask indicating what changes have been applied to the changed subscription.
        /// </summary>
        public OpcSubscriptionChanges Changes
        {
            // A bitmask, so one event can report several kinds of change at once; test for single
            // flags rather than comparing for equality.
            get { return changes; }
        }
    }
}

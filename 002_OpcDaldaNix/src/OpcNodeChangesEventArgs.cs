using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides data for events that raised notification of any kind of node changes.
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class OpcNodeChangesEventArgs : OpcNodeEventArgs
    {
        private readonly OpcNodeChanges _changes;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeChangesEventArgs" /> class.
        /// </summary>
        /// <param name="changes">A value indicating which changes of the notification.</param>
        public OpcNodeChangesEventArgs(OpcNodeChanges changes) :
            base()
        {
            _changes = changes;
        }

        /// <summary>
        /// Gets a value indicating which changes this notification represents.
        /// </summary>
        public OpcNodeChanges Changes
        {
            get
            {
                return _changes;
            }
        }

        /// <summary>
        /// Determines whether the notification contains information about the specified changes.
        /// </summary>
        /// <param name="change">
        /// The changes to check whether the notification contains the information.
        /// A single flag or combination of flags to check.
        /// </param>
        /// <returns>
        /// <c>true</c> if the notification contains the information about the specified changes; otherwise, <c>false</c>.
        /// </returns>
        public bool IsChangeOf(OpcNodeChanges change)
        {
            // Every requested flag must be set. If Changes is A|B, then A is true, A|B is true and
            // A|C is false. Passing no flags (zero) is always true.
            return (this.Changes & change) == change;
        }
    }
}

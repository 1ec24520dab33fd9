using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides data for the event notifications received from the server.
    /// </summary>
    public class OpcEventReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Despite its name, this holds the event data, not the event arguments.
        /// </summary>
        private OpcEvent eventArgs;
        private bool handled;
        /// <summary>
        /// Set once by the constructor; the class offers no way to change the item or the event
        /// afterwards.
        /// </summary>
        private OpcMonitoredItem monitoredItem;

        internal OpcEventReceivedEventArgs(OpcMonitoredItem monitoredItem, OpcEvent eventData)
        {
            // Both values are required, so handlers may read Event and MonitoredItem without null
            // checks.
            ArgumentGuard.ThrowIfNullDeep(monitoredItem, nameof(monitoredItem), false);
            ArgumentGuard.ThrowIfNullDeep(eventData, nameof(eventData), false);

            this.monitoredItem = monitoredItem;
            this.eventArgs = eventData;
        }

        /// <summary>
        /// Gets the event data list received from the server.
        /// </summary>
        public OpcEvent Event {
            get { return this.eventArgs; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the event has been handled.
        /// </summary>
        public bool Handled {
            // Starts false; handlers may set it, and nothing in this class reads it back.
            get { return this.handled; }
            set { this.handled = value; }
        }

        /// <summary>
        /// Gets the monitored item the event notification was triggered by.
        /// </summary>
        public OpcMonitoredItem MonitoredItem {
            get { return this.monitoredItem; }
        }
    }
}

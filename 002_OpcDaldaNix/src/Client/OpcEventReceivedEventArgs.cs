using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides data for the event notifications received by a <see cref="OpcMonitoredItem"/>.
    /// </summary>
    public class OpcEventReceivedEventArgs : EventArgs
    {
        private readonly OpcEvent m_value;
        private readonly OpcMonitoredItem m_monitoredItem;

        /// <summary>
        /// Starts false; a subscriber sets it to show the event has been handled.
        /// </summary>
        private bool m_handled = false;

        internal OpcEventReceivedEventArgs(OpcMonitoredItem monitoredItem, OpcEvent value)
        {
            // Both values are required and are read-only after construction.
            ArgumentGuard.ThrowIfNull(monitoredItem, StringResources.ArgumentName.monitoredItem);
            ArgumentGuard.ThrowIfNull(value, StringResources.ArgumentName.value);

            m_monitoredItem = monitoredItem;
            m_value = value;
        }

        /// <summary>
        /// Gets the event contents.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcEvent"/> with the new event contents.
        /// </returns>
        public OpcEvent Event
        {
            get { return m_value; }
        }

        /// <summary>
        /// Gets or sets if subscriber has handled the event.
        /// </summary>
        /// <value>
        /// A <see cref="bool"/> value which indicates if the event has been handled.
        /// </value>
        public bool Handled
        {
            get
            {
                return m_handled;
            }
            set
            {
                m_handled = value;
            }
        }

        /// <summary>
        /// Gets the monitored item associated with the event.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcMonitoredItem"/> with the monitored item associated with the event.
        /// </returns>
        public OpcMonitoredItem MonitoredItem
        {
            get { return m_monitoredItem; }
        }
    }
}

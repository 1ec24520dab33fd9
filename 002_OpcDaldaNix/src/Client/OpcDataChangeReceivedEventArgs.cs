using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a <see cref="EventArgs"/> class for the
    /// <see cref="OpcMonitoredItem.DataChangeReceived"/> event.
    /// </summary>
    public class OpcDataChangeReceivedEventArgs : EventArgs
    {
        private bool handled;
        private readonly OpcDataChangeDataSetItem item;
        private readonly OpcMonitoredItem monitoredItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataChangeReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="monitoredItem">
        /// The <see cref="OpcMonitoredItem"/>, which raised the <see cref="OpcMonitoredItem.DataChangeReceived"/> event.
        /// </param>
        /// <param name="item">
        /// A new <see cref="OpcDataChangeDataSetItem"/>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="monitoredItem"/> is <see langword="null"/> or
        /// <para><paramref name="item"/> is <see langword="null"/>.</para>
        /// </exception>
        public OpcDataChangeReceivedEventArgs(OpcMonitoredItem monitoredItem, OpcDataChangeDataSetItem item)
        {
            ArgumentGuard.NotNull(monitoredItem, StringResources.Lookup(414795103), false);
            ArgumentGuard.NotNull(item, StringResources.Lookup(414810001), false);
            
            this.monitoredItem = monitoredItem;
            this.item = item;
        }

        /// <summary>
        /// Gets or sets the event handled flag.
        /// </summary>
        public Boolean Handled
        {
            // Writable so a handler can mark the change as processed for code that checks the flag
            // later.
            get { return this.handled; }
            set { this.handled = value; }
        }

        /// <summary>
        /// Gets the <see cref="OpcDataChangeDataSetItem"/> from the <see cref="OpcDataChangeReceivedEventArgs"/>.
        /// </summary>
        public OpcDataChangeDataSetItem Item
        {
            get { return this.item; }
        }

        /// <summary>
        /// Gets the <see cref="OpcMonitoredItem"/>, which raised the <see cref="OpcMonitoredItem.DataChangeReceived"/> event.
        /// </summary>
        public OpcMonitoredItem MonitoredItem
        {
            get { return this.monitoredItem; }
        }
    }
}

using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Specifies a collection of OPC UA client side monitored items.
    /// </summary>
    public class OpcMonitoredItemCollection : KeyedCollection<long, OpcMonitoredItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMonitoredItemCollection"/> class.
        /// </summary>
        public OpcMonitoredItemCollection()
        {
        }

        /// <summary>
        /// Returns the key for the element which is passed in parameter 'item'
        /// </summary>
        /// <param name="item">Element to return a key for</param>
        protected override long GetKeyForItem(OpcMonitoredItem item)
        {
            ArgumentGuard.NotNull(item, nameof(item), false);

            // Items are keyed by client handle, so two items with the same handle cannot be held
            // in one collection.
            return item.ClientID;
        }
    }
}

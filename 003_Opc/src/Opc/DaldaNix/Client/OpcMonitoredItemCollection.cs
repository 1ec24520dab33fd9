using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a strongly typed collection of <see cref="OpcMonitoredItem"/> objects, indexed
    /// by <b>ClientHandle</b>.
    /// </summary>
    public class OpcMonitoredItemCollection : KeyedCollection<long, OpcMonitoredItem>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMonitoredItemCollection"/> class
        /// with default initial capacity.
        /// </summary>
        public OpcMonitoredItemCollection()
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Extracts the key from the specified element.
        /// </summary>
        /// <param name="item">
        /// An <see cref="OpcMonitoredItem"/> from which to extract a key.
        /// </param>
        /// <returns>
        /// The key for the specified element.
        /// </returns>
        protected override long GetKeyForItem(OpcMonitoredItem item)
        {
            Guard.ThrowIfNullDeep(item, nameof(item), false);

            return item.ClientID;
        }

        #endregion
    }
}

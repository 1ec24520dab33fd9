using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Specifies a collection of clientside monitored items that can be - but is not required to be - modified.
    /// </summary>
    public class OpcMonitoredItemReadOnlyCollection : ReadOnlyCollection<OpcMonitoredItem>
    {
        /// <summary>
        /// Initializes a new instance of the OpcMonitoredItemReadOnlyCollection class that is a read-only wrapper around the specified list.
        /// </summary>
        /// <param name="list">The list that is wrapped.</param>
        public OpcMonitoredItemReadOnlyCollection(IList<OpcMonitoredItem> list) : base(list)
        {
        }
    }
}

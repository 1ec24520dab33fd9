using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a read-only collection of notification data set items.
    /// </summary>
    public class OpcNotificationDataSetItemReadOnlyCollection<T>
        : ReadOnlyCollection<T> where T : OpcNotificationDataSetItem {

        /// <summary>Initializes a new instance of the <see cref="OpcNotificationDataSetItemReadOnlyCollection{T}"/> class that is a read-only wrapper around the specified list.</summary>
        /// <param name="list">The list to wrap.</param>
        public OpcNotificationDataSetItemReadOnlyCollection(IList<T> list) : 
            base (list) { }
    }
}

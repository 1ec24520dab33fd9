using System.Collections.ObjectModel;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a collection of notification data set items.
    /// </summary>
    public class OpcNotificationDataSetItemCollection<T>
        : Collection<T> where T : OpcNotificationDataSetItem {

        /// <summary>Initializes a new instance of the <see cref="OpcNotificationDataSetItemCollection{T}"/> class.</summary>
        public OpcNotificationDataSetItemCollection() {}
    }
}

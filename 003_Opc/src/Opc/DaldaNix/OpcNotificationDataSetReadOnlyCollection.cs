using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a read-only collection of notification data set.
    /// </summary>
    public class OpcNotificationDataSetReadOnlyCollection
        : ReadOnlyCollection<IOpcNotificationDataSet> {

        /// <summary>Initializes a new instance of the <see cref="OpcNotificationDataSetReadOnlyCollection"/> class that is a read-only wrapper around the specified list.</summary>
        /// <param name="list">The list to wrap.</param>
        public OpcNotificationDataSetReadOnlyCollection(IList<IOpcNotificationDataSet> list) : 
            base (list) { }
    }
}

using System.Collections.ObjectModel;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents a collection of notification data sets.
    /// </summary>
    public class OpcNotificationDataSetCollection : Collection<IOpcNotificationDataSet> {

        /// <summary>Initializes a new instance of the <see cref="OpcNotificationDataSetCollection"/> class.</summary>
        public OpcNotificationDataSetCollection() {}
    }
}

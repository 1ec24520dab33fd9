using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of <see cref="IOpcNotificationDataSet"/> objects.
    /// </summary>
    public class OpcNotificationDataSetCollection : Collection<IOpcNotificationDataSet>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OpcNotificationDataSetCollection"/>.
        /// </summary>
        public OpcNotificationDataSetCollection() { }
    }
}

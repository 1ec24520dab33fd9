using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of <see cref="OpcNotificationDataSetItem"/> objects.
    /// </summary>
    public class OpcNotificationDataSetItemCollection<T> : Collection<T>
        where T : OpcNotificationDataSetItem
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OpcNotificationDataSetItemCollection{T}"/>.
        /// </summary>
        public OpcNotificationDataSetItemCollection() { }
    }
}

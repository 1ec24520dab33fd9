using System.Collections.Generic;
using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only collection of <see cref="OpcNotificationDataSetItem"/> objects.
    /// </summary>
    public class OpcNotificationDataSetItemReadOnlyCollection<T> : ReadOnlyCollection<T>
        where T : OpcNotificationDataSetItem
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OpcNotificationDataSetItemReadOnlyCollection{T}"/>,
        /// which is a read-only wrapper around the specified list.
        /// </summary>
        /// <param name="list">
        /// The list to wrap inside the read-only collection.
        /// </param>
        public OpcNotificationDataSetItemReadOnlyCollection(IList<T> list) : base(list) { }
    }
}

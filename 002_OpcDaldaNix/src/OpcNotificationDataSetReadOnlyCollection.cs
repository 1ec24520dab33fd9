using System.Collections.Generic;
using System.Collections.ObjectModel;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a read-only collection of <see cref="IOpcNotificationDataSet"/> objects.
    /// </summary>
    public class OpcNotificationDataSetReadOnlyCollection : ReadOnlyCollection<IOpcNotificationDataSet>
    {
        /// <summary>
        /// Initializes a new instance of <see cref="OpcNotificationDataSetReadOnlyCollection"/>,
        /// which is a read-only wrapper around the specified list.
        /// </summary>
        /// <param name="list">
        /// The list to wrap inside the read-only collection.
        /// </param>
        public OpcNotificationDataSetReadOnlyCollection(IList<IOpcNotificationDataSet> list) : base(list) { }
    }
}

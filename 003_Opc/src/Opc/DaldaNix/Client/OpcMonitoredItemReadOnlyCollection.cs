using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Represents a read-only, strongly typed list of values.
    /// </summary>
    public class OpcMonitoredItemReadOnlyCollection : ReadOnlyCollection<OpcMonitoredItem>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMonitoredItemReadOnlyCollection"/>
        /// class which is a read-only wrapper around the passed list.
        /// </summary>
        /// <param name="list">
        /// List to wrap. It cannot be <see langword="null"/>.
        /// </param>
        public OpcMonitoredItemReadOnlyCollection(IList<OpcMonitoredItem> list) : base(list)
        {
        }

        #endregion
    }
}

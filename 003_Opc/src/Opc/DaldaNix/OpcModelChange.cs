using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Publishes event data for the well-known OPC UA event type model change event.
    /// </summary>
    /// <seealso cref="OpcEvent" />
    public class OpcModelChange : OpcEvent
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcModelChange" /> class.
        /// </summary>
        /// <param name="dataStore">
        ///   The event data store.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="dataStore" /> is <c>null</c>.
        /// </exception>
        [OpcConstructor]
        public OpcModelChange(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        {
        }
    }
}

using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Publishes event data for the well-known OPC UA event type general model change event.
    /// </summary>
    /// <seealso cref="OpcModelChange" />
    public class OpcGeneralModelChange : OpcModelChange
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcGeneralModelChange" /> class.
        /// </summary>
        /// <param name="dataStore">
        ///   The event data store.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="dataStore" /> is <c>null</c>.
        /// </exception>
        [OpcConstructor]
        public OpcGeneralModelChange(IOpcReadOnlyNodeDataStore dataStore)
            : base(dataStore)
        {
            var items = new List<OpcModelChangeItem>();
            // This reads the Changes field through the data store, keyed by that name. If the
            // field is absent the result is null and the collection ends up empty.
            var values = DataStore.Get<ModelChangeStructureDataType[]>("Changes");

            if (values != null) {
                foreach (var value in values) {
                    // Null array elements are skipped, so the collection only holds real changes.
                    if (value == null)
                        continue;

                    items.Add(new OpcModelChangeItem(value));
                }
            }

            Changes = new OpcModelChangeItemReadOnlyCollection(items);
        }

        /// <summary>
        ///   Gets the changes associated with the event.
        /// </summary>
        /// <value>
        ///   The changes <see cref="OpcModelChangeItemReadOnlyCollection" />.
        /// </value>
        public OpcModelChangeItemReadOnlyCollection Changes { get; }
    }
}

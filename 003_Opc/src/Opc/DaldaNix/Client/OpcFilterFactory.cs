using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Contains methods to obtain filter fields and create filters.
    /// </summary>
    public class OpcFilterFactory
    {
        private OpcClient _client;

        // Avoid constructing 'OpcFilterFactory' instances.
        internal OpcFilterFactory(OpcClient client)
        {
            Guard.ThrowIfNullDeep(client, nameof(client), false);
            _client = client;
        }

        #region Public Methods

        /// <summary>
        /// Returns an event filter creator that is used to create a monitoring filter
        /// for the specified event types.
        /// </summary>
        /// <param name="eventTypeIds">
        /// An <b>OpcNodeId</b> array value that specifies the event types for
        /// the monitoring filter.
        /// </param>
        /// <returns>
        /// An <see cref="OpcEventFilterFactory"/> object that is associated with this
        /// <b>OpcFilterFactory</b> instance.
        /// </returns>
        public OpcEventFilterFactory FromEvents(params OpcNodeId[] eventTypeIds)
        {
            // The array is checked deeply, so a null array or a null event type id is rejected
            // before the filter creator is built.
            Guard.ThrowIfNullDeep(eventTypeIds, nameof(eventTypeIds), true);

            return new OpcEventFilterFactory(_client, eventTypeIds);
        }

        #endregion
    }
}

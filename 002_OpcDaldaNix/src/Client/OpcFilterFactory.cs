namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// A factory for creating monitored items that have filters.
    /// </summary>
    public class OpcFilterFactory
    {
        private readonly OpcClient client;

        internal OpcFilterFactory(OpcClient client)
        {
            ArgumentGuard.NotNull(client, nameof(client), false);

            this.client = client;
        }

        /// <summary>
        /// Configures a filter that specifies the properties that must be collected with all events of the specified types.
        /// </summary>
        /// <param name="eventTypeIds">The NodeIds for the event types must be reported.</param>
        public OpcEventFilterFactory FromEvents(params OpcNodeId[] eventTypeIds)
        {
            // Unlike the client check, the true flag here relaxes the guard for the event type
            // array, so an empty call can still build a factory.
            ArgumentGuard.NotNull(eventTypeIds, nameof(eventTypeIds), true);

            return new OpcEventFilterFactory(this.client, eventTypeIds);
        }
    }
}

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides methods and properties to create monitoring filters.
    /// </summary>
    public static class OpcFilter
    {
        /// <summary>
        /// Creates an instance of factory object for creating monitoring filters.
        /// </summary>
        /// <param name="client">The OPC UA client to whom this item will belong. This client object apply the default settings to this item.</param>
        /// <seealso cref="OpcEventFilterFactory"/>
        public static OpcFilterFactory Using(OpcClient client)
        {
            // The client supplies the defaults that filters created by the returned factory use.
            ArgumentGuard.NotNull(client, nameof(client), false);

            return new OpcFilterFactory(client);
        }
    }
}

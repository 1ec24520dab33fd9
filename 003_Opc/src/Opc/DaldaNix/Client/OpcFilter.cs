namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Creates factory objects that are used to create filters.
    /// </summary>
    public static class OpcFilter
    {
        /// <summary>
        /// Returns an object that is used to create filters.
        /// </summary>
        /// <param name="client">
        /// A client that is connected to the data source for creating filters.
        /// </param>
        /// <returns>
        /// A <see cref="OpcFilterFactory"/> object that is associated with the specified client.
        /// </returns>
        public static OpcFilterFactory Using(OpcClient client)
        {
            // The client must be non-null here, so the factory always has a client to work with.
            Guard.ThrowIfNullDeep(client, nameof(client), false);
            return new OpcFilterFactory(client);
        }
    }
}

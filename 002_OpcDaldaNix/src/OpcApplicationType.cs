namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the types of applications; the values of the OPC UA specification.
    /// </summary>
    public enum OpcApplicationType
    {
        /// <summary>
        /// A server.
        /// </summary>
        Server = 0,
        /// <summary>
        /// A client.
        /// </summary>
        Client = 1,
        /// <summary>
        /// A client and a server.
        /// </summary>
        ClientAndServer = 2,
        /// <summary>
        /// A discovery server.
        /// </summary>
        DiscoveryServer = 3
    }
}

namespace Opc.DaldaNix.Server
{
    using System;
    using Opc.Ua;
    using Opc.Ua.Server;

    /// <summary>
    /// Represents the default implementation of a managed OPC node manager
    /// based on the OPC unified architecture.
    /// </summary>
    internal class OpcDefaultNodeManager : OpcNodeManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDefaultNodeManager"/> class
        /// with the specified server address.
        /// </summary>
        /// <param name="serverAddress">The URI of the server address.</param>
        public OpcDefaultNodeManager(Uri serverAddress)
            : base(GetNamespaceUri(serverAddress))
        {
        }

        /// <summary>
        /// Returns the namespace URI of the OPC server.
        /// </summary>
        /// <param name="serverAddress">The URI of the server address.</param>
        private static string GetNamespaceUri(Uri serverAddress)
        {
            Guard.NotNull(serverAddress, nameof(serverAddress));

            var uriString = new UriBuilder()
            {
                Scheme = Utils.UriSchemeOpcTcp,
                Host = serverAddress.Host,
                Path = $"{serverAddress.LocalPath.Trim('/')}/OPC_NAMESPACE",
            }
            .ToString();

            return uriString;
        }
    }
}

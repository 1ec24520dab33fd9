using System;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents the configuration for a UA discovery server and provides the implementation of the service.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcDiscoveryServerServiceApplication : OpcServerServiceApplication<OpcDiscoveryServer>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscoveryServerServiceApplication"/> class.
        /// </summary>
        /// <param name="server">The instance of the server that will be associated with the application.</param>
        /// <exception cref="ArgumentNullException"><paramref name="server"/> is null.</exception>
        public OpcDiscoveryServerServiceApplication(OpcDiscoveryServer server) : base(server)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscoveryServerServiceApplication"/> class.
        /// </summary>
        /// <param name="address">The URI of the server.</param>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> is null.</exception>
        /// <exception cref="UriFormatException">The <paramref name="address"/> is not a well-formed URI.</exception>
        public OpcDiscoveryServerServiceApplication(string address) : this(new OpcDiscoveryServer(address))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscoveryServerServiceApplication"/> class.
        /// </summary>
        /// <param name="address">The URI of the server.</param>
        /// <exception cref="ArgumentNullException"><paramref name="address"/> is null.</exception>
        /// <exception cref="UriFormatException">The <paramref name="address"/> is not a well-formed URI.</exception>
        public OpcDiscoveryServerServiceApplication(Uri address) : this(new OpcDiscoveryServer(address))
        {
        }

        #endregion
    }
}

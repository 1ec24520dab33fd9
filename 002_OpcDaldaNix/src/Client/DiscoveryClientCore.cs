using System;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// The <see cref="OpcDiscoveryClientInstance"/> under the member names the
    /// <see cref="OpcDiscoveryClient"/> calls.
    /// </summary>
    internal sealed class DiscoveryClientCore : OpcDiscoveryClientInstance
    {
        #region Constructors

        public DiscoveryClientCore(Uri discoveryUrl)
            : base(discoveryUrl)
        {
        }

        public DiscoveryClientCore(Uri discoveryUrl, OpcApplicationConfiguration configuration)
            : base(discoveryUrl, configuration)
        {
        }

        #endregion

        #region Methods

        public OpcEndpointConfiguration GetConfiguration() => this.Configuration;

        public Uri GetDiscoveryUrl() => this.DiscoveryUrl;

        /// <summary>
        /// Returns the endpoints of all profiles.
        /// </summary>
        public OpcEndpointDescriptionCollection DiscoverEndpoints() => this.DiscoverEndpoints(null);

        /// <summary>
        /// Returns the descriptions of all servers.
        /// </summary>
        public OpcApplicationDescriptionCollection DiscoverServers() => this.DiscoverServers(null);

        #endregion
    }
}

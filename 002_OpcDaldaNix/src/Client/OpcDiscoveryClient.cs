using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// <para>Provides access to instances of the discovery service of an OPC UA application.</para>
    /// <para></para>
    /// <para>Discovery can be used to find the connection information for servers and the security configuration 
    /// that must be used to connect to them.</para>
    /// </summary>
    [DebuggerDisplay("DiscoveryUrl = {DiscoveryUrl}")]
    public class OpcDiscoveryClient : IDisposable
    {
        /// <summary>
        /// All discovery operations and disposal are delegated to this adapter, which is fixed at
        /// construction.
        /// </summary>
        private readonly DiscoveryClientCore m_channelAdapter;


        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDiscoveryClient"/> class.</para>
        /// </summary>
        public OpcDiscoveryClient() : this(new Uri(StringResources.DiscoveryEndpoint))
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDiscoveryClient"/> class.</para>
        /// </summary>
        /// <param name="discoveryUrl">Specifies the discovery url to connect to.</param>
        public OpcDiscoveryClient(string discoveryUrl) : this(new Uri(discoveryUrl))
        {
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDiscoveryClient"/> class.</para>
        /// </summary>
        /// <param name="discoveryUrl">Specifies the discovery url to connect to.</param>
        public OpcDiscoveryClient(Uri discoveryUrl)
        {
            // Checked here because the string overload's Uri constructor already throws on null,
            // but a Uri passed directly is not checked otherwise.
            ArgumentGuard.ThrowIfNull(discoveryUrl, StringResources.ArgumentName.discoveryUrl);

            m_channelAdapter = new DiscoveryClientCore(discoveryUrl);
        }

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="OpcDiscoveryClient"/> class.</para>
        /// </summary>
        /// <param name="discoveryUrl">Specifies the discovery url to connect to.</param>
        /// <param name="configuration">Specifies the configuration to use for the discovery client.</param>
        [CLSCompliant(false)]
        public OpcDiscoveryClient(Uri discoveryUrl, OpcApplicationConfiguration configuration)
        {
            // Both the URL and the configuration are required for this overload.
            ArgumentGuard.ThrowIfNull(discoveryUrl, StringResources.ArgumentName.discoveryUrl);
            ArgumentGuard.ThrowIfNull(configuration, StringResources.ArgumentName.configuration);

            m_channelAdapter = new DiscoveryClientCore(discoveryUrl, configuration);
        }

        /// <summary>
        /// <para>Gets the configuration used to open secure channels to discovery servers.</para>
        /// </summary>
        /// <value>
        /// A <see cref="OpcEndpointConfiguration"/> with the configuration for the discovery client.
        /// </value>
        public OpcEndpointConfiguration Configuration => m_channelAdapter.GetConfiguration();

        /// <summary>
        /// <para>Gets the discovery URL for the server.</para>
        /// </summary>
        /// <value>
        /// A <see cref="Uri"/> with the discovery endpoint URL.
        /// </value>
        public Uri DiscoveryUrl => m_channelAdapter.GetDiscoveryUrl();

        /// <summary>
        /// <para>Closes the connection to the server.</para>
        /// </summary>
        /// <returns>A <see cref="OpcStatus"/> that indicates whether the connection to the server was closed.</returns>
        public OpcStatus Close()
        {
            // Closing does not dispose; Dispose is still needed to release the adapter.
            return m_channelAdapter.Close();
        }

        /// <summary>
        /// <para>Gets the endpoints supported by the discovery server.</para>
        /// </summary>
        /// <returns>The list of all endpoints with their associated security information. The description includes information 
        /// about all transport profiles (if security when transporting messages). It also includes all security 
        /// policies (algorithms) available for use with the endpoint.</returns>
        public OpcEndpointDescriptionCollection DiscoverEndpoints()
        {
            // Each call is forwarded to the adapter with no caching on this side.
            return m_channelAdapter.DiscoverEndpoints();
        }

        /// <summary>
        /// <para>Gets the list of of description for the servers known to the discovery server.</para>
        /// </summary>
        /// <returns>The list of <see cref="OpcApplicationDescriptionCollection"/> objects that describe the known servers.</returns>
        public OpcApplicationDescriptionCollection DiscoverServers()
        {
            return m_channelAdapter.DiscoverServers();
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);

            // The finalizer is suppressed after disposal, in line with the standard dispose
            // pattern.
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc/>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the managed adapter is released; nothing is done when called with false.
                m_channelAdapter?.Dispose();
            }
        }
    }
}

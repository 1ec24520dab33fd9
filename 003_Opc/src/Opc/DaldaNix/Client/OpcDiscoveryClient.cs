using System;
using System.Diagnostics;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// A client for discovering endpoints at an OPC UA discovery server.
    /// </summary>
    [DebuggerDisplay("DiscoveryUrl = {DiscoveryUrl}")]
    public class OpcDiscoveryClient : IDisposable
    {
        /// <summary>
        /// Every public member forwards to this core object, so this class holds no discovery state
        /// of its own and closing or disposing it acts on the core.
        /// </summary>
        private readonly DiscoveryCore opc;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscoveryClient"/> class to connect to the
        /// <c>opc.tcp://localhost:4840</c> endpoint.
        /// </summary>
        public OpcDiscoveryClient()
            : this(new Uri("opc.tcp://localhost:4840"))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscoveryClient"/> class to connect to the
        /// endpoint specified by <paramref name="discoveryUrl"/>.
        /// </summary>
        /// <param name="discoveryUrl">
        /// The URL of the discovery server.
        /// </param>
        public OpcDiscoveryClient(string discoveryUrl)
            : this(new Uri(discoveryUrl))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscoveryClient"/> class to connect to the
        /// endpoint specified by <paramref name="discoveryUrl"/>.
        /// </summary>
        /// <param name="discoveryUrl">
        /// The URL of the discovery server.
        /// </param>
        public OpcDiscoveryClient(Uri discoveryUrl)
        {
            // The third argument is passed as false here, while the event type list in the filter
            // factory passes true; the URL is checked before any core is built, so a null URL
            // never reaches the core.
            ArgumentGuard.ThrowIfNullDeep(discoveryUrl, nameof(discoveryUrl), false);

            this.opc = new DiscoveryCore(discoveryUrl);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscoveryClient"/> class to connect to the
        /// endpoint specified by <paramref name="discoveryUrl"/>, custom <paramref name="configuration"/>.
        /// </summary>
        /// <param name="discoveryUrl">
        /// The URL of the discovery server.
        /// </param>
        /// <param name="configuration">
        /// The <see cref="OpcApplicationConfiguration"/> the client will use and inherit
        /// the application details from.
        /// </param>
        [CLSCompliant(false)]
        public OpcDiscoveryClient(Uri discoveryUrl, OpcApplicationConfiguration configuration)
        {
            // Both arguments are checked before the core is created, so a failure on either leaves
            // no half-built core behind.
            ArgumentGuard.ThrowIfNullDeep(discoveryUrl, nameof(discoveryUrl), false);
            ArgumentGuard.ThrowIfNullDeep(configuration, nameof(configuration), false);

            // Only this constructor hands a custom configuration to the core; the others leave the
            // core to supply its own.
            this.opc = new DiscoveryCore(discoveryUrl, configuration);
        }

        /// <summary>
        /// Gets the configuration under which the client is running.
        /// </summary>
        /// <returns>
        /// A <see cref="OpcEndpointConfiguration"/> that contains configuration data
        /// such as message limits, buffer sizes, timeouts and more.
        /// </returns>
        public OpcEndpointConfiguration Configuration
        {
            // Read from the core on every access rather than cached, so it reflects whatever the
            // core holds at the time of the call.
            get { return this.opc.Configuration(); }
        }

        /// <summary>
        /// Gets the <see cref="Uri"/> of the discovery server client is configured to use.
        /// </summary>
        public Uri DiscoveryUrl
        {
            // The URL comes back from the core, not from the constructor argument kept here.
            get { return this.opc.DiscoveryUrl(); }
        }

        /// <summary>
        /// Closes this client instance and all open service channels established 
        /// during endpoint discoveries at different URLs.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcStatus"/> that indicates the final result of closing the client.
        /// </returns>
        public OpcStatus Close()
        {
            // Close returns a status instead of throwing, so callers must inspect the result to
            // learn whether the channels closed.
            return this.opc.Close();
        }

        /// <summary>
        /// Discovers the endpoints at discovery server URL.
        /// </summary>
        /// <returns>
        /// A an collection of possible connection points at the discovery server;
        /// each discovered endpoint contains the supported security modes and message encodings.
        /// </returns>
        public OpcEndpointDescriptionCollection DiscoverEndpoints()
        {
            // Each call queries the core again; the result is not cached by this class.
            return this.opc.DiscoverEndpoints();
        }

        /// <summary>
        /// Discovers the servers exposed by the discovery server.
        /// </summary>
        /// <returns>
        /// A collection of server descriptions that contain information about the server applications
        /// available at this discovery server; the list includes descriptions of the discovery server
        /// and other known servers.
        /// </returns>
        public OpcApplicationDescriptionCollection DiscoverServers()
        {
            // Like endpoint discovery, this is forwarded on every call and the returned collection
            // is not kept here.
            return this.opc.DiscoverServers();
        }

        /// <summary>
        /// Releases the unmanaged resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            // Dispose of this instance and request that the garbage collector
            // not call the finalizer as this instance has already been manually disposed.
            Dispose(true);
            // Suppressing finalization is harmless even though this class declares no finalizer,
            // and it keeps the pattern correct for subclasses that add one.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by this instance
        /// and optionally releases managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources;
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The pattern used is an expansion of the "Basic Dispose Pattern"
            // https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose#basic-dispose-pattern

            if (disposing)
            {
                // Free other state (managed objects) here,
                // as these are no longer referenced.
                this.opc?.Dispose();
            }
        }
    }
}

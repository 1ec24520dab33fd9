using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Opc.Ua.Com;
using Opc.DaldaNix.Client.Classic;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    ///     Configuration options for the OPC wrapper.
    /// </summary>
    internal partial class OpcClassicWrapperSetup
    {

        /// <summary>
        /// The wrapper address is derived at construction and cannot change afterwards. Deriving it
        /// may open a socket to pick a port.
        /// </summary>
        private OpcClassicWrapperSetup(Uri wrappedAddress, OpcClassicApplicationDescription wrappedServer)
        {
            Address = CreateAddress(wrappedAddress, wrappedServer);
            ApplicationName = wrappedServer.Name;
            WrappedAddress = wrappedAddress;
            WrappedServer = wrappedServer;
            EndpointPolicies = new OpcSecurityPolicyCollection();
            Interfaces = new OpcClassicInterfaceCollection();
            Locales = new OpcLocaleCollection();
            // Defaults: browse organization by query, with the Browse node for hierarchical item
            // IDs added.
            Organization = OpcClassicOrganization.Query;
            SupportsBrowseTo = true;
        }

        /// <summary>
        ///     Gets the address that clients connect to.
        /// </summary>
        /// <value>
        ///     The <see cref="Uri"/> that contains the address that the OPC server provides for clients.
        /// </value>
        public Uri Address { get; }

        /// <summary>
        ///     Gets or sets a friendly name that identifies the application.
        /// </summary>
        /// <value>
        ///     The <see cref="String"/> that contains a friendly name that identifies the application.
        /// </value>
        public String? ApplicationName { get; set; }

        /// <summary>
        ///     Gets or sets the COM authentication level that identifies the default settings that are used to authenticate
        ///     the client.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcClassicAuthenticationLevel"/> value that identifies the default settings that are used to
        ///     authenticate the client.
        /// </value>
        public OpcClassicAuthenticationLevel? AuthenticationLevel { get; set; }

        /// <summary>
        ///     Gets or sets the COM authentication service that identifies the default settings that are needed to authenticate
        ///     the client.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcClassicAuthenticationService"/> value that identifies the default settings that are needed to
        ///     authenticate the client.
        /// </value>
        public OpcClassicAuthenticationService? AuthenticationService { get; set; }

        /// <summary>
        ///     Gets or sets the COM authorization service that identifies the default settings that are will be used to
        ///     authorize the client.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcClassicAuthorizationService"/> value that identifies the default settings that are will be
        ///     used to authorize the client.
        /// </value>
        public OpcClassicAuthorizationService? AuthorizationService { get; set; }

        /// <summary>
        ///     Gets or sets the COM impersonation level that identifies the default settings that the wrapper server will
        ///     allow for performing requests of the client.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcClassicImpersonationLevel"/> value that identifies the default settings that the wrapper
        ///     server will allow for performing requests of the client.
        /// </value>
        public OpcClassicImpersonationLevel? ImpersonationLevel { get; set; }

        /// <summary>
        ///     Gets or sets the COM proxy capabilities that identifies the default settings that this wrapper server
        ///     will allow except proxy.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcClassicProxyCapabilities"/> value that identifies the default settings that this
        ///     wrapper server will allow except proxy.
        /// </value>
        public OpcClassicProxyCapabilities? ProxyCapabilities { get; set; }
       
        /// <summary>
        ///     Gets or sets the certificate the application will use to authenticate itself or null.
        /// </summary>
        /// <value>
        ///     The <see cref="X509Certificate2"/> instance that contains the certificate the application will use to
        ///     authenticate itself or null.
        /// </value>
        /// <remarks>
        ///     Generated if the value is <see langword="null" />.
        /// </remarks>
        public X509Certificate2? Certificate { get; set; }

        /// <summary>
        ///     Gets or sets the certificate stores used by the server.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcCertificateStores"/> that contains the certificate stores used by the server.
        /// </value>
        public OpcCertificateStores CertificateStores { get; set; }

        /// <summary>
        ///     Gets a collection of endpoint security policies the client can use.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcSecurityPolicyCollection"/> that contains the endpoint security policies the client can use.
        /// </value>
        public OpcSecurityPolicyCollection EndpointPolicies { get; }

        /// <summary>
        ///     Gets or sets the identity to impersonate when connecting to the remote machine.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcClassicIdentity"/> that identifies the identity to impersonate when connecting to
        ///     the remote machine.
        /// </value>
        public OpcClassicIdentity? HostIdentity { get; set; }

        /// <summary>
        ///     Gets a collection of interfaces the server supports exposing.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcClassicInterfaceCollection"/> that contains the interfaces the server supports exposing.
        /// </value>
        public OpcClassicInterfaceCollection Interfaces { get; }

        /// <summary>
        ///     Gets a collection of locales the server supports.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcLocaleCollection"/> that contains the locales the server supports.
        /// </value>
        public OpcLocaleCollection Locales { get; }

        public OpcClassicOrganization Organization { get; set; }

        /// <summary>
        ///     Gets or sets the security the wrapper server will support.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcSecurity"/> that identifies the security the wrapper server will support.
        /// </value>
        public OpcSecurity? Security { get; set; }

        /// <summary>
        ///     Gets or sets whether the server will add Browse node for browsing hierarchical item IDs.
        /// </summary>
        /// <value>
        ///     The <see cref="Boolean"/> that identifies whether the server will add Browse node for browsing hierarchical item IDs.
        /// </value>
        /// <remarks>
        ///     This is to work around clients that expect servers to support HierarchicalIDs.
        /// </remarks>
        public Boolean SupportsBrowseTo { get; set; }

        /// <summary>
        ///     Gets or sets whether the break detection should be used to disconnect clients (which otherwise block).
        /// </summary>
        /// <value>
        ///     The <see cref="Boolean"/> that identifies whether the break detection should be used.
        /// </value>
        public Boolean UseBreakMonitoring { get; set; }

        /// <summary>
        /// No default is set here, so the enum's default value applies until configured.
        /// </summary>
        public OpcTransport Transport { get; set; }

        /// <summary>
        ///     Gets the address that the remote server provides for clients.
        /// </summary>
        /// <value>
        ///     The <see cref="Uri"/> that identifies the address that the remote server provides for clients.
        /// </value>
        public Uri WrappedAddress { get; }

        /// <summary>
        ///     Gets the endpoint of the remote server.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcClassicApplicationDescription"/> that contains the endpoint of the remote server.
        /// </value>
        public OpcClassicApplicationDescription WrappedServer { get; }

        /// <summary>
        /// Returns false with a null setup when the address does not parse into a wrapped server
        /// description. The constructor can still throw InvalidOperationException if no free port
        /// can be generated.
        /// </summary>
        public static Boolean TryCreate(Uri address, out OpcClassicWrapperSetup? setup)
        {
            setup = null;

            if (OpcClassicApplicationDescription.TryCreate(address, out OpcClassicApplicationDescription? wrappedServer))
                setup = new OpcClassicWrapperSetup(address, wrappedServer);

            return setup != null;
        }

        private static Uri CreateAddress(Uri wrappedAddress, OpcClassicApplicationDescription wrappedServer)
        {
            var endpoint = new UriBuilder();
            endpoint.Scheme = Opc.DaldaNix.Connectivity.Schemes.OpcWrapper;
            // The wrapper host is always the local machine name, not the wrapped server's host.
            // Mono uses Environment.MachineName instead of Dns.GetHostName.
            endpoint.Host = Utils.IsRunningOnMono() ? Environment.MachineName : Dns.GetHostName();

            // Without an explicit port, a free local port is generated. For example, an address
            // with no port may give a wrapper on port 49731.
            if (wrappedAddress.IsDefaultPort)
            {
                // generate unused port
                endpoint.Port = GeneratePort();

                // when no port was generated (port is -1) then use the default (well-known) port
                if (endpoint.Port == -1)
                    endpoint.Port = 4840;
            }
            else
            {
                // An explicit port is reused as-is for the wrapper. For example, a wrapped address
                // on port 4841 gives a wrapper address on port 4841 of the local host.
                endpoint.Port = wrappedAddress.Port;
            }

            return endpoint.Uri;
        }

        /// <summary>
        /// Binding the loopback listener to port 0 makes the operating system pick a free port. The
        /// listener is stopped again before the number is returned.
        /// </summary>
        private static Int32 GeneratePort()
        {
            try
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                try
                {
                    listener.Start();
                    var localEndpoint = (IPEndPoint)listener.LocalEndpoint;
                    return localEndpoint.Port;
                }
                finally
                {
                    listener.Stop();
                }
            }
            catch (Exception e)
            {
                // Any socket failure surfaces from the constructor, and so from TryCreate.
                throw new InvalidOperationException("Cannot generate unused port. Please, specify explicit wrapper port.", e);
            }
        }

        /// <summary>
        /// Explicitly configured interfaces take precedence. With none, the wrapped host is asked
        /// by discovery. If discovery finds nothing, DA 1.0 and DA 2.0 are assumed. The default
        /// fallback cannot return null, so the result is never null.
        /// </summary>
        public OpcClassicEndpointDescription? GetEndpoint()
        {
            OpcClassicEndpointDescription? endpoint = null;

            if (Interfaces.Count == 0)
            {
                endpoint = CreateEndpointFromDiscovery();
            }
            else
            {
                endpoint = CreateEndpointFromSetup();
            }

            // Default endpoint
            if (endpoint == null)
            {
                endpoint = CreateEndpointFromDefaults();
            }

            // Append additional server description.
            if (endpoint != null)
            {
                endpoint.Server.HostIdentity = this.HostIdentity;

                OpcLocaleCollection sourceCollection = this.Locales;
                OpcLocaleCollection targetCollection = endpoint.Locales;

                // The setup's locales are appended after any locales the endpoint already carries.
                foreach (var culture in sourceCollection)
                    targetCollection.Add(culture);
            }

            return endpoint;
        }

        private OpcClassicEndpointDescription CreateEndpointFromDefaults()
        {
            return new OpcClassicEndpointDescription(this.WrappedServer, OpcClassicInterfaces.Da10, OpcClassicInterfaces.Da20);
        }

        private OpcClassicEndpointDescription? CreateEndpointFromDiscovery()
        {
            var remote = this.WrappedServer;

            OpcClassicEndpointDescription? endpoint = null;

            try
            {
                // Discovery errors are swallowed, so an unreachable host or denied access falls
                // back to the defaults. The first discovered endpoint with a matching ClassId is
                // used.
                using var client = new DaldaNix.Client.Classic.OpcClassicDiscoveryClient(remote.Host!, this.HostIdentity);
                foreach (OpcClassicEndpointDescription wrappedEndpoint in client.DiscoverEndpoints())
                {
                    if (wrappedEndpoint.Server.ClassId == remote.ClassId)
                    {
                        endpoint = wrappedEndpoint;
                        break;
                    }
                }
            }
            catch (Exception)
            {/*ignore errors */}

            return endpoint;
        }

        private OpcClassicEndpointDescription CreateEndpointFromSetup()
        {
            // The first configured interface becomes the primary one and the rest are additional.
            // The caller has already checked that Interfaces is not empty.
            return new OpcClassicEndpointDescription(this.WrappedServer, Interfaces.First(), Interfaces.Skip(1));
        }
    }
}

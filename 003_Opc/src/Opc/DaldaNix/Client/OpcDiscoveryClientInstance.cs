/*
 * Wraps an OPC UA DiscoveryClient that is bound to one discovery URL, for asking a server for its
 * endpoints and for the servers it knows. Each constructor builds an endpoint configuration and
 * creates the inner client from it. A ServiceResultException from creation or from either
 * discovery call is rethrown as an OpcException with an empty context. Endpoints from discovery
 * get the discovery URL's host and port before they are wrapped; server descriptions are wrapped
 * unchanged. Dispose releases the inner client, while Close only forwards to it and returns its
 * status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Client
{
    internal class OpcDiscoveryClientInstance : IDisposable
    {
        #region Fields

        private readonly DiscoveryClient origin;

        #endregion Fields

        #region Constructors and Destructor

        /// <summary>
        /// Uses a default OpcEndpointConfiguration; the other constructor derives one from an
        /// application configuration.
        /// </summary>
        public OpcDiscoveryClientInstance(Uri discoveryUrl)
        {
            Guard.NotNull(discoveryUrl, "discoveryUrl");

            this.DiscoveryUrl = discoveryUrl;
            this.Configuration = new OpcEndpointConfiguration();

            try
            {
                this.origin = DiscoveryClient.Create(discoveryUrl, this.Configuration.GetContent());
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(OpcContext.Empty, ex);
            }
        }

        public OpcDiscoveryClientInstance(Uri discoveryUrl, OpcApplicationConfiguration configuration)
        {
            Guard.NotNull(discoveryUrl, "discoveryUrl");
            Guard.NotNull(configuration, "configuration");

            this.DiscoveryUrl = discoveryUrl;
            this.Configuration = OpcEndpointConfiguration.From(configuration);

            try
            {
                this.origin = DiscoveryClient.Create(discoveryUrl, this.Configuration.GetContent());
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(OpcContext.Empty, ex);
            }
        }

        #endregion Constructors and Destructor

        #region Public Properties

        public OpcEndpointConfiguration Configuration { get; }

        public Uri DiscoveryUrl { get; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// The inner client's result is cast straight to OpcStatus.
        /// </summary>
        public OpcStatus Close()
        {
            return (OpcStatus)this.origin.Close();
        }

        /// <summary>
        /// A null profileUris sends a null filter rather than an empty list.
        /// </summary>
        public OpcEndpointDescriptionCollection DiscoverEndpoints(IEnumerable<string> profileUris)
        {
            EndpointDescriptionCollection endpoints = null;

            try
            {
                endpoints = this.origin.GetEndpoints(ToCollection(profileUris));
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(OpcContext.Empty, ex);
            }

            // Rewrites the URLs in place on the SDK objects, so the wrapped descriptions carry the
            // rewritten values.
            EnsureFirewallAwareness(endpoints);

            return new OpcEndpointDescriptionCollection(endpoints.Select(delegate (EndpointDescription endpoint)
            {
                return new OpcEndpointDescription(endpoint);
            }).ToList());
        }

        /// <summary>
        /// Unlike DiscoverEndpoints, no URLs are rewritten here.
        /// </summary>
        public OpcApplicationDescriptionCollection DiscoverServers(IEnumerable<string> serverUris)
        {
            ApplicationDescriptionCollection servers = null;

            try
            {
                servers = this.origin.FindServers(ToCollection(serverUris));
            }
            catch (ServiceResultException ex)
            {
                throw new OpcException(OpcContext.Empty, ex);
            }

            return new OpcApplicationDescriptionCollection(servers.Select(delegate (ApplicationDescription server)
            {
                return new OpcApplicationDescription(server);
            }).ToList());
        }

        #endregion Public Methods

        #region Non-Public Members

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.origin != null)
                    this.origin.Dispose();
            }
        }

        /// <summary>
        /// Keeps null as null, so a missing filter is passed on unchanged.
        /// </summary>
        private static StringCollection ToCollection(IEnumerable<string> values)
        {
            if (values == null)
                return null;

            return new StringCollection(values);
        }

        private void EnsureFirewallAwareness(EndpointDescriptionCollection endpoints)
        {
            var discoveryUrl = this.DiscoveryUrl;

            for (int index = 0; index < endpoints.Count; index++)
            {
                // NOTE: Make sure that we always use the discovery URL for the endpoints to avoid
                // being incompatible with firewalls and to avoid not connectable computer names.
                //
                // For more information: https://stackoverflow.com/questions/49048570

                var endpoint = endpoints[index];
                var endpointUrlString = endpoint.EndpointUrl;

                if (endpointUrlString != null && Uri.TryCreate(endpointUrlString, UriKind.Absolute, out Uri endpointUri))
                {
                    if (endpointUri.Scheme != discoveryUrl.Scheme)
                        continue;

                    // EXAMPLE: localhost | opc.tcp://localhost:4840/{room/inex/path}
                    var endpointUriBuilder = new UriBuilder(endpointUri);
                    endpointUriBuilder.Host = discoveryUrl.DnsSafeHost;
                    endpointUriBuilder.Port = discoveryUrl.Port;

                    // Keeps the server's own URL in EndpointUrlRaw before EndpointUrl is
                    // overwritten.
                    endpoint.EndpointUrlRaw = endpoint.EndpointUrl;
                    endpoint.EndpointUrl = endpointUriBuilder.ToString();
                }
            }
        }

        #endregion Non-Public Members
    }
}

/*
 * Wraps an Opc.Ua.DiscoveryClient that is created from a discovery URL and an endpoint
 * configuration, which is either a default one or derived from an application configuration. Every
 * service call to the wrapped client converts a ServiceResultException into an OpcException with
 * an empty context. DiscoverEndpoints also rewrites the URLs of the returned endpoints so they
 * point at the discovery host and port. Disposing the instance disposes the wrapped client.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    internal class OpcDiscoveryClientInstance
        : IDisposable
    {
        private readonly Opc.Ua.DiscoveryClient origin;


        /// <summary>
        /// Uses a new default OpcEndpointConfiguration, and its content is handed to the wrapped
        /// client when that client is created.
        /// </summary>
        public OpcDiscoveryClientInstance(Uri discoveryUrl)
        {
            discoveryUrl.To(nameof(discoveryUrl)).NotNull();

            this.DiscoveryUrl = discoveryUrl;
            this.Configuration = new OpcEndpointConfiguration();
            try
            {
                this.origin = Opc.Ua.DiscoveryClient.Create(discoveryUrl, this.Configuration.GetContent());
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(OpcContext.Empty, exception);
            }
        }

        /// <summary>
        /// Works like the other constructor, except that the endpoint configuration comes from the
        /// given application configuration, which must not be null.
        /// </summary>
        public OpcDiscoveryClientInstance(Uri discoveryUrl, OpcApplicationConfiguration configuration)
        {
            discoveryUrl.To(nameof(discoveryUrl)).NotNull();
            configuration.To(nameof(configuration)).NotNull();

            this.DiscoveryUrl = discoveryUrl;
            this.Configuration = OpcEndpointConfiguration.From(configuration);
            try
            {
                this.origin = Opc.Ua.DiscoveryClient.Create(discoveryUrl, this.Configuration.GetContent());
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(OpcContext.Empty, exception);
            }
        }


        public OpcEndpointConfiguration Configuration
        { get; }

        public Uri DiscoveryUrl
        { get; }


        public OpcStatus Close()
        {
            return this.origin.Close();
        }

        /// <summary>
        /// Wraps each returned endpoint in an OpcEndpointDescription, keeping the order returned by
        /// the server.
        /// </summary>
        public OpcEndpointDescriptionCollection DiscoverEndpoints(IEnumerable<string> profileUris)
        {
            Opc.Ua.EndpointDescriptionCollection origin = null;
            try
            {
                origin = this.origin.GetEndpoints(ToCollection(profileUris));
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(OpcContext.Empty, exception);
            }

            // Runs before wrapping, so the descriptions passed to OpcEndpointDescription already
            // carry the rewritten URLs.
            EnsureFirewallAwareness(origin);

            return new OpcEndpointDescriptionCollection(origin
                .Select(endpoint => new OpcEndpointDescription(endpoint))
                    .ToList());
        }

        /// <summary>
        /// Unlike DiscoverEndpoints, this leaves the returned URLs unchanged.
        /// </summary>
        public OpcApplicationDescriptionCollection DiscoverServers(IEnumerable<string> serverUris)
        {
            Opc.Ua.ApplicationDescriptionCollection origin = null;
            try
            {
                origin = this.origin.FindServers(ToCollection(serverUris));
            }
            catch (Opc.Ua.ServiceResultException exception)
            {
                throw new OpcException(OpcContext.Empty, exception);
            }

            return new OpcApplicationDescriptionCollection(origin
                .Select(server => new OpcApplicationDescription(server))
                    .ToList());
        }


        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.origin != null)
            {
                this.origin.Dispose();
            }
        }


        /// <summary>
        /// A null input becomes a null collection rather than an empty one, and that null is passed
        /// on to the service call.
        /// </summary>
        private static Opc.Ua.StringCollection ToCollection(IEnumerable<string> values)
        {
            if (values != null)
                return new Opc.Ua.StringCollection(values);

            return null;
        }


        /// <summary>
        /// Example: when discovery used host a and port 4840, an endpoint on host b and port 4841
        /// with path /x becomes host a, port 4840, path /x. Endpoints with a missing or
        /// non-absolute URL, or with a different scheme, are left unchanged.
        /// </summary>
        private void EnsureFirewallAwareness(Opc.Ua.EndpointDescriptionCollection endpoints)
        {
            var discoveryUrl = this.DiscoveryUrl;

            for (var i = 0; i < endpoints.Count; i++)
            {
                var description = endpoints[i];

                if (description.EndpointUrl is string url &&
                    Uri.TryCreate(url, UriKind.Absolute, out Uri endpointUrl) &&
                    endpointUrl.Scheme == discoveryUrl.Scheme)
                {
                    var uriBuilder = new UriBuilder(endpointUrl);
                    uriBuilder.Host = discoveryUrl.DnsSafeHost;
                    uriBuilder.Port = discoveryUrl.Port;

                    // Keeps the URL reported by the server before it is overwritten.
                    description.EndpointUrlRaw = description.EndpointUrl;
                    description.EndpointUrl = uriBuilder.ToString();
                }
            }
        }
    }
}

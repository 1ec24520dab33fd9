using System;
using System.Collections.Generic;
using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The stack server an <see cref="OpcDiscoveryServer"/> runs; it is started with the
    /// configuration of its owner and answers the discovery services. It keeps the servers that
    /// registered with it while they are online and lists them beside itself.
    /// </summary>
    internal sealed class DiscoveryServerCore : StandardServer
    {
        #region Private Fields

        private readonly Dictionary<string, RegisteredServer> registeredServers
            = new Dictionary<string, RegisteredServer>(StringComparer.Ordinal);

        #endregion

        #region Constructors

        public DiscoveryServerCore(OpcDiscoveryServer owner)
        {
            this.Owner = owner;
        }

        #endregion

        #region Properties

        public OpcDiscoveryServer Owner { get; }

        #endregion

        #region Start/Stop

        /// <summary>
        /// Stops the server; the registrations end with it.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

            lock (this.registeredServers)
            {
                this.registeredServers.Clear();
            }
        }

        #endregion

        #region Discovery

        /// <summary>
        /// Keeps the registered server while it is online; a server going offline is removed.
        /// </summary>
        public override ResponseHeader RegisterServer(RequestHeader requestHeader, RegisteredServer server)
        {
            this.ValidateRequest(requestHeader);

            if (server == null || string.IsNullOrEmpty(server.ServerUri))
            {
                throw new ServiceResultException(StatusCodes.BadServerUriInvalid);
            }

            if (server.IsOnline && server.DiscoveryUrls.Count == 0)
            {
                throw new ServiceResultException(StatusCodes.BadDiscoveryUrlMissing);
            }

            lock (this.registeredServers)
            {
                if (server.IsOnline)
                {
                    this.registeredServers[server.ServerUri] = server;
                }
                else
                {
                    this.registeredServers.Remove(server.ServerUri);
                }
            }

            return this.CreateResponse(requestHeader, StatusCodes.Good);
        }

        /// <summary>
        /// Lists the discovery server and the registered servers (those named in
        /// <paramref name="serverUris"/>, when any are named).
        /// </summary>
        public override ResponseHeader FindServers(RequestHeader requestHeader, string endpointUrl, StringCollection localeIds, StringCollection serverUris, out ApplicationDescriptionCollection servers)
        {
            var responseHeader = base.FindServers(requestHeader, endpointUrl, localeIds, serverUris, out servers);

            lock (this.registeredServers)
            {
                foreach (var server in this.registeredServers.Values)
                {
                    if (serverUris != null && serverUris.Count > 0 && !serverUris.Contains(server.ServerUri))
                    {
                        continue;
                    }

                    servers.Add(new ApplicationDescription()
                    {
                        ApplicationUri = server.ServerUri,
                        ProductUri = server.ProductUri,
                        ApplicationName = server.ServerNames.Count > 0 ? server.ServerNames[0] : null,
                        ApplicationType = server.ServerType,
                        GatewayServerUri = server.GatewayServerUri,
                        DiscoveryUrls = new StringCollection(server.DiscoveryUrls)
                    });
                }
            }

            return responseHeader;
        }

        #endregion
    }
}

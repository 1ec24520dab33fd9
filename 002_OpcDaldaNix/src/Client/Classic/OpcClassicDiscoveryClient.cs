using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua.Com;
using Opc.DaldaNix.Classic;

namespace Opc.DaldaNix.Client.Classic
{
    /// <summary>
    /// Represents a client to perform discovery on OPC Classic servers.
    /// 
    ///  Use the <see cref="DiscoverEndpoints()"/> method to discover endpoints
    ///  which are available for further connections by the <see cref="OpcClient"/>.
    ///  
    ///  To discover available OPC servers that currently only return the progIDs
    ///  use the <see cref="DiscoverServers()"/> method.
    /// 
    ///  <see cref="OpcClassicDiscoveryClient"/> is not thread-safe.
    /// </summary>
    [DebuggerDisplay("Host = {Host}")]
    public class OpcClassicDiscoveryClient 
        : System.IDisposable
    {
        /// <summary>
        /// The factory is created and connected in the constructor, so every discovery call runs
        /// over this one connection until Close or Dispose.
        /// </summary>
        private readonly ServerFactory _serverFactory;
        private readonly string _host;
        private readonly OpcClassicIdentity _hostIdentity;

        /// <summary>
        /// Initializes a new instance of <see cref="OpcClassicDiscoveryClient"/>
        /// for the local host where all specifications are supported.
        /// </summary>
        public OpcClassicDiscoveryClient() 
            : this(host: "localhost")
        {

        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcClassicDiscoveryClient"/>
        /// for the specified host where all specifications are supported.
        /// </summary>
        /// <param name="host">The host name to connect to.</param>
        public OpcClassicDiscoveryClient(string host)
            : this(host, null)
        {

        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcClassicDiscoveryClient"/>
        /// for the specified host and client identity where all specifications
        /// are supported.
        /// </summary>
        /// <param name="host">The host name to connect to.</param>
        /// <param name="hostIdentity">The host identity to connect with.</param>
        public OpcClassicDiscoveryClient(string host, OpcClassicIdentity hostIdentity)
        {
            // An empty host is rejected here, before any connection attempt is made.
            ArgumentGuard.NotNullOrEmpty(host, nameof(host));

            _host = host;
            _hostIdentity = hostIdentity;
            _serverFactory = new ServerFactory();

            try
            {
                // A null identity unwraps to the default UserIdentity, so the connection is made
                // without explicit credentials.
                _serverFactory.Connect(host, ContainerUnwrapper.ContentOrDefault<UserIdentity>(hostIdentity));
            }
            catch (System.Exception ex) when (ex is Opc.Ua.ServiceResultException e)
            {
                throw new OpcException(OpcContext.Empty, e);
            }
        }

        /// <summary>
        /// Gets the name of the host to connect to.
        /// </summary>
        public string Host { get => _host; }

        /// <summary>
        /// Gets the identity information for the host.
        /// </summary>
        public OpcClassicIdentity HostIdentity { get => _hostIdentity; }

        /// <summary>
        /// Closes the connection to the OPC Classic server.
        /// </summary>
        /// <returns>An <see cref="OpcStatus"/> object that indicates the success
        ///  or failure of the operation.</returns>
        public OpcStatus Close()
        {
            // Close never throws; any failure while disconnecting is reported as a Bad status
            // instead.
            try
            {
                _serverFactory.Disconnect();
                return OpcStatusCode.Good;
            }
            catch
            {
                return OpcStatusCode.Bad;
            }
        }

        /// <summary>
        /// Discovers endpoints that are available for connection.
        /// </summary>
        /// <returns>A collection of discovered endpoints.</returns>
        public OpcClassicEndpointDescriptionCollection DiscoverEndpoints()
        {
            var collection = new OpcClassicEndpointDescriptionCollection();
            // Endpoints are keyed by server URI, so a server that matches several interface
            // specifications yields only one endpoint description.
            var endpointSpecifications = new Dictionary<System.Uri, List<OpcClassicInterface>>();

            foreach (var specification in OpcClassicInterfaces.All)
            {
                // Each specification is queried on its own so the caller can record which
                // specifications every server supports.
                var applicationDescriptions = DiscoverServers(specification);

                foreach (var applicationDescription in applicationDescriptions)
                {
                    if (!endpointSpecifications.TryGetValue(
                        applicationDescription.Uri, out var specifications))
                    {
                        specifications = new List<OpcClassicInterface>();
                        endpointSpecifications.Add(applicationDescription.Uri, specifications);
                    }

                    // Specifications are appended in the order OpcClassicInterfaces.All() returns
                    // them, so the first one found for a server becomes its main specification.
                    specifications.Add(specification);
                }
            }

            foreach (var item in endpointSpecifications)
            {
                // Each list holds at least one entry, because a key is only added together with
                // its first specification.
                var mainSpecification = item.Value[0];
                var restSpecifications = item.Value.Skip(1);
                var endpointDescription = new OpcClassicEndpointDescription(
                    item.Key, mainSpecification, restSpecifications);

                collection.Add(endpointDescription);
            }

            return collection;
        }

        /// <summary>
        /// Discovers all servers w/o looking for specific specification support.
        /// </summary>
        /// <returns>A collection of discovered servers.</returns>
        public OpcClassicApplicationDescriptionCollection DiscoverServers()
        {
            return DiscoverServers(System.Array.Empty<OpcClassicInterface>());
        }

        /// <summary>
        /// Discovers all servers supporting one or more of the specified specifications.
        /// </summary>
        /// <returns>A collection of discovered servers.</returns>
        public OpcClassicApplicationDescriptionCollection DiscoverServers(IEnumerable<OpcClassicInterface> interfaceSpecifications)
        {
            // The final argument is the same flag passed as false by the other guards in these
            // files; an empty sequence is valid and selects the default specification set below.
            ArgumentGuard.NotNull(interfaceSpecifications, nameof(interfaceSpecifications), true);

            var collection = new OpcClassicApplicationDescriptionCollection();
            var specifications = new List<Specification>();

            // With no specifications given, the default set below (AE 1.0, DA 1.0/2.0/3.0, HDA
            // 1.0) is used instead of an empty filter.
            if (interfaceSpecifications.Any())
            {
                foreach (var specification in interfaceSpecifications)
                {
                    // The "B" format writes the GUID in braces, for example
                    // "{8d9bebca-5272-46cf-9d13-7d7f2b8a66c9}".
                    specifications.Add(new Specification(
                        specification.Identifier.ToString("B"),
                        specification.Name));
                }
            }
            else
            {
                specifications.Add(Specification.Ae10);
                specifications.Add(Specification.Da10);
                specifications.Add(Specification.Da20);
                specifications.Add(Specification.Da30);
                specifications.Add(Specification.Hda10);
            }

            System.Uri[] servers;

            try
            {
                servers = _serverFactory.GetAvailableServers(
                    specifications.ToArray());
            }
            catch (System.Exception ex) when (ex is Opc.Ua.ServiceResultException e)
            {
                throw new OpcException(OpcContext.Empty, e);
            }

            for (int i = 0; i < servers.Length; i++)
            {
                // A URI that TryCreate cannot turn into a description is skipped silently rather
                // than failing the whole discovery.
                if (OpcClassicApplicationDescription
                    .TryCreate(servers[i], out var description))
                {
                    // Each description takes this client's identity so that later connections to
                    // the server reuse the same credentials.
                    description.HostIdentity = this.HostIdentity;
                    collection.Add(description);
                }
            }

            return collection;
        }

        /// <summary>
        /// Discovers all servers supporting one or more of the specified specifications.
        /// </summary>
        /// <returns>A collection of discovered servers.</returns>
        public OpcClassicApplicationDescriptionCollection DiscoverServers(params OpcClassicInterface[] interfaceSpecifications)
        {
            // A null params array reaches the enumerable overload as null, and its guard then
            // handles it.
            return DiscoverServers(interfaceSpecifications.AsEnumerable());
        }

        #region IDisposable

        /// <summary>
        /// Disposes the object and frees resources for the Garbage Collector.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object and frees resources for the Garbage Collector.
        /// </summary>
        /// <param name="disposing">If true, resource should be disposed, if false, it should not.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The factory is only disposed on the explicit path; the finalizer path does not touch
            // it.
            if (disposing && _serverFactory != null)
            {
                _serverFactory.Dispose();
            }
        }

        #endregion
    }
}

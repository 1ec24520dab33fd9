namespace Opc.DaldaNix.Server.Classic
{
    using System.Linq;
    using Opc.Ua;
    using Opc.Ua.Com;
    using Opc.Ua.Com.Client;
    using Opc.Ua.Server;
    using Opc.DaldaNix;
    using Opc.DaldaNix.Classic;

    /// <summary>
    /// Implements the server instance used for the classic OPC wrapper.
    /// </summary>
    internal sealed class OpcClassicWrapperServerInstance : ComWrapperServer
    {
        /// <summary>
        /// The owner is handed this instance's message context in the constructor, before the
        /// server is started.
        /// </summary>
        private readonly object syncRoot;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClassicWrapperServerInstance"/> class
        /// with the specified owner.
        /// </summary>
        /// <param name="owner">
        /// The <see cref="OpcClassicWrapperServer"/> object that owns the instance.
        /// </param>
        public OpcClassicWrapperServerInstance(OpcClassicWrapperServer owner)
        {
            Require.NotNull(owner, nameof(owner));
            this.Owner = owner;
            this.Owner.AcquireMessageContext(this.MessageContext);
            this.syncRoot = new object();
        }

        /// <summary>
        /// Gets the <see cref="OpcClassicWrapperServer"/> that owns the <see cref="OpcClassicWrapperServerInstance"/>.
        /// </summary>
        public OpcClassicWrapperServer Owner { get; }

        /// <summary>
        /// Gets an internal data of the server.
        /// </summary>
        internal IServerInternal InternalData => this.ServerInternal;

        /// <summary>
        /// Creates a new endpoint for the given configuration.
        /// </summary>
        internal override EndpointConfiguration CreateEndpointConfiguration(
            ApplicationConfiguration configuration)
        {
            var result = base.CreateEndpointConfiguration(configuration);
            // The cast relies on the owner's address-scope values matching EndpointAddressScope
            // number for number.
            result.AddressScope  = (EndpointAddressScope)this.Owner.Binding.AddressScope;
            // The owner's addresses are appended to those the base configuration already holds;
            // they do not replace them.
            result.Addresses.AddRange(this.Owner.Binding.Addresses); // Add IP-Addresses to endpoint.
            result.UseExclusiveAddress = this.Owner.Binding.UseExclusiveAddress;

            return result;
        }

        /// <summary>
        /// Returns the properties to expose on the server object.
        /// </summary>
        protected override ServerProperties LoadServerProperties()
        {
            var result = base.LoadServerProperties();
            var info = this.Owner.GetInfo();
            result.ManufacturerName = info.CompanyName;
            result.ProductName = info.ProductName;
            result.BuildDate = info.BuildDate;

            var version = info.ProductVersion;
            result.SoftwareVersion = $"{version.Major}.{version.Minor}";
            result.BuildNumber = $"{version.Revision}.{version.Build}";

            return result;
        }

        /// <summary>
        /// Called when the server is starting.
        /// </summary>
        protected sealed override void OnServerStarting(ApplicationConfiguration configuration)
        {
            base.OnServerStarting(configuration);
            // Runs after base start-up, so the owner receives the message context as it stands
            // once the base class has started.
            this.Owner.AcquireMessageContext(this.MessageContext);
        }

        /// <summary>
        /// Prepares the specified configuration for communication with the server.
        /// </summary>
        /// <param name="configuration">
        /// The <see cref="ComClientConfiguration"/> to prepare.
        /// </param>
        protected override void PrepareConfiguration(ComClientConfiguration configuration)
        {
            base.PrepareConfiguration(configuration);
            configuration.ExceptionCallback = this.Owner.ExceptionCallback;

            if (configuration is ComDaClientConfiguration daConfiguration)
            {
                // Any other organization value leaves the organization from the base preparation
                // unchanged.
                switch (this.Owner.Organization)
                {
                    case OpcClassicOrganization.Flat:
                        daConfiguration.Organization = ComOrganization.Flat;
                        break;
                    case OpcClassicOrganization.Hierarchical:
                        daConfiguration.Organization = ComOrganization.Hierarchial;
                        break;
                }

                daConfiguration.BrowseToNotSupported = !this.Owner.SupportsBrowseTo;
            }

            var remoteServerUrl = configuration.ServerUrl;
            // Only the first endpoint whose URI string matches the server URL ordinally sets the
            // host identity. With no match, the identity from the base preparation stays. A
            // matching endpoint without a host identity sets it to null.
            foreach (var remoteEndpoint in this.Owner.RemoteEndpoints)
            {
                if (!string.Equals(
                    remoteEndpoint.Server.Uri.ToString(),
                    remoteServerUrl,
                    System.StringComparison.Ordinal))
                {
                    continue;
                }

                configuration.HostIdentity = remoteEndpoint.Server
                    .HostIdentity?.GetContent<Opc.Ua.Com.UserIdentity>();
                break;
            }
        }

        /// <summary>
        /// Called after the server has been started.
        /// </summary>
        protected override void StartApplication(ApplicationConfiguration configuration)
        {
            base.StartApplication(configuration);

            var manager = this.ServerInternal.NodeManager;
            if (manager == null)
            {
                return;
            }

            // Check for error condition where all channels failed to initialize.
            var hasActiveClient = manager.NodeManagers
                .Select(child => new { NodeManager = child, Client = child as ComClientNodeManager })
                .Where(o => o.Client != null)
                .Select(o => new { o.NodeManager, Manager = o.Client.SystemContext.SystemHandle })
                .Select(o => new { o.NodeManager, Manager = o.Manager as ComClientManager })
                .Where(o => o.Manager != null)
                .Select(o => o.Manager.DefaultClient)
                .All(client => client.Unknown == null);

            // The flag is true when every COM client manager's default client has no COM object.
            // It is also true when there is no such manager at all, since All returns true for an
            // empty sequence. The server is stopped before throwing so a failed start does not
            // leave it running.
            if (hasActiveClient)
            {
                this.Stop();
                throw new OpcException(OpcContext.Empty, OpcStatusCode.BadServiceUnsupported);
            }
        }
    }
}

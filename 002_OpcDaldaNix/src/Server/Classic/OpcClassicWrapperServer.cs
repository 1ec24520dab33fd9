/*
 * Offers one or more classic OPC DA, HDA and AE servers through an OPC UA server by turning each
 * remote classic endpoint into COM client configurations for the wrapper. The constructors gather
 * a required primary endpoint and any additional endpoints into RemoteEndpoints and create the
 * OpcClassicWrapperServerInstance that does the serving, while Create builds a server from an
 * OpcClassicWrapperSetup. CreateConfiguration ensures at least one security policy and stores a
 * ComWrapperServerConfiguration extension built by CreateWrapperConfiguration, which merges the
 * endpoints' client configurations, one per interface category at its highest version, into any
 * wrapped servers already configured. StartCore starts the instance and only then caches its
 * system context; until that happens SystemContext returns an empty context owned by this server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Com.Client;
using Opc.DaldaNix.Client;
using Opc.DaldaNix.Classic;
using ApplicationConfiguration = Opc.Ua.ApplicationConfiguration;

namespace Opc.DaldaNix.Server.Classic {
    /// <summary>
    /// Provides a classic OPC wrapper to offer OPC DA/HDA/AE servers via OPC UA.
    /// </summary>
    internal class OpcClassicWrapperServer : OpcServerBase {

        #region Constants

        /// <summary>
        /// 10000, assigned as MaxReconnectWait to every client configuration that
        /// CreateClientConfigurations produces.
        /// </summary>
        private static readonly int DefaultReconnectTimeout = 10 * 1000;

        #endregion

        #region Fields

        /// <summary>
        /// Stays null until StartCore has started the instance.
        /// </summary>
        private OpcContext systemContext;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClassicWrapperServer"/> class.
        /// </summary>
        public OpcClassicWrapperServer(string address, OpcClassicEndpointDescription remoteEndpoint, IEnumerable<OpcClassicEndpointDescription> additionalRemoteEndpoints)
            : this(new Uri(address), remoteEndpoint, additionalRemoteEndpoints) {
        }

        /// <summary>
        /// Goes through the IEnumerable overload and then the Uri overload, so a string that is not
        /// an absolute URI makes the Uri constructor throw before any endpoint is checked.
        /// </summary>
        public OpcClassicWrapperServer(string address, OpcClassicEndpointDescription remoteEndpoint, params OpcClassicEndpointDescription[] additionalRemoteEndpoints)
            : this(address, remoteEndpoint, (IEnumerable<OpcClassicEndpointDescription>)additionalRemoteEndpoints) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClassicWrapperServer"/> class.
        /// </summary>
        public OpcClassicWrapperServer(Uri address, OpcClassicEndpointDescription remoteEndpoint, IEnumerable<OpcClassicEndpointDescription> additionalRemoteEndpoints)
            : base(OpcServerType.Server, address) {

            // Remote Endpoint
            OpcEntityGuard.NotNull(remoteEndpoint, nameof(remoteEndpoint));
            // An empty list of additional endpoints is accepted; only the primary endpoint has to
            // be supplied.
            OpcEntityGuard.NotNull(additionalRemoteEndpoints, nameof(additionalRemoteEndpoints), allowEmpty: true);

            // The primary endpoint always comes first, followed by the additional ones in the
            // order given.
            var remoteEndpoints = new OpcClassicEndpointDescriptionCollection() { remoteEndpoint };
            foreach (var additionalRemoteEndpoint in additionalRemoteEndpoints) {
                remoteEndpoints.Add(additionalRemoteEndpoint);
            }

            // The property has no setter, but the collection can still be changed after
            // construction; CreateWrapperConfiguration reads whatever it holds at that point.
            RemoteEndpoints = remoteEndpoints;

            // Namespaces
            Organization = OpcClassicOrganization.Query;

            // Server Settings
            SupportsBrowseTo = true;

            // Local Server
            Instance = new OpcClassicWrapperServerInstance(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcClassicWrapperServer"/> class.
        /// </summary>
        public OpcClassicWrapperServer(Uri address, OpcClassicEndpointDescription remoteEndpoints, params OpcClassicEndpointDescription[] additionalRemoteEndpoints)
            : this(address, remoteEndpoints, (IEnumerable<OpcClassicEndpointDescription>)additionalRemoteEndpoints) {
        }

        #endregion

        #region Properties

        public Action<Exception> ExceptionCallback {
            get;
            set;
        }

        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public override OpcReadOnlyNamespaceCollection Namespaces { get => base.Namespaces; }

        /// <summary>
        /// The constructor sets this to Query, and Create replaces it with the setup's value.
        /// </summary>
        public OpcClassicOrganization Organization {
            get;
            set;
        }

        public OpcClassicEndpointDescriptionCollection RemoteEndpoints {
            get;
        }

        public bool SupportsBrowseTo {
            get;
            set;
        }

        /// <summary>
        /// Before StartCore runs, each read builds a new empty context owned by this server.
        /// </summary>
        public override OpcContext SystemContext {
            get { return systemContext ?? OpcContext.Empty.WithOwner(this); }
        }

        internal OpcClassicWrapperServerInstance Instance {
            get;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Wraps only the single endpoint from setup.GetEndpoint. ApplicationName is replaced only
        /// when the setup supplies a non-empty name, and the setup's endpoint policies are added to
        /// the existing ones. CertificateStores, Security and Transport may be null and are then
        /// skipped, but EndpointPolicies is enumerated without a null check.
        /// </summary>
        internal static OpcClassicWrapperServer Create(OpcClassicWrapperSetup setup) {
            var server = default(OpcClassicWrapperServer);

            var remoteEndpoint = setup.GetEndpoint();
            server = new OpcClassicWrapperServer(setup.Address, remoteEndpoint);
            server.Certificate = setup.Certificate;
            server.Organization = setup.Organization;
            server.SupportsBrowseTo = setup.SupportsBrowseTo;

            var applicationName = setup.ApplicationName;
            if (!string.IsNullOrEmpty(applicationName)) {
                server.ApplicationName = applicationName;
            }

            var endpointPolicies = setup.EndpointPolicies;
            var serverPolicies = server.Security.EndpointPolicies;
            foreach (var endpointPolicy in endpointPolicies) {
                serverPolicies.Add(endpointPolicy);
            }

            setup.CertificateStores?.TransferTo(server.CertificateStores);
            setup.Security?.CopySettingsTo(server.Security);
            setup.Transport?.CopyTo(server.Transport);

            return server;
        }

        /// <summary>
        /// Lazy iterator that yields one configuration for each interface category that has a known
        /// type. The separator is "." unless the node id factory is an OpcNominalNodeIdFactory, in
        /// which case its Separator character is used.
        /// </summary>
        private static IEnumerable<ComClientConfiguration> CreateClientConfigurations(OpcClassicEndpointDescription remoteEndpoint) {
            var locales = new StringCollection();
            foreach (var locale in remoteEndpoint.Locales) {
                locales.Add(locale);
            }

            var separatorChars = ".";
            if (OpcNodeId.Factory is OpcNominalNodeIdFactory nodeFactory) {
                separatorChars = nodeFactory.Separator.ToString();
            }

            // Yields at most one interface per category, so an endpoint that offers DA 2.0 and DA
            // 3.0 produces a single DA configuration.
            foreach (var opcInterface in GetLatestInterfaces(remoteEndpoint)) {
                ComClientConfiguration clientConfiguration = null;

                // AE sets its separator to "." here, so the null check below leaves it as ".". DA
                // and HDA receive separatorChars only if their SeperatorChars is still null at
                // that point.
                if (opcInterface.Category == OpcClassicInterfaceCategory.AlarmsAndEvents) {
                    clientConfiguration = new ComAeClientConfiguration();
                    ((ComAeClientConfiguration)clientConfiguration).SeperatorChars = ".";
                } else if (opcInterface.Category == OpcClassicInterfaceCategory.DataAccess) {
                    clientConfiguration = new ComDaClientConfiguration();
                    ((ComDaClientConfiguration)clientConfiguration).BrowseToNotSupported = false;
                } else if (opcInterface.Category == OpcClassicInterfaceCategory.HistoricalDataAccess) {
                    clientConfiguration = new ComHdaClientConfiguration();
                    ((ComHdaClientConfiguration)clientConfiguration).AddCapabilitiesToServerObject = true;
                    ((ComHdaClientConfiguration)clientConfiguration).AttributeSamplingInterval = 1000;
                    ((ComHdaClientConfiguration)clientConfiguration).TreatUncertainAsBad = true;
                    ((ComHdaClientConfiguration)clientConfiguration).PercentDataBad = 0;
                    ((ComHdaClientConfiguration)clientConfiguration).PercentDataGood = 100;
                    ((ComHdaClientConfiguration)clientConfiguration).SteppedSlopedExtrapolation = false;
                }

                // Interfaces in any category other than AE, DA or HDA produce no configuration and
                // are skipped.
                if (clientConfiguration != null) {
                    // Every configuration from one endpoint shares that endpoint's URL and differs
                    // only in ServerName.
                    clientConfiguration.ServerUrl = remoteEndpoint.Url.ToString();
                    clientConfiguration.ServerName = opcInterface.ShortName;
                    clientConfiguration.AvailableLocales = locales;
                    clientConfiguration.MaxReconnectWait = DefaultReconnectTimeout;
                    if (clientConfiguration.SeperatorChars == null) {
                        clientConfiguration.SeperatorChars = separatorChars;
                    }
                    yield return clientConfiguration;
                }
            }
        }

        /// <summary>
        /// Groups the interfaces by category and keeps the highest Version in each group; on a tie,
        /// &gt;= keeps the interface that appeared earlier. For example, DA versions 2 and 3 plus
        /// HDA version 1 yield DA 3 and HDA 1.
        /// </summary>
        private static IEnumerable<OpcClassicInterface> GetLatestInterfaces(OpcClassicEndpointDescription remoteEndpoint) {
            var groupedInterfaces = remoteEndpoint.Interfaces.GroupBy(item => item.Category);
            foreach (var interfaceGroup in groupedInterfaces) {
                var latestInterface = interfaceGroup.Aggregate((first, second) => first.Version >= second.Version ? first : second);
                yield return latestInterface;
            }
        }

        private protected sealed override ValueMatchFilter[] GetLicensingAttributes() {
            return new ValueMatchFilter[] {
                LicenseValidators.SupportsClassic
            };
        }

        [CLSCompliant(false)]
        protected override OpcApplicationConfiguration CreateConfiguration() {
            // When the base configuration has no security policies, a SignAndEncrypt policy with
            // Basic256Sha256 is added so the server still offers a secured endpoint.
            var configuration = base.CreateConfiguration();

            var serverPolicies = configuration.ServerConfiguration.SecurityPolicies;
            if (serverPolicies.Count == 0) {
                serverPolicies.Add(new ServerSecurityPolicy() {
                    SecurityMode = MessageSecurityMode.SignAndEncrypt,
                    SecurityPolicyUri = "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256",
                });
            }

            // Stores the wrapper settings as an extension named after
            // ComWrapperServerConfiguration in the UA SDK configuration namespace.
            configuration.UpdateExtension(new System.Xml.XmlQualifiedName(typeof(ComWrapperServerConfiguration).Name, "http://opcfoundation.org/UA/SDK/Configuration.xsd"), CreateWrapperConfiguration());

            return configuration;
        }

        [CLSCompliant(false)]
        protected override void StartCore(OpcApplicationConfiguration configuration) {
            var localServer = Instance;
            // The instance has to be started first, because DefaultSystemContext is read from its
            // InternalData on the next line.
            localServer.Start(configuration);
            systemContext = OpcContext.GetOrCreate(localServer.InternalData.DefaultSystemContext, this);
        }

        protected override void StopCore() {
            Instance.Stop();
        }

        /// <summary>
        /// Starts from the existing ComWrapperServerConfiguration extension, creating one when none
        /// is present, and appends the generated client configurations.
        /// </summary>
        private ComWrapperServerConfiguration CreateWrapperConfiguration() {
            var serverConfiguration = Configuration.ParseExtension<ComWrapperServerConfiguration>();
            if (serverConfiguration == null) {
                serverConfiguration = new ComWrapperServerConfiguration();
            }

            var wrappedServers = serverConfiguration.WrappedServers;
            if (wrappedServers == null) {
                wrappedServers = new ComClientConfigurationCollection();
            }

            var isExistent = wrappedServers.Count != 0;
            foreach (var remoteEndpoint in RemoteEndpoints) {
                foreach (var clientConfiguration in CreateClientConfigurations(remoteEndpoint)) {
                    var clientNotExists = true;
                    if (isExistent) {
                        foreach (var existingConfiguration in wrappedServers) {
                            if (string.Equals(existingConfiguration.ServerUrl, clientConfiguration.ServerUrl, StringComparison.OrdinalIgnoreCase)) {
                                clientNotExists = false;
                                break;
                            }
                        }
                    }
                    if (clientNotExists) {
                        wrappedServers.Add(clientConfiguration);
                    }
                }
            }

            // Needed because wrappedServers may be a new collection that the configuration does
            // not reference yet.
            serverConfiguration.WrappedServers = wrappedServers;
            return serverConfiguration;
        }

        #endregion

    }
}

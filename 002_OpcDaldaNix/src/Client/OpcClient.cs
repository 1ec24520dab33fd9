using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection.Emit;
using System.Threading;
using Opc.Ua;
using Opc.Ua.Client;
using Opc.DaldaNix.Classic;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///     Represents a client to connect to an OPC UA server and to execute OPC services.
    /// </summary>
    [DebuggerDisplay("ServerAddress = {ServerAddress}")]
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver, IOpcAddNodesService, IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>, IOpcAddReferencesService, IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>, IOpcBrowseService, IOpcService<OpcBrowseResponse, OpcBrowseRequest>, IOpcBrowseNextService, IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>, IOpcCallMethodsService, IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>, IOpcDeleteNodesService, IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>, IOpcDeleteReferencesService, IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>, IOpcReadNodesService, IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>, IOpcReadNodesHistoryService, IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>, IOpcRegisterNodesService, IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>, IOpcTranslatePathsService, IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>, IOpcUnregisterNodesService, IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>, IOpcUpdateNodesHistoryService, IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>, IOpcWriteNodesService, IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>
    {
        /// <summary>
        /// Weak references, so tracked contexts do not keep their targets alive.
        /// </summary>
        private readonly List<WeakReference> contexts;
        private readonly OpcClientKeepAlive keepAliveHandler;
        private readonly Dictionary<OpcNodeId, OpcNodeId> nodeIdRemap;
        private readonly object syncRoot;
        private readonly ReadOnlyDictionary<OpcNodeId, Type> nodeTypeMap;
        private readonly OpcNamespaceCollection namespaceCollection;
        private readonly OpcReadOnlyNamespaceCollection readOnlyNamespaces;
        private readonly object namespacesLock;
        private OpcDataTypeSystem dataTypeSystem;
        private int disconnectTimeoutValue;
        private List<SafeOpcFileHandle> fileHandles;
        private OpcLocaleCollection localeCollection;
        private OpcNodeTypeSystem nodeTypeSystem;
        private SessionReconnectHandler reconnectHandler;
        private int reconnectTimeoutValue;
        private Uri serverAddress;
        private OpcClientServices clientServices;
        private Session session;
        private string sessionNameText;
        private int sessionTimeoutValue;
        /// <summary>
        /// Volatile so the State getter sees the latest value written by SetState from other
        /// threads.
        /// </summary>
        private volatile OpcClientState clientState;
        private OpcContext systemContextCache;
        private bool useBreakDetectionFlag;
        private OpcEndpointDescription usedEndpointDescription;
        private OpcEndpointConfiguration endpointConfiguration;
        private bool? useDynamicOverride;
        private ExceptionMonitor clientAutomatism;
        private EventHandler breakDetectedHandler;
        private OpcCertificateJudgementEventHandler certificateJudgementHandler;
        private EventHandler connectedHandler;
        private EventHandler connectingHandler;
        private OpcDataChangeReceivedEventHandler dataChangeHandler;
        private OpcDialogRequestedEventHandler dialogRequestedHandler;
        private EventHandler disconnectedHandler;
        private EventHandler disconnectingHandler;
        private OpcEventReceivedEventHandler eventReceivedHandler;
        private OpcNotificationReceivedEventHandler notificationReceivedHandler;
        private EventHandler reconnectedHandler;
        private EventHandler reconnectingHandler;
        private EventHandler<OpcClientStateChangedEventArgs> stateChangedHandler;
        private OpcNodeSet nodeSetCache;
        private readonly OpcClientInterfaces clientInterfaces;
        private readonly OpcClassicInterfaceCollection serverInterfaceCollection;

        /// <summary>
        ///     The default disconnect timeout, in milliseconds (see <see cref="P:Opc.DaldaNix.Client.OpcClient.DisconnectTimeout" /> property).
        /// </summary>
        /// <remarks>
        ///     The default value is 10000 milliseconds (10 seconds).
        /// </remarks>
        public static readonly int DefaultDisconnectTimeout = 10000;

        /// <summary>
        ///     The default operation timeout, in milliseconds (<see cref="P:Opc.DaldaNix.Client.OpcClient.OperationTimeout" />).
        /// </summary>
        /// <remarks>
        ///     The default value is 60000 milliseconds (60 seconds).
        /// </remarks>
        public static readonly int DefaultOperationTimeout = 60000;

        /// <summary>
        ///     The default reconnect timeout, in milliseconds (<see cref="P:Opc.DaldaNix.Client.OpcClient.ReconnectTimeout" />).
        /// </summary>
        /// <remarks>
        ///     The default value is 10000 milliseconds (10 seconds).
        /// </remarks>
        public static readonly int DefaultReconnectTimeout = 10000;

        /// <summary>
        ///     The default session timeout, in milliseconds (see <see cref="P:Opc.DaldaNix.Client.OpcClient.SessionTimeout" />).
        /// </summary>
        /// <remarks>
        ///     The default session timeout is 60000 milliseconds (one minute).
        /// </remarks>
        public static readonly int DefaultSessionTimeout = 60000;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Dictionary<OpcNodeId, Type> eventTypeMap;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly object staticLock;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static ModuleBuilder dynamicModule;
        private OpcSubscription currentDefaultSubscription;
        private OpcSubscriptionCollection subscriptionCollection;
        private OpcSubscriptionReadOnlyCollection readOnlySubscriptions;
        private EventHandler subscriptionsChangedHandler;
        private uint? keepAliveCountValue;
        private uint? lifetimeCountValue;
        private uint? maxNodesPerRead;
        private uint? priorityValue;
        private OpcTimestampsToReturn? timestampsToReturnValue;
        private uint? maxPathsPerTranslate;
        private uint? publishCountValue;
        private uint? maxNodesPerWrite;
        private OpcTimestampSource? timestampSource;
        private uint? samplingIntervalValue;
        private OpcTimestampSource? ResultConverter;

        /// <summary>
        /// eventTypeMap and staticLock are shared by all clients, so any access to them from
        /// instances must synchronize on staticLock.
        /// </summary>
        static OpcClient()
        {
            eventTypeMap = new Dictionary<OpcNodeId, Type>();
            staticLock = new object();

            // Registered once per process in the static constructor. Every encodeable type lookup
            // in the stack then goes through GetSurrogateType, for all clients, not just this
            // instance.
            EncodeableFactory.TypeBuilder = GetSurrogateType;
        }

        /// <summary>
        ///     Creates a new instance of an OPC UA client.
        /// </summary>
        public OpcClient()
            : base(
                OpcApplicationType.Client)
        {
            this.contexts = new List<WeakReference>();
            this.fileHandles = new List<SafeOpcFileHandle>();
            this.localeCollection = new OpcLocaleCollection();
            this.namespaceCollection = new OpcNamespaceCollection();
            this.readOnlyNamespaces = new OpcReadOnlyNamespaceCollection(this.namespaceCollection);
            this.nodeIdRemap = new Dictionary<OpcNodeId, OpcNodeId>();
            // Maps known event type ids to the node classes used to represent received events. The
            // map is read-only after construction, so it can be read without locking.
            this.nodeTypeMap = new ReadOnlyDictionary<OpcNodeId, Type>(
                new Dictionary<OpcNodeId, Type>() {
                    {
OpcEventTypes.AcknowledgeableCondition,
typeof(OpcAcknowledgeableConditionNode) },
                    {OpcEventTypes.AlarmCondition, typeof(OpcAlarmConditionNode) }, {
OpcEventTypes.Condition,
typeof(OpcConditionNode) }, {
OpcEventTypes.DialogCondition,
typeof(OpcDialogConditionNode) }, {
OpcEventTypes.DiscreteAlarm,
typeof(OpcDiscreteAlarmNode) }, {
OpcEventTypes.Event,
typeof(OpcEventNode) }, {
OpcEventTypes.ExclusiveDeviationAlarm,
typeof(OpcExclusiveDeviationAlarmNode) }, {
OpcEventTypes.ExclusiveLevelAlarm,
typeof(OpcExclusiveLevelAlarmNode) }, {
OpcEventTypes.ExclusiveLimitAlarm,
typeof(OpcExclusiveLimitAlarmNode) }, {
OpcEventTypes.ExclusiveRateOfChangeAlarm,
typeof(OpcExclusiveRateOfChangeAlarmNode) }, { OpcEventTypes.LimitAlarm, typeof(OpcLimitAlarmNode) }, {
OpcEventTypes.NonExclusiveDeviationAlarm,
typeof(OpcNonExclusiveDeviationAlarmNode) }, {
OpcEventTypes.NonExclusiveLevelAlarm,
typeof(OpcNonExclusiveLevelAlarmNode) }, {
OpcEventTypes.NonExclusiveLimitAlarm,
typeof(OpcNonExclusiveLimitAlarmNode) }, {
OpcEventTypes.NonExclusiveRateOfChangeAlarm,
typeof(OpcNonExclusiveRateOfChangeAlarmNode) }, {
OpcEventTypes.OffNormalAlarm,
typeof(OpcOffNormalAlarmNode) }, {
OpcEventTypes.TripAlarm,
typeof(OpcTripAlarmNode) }});
            this.disconnectTimeoutValue = DefaultDisconnectTimeout;
            this.reconnectTimeoutValue = DefaultReconnectTimeout;
            this.sessionTimeoutValue = DefaultSessionTimeout;
            this.useBreakDetectionFlag = true;
            this.subscriptionCollection = new OpcSubscriptionCollection();
            this.readOnlySubscriptions = new OpcSubscriptionReadOnlyCollection(this.subscriptionCollection);
            this.keepAliveHandler = new OpcClientKeepAlive(this);
            this.clientServices = new OpcClientServices(this);
            this.clientInterfaces = new OpcClientInterfaces();
            this.serverInterfaceCollection = new OpcClassicInterfaceCollection();
            this.namespacesLock = new object();
            this.syncRoot = new object();

            // The license check runs last, after every field is initialized, so members it touches
            // are already set up.
            this.CheckLicense();
        }

        /// <summary>
        ///     Creates a new instance of an OPC UA client and specifies the target server address.
        /// </summary>
        /// <param name="serverAddress">
        ///     The server address formatted as a valid URI. This parameter must not be
        ///     <see langword="null" /> or empty.
        /// </param>
        public OpcClient(string serverAddress)
            : this()
        {
            // The string must be a valid absolute URI. Otherwise the Uri constructor throws after
            // the null and empty guard has passed.
            ArgumentGuard.NotNullOrEmpty(serverAddress, StringResources.Lookup(414793825));
            this.serverAddress = new Uri(serverAddress);
        }

        /// <summary>
        ///     Creates a new instance of an OPC UA client and specifies the target server address.
        /// </summary>
        /// <param name="serverAddress">
        ///     The server address. This parameter must not be <see langword="null" />.
        /// </param>
        public OpcClient(Uri serverAddress)
            : this()
        {
            ArgumentGuard.NotNull(serverAddress, StringResources.Lookup(414793825), false);
            this.serverAddress = serverAddress;
        }

        /// <summary>
        ///     Creates a new instance of an OPC UA client and specifies the target server address
        ///     and an endpoint security policy.
        /// </summary>
        /// <param name="serverAddress">
        ///     The server address formatted as a valid URI. This parameter must not be
        ///     <see langword="null" /> or empty.
        /// </param>
        /// <param name="endpointPolicy">
        ///     The <see cref="OpcSecurityPolicy" /> that defines the security used
        ///     by the OPC UA
        ///     endpoint.
        /// </param>
        public OpcClient(string serverAddress, OpcSecurityPolicy endpointPolicy)
            : this(serverAddress)
        {
            ArgumentGuard.NotNull(endpointPolicy, StringResources.Lookup(414793749), false);
            // Runs after the chained constructor has stored the address, so an invalid address
            // fails before the policy is checked.
            this.Security.EndpointPolicy = endpointPolicy;
        }

        /// <summary>
        ///     Creates a new instance of an OPC UA client and specifies the target server address
        ///     and an endpoint security policy.
        /// </summary>
        /// <param name="serverAddress">
        ///     The server address. This parameter must not be <see langword="null" />.
        /// </param>
        /// <param name="endpointPolicy">
        ///     The <see cref="OpcSecurityPolicy" /> that defines the security used
        ///     by the OPC UA
        ///     endpoint.
        /// </param>
        public OpcClient(Uri serverAddress, OpcSecurityPolicy endpointPolicy)
            : this(serverAddress)
        {
            ArgumentGuard.NotNull(endpointPolicy, StringResources.Lookup(414793749), false);
            // Runs after the chained constructor has stored the address, so a null address fails
            // before the policy is checked.
            this.Security.EndpointPolicy = endpointPolicy;
        }

        /// <summary>
        ///     Occurs when a break of the connection is detected.
        /// </summary>
        public event EventHandler BreakDetected
        {
            add { AddEventHandler(ref this.breakDetectedHandler, value); }
            remove { RemoveEventHandler(ref this.breakDetectedHandler, value); }
        }

        /// <summary>
        ///     Occurs when a certificate is to be judged.
        /// </summary>
        public event OpcCertificateJudgementEventHandler CertificateJudgement
        {
            add { AddEventHandler(ref this.certificateJudgementHandler, value); }
            remove { RemoveEventHandler(ref this.certificateJudgementHandler, value); }
        }

        /// <summary>
        ///     Occurs when the client has connected.
        /// </summary>
        public event EventHandler Connected
        {
            add { AddEventHandler(ref this.connectedHandler, value); }
            remove { RemoveEventHandler(ref this.connectedHandler, value); }
        }

        /// <summary>
        ///     Occurs when the client is connecting.
        /// </summary>
        public event EventHandler Connecting
        {
            add { AddEventHandler(ref this.connectingHandler, value); }
            remove { RemoveEventHandler(ref this.connectingHandler, value); }
        }

        /// <summary>
        ///     Occurs when a data change has been received.
        /// </summary>
        public event OpcDataChangeReceivedEventHandler DataChangeReceived
        {
            add { AddEventHandler(ref this.dataChangeHandler, value); }
            remove { RemoveEventHandler(ref this.dataChangeHandler, value); }
        }

        /// <summary>
        ///     Occurs when a dialog has been requested.
        /// </summary>
        public event OpcDialogRequestedEventHandler DialogRequested
        {
            add { AddEventHandler(ref this.dialogRequestedHandler, value); }
            remove { RemoveEventHandler(ref this.dialogRequestedHandler, value); }
        }

        /// <summary>
        ///     Occurs when the client has disconnected.
        /// </summary>
        public event EventHandler Disconnected
        {
            add { AddEventHandler(ref this.disconnectedHandler, value); }
            remove { RemoveEventHandler(ref this.disconnectedHandler, value); }
        }

        /// <summary>
        ///     Occurs when the client is disconnecting.
        /// </summary>
        public event EventHandler Disconnecting
        {
            add { AddEventHandler(ref this.disconnectingHandler, value); }
            remove { RemoveEventHandler(ref this.disconnectingHandler, value); }
        }

        /// <summary>
        ///     Occurs when an event has been received.
        /// </summary>
        public event OpcEventReceivedEventHandler EventReceived
        {
            add { AddEventHandler(ref this.eventReceivedHandler, value); }
            remove { RemoveEventHandler(ref this.eventReceivedHandler, value); }
        }

        /// <summary>
        ///     Occurs when a notification has been received.
        /// </summary>
        public event OpcNotificationReceivedEventHandler NotificationReceived
        {
            add { AddEventHandler(ref this.notificationReceivedHandler, value); }
            remove { RemoveEventHandler(ref this.notificationReceivedHandler, value); }
        }

        /// <summary>
        ///     Occurs when the client has reconnected.
        /// </summary>
        public event EventHandler Reconnected
        {
            add { AddEventHandler(ref this.reconnectedHandler, value); }
            remove { RemoveEventHandler(ref this.reconnectedHandler, value); }
        }

        /// <summary>
        ///     Occurs when the client is reconnecting.
        /// </summary>
        public event EventHandler Reconnecting
        {
            add { AddEventHandler(ref this.reconnectingHandler, value); }
            remove { RemoveEventHandler(ref this.reconnectingHandler, value); }
        }

        /// <summary>
        ///     Occurs when the client state has changed.
        /// </summary>
        public event EventHandler<OpcClientStateChangedEventArgs> StateChanged
        {
            add { AddEventHandler(ref this.stateChangedHandler, value); }
            remove { RemoveEventHandler(ref this.stateChangedHandler, value); }
        }

        /// <summary>
        /// Lock-free event subscription. The combined delegate is published only if the field still
        /// holds the value it was read from. If another thread swapped it in between, the loop
        /// retries with the newer value, so concurrent adds never lose a handler.
        /// </summary>
        private static void AddEventHandler<T>(ref T handler, T value) where T : class
        {
            T current = handler;
            T previous;

            do
            {
                previous = current;
                var combined = (T)(object)Delegate.Combine((Delegate)(object)previous, (Delegate)(object)value);
                // CompareExchange returns the value that was actually in the field. When that
                // differs from previous, a concurrent writer won the race and the combine must be
                // redone.
                current = Interlocked.CompareExchange(ref handler, combined, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Same compare-and-swap retry as AddEventHandler. Delegate.Remove of a handler that is not
        /// subscribed returns the list unchanged, so the swap succeeds and nothing is removed.
        /// </summary>
        private static void RemoveEventHandler<T>(ref T handler, T value) where T : class
        {
            T current = handler;
            T previous;

            do
            {
                previous = current;
                var reduced = (T)(object)Delegate.Remove((Delegate)(object)previous, (Delegate)(object)value);
                current = Interlocked.CompareExchange(ref handler, reduced, previous);
            }
            while (current != previous);
        }

        /// <summary>
        ///     Gets or sets the name of the client application.
        /// </summary>
        public override string ApplicationName
        {
            get { return base.ApplicationName; }
            set { base.ApplicationName = value; }
        }

        /// <summary>
        ///     Gets or sets the application configuration of the client.
        /// </summary>
        [CLSCompliant(false)]
        public override OpcApplicationConfiguration Configuration
        {
            get { return base.Configuration; }
            set { base.Configuration = value; }
        }

        /// <summary>
        ///     Gets or sets the client disconnect timeout, in milliseconds.
        /// </summary>
        /// <remarks>
        ///     The default value is 10000 milliseconds (10 seconds).
        /// </remarks>
        public int DisconnectTimeout
        {
            get { return this.disconnectTimeoutValue; }
            set
            {
                // Rejects negative values. Zero is accepted.
                ArgumentGuard.InRange(value, StringResources.Lookup(414809231), 0, int.MaxValue);

                this.disconnectTimeoutValue = value;
            }
        }

        /// <summary>
        ///     Gets the client keep-alive behavior.
        /// </summary>
        public OpcClientKeepAlive KeepAlive
        {
            get { return this.keepAliveHandler; }
        }

        /// <summary>
        ///     Gets a list of locales in which localized texts can be returned in descending
        ///     order of priority.
        /// </summary>
        public OpcLocaleCollection Locales
        {
            get { return this.localeCollection; }
        }

        /// <summary>
        ///     Gets a table of the namespaces used by the server.
        /// </summary>
        public override OpcReadOnlyNamespaceCollection Namespaces
        {
            get
            {
                // The lock only guards reading the reference, which never changes. It does not
                // serialize later access to the collection's contents.
                lock (this.namespacesLock)
                {
                    return this.readOnlyNamespaces;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the imported node set that is the source of all OPC UA node information
        ///     accessible by a client.
        /// </summary>
        public OpcNodeSet NodeSet
        {
            get { return this.nodeSetCache; }
            set { this.nodeSetCache = value; }
        }

        /// <summary>
        ///     Gets or sets the default request operation timeout.
        /// </summary>
        public int OperationTimeout
        {
            // When the transport has no operation timeout set, this reports 120000 ms. That value
            // is not DefaultOperationTimeout (60000), which nothing here assigns.
            get { return this.Transport.OperationTimeout ?? OpcTransport.DefaultOperationTimeout; }
            set { this.Transport.OperationTimeout = value; }
        }

        /// <summary>
        ///     Gets or sets the reconnect timeout, in milliseconds. This property's value is always greater than
        ///     or equal to zero.
        /// </summary>
        /// <remarks>
        ///     The default value is 10000 milliseconds (10 seconds).
        /// </remarks>
        public int ReconnectTimeout
        {
            get { return this.reconnectTimeoutValue; }
            set
            {
                // Negative values are rejected. Zero is allowed.
                ArgumentGuard.InRange(value, StringResources.Lookup(414809231), 0, int.MaxValue);

                this.reconnectTimeoutValue = value;
            }
        }

        /// <summary>
        ///     Gets or sets the target server address.
        /// </summary>
        public Uri ServerAddress
        {
            get { return this.serverAddress; }
            set
            {
                ArgumentGuard.NotNull(value, StringResources.Lookup(414809231), false);

                this.serverAddress = value;
            }
        }
        /// <summary>
        ///     Gets the collection of OPC UA interfaces that the client can use to interact with the
        ///     server.
        /// </summary>
        public OpcClientInterfaces Interfaces
        {
            get { return this.clientInterfaces; }
        }

        /// <summary>
        ///     Gets the collection of classic interfaces that the client can use to interact
        ///     with the server.
        /// </summary>
        public OpcClassicInterfaceCollection ServerInterfaces
        {
            get { return this.serverInterfaceCollection; }
        }

        /// <summary>
        ///     Gets the client service stack that interacts with a server.
        /// </summary>
        public OpcClientServices Services
        {
            get { return this.clientServices; }
        }

        /// <summary>
        ///     Gets or sets the name of the client session.
        /// </summary>
        public string SessionName
        {
            get { return this.sessionNameText; }
            set { this.sessionNameText = value; }
        }

        /// <summary>
        ///     Gets or sets the default session timeout, in milliseconds. This property's value is always
        ///     greater than or equal to zero.
        /// </summary>
        /// <remarks>
        ///     The default session timeout is 60000 milliseconds (one minute).
        /// </remarks>
        public int SessionTimeout
        {
            get { return this.sessionTimeoutValue; }
            set
            {
                // Negative values are rejected. Zero is allowed.
                ArgumentGuard.InRange(value, StringResources.Lookup(414809231), 0, int.MaxValue);

                this.sessionTimeoutValue = value;
            }
        }

        /// <summary>
        ///     Gets the current client state.
        /// </summary>
        public OpcClientState State
        {
            get { return this.clientState; }
        }
        /// <summary>
        /// Raises StateChanged first, then the state-specific event. Handlers of StateChanged
        /// therefore always run before Connected, Disconnected and the others for the same
        /// transition. Setting the current state again raises nothing.
        /// </summary>
        private void SetState(OpcClientState state)
        {
            if (this.clientState != state)
            {
                // The old state is captured before the volatile write so the event args report the
                // real transition.
                var previousState = this.clientState;

                this.clientState = state;

                this.OnStateChanged(new OpcClientStateChangedEventArgs(previousState, this.clientState));

                if (this.clientState == OpcClientState.Connecting) {
                    this.OnConnecting(EventArgs.Empty);
                } else if (this.clientState == OpcClientState.Connected) {
                    this.OnConnected(EventArgs.Empty);
                } else if (this.clientState == OpcClientState.Disconnecting) {
                    this.OnDisconnecting(EventArgs.Empty);
                } else if (this.clientState == OpcClientState.Disconnected) {
                    this.OnDisconnected(EventArgs.Empty);
                } else if (this.clientState == OpcClientState.Reconnecting) {
                    this.OnReconnecting(EventArgs.Empty);
                } else if (this.clientState == OpcClientState.Reconnected) {
                    this.OnReconnected(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        ///     Gets the current system context.
        /// </summary>
        public override OpcContext SystemContext
        {
            // Rebuilds the cached context only when the session's system context object has
            // changed, compared by reference. Without a session, this returns an empty context
            // owned by this client instead of null, so callers always get a usable instance. The
            // stale cache is kept and not cleared.
            get {
                var context = this.systemContextCache;

                var currentSession = this.session;

                if (currentSession == null)
                {
                    context = null;
                }
                else if (ContainerUnwrapper.ContentOrDefault<ISystemContext>(this.systemContextCache) != currentSession.SystemContext)
                {
                    // The cache is replaced without a lock. Two racing readers may each create a
                    // context, and the last write wins.
                    this.systemContextCache = OpcContext.GetOrCreate(currentSession.SystemContext, this);

                    context = this.systemContextCache;
                }

                return context ?? OpcContext.Empty.WithOwner(this);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether a break (connection loss or service condition) is automatically
        ///     detected and reported.
        /// </summary>
        /// <remarks>
        ///     The default value is true.
        /// </remarks>
        public bool UseBreakDetection
        {
            get { return this.useBreakDetectionFlag; }
            set { this.useBreakDetectionFlag = value; }
        }

        /// <summary>
        ///     Gets the exact endpoint description that is used by this client's current session.
        /// </summary>
        public OpcEndpointDescription UsedEndpoint
        {
            get { return this.usedEndpointDescription; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether to automatically use the dynamic capability of the server.
        /// </summary>
        /// <remarks>
        ///     Unless set, the global <see cref="OpcAutomatism.UseDynamic" /> value is used.
        /// </remarks>
        public bool UseDynamic
        {
            // The per-client value, once set, takes precedence over the global setting. There is
            // no way to clear it back to null through this property.
            get { return this.useDynamicOverride ?? OpcAutomatism.UseDynamic; }
            set { this.useDynamicOverride = value; }
        }
        internal Session GetSession() {
            return this.session;
        }
        /// <summary>
        /// Appends a fixed suffix to the address unless the scheme is the excluded one or the text
        /// already ends with that suffix. This makes repeated calls idempotent, because an address
        /// is never suffixed twice.
        /// </summary>
        private static Uri NormalizeAddress(Uri address)
        {
            var text = address.ToString();

            if (address.Scheme != StringResources.Lookup(415100123) && !text.EndsWith(StringResources.Lookup(415067659)))
            {
                text += StringResources.Lookup(415067659);
            }

            return new Uri(text);
        }
        /// <summary>
        /// Discovers the server's endpoints, keeps those whose scheme matches the normalized
        /// address, and sorts them by ascending security level. SelectEndpoint relies on this order
        /// when it takes the first match.
        /// </summary>
        private static OpcEndpointDescription[] FindEndpoints(Uri address, OpcApplicationConfiguration configuration)
        {
            var filter = new EndpointSchemeFilter();
            // The discovery client and the scheme filter must both use the normalized address.
            // Otherwise the trailing segment added by NormalizeAddress could make the filter
            // reject every endpoint.
            filter.ServerUri = OpcClient.NormalizeAddress(address);

            // Disposing the discovery client closes the discovery channel. The array is built with
            // ToArray inside the using block, so enumeration finishes before disposal.
            using (var discoveryClient =
                new OpcDiscoveryClient(filter.ServerUri, configuration))
            {
                return
                    discoveryClient.DiscoverEndpoints()
                        .Where(filter.MatchesScheme)
                        .OrderBy(DelegateCache.Instance.GetSecurityLevel)
                        .ToArray();
            }
        }

        /// <summary>
        /// Picks one endpoint from a list already sorted by ascending security level. With
        /// highestLevel, it keeps the endpoint with the strictly highest policy level, so on ties
        /// the earliest one wins. Without it, the first endpoint that passes the filter is taken
        /// and the loop stops.
        /// </summary>
        private static OpcEndpointDescription SelectEndpoint(OpcEndpointDescription[] endpoints, bool secureOnly, bool highestLevel) {
            // Without secureOnly, the fallback is the first endpoint. With secureOnly, null is
            // returned if no endpoint has a mode other than None. An empty array yields the
            // default value.
            var selected = secureOnly ? null : ArrayHelpers.FirstElementOrDefault(endpoints);

            for (var index = 0; index < endpoints.Length; index++)
            {
                var endpoint = endpoints[index];

                var policy = endpoint.Policy;

                // With secureOnly false, every endpoint qualifies. With highestLevel false as
                // well, the first endpoint is returned.
                if (!secureOnly || policy.Mode != OpcSecurityMode.None)
                {
                    if (highestLevel)
                    {
                        // selected may start as null with secureOnly, so the first qualifying
                        // endpoint is taken then. Because the test is strict (<), equal levels do
                        // not replace the current choice.
                        if (selected == null || selected.Policy.Level < policy.Level)
                        {
                            selected = endpoint;
                        }
                    }
                    else
                    {
                        selected = endpoint;
                        break;
                    }
                }
            }

            return selected;
        }
    }
}

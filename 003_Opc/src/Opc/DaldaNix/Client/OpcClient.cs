/*
 * Configures and drives a client connection to an OPC UA server on top of the Opc.Ua client stack.
 * It keeps the server address, session, timeouts, namespaces, locales and subscriptions for one
 * client, and it raises connection lifecycle events. Every constructor runs the parameterless one
 * first, which builds the collections, the event type map, the keep-alive monitor and the services
 * object, then calls InitializeClient. The address overloads then check and store the URI, and the
 * policy overloads also set Security.EndpointPolicy. Event subscriptions update their backing
 * delegates with a lock-free compare-and-swap loop, and ChangeState turns each state transition
 * into a StateChanged event followed by the one matching lifecycle event. Static helpers query a
 * discovery URI for endpoints, sort them by security level, and pick one either by mode and level
 * or by an exact or stronger policy match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Opc.DaldaNix;
using Opc.DaldaNix.Services;
using Opc.Ua;
using Opc.Ua.Client;

namespace Opc.DaldaNix.Client
{
    [DebuggerDisplay("ServerAddress = {ServerAddress}")]
    public partial class OpcClient : OpcApplicationInstance<OpcTransport, OpcClientSecurity>, IOpcNamespaceResolver, IOpcAddNodesService, IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>, IOpcAddReferencesService, IOpcService<OpcAddReferencesResponse, OpcAddReferencesRequest>, IOpcBrowseService, IOpcService<OpcBrowseResponse, OpcBrowseRequest>, IOpcBrowseNextService, IOpcService<OpcBrowseNextResponse, OpcBrowseNextRequest>, IOpcCallMethodsService, IOpcService<OpcCallMethodsResponse, OpcCallMethodsRequest>, IOpcDeleteNodesService, IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>, IOpcDeleteReferencesService, IOpcService<OpcDeleteReferencesResponse, OpcDeleteReferencesRequest>, IOpcReadNodesService, IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>, IOpcReadNodesHistoryService, IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>, IOpcRegisterNodesService, IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>, IOpcTranslatePathsService, IOpcService<OpcTranslatePathsResponse, OpcTranslatePathsRequest>, IOpcUnregisterNodesService, IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>, IOpcUpdateNodesHistoryService, IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>, IOpcWriteNodesService, IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>
    {
        /// <summary>
        /// Holds WeakReference entries, so nothing listed here is kept alive by this client; the
        /// constructor creates it empty.
        /// </summary>
        private readonly List<WeakReference> WeakClientReferences;

        /// <summary>
        /// Set to 10000 by the static constructor; each new instance copies it into
        /// disconnectTimeout, so per-instance changes never affect this shared value.
        /// </summary>
        public static readonly int DefaultDisconnectTimeout;

        /// <summary>
        /// Set to 60000 by the static constructor.
        /// </summary>
        public static readonly int DefaultOperationTimeout;

        /// <summary>
        /// Set to 10000 by the static constructor and copied into reconnectTimeout by each
        /// instance.
        /// </summary>
        public static readonly int DefaultReconnectTimeout;

        /// <summary>
        /// Set to 60000 by the static constructor and copied into sessionTimeout by each instance.
        /// </summary>
        public static readonly int DefaultSessionTimeout;

        /// <summary>
        /// Maps one node id to another; the constructor creates it empty.
        /// </summary>
        private readonly Dictionary<OpcNodeId, OpcNodeId> nodeIdAliases;

        private readonly object syncRoot;

        /// <summary>
        /// Maps the standard event type node ids to the client-side classes that represent them; it
        /// is filled once in the constructor and cannot be changed afterwards because it is wrapped
        /// in a ReadOnlyDictionary.
        /// </summary>
        private readonly ReadOnlyDictionary<OpcNodeId, Type> eventTypeMap;

        private readonly OpcNamespaceCollection namespaceCollection;

        /// <summary>
        /// Read-only view over namespaceCollection, so it reflects later changes to that collection
        /// rather than a snapshot.
        /// </summary>
        private readonly OpcReadOnlyNamespaceCollection readOnlyNamespaces;

        private OpcDataTypeSystem dataTypeSystem;

        private int disconnectTimeout;

        private List<SafeOpcFileHandle> openFileHandles;

        private OpcLocaleCollection localeCollection;

        private readonly OpcClientKeepAlive keepAliveMonitor;

        private OpcNodeTypeSystem nodeTypeSystem;

        private SessionReconnectHandler reconnectHandler;

        private int reconnectTimeout;

        private Uri serverUri;

        private OpcClientServices clientServices;

        private Session session;

        private string sessionName;

        private int sessionTimeout;

        /// <summary>
        /// Volatile so that State, read from any thread without a lock, sees the latest value that
        /// ChangeState wrote.
        /// </summary>
        private volatile OpcClientState state;

        /// <summary>
        /// Cached wrapper around the session's system context; the SystemContext getter rebuilds it
        /// whenever the session holds a different context object.
        /// </summary>
        private OpcContext systemContext;

        private bool useBreakDetection;

        private OpcEndpointDescription usedEndpoint;

        private OpcEndpointConfiguration endpointConfiguration;

        /// <summary>
        /// Null until UseDynamic is set; while null, UseDynamic falls back to the global
        /// OpcAutomatism.UseDynamic.
        /// </summary>
        private bool? useDynamicOverride;

        /// <summary>
        /// This field and the delegate fields below it back the public events; the event accessors
        /// change them only through Interlocked.CompareExchange, so concurrent add and remove calls
        /// never lose a handler.
        /// </summary>
        private EventHandler breakDetectedHandler;

        private OpcCertificateJudgementEventHandler certificateJudgementHandler;

        private EventHandler connectedHandler;

        private EventHandler connectingHandler;

        private OpcDataChangeReceivedEventHandler dataChangeReceivedHandler;

        private OpcDialogRequestedEventHandler dialogRequestedHandler;

        private EventHandler disconnectedHandler;

        private EventHandler disconnectingHandler;

        private OpcEventReceivedEventHandler eventReceivedHandler;

        private OpcNotificationReceivedEventHandler notificationReceivedHandler;

        private EventHandler reconnectedHandler;

        private EventHandler reconnectingHandler;

        private EventHandler<OpcClientStateChangedEventArgs> stateChangedHandler;

        private OpcNodeSet nodeSetCache;

        /// <summary>
        /// Static, so every OpcClient in the process shares one cache from node id to Type;
        /// typeCacheLock is the lock object created next to it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly Dictionary<OpcNodeId, Type> typeCache;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static readonly object typeCacheLock;

        private readonly object syncRoot2;

        /// <summary>
        /// Static Reflection.Emit module builder shared by all instances.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static System.Reflection.Emit.ModuleBuilder dynamicModuleBuilder;

        private OpcSubscription defaultSubscription;

        private OpcSubscriptionCollection subscriptionCollection;

        /// <summary>
        /// Read-only view over subscriptionCollection, built in the constructor around the same
        /// collection.
        /// </summary>
        private OpcSubscriptionReadOnlyCollection readOnlySubscriptions;

        private EventHandler subscriptionsChanged;

        /// <summary>
        /// These nullable defaults let a value that was never set be told apart from an explicit
        /// zero.
        /// </summary>
        private uint? defaultPublishingInterval;

        private uint? defaultLifetimeCount;

        private uint? maxNodesPerRead;

        private uint? ResultHelper;

        private OpcTimestampsToReturn? defaultTimestampsToReturn;

        private uint? defaultPriority;

        private uint? defaultMonitoredItemQueueSize;
        private uint? defaultSamplingInterval;
        private OpcTimestampSource? defaultTimestampSource;
        private uint? defaultDeadbandCount;
        private OpcTimestampSource? defaultReturnTimestampSource;

        /// <summary>
        /// Runs once per process before the first OpcClient is used, so the defaults and the shared
        /// type cache exist before any instance constructor copies or reads them.
        /// </summary>
        static OpcClient()
        {
            DefaultDisconnectTimeout = 10000;
            DefaultOperationTimeout = 60000;
            DefaultReconnectTimeout = 10000;
            DefaultSessionTimeout = 60000;
            typeCache = new Dictionary<OpcNodeId, Type>();
            typeCacheLock = new object();
            // Assigns the stack's static EncodeableFactory.TypeBuilder hook, so
            // ResolveEncodeableType serves every lookup in the process, not only lookups made for
            // one client.
            EncodeableFactory.TypeBuilder = new Func<NodeId, Type>(ResolveEncodeableType);
        }

        /// <summary>
        /// Every other constructor chains here first, so each instance gets its collections,
        /// timeouts and helpers before any address or policy is applied.
        /// </summary>
        public OpcClient() : base(OpcApplicationType.Client)
        {
            WeakClientReferences = new List<WeakReference>();
            openFileHandles = new List<SafeOpcFileHandle>();
            localeCollection = new OpcLocaleCollection();
            namespaceCollection = new OpcNamespaceCollection();
            readOnlyNamespaces = new OpcReadOnlyNamespaceCollection(namespaceCollection);
            nodeIdAliases = new Dictionary<OpcNodeId, OpcNodeId>();
            eventTypeMap = new ReadOnlyDictionary<OpcNodeId, Type>(new Dictionary<OpcNodeId, Type>() {
                { OpcEventTypes.AcknowledgeableCondition, typeof(OpcAcknowledgeableCondition) },
                { OpcEventTypes.AlarmCondition, typeof(OpcAlarmCondition) },
                { OpcEventTypes.Condition, typeof(OpcCondition) },
                { OpcEventTypes.DialogCondition, typeof(OpcDialogCondition) },
                { OpcEventTypes.DiscreteAlarm, typeof(OpcDiscreteAlarm) },
                { OpcEventTypes.Event, typeof(OpcEvent) },
                { OpcEventTypes.ExclusiveDeviationAlarm, typeof(OpcExclusiveDeviationAlarm) },
                { OpcEventTypes.ExclusiveLevelAlarm, typeof(OpcExclusiveLevelAlarm) },
                { OpcEventTypes.ExclusiveLimitAlarm, typeof(OpcExclusiveLimitAlarm) },
                { OpcEventTypes.ExclusiveRateOfChangeAlarm, typeof(OpcExclusiveRateOfChangeAlarm) },
                { OpcEventTypes.LimitAlarm, typeof(OpcLimitAlarm) },
                { OpcEventTypes.NonExclusiveDeviationAlarm, typeof(OpcNonExclusiveDeviationAlarm) },
                { OpcEventTypes.NonExclusiveLevelAlarm, typeof(OpcNonExclusiveLevelAlarm) },
                { OpcEventTypes.NonExclusiveLimitAlarm, typeof(OpcNonExclusiveLimitAlarm) },
                { OpcEventTypes.NonExclusiveRateOfChangeAlarm, typeof(OpcNonExclusiveRateOfChangeAlarm) },
                { OpcEventTypes.OffNormalAlarm, typeof(OpcOffNormalAlarm) },
                { OpcEventTypes.TripAlarm, typeof(OpcTripAlarm) }
            });
            // Copies the static defaults into instance fields so that the DisconnectTimeout,
            // ReconnectTimeout and SessionTimeout setters change only this client.
            disconnectTimeout = OpcClient.DefaultDisconnectTimeout;
            reconnectTimeout = OpcClient.DefaultReconnectTimeout;
            sessionTimeout = OpcClient.DefaultSessionTimeout;
            useBreakDetection = true;
            // The subscription collection must exist before its read-only wrapper is created
            // around it.
            subscriptionCollection = new OpcSubscriptionCollection();
            readOnlySubscriptions = new OpcSubscriptionReadOnlyCollection(subscriptionCollection);

            // Both helpers receive this instance while it is still being constructed; syncRoot and
            // syncRoot2 are assigned only after these two lines, so anything the helpers do inside
            // their own constructors runs before those locks exist.
            keepAliveMonitor = new OpcClientKeepAlive(this);
            clientServices = new OpcClientServices(this);

            syncRoot2 = new object();
            syncRoot = new object();
            // Called last, so it runs after every field this constructor sets is already assigned.
            InitializeClient();
        }

        /// <summary>
        /// The string is checked by Guard.ThrowIfNullOrEmpty before parsing; new Uri(string) throws
        /// UriFormatException for a malformed or relative address.
        /// </summary>
        public OpcClient(string serverAddress) : this()
        {
            Guard.ThrowIfNullOrEmpty(serverAddress, "serverAddress");
            serverUri = new Uri(serverAddress);
        }

        /// <summary>
        /// Stores the given Uri instance as it is after the guard check.
        /// </summary>
        public OpcClient(Uri serverAddress) : this()
        {
            Guard.ThrowIfNullDeep(serverAddress, "serverAddress", false);
            serverUri = serverAddress;
        }

        /// <summary>
        /// The address is stored by the chained constructor before the policy is checked, so a null
        /// policy throws only after the address has been accepted.
        /// </summary>
        public OpcClient(string serverAddress, OpcSecurityPolicy endpointPolicy) : this(serverAddress)
        {
            Guard.ThrowIfNullDeep(endpointPolicy, "endpointPolicy", false);
            Security.EndpointPolicy = endpointPolicy;
        }

        public OpcClient(Uri serverAddress, OpcSecurityPolicy endpointPolicy) : this(serverAddress)
        {
            Guard.ThrowIfNullDeep(endpointPolicy, "endpointPolicy", false);
            Security.EndpointPolicy = endpointPolicy;
        }

        /// <summary>
        /// Adding a handler reads the current delegate, combines it with value into a new delegate
        /// (delegates are immutable), and publishes it only if the field still holds the delegate
        /// that was read. For example, if two threads add A and B to an empty event at once, one
        /// CAS swaps null for A; the other gets A back instead of null, loops, and swaps A for A+B,
        /// so neither handler is lost.
        /// </summary>
        public event EventHandler BreakDetected
        {
            add
            {
                EventHandler handler = breakDetectedHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref breakDetectedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            // Delegate.Remove takes out the last occurrence of value's invocation list; removing a
            // handler that is not subscribed leaves the delegate unchanged, and removing the only
            // handler leaves null. The same retry loop as in add keeps concurrent changes intact.
            remove
            {
                EventHandler handler = breakDetectedHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref breakDetectedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Uses the same lock-free add and remove loop as BreakDetected, on
        /// certificateJudgementHandler.
        /// </summary>
        public event OpcCertificateJudgementEventHandler CertificateJudgement
        {
            add
            {
                OpcCertificateJudgementEventHandler handler = certificateJudgementHandler;
                OpcCertificateJudgementEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcCertificateJudgementEventHandler updated = (OpcCertificateJudgementEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<OpcCertificateJudgementEventHandler>(ref certificateJudgementHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                OpcCertificateJudgementEventHandler handler = certificateJudgementHandler;
                OpcCertificateJudgementEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcCertificateJudgementEventHandler updated = (OpcCertificateJudgementEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<OpcCertificateJudgementEventHandler>(ref certificateJudgementHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Raised by ChangeState when the state becomes Connected; it uses the same
        /// compare-and-swap accessors as BreakDetected.
        /// </summary>
        public event EventHandler Connected
        {
            add
            {
                EventHandler handler = connectedHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref connectedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                EventHandler handler = connectedHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref connectedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Raised by ChangeState when the state becomes Connecting, after StateChanged.
        /// </summary>
        public event EventHandler Connecting
        {
            add
            {
                EventHandler handler = connectingHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref connectingHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                EventHandler handler = connectingHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref connectingHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Uses the same lock-free subscription pattern, on dataChangeReceivedHandler.
        /// </summary>
        public event OpcDataChangeReceivedEventHandler DataChangeReceived
        {
            add
            {
                OpcDataChangeReceivedEventHandler handler = dataChangeReceivedHandler;
                OpcDataChangeReceivedEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcDataChangeReceivedEventHandler updated = (OpcDataChangeReceivedEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<OpcDataChangeReceivedEventHandler>(ref dataChangeReceivedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                OpcDataChangeReceivedEventHandler handler = dataChangeReceivedHandler;
                OpcDataChangeReceivedEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcDataChangeReceivedEventHandler updated = (OpcDataChangeReceivedEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<OpcDataChangeReceivedEventHandler>(ref dataChangeReceivedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Uses the same lock-free subscription pattern, on dialogRequestedHandler.
        /// </summary>
        public event OpcDialogRequestedEventHandler DialogRequested
        {
            add
            {
                OpcDialogRequestedEventHandler handler = dialogRequestedHandler;
                OpcDialogRequestedEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcDialogRequestedEventHandler updated = (OpcDialogRequestedEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<OpcDialogRequestedEventHandler>(ref dialogRequestedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                OpcDialogRequestedEventHandler handler = dialogRequestedHandler;
                OpcDialogRequestedEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcDialogRequestedEventHandler updated = (OpcDialogRequestedEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<OpcDialogRequestedEventHandler>(ref dialogRequestedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Raised by ChangeState when the state becomes Disconnected, after StateChanged.
        /// </summary>
        public event EventHandler Disconnected
        {
            add
            {
                EventHandler handler = disconnectedHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref disconnectedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                EventHandler handler = disconnectedHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref disconnectedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Raised by ChangeState when the state becomes Disconnecting, after StateChanged.
        /// </summary>
        public event EventHandler Disconnecting
        {
            add
            {
                EventHandler handler = disconnectingHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref disconnectingHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                EventHandler handler = disconnectingHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref disconnectingHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Uses the same lock-free subscription pattern, on eventReceivedHandler.
        /// </summary>
        public event OpcEventReceivedEventHandler EventReceived
        {
            add
            {
                OpcEventReceivedEventHandler handler = eventReceivedHandler;
                OpcEventReceivedEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcEventReceivedEventHandler updated = (OpcEventReceivedEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<OpcEventReceivedEventHandler>(ref eventReceivedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                OpcEventReceivedEventHandler handler = eventReceivedHandler;
                OpcEventReceivedEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcEventReceivedEventHandler updated = (OpcEventReceivedEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<OpcEventReceivedEventHandler>(ref eventReceivedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Uses the same lock-free subscription pattern, on notificationReceivedHandler.
        /// </summary>
        public event OpcNotificationReceivedEventHandler NotificationReceived
        {
            add
            {
                OpcNotificationReceivedEventHandler handler = notificationReceivedHandler;
                OpcNotificationReceivedEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcNotificationReceivedEventHandler updated = (OpcNotificationReceivedEventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<OpcNotificationReceivedEventHandler>(ref notificationReceivedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                OpcNotificationReceivedEventHandler handler = notificationReceivedHandler;
                OpcNotificationReceivedEventHandler comparand;
                do
                {
                    comparand = handler;
                    OpcNotificationReceivedEventHandler updated = (OpcNotificationReceivedEventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<OpcNotificationReceivedEventHandler>(ref notificationReceivedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Raised by ChangeState when the state becomes Reconnected, after StateChanged.
        /// </summary>
        public event EventHandler Reconnected
        {
            add
            {
                EventHandler handler = reconnectedHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref reconnectedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                EventHandler handler = reconnectedHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref reconnectedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Raised by ChangeState when the state becomes Reconnecting, after StateChanged.
        /// </summary>
        public event EventHandler Reconnecting
        {
            add
            {
                EventHandler handler = reconnectingHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref reconnectingHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                EventHandler handler = reconnectingHandler;
                EventHandler comparand;
                do
                {
                    comparand = handler;
                    EventHandler updated = (EventHandler)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler>(ref reconnectingHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Raised by ChangeState on every real transition, always before the specific lifecycle
        /// event for the new state.
        /// </summary>
        public event EventHandler<OpcClientStateChangedEventArgs> StateChanged
        {
            add
            {
                EventHandler<OpcClientStateChangedEventArgs> handler = stateChangedHandler;
                EventHandler<OpcClientStateChangedEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<OpcClientStateChangedEventArgs> updated = (EventHandler<OpcClientStateChangedEventArgs>)Delegate.Combine(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler<OpcClientStateChangedEventArgs>>(ref stateChangedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
            remove
            {
                EventHandler<OpcClientStateChangedEventArgs> handler = stateChangedHandler;
                EventHandler<OpcClientStateChangedEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<OpcClientStateChangedEventArgs> updated = (EventHandler<OpcClientStateChangedEventArgs>)Delegate.Remove(comparand, value);
                    handler = Interlocked.CompareExchange<EventHandler<OpcClientStateChangedEventArgs>>(ref stateChangedHandler, updated, comparand);
                }
                while ((object)handler != (object)comparand);
            }
        }

        /// <summary>
        /// Overridden only to pass through to the base implementation in both directions.
        /// </summary>
        public override string ApplicationName
        {
            get
            {
                return base.ApplicationName;
            }
            set
            {
                base.ApplicationName = value;
            }
        }

        /// <summary>
        /// Passes through to the base configuration unchanged.
        /// </summary>
        [CLSCompliant(false)]
        public override OpcApplicationConfiguration Configuration
        {
            get
            {
                return base.Configuration;
            }
            set
            {
                base.Configuration = value;
            }
        }

        /// <summary>
        /// The range check is given 0 and int.MaxValue as bounds, so only negative values fall
        /// outside it; zero is accepted.
        /// </summary>
        public int DisconnectTimeout
        {
            get
            {
                return disconnectTimeout;
            }
            set
            {
                Guard.ThrowIfOutOfRange<int>(value, 
                    "value", 
                    0, 
                    int.MaxValue);
                disconnectTimeout = value;
            }
        }

        /// <summary>
        /// Returns the single monitor created in the constructor, so every caller works with the
        /// same instance.
        /// </summary>
        public OpcClientKeepAlive KeepAlive
        {
            get
            {
                return keepAliveMonitor;
            }
        }

        public OpcLocaleCollection Locales
        {
            get
            {
                return localeCollection;
            }
        }

        /// <summary>
        /// The lock covers only the read of the reference; the returned view is live over
        /// namespaceCollection, so a caller enumerating it does so outside this lock.
        /// </summary>
        public override OpcReadOnlyNamespaceCollection Namespaces
        {
            get
            {
                lock (syncRoot2)
                {
                    return readOnlyNamespaces;
                }
            }
        }

        /// <summary>
        /// Plain get and set with no validation; null is stored as given.
        /// </summary>
        public OpcNodeSet NodeSet
        {
            get
            {
                return nodeSetCache;
            }
            set
            {
                nodeSetCache = value;
            }
        }

        /// <summary>
        /// The value lives on Transport rather than in this class, so it follows whatever that
        /// transport reports.
        /// </summary>
        public int OperationTimeout
        {
            get
            {
                int? timeout = Transport.OperationTimeout;
                if (!timeout.HasValue)
                {
                    // Falls back to 120000 when the transport has no timeout set.
                    return 120000;
                }
                return timeout.GetValueOrDefault();
            }
            set
            {
                // Stored without a range check, unlike the other timeout setters in this class.
                Transport.OperationTimeout = new int?(value);
            }
        }

        /// <summary>
        /// Bounds passed to the range check are 0 and int.MaxValue, so only negative values are
        /// refused.
        /// </summary>
        public int ReconnectTimeout
        {
            get
            {
                return reconnectTimeout;
            }
            set
            {
                Guard.ThrowIfOutOfRange<int>(value, 
                    "value", 
                    0, 
                    int.MaxValue);
                reconnectTimeout = value;
            }
        }

        public Uri ServerAddress
        {
            get
            {
                return serverUri;
            }
            // Rejects null through the guard; otherwise replaces the address that the constructors
            // stored.
            set
            {
                Guard.ThrowIfNullDeep(value, 
                    "value", 
                    false);
                serverUri = value;
            }
        }

        public OpcClientServices Services
        {
            get
            {
                return clientServices;
            }
        }

        /// <summary>
        /// No validation, so null or empty names are stored as given.
        /// </summary>
        public string SessionName
        {
            get
            {
                return sessionName;
            }
            set
            {
                sessionName = value;
            }
        }

        /// <summary>
        /// Same range rule as the other timeouts here: zero and above are accepted.
        /// </summary>
        public int SessionTimeout
        {
            get
            {
                return sessionTimeout;
            }
            set
            {
                Guard.ThrowIfOutOfRange<int>(value, 
                    "value", 
                    0, 
                    int.MaxValue);
                sessionTimeout = value;
            }
        }

        /// <summary>
        /// Read-only to callers; it changes only through ChangeState.
        /// </summary>
        public OpcClientState State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Does nothing when the state is unchanged, so repeated calls with the same value raise no
        /// events. On a change it raises StateChanged with the old and new state, then at most one
        /// specific event, because each branch returns. For example, going from Connected to
        /// Disconnecting raises StateChanged(Connected, Disconnecting) and then Disconnecting. A
        /// state without a branch here raises only StateChanged.
        /// </summary>
        private void ChangeState(OpcClientState newState)
        {
            if (state != newState)
            {
                // The old value must be captured before the field is overwritten so that the event
                // args can report both sides of the change.
                OpcClientState previousState = state;
                state = newState;
                OnStateChanged(new OpcClientStateChangedEventArgs(previousState, state));

                if (state == OpcClientState.Connecting)
                {
                    OnConnecting(EventArgs.Empty);
                    return;
                }
                if (state == OpcClientState.Connected)
                {
                    OnConnected(EventArgs.Empty);
                    return;
                }
                if (state == OpcClientState.Disconnecting)
                {
                    OnDisconnecting(EventArgs.Empty);
                    return;
                }
                if (state == OpcClientState.Disconnected)
                {
                    OnDisconnected(EventArgs.Empty);
                    return;
                }
                if (state == OpcClientState.Reconnecting)
                {
                    OnReconnecting(EventArgs.Empty);
                    return;
                }

                if (state == OpcClientState.Reconnected)
                {
                    OnReconnected(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Returns a context only while a session exists; otherwise it returns an empty context
        /// owned by this client, and the cached field is left as it was.
        /// </summary>
        public override OpcContext SystemContext
        {
            get
            {
                OpcContext context = systemContext;

                // Without a session there is no stack context to wrap, so the cached value is
                // ignored.
                if (session == null)
                {
                    context = null;
                }
                else if (!object.ReferenceEquals(ContainerExtensions.GetContent<ISystemContext>(systemContext), session.SystemContext))
                {
                    systemContext = OpcContext.GetContextForOwner(session.SystemContext, this);
                    context = systemContext;
                }

                // Covers the null-session case and any cached value that is still null.
                return context ?? OpcContext.Empty.WithOwner(this);
            }
        }

        /// <summary>
        /// Plain flag, set to true in the constructor.
        /// </summary>
        public bool UseBreakDetection
        {
            get
            {
                return useBreakDetection;
            }
            set
            {
                useBreakDetection = value;
            }
        }

        /// <summary>
        /// Has no setter here; it stays null until usedEndpoint is assigned.
        /// </summary>
        public OpcEndpointDescription UsedEndpoint
        {
            get
            {
                return usedEndpoint;
            }
        }

        /// <summary>
        /// Once set, the override is permanent for this instance: the setter always stores a value,
        /// so it cannot go back to deferring to OpcAutomatism.UseDynamic.
        /// </summary>
        public bool UseDynamic
        {
            get
            {
                bool? useDynamic = useDynamicOverride;
                if (!useDynamic.HasValue)
                {
                    return OpcAutomatism.UseDynamic;
                }
                return useDynamic.GetValueOrDefault();
            }
            set
            {
                useDynamicOverride = new bool?(value);
            }
        }

        /// <summary>
        /// Exposes the raw stack session inside the assembly; it returns null while no session is
        /// held.
        /// </summary>
        internal Session GetSession()
        {
            return session;
        }

        private static Uri BuildDiscoveryUri(Uri uri)
        {
            string address = uri.ToString();
            if (!(uri.Scheme == "opc.tcp") && !address.EndsWith("/discovery"))
            {
                address = address + "/discovery";
            }
            return new Uri(address);
        }

        /// <summary>
        /// Queries the discovery address built from uri and keeps only the endpoints that the
        /// SchemeMatcher accepts for that address.
        /// </summary>
        private static OpcEndpointDescription[] DiscoverEndpoints(Uri uri, OpcApplicationConfiguration configuration)
        {
            SchemeMatcher matcher = new SchemeMatcher();
            matcher.Scheme = BuildDiscoveryUri(uri);
            OpcDiscoveryClient discoveryClient = new OpcDiscoveryClient(matcher.Scheme, configuration);
            try
            {
                // LINQ orderby is a stable ascending sort, so the result runs from the lowest
                // security level to the highest, and endpoints with equal levels keep the order
                // the server returned.
                return (from q in discoveryClient.DiscoverEndpoints()
                        where matcher.MatchesScheme(q)
                        orderby q.Policy.Level
                        select q).ToArray<OpcEndpointDescription>();
            }
            finally
            {
                ((IDisposable)discoveryClient).Dispose();
            }
        }
        #region Private Methods


        /// <summary>
        /// Starts from the candidate picked by EncodingSelector.SelectFirst and scans all
        /// endpoints. When requireSecurity is set, endpoints with mode None are skipped. Without
        /// preferHighestLevel, the first endpoint that qualifies wins; with it, a qualifying
        /// endpoint replaces the current pick only when its level is strictly higher. For example,
        /// starting from a level-0 pick with levels [0 None, 1, 3, 3] and both flags set, the pick
        /// moves to level 1, then to the first level-3 endpoint, and the second level 3 does not
        /// replace it.
        /// </summary>
        private static OpcEndpointDescription SelectEndpoint(OpcEndpointDescription[] endpoints, bool requireSecurity, bool preferHighestLevel)
        {
            OpcEndpointDescription opcEndpointDescription = EncodingSelector.SelectFirst<OpcEndpointDescription>(endpoints);

            int num = 0;
            while (num < endpoints.Length)
            {
                OpcEndpointDescription opcEndpointDescription1 = endpoints[num];
                OpcSecurityPolicy policy = opcEndpointDescription1.Policy;
                if (!requireSecurity || policy.Mode != OpcSecurityMode.None)
                {
                    // Taking the first qualifying endpoint and breaking means array order decides
                    // the result when no level preference is asked for.
                    if (!preferHighestLevel)
                    {
                        opcEndpointDescription = opcEndpointDescription1;
                        break;
                    }
                    else if (opcEndpointDescription.Policy.Level < policy.Level)
                    {
                        opcEndpointDescription = opcEndpointDescription1;
                    }
                }

                num++;
            }
            // If no endpoint qualifies, or the array is empty, the starting SelectFirst candidate
            // is returned unchanged, even if it does not meet requireSecurity.
            return opcEndpointDescription;

        }

        /// <summary>
        /// First looks for an endpoint whose mode and algorithm both equal the requested policy,
        /// taking the first such one in array order. Only if none matches and allowStronger is set
        /// does it accept the first endpoint whose mode and algorithm are each at least the
        /// requested values, by their enum order. Otherwise, including for an empty array, it
        /// returns null.
        /// </summary>
        private static OpcEndpointDescription FindMatchingEndpoint(OpcEndpointDescription[] endpoints, OpcSecurityPolicy policy, bool allowStronger)
        {
            OpcEndpointDescription opcEndpointDescription = null;
            int num = 0;
            while (num < endpoints.Length)
            {
                OpcEndpointDescription opcEndpointDescription1 = endpoints[num];
                OpcSecurityMode mode = opcEndpointDescription1.Policy.Mode;
                OpcSecurityAlgorithm algorithm = opcEndpointDescription1.Policy.Algorithm;
                if (mode == policy.Mode && algorithm == policy.Algorithm)
                {
                    opcEndpointDescription = opcEndpointDescription1;
                    break;
                }
                else
                {
                    num++;
                    continue;
                }
            }
            // The non-short-circuit & is used on two bools, so it gives the same result as &&; the
            // fallback scan runs only when both sides are true.
            if (opcEndpointDescription == null & allowStronger)
            {
                int num1 = 0;
                while (num1 < endpoints.Length)
                {
                    OpcEndpointDescription opcEndpointDescription2 = endpoints[num1];
                    OpcSecurityMode opcSecurityMode = opcEndpointDescription2.Policy.Mode;
                    OpcSecurityAlgorithm algorithm1 = opcEndpointDescription2.Policy.Algorithm;
                    // Both conditions must hold together: an endpoint with a higher mode but a
                    // lower algorithm is skipped, and so is the reverse.
                    if (!(opcSecurityMode >= policy.Mode) || !(algorithm1 >= policy.Algorithm))
                    {
                        num1++;
                        continue;
                    }
                    else
                    {
                        opcEndpointDescription = opcEndpointDescription2;
                        break;
                    }
                }
            }
            return opcEndpointDescription;
        }
        #endregion
    }
}

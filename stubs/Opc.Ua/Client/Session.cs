// Stand-in of the OPC UA stack, written from this project's callers: the client session (open,
// keep-alive, namespace tables, subscriptions and their publish loop), its events, the reconnect
// handler, the node cache and the type tree. Services go to the server in process (SessionChannel).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Opc.Ua.Client
{
    #region Events

    public delegate void KeepAliveEventHandler(Session session, KeepAliveEventArgs e);

    public delegate void NotificationEventHandler(Session session, NotificationEventArgs e);

    /// <summary>The outcome of a keep-alive: the status, and the server's state and time.</summary>
    public partial class KeepAliveEventArgs : EventArgs
    {
        public KeepAliveEventArgs(ServiceResult status, ServerState currentState, DateTime currentTime)
        {
            Status = status;
            CurrentState = currentState;
            CurrentTime = currentTime;
        }

        public ServiceResult Status { get; }

        public ServerState CurrentState { get; }

        public DateTime CurrentTime { get; }

        public bool CancelKeepAlive { get; set; }
    }

    /// <summary>A notification message that arrived for a subscription.</summary>
    public partial class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(Subscription subscription, NotificationMessage notificationMessage, IList<string> stringTable)
        {
            Subscription = subscription;
            NotificationMessage = notificationMessage;
            StringTable = stringTable;
        }

        public Subscription Subscription { get; }

        public NotificationMessage NotificationMessage { get; }

        public IList<string> StringTable { get; }
    }

    #endregion

    /// <summary>A session with a server.</summary>
    public partial class Session : SessionClient
    {
        #region Fields

        private static readonly NodeId ServerArrayId = new NodeId(2254u);
        private static readonly NodeId NamespaceArrayId = new NodeId(2255u);
        private static readonly NodeId ServerStatusCurrentTimeId = new NodeId(2258u);
        private static readonly NodeId ServerStatusStateId = new NodeId(2259u);

        private readonly object syncRoot = new object();
        private readonly List<Subscription> subscriptions = new List<Subscription>();
        private readonly AutoResetEvent subscriptionsChanged = new AutoResetEvent(false);
        private Timer keepAliveTimer;
        private Thread publishThread;
        private int keepAliveInterval = 5000;
        private volatile bool closing;

        #endregion

        #region Constructors

        public Session(ITransportChannel channel, ApplicationConfiguration configuration, ConfiguredEndpoint endpoint, X509Certificate2 clientCertificate)
            : base(channel)
        {
            Configuration = configuration;
            ConfiguredEndpoint = endpoint;
            ClientCertificate = clientCertificate;
            NamespaceUris = new NamespaceTable();
            ServerUris = new StringTable();
            Factory = EncodeableFactory.GlobalFactory;
            TypeTree = new SessionTypeTree(this);
            NodeCache = new NodeCache(this);
            SystemContext = new SystemContext {
                NamespaceUris = NamespaceUris,
                ServerUris = ServerUris,
                TypeTable = TypeTree,
                EncodeableFactory = Factory
            };
            LastKeepAliveTime = DateTime.UtcNow;
        }

        /// <summary>A new session on a new channel to the endpoint of the template, with its settings and identity.</summary>
        public static Session Recreate(Session template)
        {
            var channel = SessionChannel.Create(template.Configuration, template.ConfiguredEndpoint.Description, template.ConfiguredEndpoint.Configuration, template.ClientCertificate, template.Configuration?.CreateMessageContext());
            // Only the session settings are carried over: this stub's Recreate moves no
            // subscriptions, while the stack's Recreate copies and re-creates the template's
            // subscriptions itself. Here SessionReconnectHandler moves them afterwards through
            // TakeSubscriptions.
            var session = new Session(channel, template.Configuration, template.ConfiguredEndpoint, template.ClientCertificate);
            session.KeepAliveInterval = template.KeepAliveInterval;
            session.Open(template.SessionName, (uint)template.SessionTimeout, template.Identity, template.PreferredLocales, false);
            return session;
        }

        #endregion

        #region Properties

        public ApplicationConfiguration Configuration { get; }

        public ConfiguredEndpoint ConfiguredEndpoint { get; }

        public X509Certificate2 ClientCertificate { get; }

        public string SessionName { get; private set; }

        public double SessionTimeout { get; private set; }

        public IUserIdentity Identity { get; private set; }

        public IList<string> PreferredLocales { get; private set; }

        public NamespaceTable NamespaceUris { get; }

        public StringTable ServerUris { get; }

        public EncodeableFactory Factory { get; }

        public ITypeTable TypeTree { get; }

        public NodeCache NodeCache { get; }

        public SystemContext SystemContext { get; }

        /// <summary>The subscription the SDK's client uses when the caller names none.</summary>
        public Subscription DefaultSubscription { get; set; }

        public IEnumerable<Subscription> Subscriptions
        {
            get { lock (syncRoot) return subscriptions.ToArray(); }
        }

        public int SubscriptionCount
        {
            get { lock (syncRoot) return subscriptions.Count; }
        }

        public int KeepAliveInterval
        {
            get
            {
                return keepAliveInterval;
            }
            set
            {
                keepAliveInterval = value;
                keepAliveTimer?.Change(value, value);
            }
        }

        public bool KeepAliveStopped { get; private set; }

        public DateTime LastKeepAliveTime { get; private set; }

        public event KeepAliveEventHandler KeepAlive;

        public event NotificationEventHandler Notification;

        #endregion

        #region Open and Close

        /// <summary>Creates and activates the session, reads the namespace tables and starts the keep-alive.</summary>
        public void Open(string sessionName, uint sessionTimeout, IUserIdentity identity, IList<string> preferredLocales, bool checkDomain = true)
        {
            // The checkDomain argument is ignored in this stub. In the OPC UA .NET stack, when it
            // is true, the server certificate's domain names must match the host of the endpoint
            // URL.
            SessionName = sessionName;
            Identity = identity;
            PreferredLocales = preferredLocales != null ? new List<string>(preferredLocales) : new List<string>();

            var description = ConfiguredEndpoint.Description;
            var clientDescription = new ApplicationDescription {
                ApplicationName = new LocalizedText(Configuration?.ApplicationName),
                ApplicationUri = Configuration?.ApplicationUri,
                ProductUri = Configuration?.ProductUri,
                ApplicationType = ApplicationType.Client
            };

            var nonce = new byte[32];
            new Random().NextBytes(nonce);

            CreateSession(null, clientDescription, description.Server?.ApplicationUri, description.EndpointUrl, sessionName, nonce,
                ClientCertificate?.RawData, sessionTimeout, (uint)(TransportChannel.EndpointConfiguration?.MaxMessageSize ?? 0),
                out NodeId sessionId, out NodeId authenticationToken, out double revisedSessionTimeout, out byte[] serverNonce,
                out byte[] serverCertificate, out EndpointDescriptionCollection serverEndpoints,
                out SignedSoftwareCertificateCollection serverSoftwareCertificates, out SignatureData serverSignature, out uint maxRequestMessageSize);

            SessionId = sessionId;
            AuthenticationToken = authenticationToken;
            SessionTimeout = revisedSessionTimeout;

            try
            {
                // the server's certificate is checked when the endpoint is secured.
                if (description.SecurityPolicyUri != SecurityPolicies.None && serverCertificate != null && serverCertificate.Length > 0)
                {
                    Configuration?.CertificateValidator?.Validate(new X509Certificate2(serverCertificate));
                }

                Activate(identity);
                FetchNamespaceTables();
            }
            catch
            {
                try
                {
                    CloseSession(null, true);
                }
                catch (ServiceResultException)
                {
                }

                SessionId = null;
                throw;
            }

            LastKeepAliveTime = DateTime.UtcNow;
            KeepAliveStopped = false;
            keepAliveTimer = new Timer(OnKeepAlive, null, keepAliveInterval, keepAliveInterval);
        }

        private void Activate(IUserIdentity identity)
        {
            var token = identity?.GetIdentityToken() ?? new AnonymousIdentityToken();
            var policies = ConfiguredEndpoint.Description.UserIdentityTokens;

            if (string.IsNullOrEmpty(token.PolicyId) && policies != null)
            {
                var tokenType = token is UserNameIdentityToken ? UserTokenType.UserName
                    : token is X509IdentityToken ? UserTokenType.Certificate
                    : token is IssuedIdentityToken ? UserTokenType.IssuedToken
                    : UserTokenType.Anonymous;

                foreach (var policy in policies)
                {
                    if (policy != null && policy.TokenType == tokenType)
                    {
                        token.PolicyId = policy.PolicyId;
                        break;
                    }
                }
            }

            ActivateSession(null, new SignatureData(), new SignedSoftwareCertificateCollection(), new StringCollection(PreferredLocales),
                new ExtensionObject(token), new SignatureData(), out byte[] serverNonce, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos);
        }

        /// <summary>Reads the namespace and server tables of the server.</summary>
        public void FetchNamespaceTables()
        {
            var nodesToRead = new ReadValueIdCollection {
                new ReadValueId { NodeId = NamespaceArrayId, AttributeId = Attributes.Value },
                new ReadValueId { NodeId = ServerArrayId, AttributeId = Attributes.Value }
            };

            Read(null, 0, TimestampsToReturn.Neither, nodesToRead, out DataValueCollection values, out DiagnosticInfoCollection diagnosticInfos);
            ValidateResponse(values, nodesToRead);

            if (values[0].Value is string[] namespaces)
                NamespaceUris.Update(namespaces);

            if (values[1].Value is string[] servers)
                ServerUris.Update(servers);
        }

        public override StatusCode Close()
        {
            return Close(TransportChannel?.OperationTimeout ?? 0);
        }

        /// <summary>Stops the keep-alive and the publishing, closes the session (deleting its subscriptions) and the channel.</summary>
        public virtual StatusCode Close(int timeout)
        {
            closing = true;
            keepAliveTimer?.Dispose();
            keepAliveTimer = null;
            subscriptionsChanged.Set();

            StatusCode result = StatusCodes.Good;

            if (SessionId != null)
            {
                try
                {
                    CloseSession(new RequestHeader { TimeoutHint = (uint)Math.Max(0, timeout) }, true);
                }
                catch (ServiceResultException e)
                {
                    result = e.StatusCode;
                }

                SessionId = null;
            }

            base.Close();
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !Disposed)
            {
                if (!closing)
                    Close();

                foreach (var subscription in Subscriptions)
                    subscription.Session = null;

                lock (syncRoot)
                    subscriptions.Clear();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Browse

        /// <summary>Browses one node.</summary>
        public virtual ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, NodeId nodeToBrowse, uint maxResultsToReturn, BrowseDirection browseDirection, NodeId referenceTypeId, bool includeSubtypes, uint nodeClassMask, out byte[] continuationPoint, out ReferenceDescriptionCollection references)
        {
            var nodesToBrowse = new BrowseDescriptionCollection {
                new BrowseDescription {
                    NodeId = nodeToBrowse,
                    BrowseDirection = browseDirection,
                    ReferenceTypeId = referenceTypeId,
                    IncludeSubtypes = includeSubtypes,
                    NodeClassMask = nodeClassMask,
                    ResultMask = (uint)BrowseResultMask.All
                }
            };

            var response = Browse(requestHeader, view, maxResultsToReturn, nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos);
            ValidateResponse(results, nodesToBrowse);

            if (StatusCode.IsBad(results[0].StatusCode))
                throw new ServiceResultException(new ServiceResult(results[0].StatusCode));

            continuationPoint = results[0].ContinuationPoint;
            references = results[0].References;
            return response;
        }

        /// <summary>Continues browsing one node.</summary>
        public virtual ResponseHeader BrowseNext(RequestHeader requestHeader, bool releaseContinuationPoint, byte[] continuationPoint, out byte[] revisedContinuationPoint, out ReferenceDescriptionCollection references)
        {
            var continuationPoints = new ByteStringCollection { continuationPoint };
            var response = BrowseNext(requestHeader, releaseContinuationPoint, continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos);
            ValidateResponse(results, continuationPoints);

            if (StatusCode.IsBad(results[0].StatusCode))
                throw new ServiceResultException(new ServiceResult(results[0].StatusCode));

            revisedContinuationPoint = results[0].ContinuationPoint;
            references = results[0].References;
            return response;
        }

        /// <summary>The targets of the references of a type from a node (one level).</summary>
        internal ReferenceDescriptionCollection BrowseAll(NodeId nodeId, NodeId referenceTypeId, bool forward, bool includeSubtypes)
        {
            var all = new ReferenceDescriptionCollection();

            Browse(null, null, nodeId, 0, forward ? BrowseDirection.Forward : BrowseDirection.Inverse, referenceTypeId, includeSubtypes, 0,
                out byte[] continuationPoint, out ReferenceDescriptionCollection references);
            all.AddRange(references ?? new ReferenceDescriptionCollection());

            while (continuationPoint != null && continuationPoint.Length > 0)
            {
                BrowseNext(null, false, continuationPoint, out continuationPoint, out references);
                all.AddRange(references ?? new ReferenceDescriptionCollection());
            }

            return all;
        }

        #endregion

        #region Subscriptions

        public bool AddSubscription(Subscription subscription)
        {
            if (subscription == null)
                throw new ArgumentNullException(nameof(subscription));

            lock (syncRoot)
            {
                if (subscriptions.Contains(subscription))
                    return false;

                subscription.Session = this;
                subscriptions.Add(subscription);
            }

            return true;
        }

        public bool RemoveSubscription(Subscription subscription)
        {
            if (subscription == null)
                throw new ArgumentNullException(nameof(subscription));

            if (subscription.Created)
                subscription.Delete(true);

            lock (syncRoot)
            {
                if (!subscriptions.Remove(subscription))
                    return false;
            }

            subscription.Session = null;
            return true;
        }

        /// <summary>Starts the publish loop (once) after a subscription was created.</summary>
        internal void StartPublishing()
        {
            lock (syncRoot)
            {
                if (publishThread == null && !closing)
                {
                    publishThread = new Thread(PublishLoop) { IsBackground = true, Name = "Session publish " + SessionName };
                    publishThread.Start();
                }
            }

            subscriptionsChanged.Set();
        }

        /// <summary>Publishes while the session is open: delivers each message to its subscription and acknowledges it with the next request.</summary>
        private void PublishLoop()
        {
            // One background thread keeps a single Publish request outstanding and waits for it,
            // and acknowledgements ride on the next request. The OPC UA .NET stack sends publish
            // requests asynchronously and can keep several outstanding at once.
            var acknowledgements = new SubscriptionAcknowledgementCollection();

            while (!closing && !Disposed)
            {
                if (!Subscriptions.Any(s => s.Created))
                {
                    subscriptionsChanged.WaitOne(1000);
                    continue;
                }

                try
                {
                    var header = new RequestHeader { TimeoutHint = (uint)Math.Max(10000, OperationTimeout) };
                    var sent = acknowledgements;
                    acknowledgements = new SubscriptionAcknowledgementCollection();

                    var response = Publish(header, sent, out uint subscriptionId, out UInt32Collection availableSequenceNumbers, out bool moreNotifications,
                        out NotificationMessage message, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos);

                    var subscription = Subscriptions.FirstOrDefault(s => s.Id == subscriptionId);

                    if (message != null && message.NotificationData != null && message.NotificationData.Count > 0)
                        acknowledgements.Add(new SubscriptionAcknowledgement { SubscriptionId = subscriptionId, SequenceNumber = message.SequenceNumber });

                    if (subscription != null && message != null)
                    {
                        IList<string> stringTable = response?.StringTable ?? new StringCollection();
                        subscription.SaveMessage(message, stringTable);

                        if (message.NotificationData != null && message.NotificationData.Count > 0)
                            Notification?.Invoke(this, new NotificationEventArgs(subscription, message, stringTable));
                    }
                }
                catch (ServiceResultException e)
                {
                    if (closing || Disposed)
                        break;

                    if (e.StatusCode != StatusCodes.BadTimeout)
                        subscriptionsChanged.WaitOne(e.StatusCode == StatusCodes.BadNoSubscription ? 100 : 1000);
                }
                catch (Exception e)
                {
                    Utils.Trace(e, "Unexpected error while publishing.");
                    subscriptionsChanged.WaitOne(1000);
                }

                foreach (var subscription in Subscriptions)
                    subscription.CheckPublishStatus();
            }

            lock (syncRoot)
                publishThread = null;
        }

        #endregion

        #region Keep-alive

        private void OnKeepAlive(object state)
        {
            if (closing || Disposed)
                return;

            ServiceResult status;
            var serverState = ServerState.Unknown;
            var currentTime = DateTime.MinValue;

            try
            {
                var nodesToRead = new ReadValueIdCollection {
                    new ReadValueId { NodeId = ServerStatusStateId, AttributeId = Attributes.Value },
                    new ReadValueId { NodeId = ServerStatusCurrentTimeId, AttributeId = Attributes.Value }
                };

                Read(new RequestHeader { TimeoutHint = (uint)Math.Max(1000, keepAliveInterval * 2) }, 0, TimestampsToReturn.Neither, nodesToRead, out DataValueCollection values, out DiagnosticInfoCollection diagnosticInfos);
                ValidateResponse(values, nodesToRead);

                if (values[0].Value is int stateValue)
                    serverState = (ServerState)stateValue;
                else if (values[0].Value is ServerState stateEnum)
                    serverState = stateEnum;

                if (values[1].Value is DateTime time)
                    currentTime = time;

                status = ServiceResult.Good;
                LastKeepAliveTime = DateTime.UtcNow;
                KeepAliveStopped = false;
            }
            catch (ServiceResultException e)
            {
                status = e.Result;
                KeepAliveStopped = true;
            }
            catch (Exception e)
            {
                status = new ServiceResult(StatusCodes.BadUnexpectedError, e);
                KeepAliveStopped = true;
            }

            if (closing || Disposed)
                return;

            var args = new KeepAliveEventArgs(status, serverState, currentTime);

            try
            {
                KeepAlive?.Invoke(this, args);
            }
            catch (Exception e)
            {
                Utils.Trace(e, "Unexpected error in a keep-alive handler.");
            }

            if (args.CancelKeepAlive)
            {
                keepAliveTimer?.Dispose();
                keepAliveTimer = null;
            }
        }

        #endregion

        #region Reconnect

        /// <summary>Activates the session again on a new channel (true when the server still knows it).</summary>
        internal bool Reactivate()
        {
            // ActivateSession is sent again over the channel the session already holds, and only
            // while a server is registered for the endpoint URL. The stack's Reconnect
            // re-establishes the secure channel before reactivating.
            if (SessionId == null || InProcessServers.FindForClient(ConfiguredEndpoint.Description.EndpointUrl) == null)
                return false;

            try
            {
                Activate(Identity);
                LastKeepAliveTime = DateTime.UtcNow;
                KeepAliveStopped = false;
                return true;
            }
            catch (ServiceResultException)
            {
                return false;
            }
        }

        /// <summary>Moves the subscriptions of the old session to this one (created again on the server).</summary>
        internal void TakeSubscriptions(Session old)
        {
            foreach (var subscription in old.Subscriptions)
            {
                lock (old.syncRoot)
                    old.subscriptions.Remove(subscription);

                AddSubscription(subscription);

                if (subscription.Created)
                {
                    subscription.ResetCreated();
                    subscription.Create();
                }
            }

            DefaultSubscription = old.DefaultSubscription;
        }

        #endregion
    }

    /// <summary>Reconnects a session whose keep-alive failed: activates it again, or creates a new one.</summary>
    public partial class SessionReconnectHandler : IDisposable
    {
        private readonly object syncRoot = new object();
        private Timer timer;
        private EventHandler callback;
        private bool disposed;

        /// <summary>The session after the reconnect (the same one when it was activated again).</summary>
        public Session Session { get; private set; }

        public void BeginReconnect(Session session, int reconnectPeriod, EventHandler callback)
        {
            lock (syncRoot)
            {
                Session = session ?? throw new ArgumentNullException(nameof(session));
                this.callback = callback;
                timer?.Dispose();
                timer = new Timer(OnReconnect, null, Math.Max(100, reconnectPeriod), Timeout.Infinite);
            }
        }

        private void OnReconnect(object state)
        {
            // A failed attempt is retried after a fixed 1000 ms, whatever reconnectPeriod was
            // passed to BeginReconnect. The stack's handler uses the reconnect period between
            // attempts.
            var period = 1000;
            Session reconnected = null;

            lock (syncRoot)
            {
                if (disposed || Session == null)
                    return;

                try
                {
                    if (Session.Reactivate())
                    {
                        reconnected = Session;
                    }
                    else if (InProcessServers.FindForClient(Session.ConfiguredEndpoint.Description.EndpointUrl) != null)
                    {
                        reconnected = Session.Recreate(Session);
                        reconnected.TakeSubscriptions(Session);

                        // the old session stops its keep-alive; the server no longer knows it.
                        Session.Close(0);
                    }
                }
                catch (Exception e)
                {
                    Utils.Trace(e, "Reconnect failed.");
                    reconnected = null;
                }

                if (reconnected == null)
                {
                    timer?.Change(period, Timeout.Infinite);
                    return;
                }

                Session = reconnected;
            }

            callback?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            lock (syncRoot)
            {
                disposed = true;
                timer?.Dispose();
                timer = null;
            }
        }
    }

    /// <summary>Looks nodes up on the server of a session (the attributes are read on each lookup).</summary>
    public partial class NodeCache
    {
        private readonly Session session;

        public NodeCache(Session session)
        {
            this.session = session;
        }

        private sealed class CachedNode : INode
        {
            public ExpandedNodeId NodeId { get; set; }
            public NodeClass NodeClass { get; set; }
            public QualifiedName BrowseName { get; set; }
            public LocalizedText DisplayName { get; set; }
            public ExpandedNodeId TypeDefinitionId { get; set; }
        }

        /// <summary>The node (null when the server does not know it).</summary>
        public INode Find(ExpandedNodeId nodeId)
        {
            if (NodeId.IsNull(nodeId) || nodeId.IsAbsolute)
                return null;

            var localId = ExpandedNodeId.ToNodeId(nodeId, session.NamespaceUris);

            var nodesToRead = new ReadValueIdCollection {
                new ReadValueId { NodeId = localId, AttributeId = Attributes.NodeClass },
                new ReadValueId { NodeId = localId, AttributeId = Attributes.BrowseName },
                new ReadValueId { NodeId = localId, AttributeId = Attributes.DisplayName }
            };

            session.Read(null, 0, TimestampsToReturn.Neither, nodesToRead, out DataValueCollection values, out DiagnosticInfoCollection diagnosticInfos);
            ClientBase.ValidateResponse(values, nodesToRead);

            if (StatusCode.IsBad(values[0].StatusCode))
                return null;

            var node = new CachedNode {
                NodeId = nodeId,
                NodeClass = values[0].Value is int nodeClass ? (NodeClass)nodeClass : values[0].Value is NodeClass value ? value : NodeClass.Unspecified,
                BrowseName = values[1].Value as QualifiedName,
                DisplayName = values[2].Value as LocalizedText,
                TypeDefinitionId = ExpandedNodeId.Null
            };

            if (node.NodeClass == NodeClass.Object || node.NodeClass == NodeClass.Variable)
            {
                var definitions = session.BrowseAll(localId, ReferenceTypeIds.HasTypeDefinition, true, false);
                if (definitions.Count > 0)
                    node.TypeDefinitionId = definitions[0].NodeId;
            }

            return node;
        }

        /// <summary>The targets of the references of the type from the node.</summary>
        public IList<INode> Find(ExpandedNodeId nodeId, NodeId referenceTypeId, bool isInverse, bool includeSubtypes)
        {
            var result = new List<INode>();

            if (NodeId.IsNull(nodeId) || nodeId.IsAbsolute)
                return result;

            var localId = ExpandedNodeId.ToNodeId(nodeId, session.NamespaceUris);

            foreach (var reference in session.BrowseAll(localId, referenceTypeId, !isInverse, includeSubtypes))
            {
                result.Add(new CachedNode {
                    NodeId = reference.NodeId,
                    NodeClass = reference.NodeClass,
                    BrowseName = reference.BrowseName,
                    DisplayName = reference.DisplayName,
                    TypeDefinitionId = reference.TypeDefinition
                });
            }

            return result;
        }
    }

    /// <summary>The type hierarchy of the server of a session, browsed (HasSubtype) as types are asked for.</summary>
    internal partial class SessionTypeTree : ITypeTable
    {
        private readonly Session session;
        private readonly Dictionary<NodeId, NodeId> superTypes = new Dictionary<NodeId, NodeId>();

        public SessionTypeTree(Session session)
        {
            this.session = session;
        }

        private NodeId Local(ExpandedNodeId id)
        {
            return NodeId.IsNull(id) || id.IsAbsolute ? null : ExpandedNodeId.ToNodeId(id, session.NamespaceUris);
        }

        public NodeId FindSuperType(NodeId typeId)
        {
            if (NodeId.IsNull(typeId))
                return null;

            lock (superTypes)
            {
                if (superTypes.TryGetValue(typeId, out NodeId known))
                    return known;
            }

            NodeId superType = null;

            try
            {
                var references = session.BrowseAll(typeId, ReferenceTypeIds.HasSubtype, false, false);
                if (references.Count > 0)
                    superType = Local(references[0].NodeId);
            }
            catch (ServiceResultException)
            {
                return null;
            }

            lock (superTypes)
                superTypes[typeId] = superType;

            return superType;
        }

        public NodeId FindSuperType(ExpandedNodeId typeId)
        {
            return FindSuperType(Local(typeId));
        }

        public bool IsKnown(NodeId typeId)
        {
            return session.NodeCache.Find(typeId) != null;
        }

        public bool IsKnown(ExpandedNodeId typeId)
        {
            return session.NodeCache.Find(typeId) != null;
        }

        public IList<NodeId> FindSubTypes(ExpandedNodeId typeId)
        {
            var result = new List<NodeId>();
            var localId = Local(typeId);

            if (localId == null)
                return result;

            foreach (var reference in session.BrowseAll(localId, ReferenceTypeIds.HasSubtype, true, false))
                result.Add(Local(reference.NodeId));

            return result;
        }

        public bool IsTypeOf(NodeId subTypeId, NodeId superTypeId)
        {
            if (NodeId.IsNull(subTypeId) || NodeId.IsNull(superTypeId))
                return false;

            for (var typeId = subTypeId; typeId != null; typeId = FindSuperType(typeId))
            {
                if (typeId == superTypeId)
                    return true;
            }

            return false;
        }

        public bool IsTypeOf(ExpandedNodeId subTypeId, ExpandedNodeId superTypeId)
        {
            return IsTypeOf(Local(subTypeId), Local(superTypeId));
        }
    }
}

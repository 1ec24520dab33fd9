namespace Opc.DaldaNix.Server
{
    using Opc.Ua;
    using Opc.Ua.Server;
    using Opc.DaldaNix.Services;
    using System;
    using System.Linq;
    using System.Collections.Generic;

    /// <summary>
    /// Represents an OPC UA server application instance.
    /// </summary>
    public partial class OpcServer
        : OpcServerBase
    {
        /// <summary>
        /// The default server address.
        /// </summary>
        public static readonly Uri DefaultAddress = new Uri(string.Format("opc.tcp://{0}:{1}", Environment.MachineName, 4840));

        /// <summary>
        /// This is null until a constructor picks the first supplied manager or StartCore creates
        /// one.
        /// </summary>
        private OpcNodeManager defaultNodeManager;
        private ServerCore serverHost;
        private OpcNodeManagerCollection nodeManagers;
        private OpcContext systemContext;

        /// <summary>
        /// Occurs when a request must be judged for validity.
        /// </summary>
        public event OpcRequestJudgementEventHandler RequestJudgement;

        /// <summary>
        /// Occurs when a request has been processed.
        /// </summary>
        public event OpcRequestProcessedEventHandler RequestProcessed;

        /// <summary>
        /// Occurs when a request is being processed.
        /// </summary>
        public event OpcRequestProcessingEventHandler RequestProcessing;

        /// <summary>
        /// Occurs when a request has been validated.
        /// </summary>
        public event OpcRequestValidatedEventHandler RequestValidated;

        /// <summary>
        /// Occurs when a request is being validated.
        /// </summary>
        public event OpcRequestValidatingEventHandler RequestValidating;

        /// <summary>
        /// Occurs when a session has been activated.
        /// </summary>
        public event OpcSessionEventHandler SessionActivated;

        /// <summary>
        /// Occurs when a session is being activated.
        /// </summary>
        public event EventHandler SessionActivating;

        /// <summary>
        /// Occurs when a session has been closed.
        /// </summary>
        public event EventHandler SessionClosed;

        /// <summary>
        /// Occurs when a session is being closed.
        /// </summary>
        public event OpcSessionEventHandler SessionClosing;

        /// <summary>
        /// Occurs when a session has been created.
        /// </summary>
        public event OpcSessionEventHandler SessionCreated;

        /// <summary>
        /// Occurs when a session is being created.
        /// </summary>
        public event EventHandler SessionCreating;

        /// <summary>
        /// Occurs when a subscription has been created.
        /// </summary>
        public event OpcSubscriptionEventHandler SubscriptionCreated;

        /// <summary>
        /// Occurs when a subscription has been deleted.
        /// </summary>
        public event OpcSubscriptionEventHandler SubscriptionDeleted;

        private OpcServerDiagnostics diagnostics;

        private OpcServerGlobalization globalization;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        public OpcServer()
            : this(DefaultAddress) => this.Initialize();

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="nodeManagers">The node managers to use.</param>
        public OpcServer(IEnumerable<OpcNodeManager> nodeManagers)
            : this(DefaultAddress, nodeManagers)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="nodeManagers">The node managers to use.</param>
        public OpcServer(params OpcNodeManager[] nodeManagers)
            : this(DefaultAddress, (IEnumerable<OpcNodeManager>)nodeManagers)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="createNodes">
        /// The action method that can create the nodes of the server.
        /// The nodes are added to a default node manager.
        /// </param>
        public OpcServer(Action<OpcAddressSpace> createNodes)
            : this(DefaultAddress, createNodes)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="nodes">The nodes to be added to the default node manager.</param>
        public OpcServer(IEnumerable<IOpcNode> nodes)
            : this(DefaultAddress, nodes)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="nodes">The nodes to be added to the default node manager.</param>
        public OpcServer(params IOpcNode[] nodes)
            : this(DefaultAddress, (IEnumerable<IOpcNode>)nodes)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        public OpcServer(string address)
            : base(OpcServerType.Server, address) => this.Initialize();

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        public OpcServer(Uri address)
            : base(OpcServerType.Server, address) => this.Initialize();

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="nodeManagers">The node managers to use.</param>
        public OpcServer(string address, IEnumerable<OpcNodeManager> nodeManagers)
            : this(address)
        {
            // The sequence is checked for null first, then each manager as it is added. Managers
            // already added stay in the collection if a later entry is null.
            ArgumentValidator.IsNotNull(nodeManagers, nameof(nodeManagers), false);

            foreach (var nodeManager in nodeManagers)
            {
                ArgumentValidator.IsNotNull(nodeManager, nameof(nodeManager), false);

                this.nodeManagers.Add(nodeManager);
            }

            // If the sequence is empty, this stays null until StartCore supplies a default
            // manager.
            defaultNodeManager = this.nodeManagers.FirstOrDefault();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="nodeManagers">The node managers to use.</param>
        public OpcServer(Uri address, IEnumerable<OpcNodeManager> nodeManagers)
            : this(address)
        {
            ArgumentValidator.IsNotNull(nodeManagers, nameof(nodeManagers), false);

            foreach (var nodeManager in nodeManagers)
            {
                ArgumentValidator.IsNotNull(nodeManager, nameof(nodeManager), false);

                this.nodeManagers.Add(nodeManager);
            }

            // This is null for an empty sequence, and StartCore fills it in on start.
            defaultNodeManager = this.nodeManagers.FirstOrDefault();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="nodeManagers">The node managers to use.</param>
        public OpcServer(string address, params OpcNodeManager[] nodeManagers)
            : this(address, (IEnumerable<OpcNodeManager>)nodeManagers)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="nodeManagers">The node managers to use.</param>
        public OpcServer(Uri address, params OpcNodeManager[] nodeManagers)
            : this(address, (IEnumerable<OpcNodeManager>)nodeManagers)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="createNodes">
        /// The action method that can create the nodes of the server.
        /// The nodes are added to a default node manager.
        /// </param>
        public OpcServer(string address, Action<OpcAddressSpace> createNodes)
            : this(address)
        {
            ArgumentValidator.IsNotNull(createNodes, nameof(createNodes), false);

            // The callback runs inside a CustomNodeManager bound to the server address resolved by
            // the base constructor.
            nodeManagers.Add(new CustomNodeManager(this.Address, createNodes));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="createNodes">
        /// The action method that can create the nodes of the server.
        /// The nodes are added to a default node manager.
        /// </param>
        public OpcServer(Uri address, Action<OpcAddressSpace> createNodes)
            : this(address)
        {
            ArgumentValidator.IsNotNull(createNodes, nameof(createNodes), false);

            nodeManagers.Add(new CustomNodeManager(this.Address, createNodes));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="nodes">The nodes to be added to the default node manager.</param>
        public OpcServer(string address, IEnumerable<IOpcNode> nodes)
            : this(address)
        {
            ArgumentValidator.IsNotNull(nodes, nameof(nodes), false);

            // The node sequence is copied once at construction, so later changes to the caller's
            // collection have no effect. The array is enumerated when the node manager creates its
            // nodes.
            var nodesArray = nodes.ToArray();
            nodeManagers.Add(new CustomNodeManager(this.Address, (a) => {
                for (var i = 0; i < nodesArray.Length; i++)
                {
                    var node = nodesArray[i];
                    // Null entries are only detected when the nodes are created, not here. The
                    // parameter name carries the index, for example "nodes[2] == null".
                    ArgumentValidator.IsNotNull(node, $"{nameof(nodes)}[{i}] == null", false);
                    a.AddNode(node);
                }
            }));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="nodes">The nodes to be added to the default node manager.</param>
        public OpcServer(Uri address, IEnumerable<IOpcNode> nodes)
            : this(address)
        {
            ArgumentValidator.IsNotNull(nodes, nameof(nodes), false);

            // The sequence is copied once here, so the nodes added later come from the state at
            // construction.
            var nodesArray = nodes.ToArray();
            nodeManagers.Add(new CustomNodeManager(this.Address, (a) => {
                for (var i = 0; i < nodesArray.Length; i++)
                {
                    var node = nodesArray[i];
                    // A null entry fails during node creation, and the reported name includes its
                    // index.
                    ArgumentValidator.IsNotNull(node, $"{nameof(nodes)}[{i}] == null", false);
                    a.AddNode(node);
                }
            }));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="nodes">The nodes to be added to the default node manager.</param>
        public OpcServer(string address, params IOpcNode[] nodes)
            : this(address, (IEnumerable<IOpcNode>)nodes)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServer"/> class.
        /// </summary>
        /// <param name="address">The default address to use for incoming requests.</param>
        /// <param name="nodes">The nodes to be added to the default node manager.</param>
        public OpcServer(Uri address, params IOpcNode[] nodes)
            : this(address, (IEnumerable<IOpcNode>)nodes)
        { }

        /// <summary>
        /// Gets the default node manager.
        /// </summary>
        public OpcNodeManager DefaultNodeManager => defaultNodeManager;

        /// <summary>
        /// Gets the information related to the diagnostics of the server.
        /// </summary>
        public OpcServerDiagnostics Diagnostics => diagnostics;

        private void SetDiagnostics(OpcServerDiagnostics value) => diagnostics = value;

        private OpcServerDiscovery discovery;

        /// <summary>
        /// Gets the information related to the registration of the server with a discovery server.
        /// </summary>
        public OpcServerDiscovery Discovery => discovery ?? (discovery = new OpcServerDiscovery(this));

        /// <summary>
        /// Gets the server part of the server's configuration.
        /// </summary>
        internal ServerConfiguration ServerConfiguration => this.Configuration.ServerConfiguration;

        /// <summary>
        /// Gets the information related to globalization and localization of the server.
        /// </summary>
        public OpcServerGlobalization Globalization => globalization;

        private void SetGlobalization(OpcServerGlobalization value) => globalization = value;

        /// <summary>
        /// Gets the registered node managers of the server.
        /// </summary>
        public OpcNodeManagerCollection NodeManagers => nodeManagers;

        /// <summary>
        /// Gets the system context.
        /// </summary>
        public override OpcContext SystemContext => systemContext ?? OpcContext.Empty.WithOwner(this);

        internal ServerCore ValidateLicense()
        {
            return serverHost;
        }

        /// <summary>
        /// Returns the endpoints supported by the server.
        /// </summary>
        public IEnumerable<OpcEndpointDescription> GetEndpoints()
        {
            DenyIfIsDisposed();
            DenyIfNotStarted();
            base.CheckLicense();

            EndpointDescriptionCollection endpoints = null;

            try
            {
                // ServiceResultException from the host is rethrown as OpcException with the server
                // context.
                endpoints = serverHost.GetEndpoints();
            }
            catch (ServiceResultException exception)
            {
                throw new OpcException(this.SystemContext, exception);
            }

            // Each stack endpoint is wrapped into an OpcEndpointDescription, and the result is
            // materialized into a list.
            return new OpcEndpointDescriptionCollection(endpoints.Select(x => new OpcEndpointDescription(x)).ToList());
        }

        /// <summary>
        /// Returns the session with the specified <see cref="OpcNodeId"/>.
        /// </summary>
        /// <param name="sessionId">The <see cref="OpcNodeId"/> of the session.</param>
        /// <returns>The session with the specified <see cref="OpcNodeId"/>.</returns>
        public OpcSession GetSession(OpcNodeId sessionId)
        {
            var session = default(OpcSession);

            // This does a linear search over all current sessions. It returns null when no session
            // has the id.
            foreach (var increment in this.GetSessions())
            {
                // The comparison uses OpcNodeId equality through the == operator.
                if (increment.Id == sessionId)
                {
                    session = increment;
                    break;
                }
            }

            return session;
        }

        /// <summary>
        /// Returns the sessions served by the server.
        /// </summary>
        /// <returns>The sessions of the server.</returns>
        public IEnumerable<OpcSession> GetSessions()
        {
            return GetSessionsCore();
        }

        /// <summary>
        /// Returns the subscriptions created by the server.
        /// </summary>
        /// <returns>The subscriptions of the server.</returns>
        public IEnumerable<OpcSubscription> GetSubscription()
        {
            return GetSubscriptionCore();
        }

        /// <summary>
        /// Returns a value indicating whether a <see cref="Services.OpcServiceRequest"/> must be dismissed. 
        /// </summary>
        /// <param name="request">The <see cref="Services.OpcServiceRequest"/>.</param>
        /// <param name="impeachment">The <see cref="Services.OpcRequestImpeachment"/> for the request.</param>
        /// <param name="result">The <see cref="OpcResult"/>.</param>
        internal bool JudgeRequest(OpcServiceRequest request, OpcRequestImpeachment impeachment, OpcResult result)
        {
            var e = new OpcRequestJudgementEventArgs(request, impeachment, result);

            // Handlers decide through e.Dismiss. With no handler attached, the request is not
            // dismissed unless the args default says otherwise.
            this.OnRequestJudgement(e);

            return e.Dismiss;
        }

        internal void RaiseRequestProcessed(OpcContext context, IOpcServiceRequest request, IOpcServiceResponse response, Exception exception)
        {
            var e = new OpcRequestProcessedEventArgs(context, request, response, exception);

            this.OnRequestProcessed(e);
        }

        internal void RaiseRequestProcessing(OpcContext context, IOpcServiceRequest request)
        {
            var e = new OpcRequestProcessingEventArgs(context, request);

            this.OnRequestProcessing(e);
        }

        internal void RaiseRequestValidated(SystemContext systemContext, IOpcServiceRequest request)
        {
            // The operation context is reused for the system context if one exists, so validating
            // and validated handlers see the same context.
            var context = OpcOperationContext.GetOrCreate(systemContext, this);

            var e = new OpcRequestValidatedEventArgs(context, request, context.RequestType);

            this.OnRequestValidated(e);
        }

        internal ServiceResult ValidateRequest(SystemContext systemContext, IOpcServiceRequest request, ServiceResult result)
        {
            var context = OpcOperationContext.GetOrCreate(systemContext, this);

            var e = new OpcRequestValidatingEventArgs(context, request, context.RequestType, new OpcResult(result));

            try
            {
                // Exceptions thrown by a validating handler are turned into a ServiceResult and
                // returned, never propagated. Any change a handler made to e.Result before it
                // threw is discarded.
                this.OnRequestValidating(e);
            }
            catch (OpcException exception)
            {
                // An OpcException is unwrapped to its inner ServiceResultException to get the
                // original status.
                return ContainerUnwrapper.ContentOrDefault<ServiceResultException>(exception).Result;
            }
            catch (ServiceResultException exception)
            {
                return exception.Result;
            }
            catch (Exception exception)
            {
                // Any other exception becomes a generic Bad status that keeps the exception.
                return new ServiceResult(StatusCodes.Bad, exception);
            }

            // The handlers may have replaced the result, so the returned value comes from the
            // event args rather than the input.
            return ContainerUnwrapper.ContentOrDefault<ServiceResult>(e.Result);
        }

        internal void RaiseSessionActivated(Session session)
        {
            // The cast requires the stack to hand over sessions created as OpcSession. Any other
            // session type throws InvalidCastException.
            this.OnSessionActivated(new OpcSessionEventArgs((OpcSession)session));
        }

        internal void RaiseSessionActivating()
        {
            this.OnSessionActivating(EventArgs.Empty);
        }

        internal void CheckLicense()
        {
            this.OnSessionClosed(EventArgs.Empty);
        }

        internal void RaiseSessionClosing(Session session)
        {
            this.OnSessionClosing(new OpcSessionEventArgs((OpcSession)session));
        }

        internal void RaiseSessionCreated(Session session)
        {
            this.OnSessionCreated(new OpcSessionEventArgs((OpcSession)session));
        }

        internal void RaiseSessionCreating()
        {
            this.OnSessionCreating(EventArgs.Empty);
        }

        internal void RaiseSubscriptionCreated(Subscription subscription)
        {
            // The cast likewise requires the subscription to be an OpcSubscription instance.
            this.OnSubscriptionCreated(new OpcSubscriptionEventArgs((OpcSubscription)subscription));
        }

        internal void RaiseSubscriptionDeleted(Subscription subscription)
        {
            this.OnSubscriptionDeleted(new OpcSubscriptionEventArgs((OpcSubscription)subscription));
        }

        internal void Setup()
        {
            // Security is initialized before the limits are published.
            Security.ResetAll();

            // The capabilities read from the running instance, so this needs a started host.
            ServerCapabilitiesState desc = serverHost.GetCurrentInstance().ServerObject.ServerCapabilities;
            // These fallbacks repeat the ones in CreateTransportQuotas, so the advertised
            // capabilities match the enforced quotas. Change both places together. The uint cast
            // wraps any negative configured value.
            desc.MaxArrayLength.Value = (uint)(Transport.MaxArrayLength ?? 65535);
            desc.MaxByteStringLength.Value = (uint)(Transport.MaxByteStringLength ?? 5242880);
            desc.MaxStringLength.Value = (uint)(Transport.MaxStringLength ?? 65535);
        }

        [CLSCompliant(false)]
        protected override OpcApplicationConfiguration CreateConfiguration()
        {
            var configuration = base.CreateConfiguration();
            // Token policies and quotas are applied on top of the base configuration. This keeps
            // the base defaults for everything else.
            configuration.ServerConfiguration.UserTokenPolicies = ApplyUserTokenPolicies(configuration.ServerConfiguration.UserTokenPolicies);
            configuration.TransportQuotas = CreateTransportQuotas();
            return configuration;
        }

        protected virtual void OnRequestJudgement(OpcRequestJudgementEventArgs e)
        {
            RequestJudgement?.Invoke(this, e);
        }

        protected virtual void OnRequestProcessed(OpcRequestProcessedEventArgs e)
        {
            this.RequestProcessed?.Invoke(this, e);
        }

        protected virtual void OnRequestProcessing(OpcRequestProcessingEventArgs e)
        {
            this.RequestProcessing?.Invoke(this, e);
        }

        protected virtual void OnRequestValidated(OpcRequestValidatedEventArgs e)
        {
            this.RequestValidated?.Invoke(this, e);
        }

        protected virtual void OnRequestValidating(OpcRequestValidatingEventArgs e)
        {
            this.RequestValidating?.Invoke(this, e);
        }

        protected virtual void OnSessionActivated(OpcSessionEventArgs e)
        {
            this.SessionActivated?.Invoke(this, e);
        }

        protected virtual void OnSessionActivating(EventArgs e)
        {
            this.SessionActivating?.Invoke(this, e);
        }

        protected virtual void OnSessionClosed(EventArgs e)
        {
            this.SessionClosed?.Invoke(this, e);
        }

        protected virtual void OnSessionClosing(OpcSessionEventArgs e)
        {
            this.SessionClosing?.Invoke(this, e);
        }

        protected virtual void OnSessionCreated(OpcSessionEventArgs e)
        {
            this.SessionCreated?.Invoke(this, e);
        }

        protected virtual void OnSessionCreating(EventArgs e)
        {
            this.SessionCreating?.Invoke(this, e);
        }

        protected virtual void OnSubscriptionCreated(OpcSubscriptionEventArgs e)
        {
            this.SubscriptionCreated?.Invoke(this, e);
        }

        protected virtual void OnSubscriptionDeleted(OpcSubscriptionEventArgs e)
        {
            this.SubscriptionDeleted?.Invoke(this, e);
        }

        protected override void ResumeCore()
        {
            serverHost.Activate();
        }

        [CLSCompliant(false)]
        protected override void StartCore(OpcApplicationConfiguration configuration)
        {
            // Dynamic types are registered before the host starts, so they are known when the
            // address space is built.
            OpcTypes.RegisterDynamicTypes();

            // The default node manager is looked up again on every start. Managers added through
            // NodeManagers after construction can change which one is first.
            defaultNodeManager = nodeManagers
                .FirstOrDefault();

            // If no manager is registered, a ServerNodeManager is created and added, so a started
            // server always has a default node manager.
            if (defaultNodeManager == null) 
            {
                defaultNodeManager = new ServerNodeManager(Address);
                nodeManagers.Add(defaultNodeManager);
            }

            // Starting the host must come after the default node manager is settled. At this point
            // every entry in nodeManagers counts as registered.
            serverHost.Start(configuration);

            // The system context is taken from the running host instance, so it can only be built
            // after serverHost.Start has returned.
            systemContext = OpcContext.GetOrCreate(serverHost.GetCurrentInstance().DefaultSystemContext, this);

            // Encodeable types are registered only after start, once the system context above
            // exists.
            OpcData.RegisterEncodeableTypes(this);
        }

        protected override void StopCore()
        {
            serverHost.Stop();
            // Clearing the context makes SystemContext fall back to an empty context owned by this
            // server until the next start.
            systemContext = null;
        }

        protected override void SuspendCore()
        {
            serverHost.Deactivate();
        }

        private UserTokenPolicyCollection ApplyUserTokenPolicies(UserTokenPolicyCollection serverPolicies)
        {
            // A null policy collection from the base configuration is replaced by an empty one, so
            // the loop can always add to it.
            var policies = serverPolicies ?? new UserTokenPolicyCollection();

            foreach (var acl in Security.AccessControlLists)
            {
                var tokenType = (UserTokenType)acl.GetUserTokenTypeValue();

                // An enabled list whose token type has no configured policy gets a new policy for
                // that type. A disabled list that is configured has every policy of its type
                // removed. An enabled, configured list and a disabled, unconfigured list leave the
                // policies unchanged.
                if (acl.IsEnabled)
                {
                    if (!acl.IsConfigured)
                    {
                        policies.Add(new UserTokenPolicy(tokenType));
                    }
                }
                else if (acl.IsConfigured)
                {
                    // The loop runs backwards so that RemoveAt does not shift unvisited items and
                    // skip adjacent matches.
                    for (var i = policies.Count - 1; i >= 0; i--)
                        if (policies[i].TokenType == tokenType)
                            policies.RemoveAt(i);
                }
            }

            return policies;
        }

        private TransportQuotas CreateTransportQuotas()
        {
            var transport = Transport;
            var quotas = new TransportQuotas();
            // Each unset transport value falls back to a fixed default, in milliseconds for the
            // time values. ChannelLifetime is 600000 ms, which is 10 minutes.
            quotas.ChannelLifetime = transport.ChannelLifetime ?? 600000;
            quotas.MaxArrayLength = transport.MaxArrayLength ?? 65535;
            quotas.MaxBufferSize = transport.MaxBufferSize ?? 65535;
            quotas.MaxByteStringLength = transport.MaxByteStringLength ?? 5242880;
            // A MaxMessageSize of 10485760 is 10 × 1024 × 1024 bytes (10 MiB). A
            // MaxByteStringLength of 5242880 is 5 MiB.
            quotas.MaxMessageSize = transport.MaxMessageSize ?? 10485760;
            quotas.MaxStringLength = transport.MaxStringLength ?? 65535;
            // An OperationTimeout of 120000 ms is 2 minutes, and a SecurityTokenLifetime of
            // 3600000 ms is 1 hour.
            quotas.OperationTimeout = transport.OperationTimeout ?? 120000;
            quotas.SecurityTokenLifetime = transport.SecurityTokenLifetime ?? 3600000;
            return quotas;
        }

        private void Initialize()
        {
            // The host is created before the diagnostics and globalization objects, whose
            // delegates read from it.
            serverHost = new ServerCore(this);
            nodeManagers = new OpcNodeManagerCollection();
            this.SetDiagnostics(new OpcServerDiagnostics(this.GetServerDiagnostics));
            this.SetGlobalization(new OpcServerGlobalization(this.GetResourceManager));
            // This runs last, after all fields are set up.
            base.CheckLicense();
        }

        internal static OpcEventNode CreateEventNode(OpcContext context)
        {
            // The same GUID serves as both the node id and the EventId bytes, so the two can be
            // correlated.
            var eventId = Guid.NewGuid();
            // The default name is derived from the current time.
            var eventNode = new OpcEventNode(OpcDefaults.DefaultNameFromNow, new OpcNodeId(eventId));
            eventNode.EventId = eventId.ToByteArray();
            eventNode.AttachToOwnNamespace(context);
            return eventNode;
        }

        /// <summary>
        /// Triggers the specified event.
        /// </summary>
        /// <param name="eventNode">The <see cref="OpcEventNode"/> to use when reporting the event.</param>
        public void ReportEvent(OpcEventNode eventNode)
        {
            // The argument is checked before the server state, so a null event node fails even on
            // a stopped server.
            ArgumentValidator.IsNotNull(eventNode, nameof(eventNode), false);

            DenyIfIsDisposed();
            DenyIfNotStarted();
            base.CheckLicense();

            // Pending changes are applied before the snapshot is taken, so the reported event
            // carries the latest field values.
            eventNode.ApplyChanges(this.SystemContext, true);

            var snapshot = eventNode.CreateEvent(this.SystemContext).DataStore as OpcInstanceNodeSnapshot;

            // When CreateEvent yields no OpcInstanceNodeSnapshot, nothing is reported and no error
            // is raised.
            if (snapshot != null)
            {
                try
                {
                    serverHost.GetCurrentInstance().ReportEvent(ContainerUnwrapper.ContentOrDefault<InstanceStateSnapshot>(snapshot));
                }
                catch (ServiceResultException exception)
                {
                    // Stack exceptions are wrapped with the server context.
                    throw new OpcException(this.SystemContext, exception);
                }
                catch (OpcException)
                {
                    // An OpcException is rethrown unchanged, so it is not wrapped twice by the
                    // general catch below.
                    throw;
                }
                catch (Exception exception)
                {
                    // Any other failure is reported as a Bad status that wraps the original
                    // exception.
                    throw new OpcException(this.SystemContext, OpcStatusCode.Bad, exception);
                }
            }
        }

        /// <summary>
        /// Triggers an event with the specified severity and message.
        /// </summary>
        /// <param name="severity">The severity of the event.</param>
        /// <param name="message">The description of the event.</param>
        public void ReportEvent(OpcEventSeverity severity, OpcText message)
        {
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            DenyIfIsDisposed();
            DenyIfNotStarted();
            base.CheckLicense();

            // A new event node is created for each call, with a fresh GUID. Repeated calls with
            // the same message are therefore distinct events.
            var eventNode = CreateEventNode(this.SystemContext);
            eventNode.Severity = severity;
            eventNode.Message = message;
            ReportEvent(eventNode);
        }

        /// <summary>
        /// Triggers an event with the specified severity and message.
        /// </summary>
        /// <param name="severity">The severity of the event.</param>
        /// <param name="message">The description of the event.</param>
        /// <param name="arguments">The arguments that can be requested in the message.</param>
        public void ReportEvent(OpcEventSeverity severity, OpcText message, params object[] arguments)
        {
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            DenyIfIsDisposed();
            DenyIfNotStarted();
            base.CheckLicense();

            // The message is formatted with the arguments first, then the non-formatting overload
            // is used. That overload repeats the state checks.
            ReportEvent(severity, message.Format(arguments));
        }

        /// <summary>
        /// Triggers an event with the specified message.
        /// </summary>
        /// <param name="sourceNodeId">The node ID of the source.</param>
        /// <param name="sourceName">The name of the source.</param>
        /// <param name="severity">The severity of the event.</param>
        /// <param name="message">The description of the event.</param>
        public void ReportEvent(OpcNodeId sourceNodeId, string sourceName, OpcEventSeverity severity, OpcText message)
        {
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            DenyIfIsDisposed();
            DenyIfNotStarted();
            base.CheckLicense();

            // The source id and name are taken as given, and both may be null.
            var eventNode = CreateEventNode(this.SystemContext);
            eventNode.SourceNodeId = sourceNodeId;
            eventNode.SourceName = sourceName;
            eventNode.Severity = severity;
            eventNode.Message = message;
            ReportEvent(eventNode);
        }

        /// <summary>
        /// Triggers an event with the specified message.
        /// </summary>
        /// <param name="sourceNodeId">The node ID of the source.</param>
        /// <param name="sourceName">The name of the source.</param>
        /// <param name="severity">The severity of the event.</param>
        /// <param name="message">The description of the event.</param>
        /// <param name="arguments">The arguments that can be requested in the message.</param>
        public void ReportEvent(OpcNodeId sourceNodeId, string sourceName, OpcEventSeverity severity, OpcText message, params object[] arguments)
        {
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            DenyIfIsDisposed();
            DenyIfNotStarted();
            base.CheckLicense();

            // This delegates after formatting, so the event is built in one place.
            ReportEvent(sourceNodeId, sourceName, severity, message.Format(arguments));
        }

        /// <summary>
        /// Triggers an event with the specified message.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="severity">The severity of the event.</param>
        /// <param name="message">The description of the event.</param>
        public void ReportEvent(IOpcNode source, OpcEventSeverity severity, OpcText message)
        {
            ArgumentValidator.IsNotNull(source, nameof(source), false);
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            DenyIfIsDisposed();
            DenyIfNotStarted();
            base.CheckLicense();

            var eventNode = CreateEventNode(this.SystemContext);
            eventNode.Severity = severity;
            eventNode.Message = message;
            // The source's symbolic name is used as the event source name.
            eventNode.SourceNodeId = source.Id;
            eventNode.SourceName = source.SymbolicName;
            ReportEvent(eventNode);
        }

        /// <summary>
        /// Triggers an event with the specified message.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="severity">The severity of the event.</param>
        /// <param name="message">The description of the event.</param>
        /// <param name="arguments">The arguments that can be requested in the message.</param>
        public void ReportEvent(IOpcNode source, OpcEventSeverity severity, OpcText message, params object[] arguments)
        {
            ArgumentValidator.IsNotNull(source, nameof(source), false);
            ArgumentValidator.IsNotNull(message, nameof(message), false);

            DenyIfIsDisposed();
            DenyIfNotStarted();
            base.CheckLicense();

            // The arguments are formatted into the message before delegating to the source
            // overload.
            ReportEvent(source, severity, message.Format(arguments));
        }

        private ServerDiagnosticsSummaryDataType GetServerDiagnostics()
        {
            // These getters are null-safe, so diagnostics and globalization return null before the
            // host is created or running.
            return serverHost?.ServerInternalOrNull?.ServerDiagnostics;
        }

        private ResourceManager GetResourceManager()
        {
            return serverHost?.ServerInternalOrNull?.ResourceManager;
        }
    }
}

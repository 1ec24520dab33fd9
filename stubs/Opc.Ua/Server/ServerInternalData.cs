// Stand-in of the OPC UA stack, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua.Server
{
    /// <summary>What the parts of a server share: tables, managers, diagnostics and the Server object.</summary>
    public partial interface IServerInternal
    {
        NamespaceTable NamespaceUris { get; }
        StringTable ServerUris { get; }
        ServiceMessageContext MessageContext { get; }
        ServerSystemContext DefaultSystemContext { get; }
        TypeTable TypeTree { get; }
        IEncodeableFactory Factory { get; }
        ApplicationConfiguration Configuration { get; }
        ServerProperties ServerDescription { get; }
        MasterNodeManager NodeManager { get; }
        CustomNodeManager2 CoreNodeManager { get; }
        EventManager EventManager { get; }
        ResourceManager ResourceManager { get; }
        RequestManager RequestManager { get; }
        AggregateManager AggregateManager { get; }
        ISessionManager SessionManager { get; }
        ISubscriptionManager SubscriptionManager { get; }
        ServerObjectState ServerObject { get; }
        ServerDiagnosticsSummaryDataType ServerDiagnostics { get; }
        object DiagnosticsLock { get; }
        object DiagnosticsWriteLock { get; }
        bool IsRunning { get; }
        ServerState CurrentState { get; set; }
        void ReportEvent(IFilterTarget e);
        void ReportEvent(ISystemContext context, IFilterTarget e);
    }

    /// <summary>The shared data of a running server.</summary>
    public partial class ServerInternalData : IServerInternal, IDisposable
    {
        private readonly object diagnosticsLock = new object();
        private ServerState currentState = ServerState.Shutdown;

        public ServerInternalData(ServerProperties serverDescription, ApplicationConfiguration configuration, ServiceMessageContext messageContext, CertificateValidator certificateValidator, X509Certificate2 instanceCertificate)
        {
            ServerDescription = serverDescription;
            Configuration = configuration;
            MessageContext = messageContext ?? new ServiceMessageContext();
            CertificateValidator = certificateValidator;
            InstanceCertificate = instanceCertificate;

            if (MessageContext.NamespaceUris == null) {
                MessageContext.NamespaceUris = new NamespaceTable();
            }
            if (MessageContext.ServerUris == null) {
                MessageContext.ServerUris = new StringTable();
            }
            NamespaceUris = MessageContext.NamespaceUris;
            ServerUris = MessageContext.ServerUris;
            Factory = MessageContext.Factory;

            // index 0 is the standard namespace; index 1 is the server's own application URI.
            if (NamespaceUris.Count == 0) {
                NamespaceUris.Append(Namespaces.OpcUa);
            }
            if (configuration != null && !String.IsNullOrEmpty(configuration.ApplicationUri)) {
                if (NamespaceUris.GetIndex(configuration.ApplicationUri) < 0) {
                    NamespaceUris.Append(configuration.ApplicationUri);
                }
                if (ServerUris.Count == 0) {
                    ServerUris.Append(configuration.ApplicationUri);
                }
            }

            TypeTree = new TypeTable(NamespaceUris);
            ServerDiagnostics = new ServerDiagnosticsSummaryDataType();
            DefaultSystemContext = new ServerSystemContext(this);
        }

        #region Properties
        public NamespaceTable NamespaceUris { get; private set; }
        public StringTable ServerUris { get; private set; }
        public ServiceMessageContext MessageContext { get; private set; }
        public ServerSystemContext DefaultSystemContext { get; private set; }
        public TypeTable TypeTree { get; private set; }
        public IEncodeableFactory Factory { get; private set; }
        public ApplicationConfiguration Configuration { get; private set; }
        public ServerProperties ServerDescription { get; private set; }
        public CertificateValidator CertificateValidator { get; private set; }
        public X509Certificate2 InstanceCertificate { get; private set; }
        public MasterNodeManager NodeManager { get; private set; }
        public CustomNodeManager2 CoreNodeManager { get; private set; }
        public EventManager EventManager { get; private set; }
        public ResourceManager ResourceManager { get; private set; }
        public RequestManager RequestManager { get; private set; }
        public AggregateManager AggregateManager { get; private set; }
        public ISessionManager SessionManager { get; private set; }
        public ISubscriptionManager SubscriptionManager { get; private set; }
        public ServerObjectState ServerObject { get; internal set; }
        public ServerDiagnosticsSummaryDataType ServerDiagnostics { get; private set; }
        public object DiagnosticsLock { get { return diagnosticsLock; } }
        public object DiagnosticsWriteLock { get { return diagnosticsLock; } }
        public bool IsRunning { get { return currentState == ServerState.Running || currentState == ServerState.Suspended; } }

        /// <summary>The limits of the operations per request (set by the owner).</summary>
        internal IOperationLimitsProvider OperationLimits { get; set; }

        public ServerState CurrentState
        {
            get { return currentState; }
            set {
                currentState = value;
                var status = ServerObject?.ServerStatus;
                if (status != null) {
                    status.State.Value = value;
                    status.CurrentTime.Value = DateTime.UtcNow;
                }
            }
        }
        #endregion

        #region Set... (called by StandardServer while starting)
        public void SetNodeManager(MasterNodeManager nodeManager)
        {
            NodeManager = nodeManager;
            CoreNodeManager = nodeManager?.CoreNodeManager;
        }

        public void SetEventManager(EventManager eventManager) { EventManager = eventManager; }
        public void SetResourceManager(ResourceManager resourceManager) { ResourceManager = resourceManager; }
        public void SetRequestManager(RequestManager requestManager) { RequestManager = requestManager; }
        public void SetAggregateManager(AggregateManager aggregateManager) { AggregateManager = aggregateManager; }
        public void SetSessionManager(ISessionManager sessionManager, ISubscriptionManager subscriptionManager)
        {
            SessionManager = sessionManager;
            SubscriptionManager = subscriptionManager;
        }
        #endregion

        #region Events
        /// <summary>Reports the event through the Server object.</summary>
        public void ReportEvent(IFilterTarget e)
        {
            ReportEvent(DefaultSystemContext, e);
        }

        public void ReportEvent(ISystemContext context, IFilterTarget e)
        {
            if (e == null) {
                return;
            }
            // the Server object hands the event to the items monitoring it.
            ServerObject?.ReportEvent(context ?? DefaultSystemContext, e);
        }
        #endregion

        /// <summary>
        /// Disposing only marks the server as shut down here; unlike the stack's
        /// ServerInternalData, which also disposes the managers set on it, it disposes none of
        /// them.
        /// </summary>
        public void Dispose()
        {
            currentState = ServerState.Shutdown;
        }
    }

    /// <summary>The system context of a server; a copy carries the context of one operation.</summary>
    public partial class ServerSystemContext : SystemContext
    {
        public ServerSystemContext(IServerInternal server)
        {
            Server = server;
            NamespaceUris = server.NamespaceUris;
            ServerUris = server.ServerUris;
            TypeTable = server.TypeTree;
            EncodeableFactory = server.Factory;
        }

        public ServerSystemContext(IServerInternal server, OperationContext context)
            : this(server)
        {
            SetOperationContext(context);
        }

        public IServerInternal Server { get; private set; }

        /// <summary>The operation this context belongs to (null for the default context).</summary>
        public new OperationContext OperationContext { get; private set; }

        private void SetOperationContext(OperationContext context)
        {
            OperationContext = context;
            base.OperationContext = context;
            if (context != null) {
                SessionId = context.SessionId;
                UserIdentity = context.UserIdentity;
                PreferredLocales = context.PreferredLocales;
            }
        }

        /// <summary>Makes a copy of the context.</summary>
        public ServerSystemContext Copy()
        {
            var copy = (ServerSystemContext)MemberwiseClone();
            return copy;
        }

        /// <summary>Makes a copy bound to the operation.</summary>
        public ServerSystemContext Copy(OperationContext context)
        {
            var copy = (ServerSystemContext)MemberwiseClone();
            copy.SetOperationContext(context);
            return copy;
        }

        /// <summary>Makes a copy bound to the session.</summary>
        public ServerSystemContext Copy(Session session)
        {
            return Copy(new OperationContext(session, DiagnosticsMasks.None));
        }
    }
}

// Stand-in of the OPC UA stack, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua.Server
{
    /// <summary>Why a session event was raised.</summary>
    public enum SessionEventReason
    {
        Created,
        Activated,
        Closing,
        Impersonating
    }

    public delegate void SessionEventHandler(Session session, SessionEventReason reason);

    public delegate void ImpersonateEventHandler(Session session, ImpersonateEventArgs args);

    /// <summary>The data of the ImpersonateUser event: a handler validates the new token and sets the identity.</summary>
    public partial class ImpersonateEventArgs : EventArgs
    {
        public ImpersonateEventArgs(UserIdentityToken newIdentity, UserTokenPolicy userTokenPolicy)
        {
            NewIdentity = newIdentity;
            UserTokenPolicy = userTokenPolicy;
        }

        public UserIdentityToken NewIdentity { get; private set; }
        public UserTokenPolicy UserTokenPolicy { get; private set; }
        public IUserIdentity OldIdentity { get; set; }
        public IOperationContext Context { get; set; }
        public ServiceResult IdentityValidationError { get; set; }
        public IUserIdentity Identity { get; set; }
        public IUserIdentity EffectiveIdentity { get; set; }
    }

    /// <summary>A role that identities can be granted.</summary>
    public partial class Role
    {
        public Role(NodeId roleId, string name)
        {
            RoleId = roleId;
            Name = name;
        }

        public NodeId RoleId { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>A session a client opened on the server.</summary>
    public partial class Session : IDisposable
    {
        private readonly object syncRoot = new object();
        private readonly List<Subscription> subscriptions = new List<Subscription>();
        private DateTime lastContact;

        public Session(OperationContext context, IServerInternal server, X509Certificate2 serverCertificate, NodeId authenticationToken, byte[] clientNonce, byte[] serverNonce, string sessionName, ApplicationDescription clientDescription, string endpointUrl, X509Certificate2 clientCertificate, double sessionTimeout, uint maxResponseMessageSize)
        {
            Server = server;
            AuthenticationToken = authenticationToken;
            ClientNonce = clientNonce;
            ServerNonce = serverNonce;
            ClientCertificate = clientCertificate;
            SessionTimeout = sessionTimeout;
            MaxResponseMessageSize = maxResponseMessageSize;
            EndpointDescription = context?.ChannelContext?.EndpointDescription;
            PreferredLocales = new string[0];
            // Anonymous until the client activates the session with its identity.
            Identity = new UserIdentity();
            Id = new NodeId(Guid.NewGuid(), 1);
            lastContact = DateTime.UtcNow;

            SessionDiagnostics = new SessionDiagnosticsDataType();
            SessionDiagnostics.SessionId = Id;
            SessionDiagnostics.SessionName = sessionName;
            SessionDiagnostics.ClientDescription = clientDescription;
            SessionDiagnostics.ServerUri = server?.Configuration?.ApplicationUri;
            SessionDiagnostics.EndpointUrl = endpointUrl;
            SessionDiagnostics.ActualSessionTimeout = sessionTimeout;
            SessionDiagnostics.MaxResponseMessageSize = maxResponseMessageSize;
            SessionDiagnostics.ClientConnectionTime = lastContact;
            SessionDiagnostics.ClientLastContactTime = lastContact;
        }

        #region Properties
        public NodeId Id { get; private set; }
        public NodeId AuthenticationToken { get; private set; }
        public IServerInternal Server { get; private set; }
        public object Handle { get; set; }
        public byte[] ClientNonce { get; private set; }
        public byte[] ServerNonce { get; private set; }
        public X509Certificate2 ClientCertificate { get; private set; }
        public EndpointDescription EndpointDescription { get; private set; }
        public double SessionTimeout { get; private set; }
        public uint MaxResponseMessageSize { get; private set; }
        public SessionDiagnosticsDataType SessionDiagnostics { get; private set; }
        public string[] PreferredLocales { get; private set; }
        public IUserIdentity Identity { get; private set; }
        public IUserIdentity EffectiveIdentity { get; private set; }
        public UserIdentityToken IdentityToken { get; private set; }
        public bool Activated { get; private set; }
        public bool IsClosed { get; private set; }

        /// <summary>True when the client has not called within the session timeout.</summary>
        public bool HasExpired
        {
            get { return SessionTimeout > 0 && (DateTime.UtcNow - lastContact).TotalMilliseconds > SessionTimeout; }
        }

        internal List<Subscription> Subscriptions
        {
            get { return subscriptions; }
        }
        #endregion

        #region Methods
        /// <summary>Checks the request and records the contact.</summary>
        public virtual void ValidateRequest(RequestHeader requestHeader, RequestType requestType)
        {
            if (IsClosed) {
                throw new ServiceResultException(StatusCodes.BadSessionClosed);
            }
            if (!Activated && requestType != RequestType.ActivateSession && requestType != RequestType.CloseSession && requestType != RequestType.Unknown) {
                throw new ServiceResultException(StatusCodes.BadSessionNotActivated);
            }
            lastContact = DateTime.UtcNow;
            SessionDiagnostics.ClientLastContactTime = lastContact;
        }

        internal void Activate(IUserIdentity identity, IUserIdentity effectiveIdentity, UserIdentityToken token, StringCollection localeIds, byte[] serverNonce)
        {
            lock (syncRoot) {
                Identity = identity;
                EffectiveIdentity = effectiveIdentity ?? identity;
                IdentityToken = token;
                ServerNonce = serverNonce;
                if (localeIds != null && localeIds.Count > 0) {
                    PreferredLocales = new List<string>(localeIds).ToArray();
                }
                Activated = true;
                lastContact = DateTime.UtcNow;
            }
        }

        internal void Close()
        {
            IsClosed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            IsClosed = true;
        }
        #endregion
    }

    /// <summary>Manages the sessions of a server.</summary>
    public partial interface ISessionManager
    {
        event SessionEventHandler SessionCreated;
        event SessionEventHandler SessionActivated;
        event SessionEventHandler SessionClosing;
        event ImpersonateEventHandler ImpersonateUser;

        IList<Session> GetSessions();
        Session GetSession(NodeId authenticationToken);
        OperationContext ValidateRequest(RequestHeader requestHeader, RequestType requestType);
        OperationContext CreateContext(RequestHeader requestHeader, RequestType requestType, Session session, IUserIdentity identity);
    }

    /// <summary>Creates, activates, validates and closes sessions.</summary>
    public partial class SessionManager : ISessionManager, IDisposable
    {
        private readonly Dictionary<NodeId, Session> sessions = new Dictionary<NodeId, Session>();
        private readonly object syncRoot = new object();

        public SessionManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            Server = server;
            Configuration = configuration;
            // These limits are fixed in this stub and the configuration passed in is not read for
            // them, whereas the stack's session manager takes its minimum and maximum session
            // timeouts and its session count from the server section of the configuration.
            MinSessionTimeout = 10000;
            MaxSessionTimeout = 3600000;
            MaxSessionCount = 100;
        }

        protected IServerInternal Server { get; private set; }
        protected ApplicationConfiguration Configuration { get; private set; }
        public double MinSessionTimeout { get; set; }
        public double MaxSessionTimeout { get; set; }
        public int MaxSessionCount { get; set; }

        #region Events
        public event SessionEventHandler SessionCreated;
        public event SessionEventHandler SessionActivated;
        public event SessionEventHandler SessionClosing;
        public event ImpersonateEventHandler ImpersonateUser;

        protected virtual void RaiseSessionEvent(Session session, SessionEventReason reason)
        {
            SessionEventHandler handler = null;
            switch (reason) {
                case SessionEventReason.Created: handler = SessionCreated; break;
                case SessionEventReason.Activated: handler = SessionActivated; break;
                case SessionEventReason.Closing: handler = SessionClosing; break;
            }
            handler?.Invoke(session, reason);
        }
        #endregion

        #region Session services
        public virtual void Startup()
        {
        }

        public virtual void Shutdown()
        {
            foreach (var session in GetSessions()) {
                CloseSession(session.Id);
            }
        }

        /// <summary>Creates a session (not yet activated).</summary>
        public virtual Session CreateSession(OperationContext context, X509Certificate2 serverCertificate, string sessionName, byte[] clientNonce, ApplicationDescription clientDescription, string endpointUrl, X509Certificate2 clientCertificate, double requestedSessionTimeout, uint maxResponseMessageSize, out NodeId sessionId, out NodeId authenticationToken, out byte[] serverNonce, out double revisedSessionTimeout)
        {
            lock (syncRoot) {
                if (sessions.Count >= MaxSessionCount) {
                    throw new ServiceResultException(StatusCodes.BadTooManySessions);
                }
            }

            revisedSessionTimeout = requestedSessionTimeout;
            if (revisedSessionTimeout < MinSessionTimeout) revisedSessionTimeout = MinSessionTimeout;
            if (revisedSessionTimeout > MaxSessionTimeout) revisedSessionTimeout = MaxSessionTimeout;

            serverNonce = CreateNonce();
            authenticationToken = new NodeId(CreateNonce());

            var session = new Session(context, Server, serverCertificate, authenticationToken, clientNonce, serverNonce, sessionName, clientDescription, endpointUrl, clientCertificate, revisedSessionTimeout, maxResponseMessageSize);
            sessionId = session.Id;

            lock (syncRoot) {
                sessions[authenticationToken] = session;
            }

            lock (Server.DiagnosticsWriteLock) {
                Server.ServerDiagnostics.CurrentSessionCount++;
                Server.ServerDiagnostics.CumulatedSessionCount++;
            }

            RaiseSessionEvent(session, SessionEventReason.Created);
            return session;
        }

        /// <summary>Activates the session with the user identity token; the ImpersonateUser handlers validate it.</summary>
        public virtual bool ActivateSession(OperationContext context, NodeId authenticationToken, SignatureData clientSignature, SignedSoftwareCertificateCollection clientSoftwareCertificates, ExtensionObject userIdentityToken, SignatureData userTokenSignature, StringCollection localeIds, out byte[] serverNonce)
        {
            // The client signature, the user token signature and the software certificates are
            // ignored in this stub, unlike the stack, which checks the signatures before it
            // activates the session.
            var session = GetSession(authenticationToken);
            if (session == null) {
                throw new ServiceResultException(StatusCodes.BadSessionIdInvalid);
            }

            var token = userIdentityToken?.Body as UserIdentityToken;
            if (token == null) {
                token = new AnonymousIdentityToken();
            }

            // The token policy is always null here, whereas the stack hands the handlers the
            // endpoint's user token policy that matched the token.
            var args = new ImpersonateEventArgs(token, null);
            args.OldIdentity = session.Identity;
            // The handlers get the server's system context bound to the operation, from which they
            // resolve the server's namespaces without knowing the server.
            args.Context = Server.DefaultSystemContext.Copy(context);

            var handler = ImpersonateUser;
            if (handler != null) {
                handler(session, args);
                if (ServiceResult.IsBad(args.IdentityValidationError)) {
                    throw new ServiceResultException(args.IdentityValidationError);
                }
            }

            var identity = args.Identity ?? new UserIdentity(token);
            serverNonce = CreateNonce();
            session.Activate(identity, args.EffectiveIdentity ?? identity, token, localeIds, serverNonce);

            RaiseSessionEvent(session, SessionEventReason.Activated);
            return true;
        }

        /// <summary>Closes the session and deletes its subscriptions.</summary>
        public virtual void CloseSession(NodeId sessionId)
        {
            Session session = null;
            lock (syncRoot) {
                foreach (var entry in sessions) {
                    if (entry.Value.Id == sessionId || entry.Key == sessionId) {
                        session = entry.Value;
                        sessions.Remove(entry.Key);
                        break;
                    }
                }
            }

            if (session == null) {
                return;
            }

            RaiseSessionEvent(session, SessionEventReason.Closing);

            var subscriptionManager = Server.SubscriptionManager as SubscriptionManager;
            if (subscriptionManager != null) {
                subscriptionManager.SessionClosing(session, true);
            }

            lock (Server.DiagnosticsWriteLock) {
                Server.ServerDiagnostics.CurrentSessionCount--;
            }

            session.Close();
        }
        #endregion

        #region Lookup and validation
        public IList<Session> GetSessions()
        {
            lock (syncRoot) {
                return new List<Session>(sessions.Values);
            }
        }

        public Session GetSession(NodeId authenticationToken)
        {
            if (authenticationToken == null) {
                return null;
            }
            lock (syncRoot) {
                Session session;
                return sessions.TryGetValue(authenticationToken, out session) ? session : null;
            }
        }

        /// <summary>Finds the session of the request and makes the operation context.</summary>
        public virtual OperationContext ValidateRequest(RequestHeader requestHeader, RequestType requestType)
        {
            if (requestHeader == null) {
                throw new ServiceResultException(StatusCodes.BadRequestHeaderInvalid);
            }

            var session = GetSession(requestHeader.AuthenticationToken);
            if (session == null) {
                throw new ServiceResultException(StatusCodes.BadSessionIdInvalid);
            }

            if (session.HasExpired) {
                CloseSession(session.Id);
                throw new ServiceResultException(StatusCodes.BadSessionClosed);
            }

            session.ValidateRequest(requestHeader, requestType);
            return new OperationContext(requestHeader, requestType, session);
        }

        /// <summary>Makes an operation context without looking the session up.</summary>
        public virtual OperationContext CreateContext(RequestHeader requestHeader, RequestType requestType, Session session, IUserIdentity identity)
        {
            if (session != null) {
                return new OperationContext(requestHeader, requestType, session);
            }
            return new OperationContext(requestHeader, requestType, identity);
        }
        #endregion

        private static byte[] CreateNonce()
        {
            var nonce = new byte[32];
            using (var random = RandomNumberGenerator.Create()) {
                random.GetBytes(nonce);
            }
            return nonce;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (syncRoot) {
                sessions.Clear();
            }
        }
    }
}

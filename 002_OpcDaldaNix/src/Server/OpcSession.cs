namespace Opc.DaldaNix.Server
{
    using Opc.Ua;
    using Opc.Ua.Server;
    using Opc.DaldaNix;
    using Opc.DaldaNix.Services;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Net.Sockets;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>Represents a session on a server.</summary>
    [DebuggerDisplay("Id = {Id}, IsActive = {IsActive}")]
    public class OpcSession : IOpcContainer<Session>, IOpcContainer, ISessionJudge, IDisposable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly Session m_session;

        // The underlying state information of the session.
        private OpcSessionDiagnostics m_diagnostics;
        private OpcLocaleCollection m_preferredLocales;
        private OpcUserIdentity m_userIdentity;
        private OpcUserIdentity m_userGrantedIdentity;

        // The socket identity of the session requesting client.
        private readonly OpcSocketIdentity m_socket;

        /// <summary>Initializes a new instance of the <see cref="OpcSession"/> class.</summary>
        internal OpcSession(Session session)
        {
            ArgumentGuard.NotNull(session, "session", false);
            m_session = session;

            // The handle is assigned to speed up the runtime resolval for instances 
            // of this class which reference this very native object.
            m_session.Handle = this;

            String[] preferredLocales = m_session.PreferredLocales;

            if (preferredLocales == null)
            {
                // Kept non-null even when the client sent no locales, so PreferredLocales never
                // returns null.
                m_preferredLocales = new OpcLocaleCollection();
            }
            else
            {
                m_preferredLocales = new OpcLocaleCollection(preferredLocales);
            }

            m_diagnostics = new OpcSessionDiagnostics(m_session.SessionDiagnostics);
            m_userIdentity = new OpcUserIdentity(m_session.Identity);

            IUserIdentity identity = m_session.EffectiveIdentity;

            if (identity != null)
            {
                // Stays null when the session has no effective identity yet; UsedIdentity builds
                // it later.
                m_userGrantedIdentity = new OpcUserIdentity(identity);
            }
        }

        /// <summary>Initializes a new instance of the <see cref="OpcSession"/> class.</summary>
        internal OpcSession(Session session, OpcSocketIdentity socket)
            : this(session)
        {
            // Null when the session was created without socket information.
            m_socket = socket;
        }

        #region Properties

        /// <summary>Gets the certificate of the client program.</summary>
        public X509Certificate2 Certificate
        {
            get { return m_session.ClientCertificate; }
        }

        /// <summary>Gets the time when the client connected to the server.</summary>
        public DateTime ConnectTime
        {
            get { return m_session.SessionDiagnostics.ClientConnectionTime; }
        }

        /// <summary>Gets the native <see cref="Session"/> object.</summary>
        Session IOpcContainer<Session>.Content
        {
            get { return m_session; }
        }

        /// <summary>Gets the native object.</summary>
        Object IOpcContainer.Content
        {
            get { return m_session; }
        }

        /// <summary>Gets the diagnostics information for the active session.</summary>
        public OpcSessionDiagnostics Diagnostics
        {
            get
            {
                SessionDiagnosticsDataType nativeObject = m_session.SessionDiagnostics;
                
                // Here we are checking whether the content of the wrapper has changed.
                // If no, we can use the wrapper object again.
                if (!Object.ReferenceEquals(OpcContainerExtensions.ContentOrDefault<SessionDiagnosticsDataType>(m_diagnostics), nativeObject))
                {
                    // When the native object is null, ...
                    if (nativeObject == null)
                    {
                        m_diagnostics = null;
                    }
                    else // .. otherwise we need to create a new wrapper.
                    {
                        m_diagnostics = new OpcSessionDiagnostics(nativeObject);
                    }
                }

                return m_diagnostics;
            }
        }

        /// <summary>Gets the endpoint that accepted the connection from the client.</summary>
        /// <remarks>This may be <b>null</b> reference (<i>Nothing</i> in Visual Basic) if the client did not supply the endpoint URL.</remarks>
        /// <remarks>The endpoint URL can also be specified when an endpoint URL is not specific enough to identify the endpoint.</remarks>
        public Uri EndpointUrl
        {
            get
            {
                Uri result;
                // Null when the URL is missing or not absolute; TryCreate never throws here.
                Uri.TryCreate(m_session.SessionDiagnostics.EndpointUrl, UriKind.Absolute, out result);
                return result;
            }
        }

        /// <summary>Gets the unique identifier for the session.</summary>
        public OpcNodeId Id
        {
            get { return (OpcNodeId)m_session.Id; }
        }

        /// <summary>Determines whether the session is not closed.</summary>
        public Boolean IsActive
        {
            get { return m_session.Activated; }
        }

        /// <summary>Determines whether the session is expired.</summary>
        public Boolean IsExpired
        {
            get { return m_session.HasExpired; }
        }

        /// <summary>Gets the last time the client sent in any message from the client.</summary>
        /// <remarks>A connection is abandoned if timeout since the last contact expires.</remarks>
        public DateTime LastContactTime
        {
            get { return m_session.SessionDiagnostics.ClientLastContactTime; }
        }

        /// <summary>Gets the friendly name supplied by the client when the session was created.</summary>
        public String Name
        {
            get { return m_session.SessionDiagnostics.SessionName; }
        }

        /// <summary>Gets list of language codes that server shall use when returning localized strings.</summary>
        /// <remarks>Samples for language codes are: “en-US” (English-United States English) or “fr-FR” (French-France French).</remarks>
        public OpcLocaleCollection PreferredLocales
        {
            get
            {
                String[] preferredLocales = m_session.PreferredLocales;

                // The cached list is only replaced while still empty, covering locales that arrive
                // after construction; a non-empty list is never refreshed.
                if ((m_preferredLocales.Count == 0) &&
                    (preferredLocales != null) && (preferredLocales.Length > 0))
                {
                    m_preferredLocales = new OpcLocaleCollection(preferredLocales);
                }

                return m_preferredLocales;
            }
        }

        /// <summary>
        /// Gets the URI which uniquely identifies the server software which
        /// the client is using to access to the items the server provides.
        /// </summary>
        /// <remarks>This may be <b>null</b> reference (<i>Nothing</i> in Visual Basic) if the server did not supply a server URI.</remarks>
        /// <remarks>The server URI is used to identify which server is being referenced when a server is a gateway for other servers.</remarks>
        public Uri ServerUri
        {
            get
            {
                Uri result;
                Uri.TryCreate(m_session.SessionDiagnostics.ServerUri, UriKind.Absolute, out result);
                return result;
            }
        }

        /// <summary>Gets the socket identity of the requesting client.</summary>
        public OpcSocketIdentity Socket
        {
            get { return m_socket; }
        }

        /// <summary>Gets the identity supplied by the client when the session was created.</summary>
        public OpcUserIdentity SuppliedIdentity
        {
            get
            {
                IUserIdentity identity = m_session.Identity;

                // Here we are checking whether the content of the wrapper has changed.
                // If no, we can use the wrapper object again.
                if (!Object.ReferenceEquals(OpcContainerExtensions.ContentOrDefault<IUserIdentity>(m_userIdentity), identity))
                {
                    // When the native object is null, ...
                    if (identity == null)
                    {
                        m_userIdentity = null;
                    }
                    else // .. otherwise we need to create a new wrapper.
                    {
                        m_userIdentity = new OpcUserIdentity(identity);
                    }
                }

                return m_userIdentity;
            }
        }

        /// <summary>Gets the identity that the server has used to during the session.</summary>
        /// <remarks>This information is useful when the server transforms the identity supplied by the client.</remarks>
        public OpcUserIdentity UsedIdentity
        {
            get
            {
                IUserIdentity identity = m_session.EffectiveIdentity;

                // Here we are checking whether the content of the wrapper has changed.
                // If no, we can use the wrapper object again.
                if (!Object.ReferenceEquals(OpcContainerExtensions.ContentOrDefault<IUserIdentity>(m_userGrantedIdentity), identity))
                {
                    // When the native object is null, ...
                    if (identity == null)
                    {
                        m_userGrantedIdentity = null;
                    }
                    else // .. otherwise we need to create a new wrapper.
                    {
                        m_userGrantedIdentity = new OpcUserIdentity(identity);
                    }
                }

                return m_userGrantedIdentity;
            }
        }

        #endregion

        #region Object Model

        /// <summary>
        /// Wraps the specified native <see cref="Session"/> object in an <see cref="OpcSession"/>.
        /// </summary>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcSession(Session value)
        {
            if (value == null)
            {
                return null;
            }

            // Reuses the wrapper stored in Handle, so one native session maps to one OpcSession.
            return (value.Handle as OpcSession) ?? new OpcSession(value);
        }

        /// <summary>Unwraps the underlying <see cref="Session"/> object.</summary>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static explicit operator Session(OpcSession value)
        {
            return value?.m_session;
        }

        #endregion

        #region Methods

        /// <summary>Closes the session.</summary>
        public void Close()
        {
            // Does nothing unless the server's session manager is the stack's SessionManager.
            if (m_session.Server.SessionManager is SessionManager sessionManager)
            {
                sessionManager.CloseSession(m_session.Id);
            }
        }

        /// <summary>Tests session timeout evidences and impeachment requests.</summary>
        Boolean ISessionJudge.Judge(ServiceResult timeoutHint, RequestHeader requestHeader, RequestImpeachment impeachment)
        {
            if (m_session.Server.SessionManager is SessionJudgeManager sessionManager)
            {
                OpcServiceRequest serviceRequest = OpcServiceRequest.CreateFromHeader(requestHeader);
                // Inverted: returns true, meaning the session is kept, when the timeout policy
                // does not validate the request.
                return !sessionManager.GetSessionTimeoutPolicy().Validate(serviceRequest, (OpcRequestImpeachment)impeachment, (OpcResult)timeoutHint);
            }

            // Without the judging manager, the session is always kept.
            return true;
        }

        /// <summary>Releases all resources used by this <see cref="OpcSession"/>.</summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Releases all resources used by the <see cref="OpcSession"/> object.</summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing && m_session != null)
            {
                // Disposes the native session too, so the wrapper must not be disposed while the
                // server still uses it.
                m_session.Dispose();
            }
        }

        #endregion
    }
}

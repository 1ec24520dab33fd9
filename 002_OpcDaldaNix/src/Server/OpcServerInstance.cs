/*
 * Runs an OPC UA server on the stack's StandardServer and routes its lifecycle, user
 * authentication and services through an owning OpcServer. The stack's factory hooks build
 * managers bound to the owner. ProcessRequest and ProcessCompleted wrap each request and response
 * header, so the owner's processing events carry an OpcContext and request objects. Every service
 * first passes the private ValidateRequest, which checks header and session, impersonates the
 * user's principal under the request id and asks the owner's security for permission;
 * OnRequestComplete ends that impersonation. Node and reference management is done here item by
 * item, while browse, read, write, call and history services go to the master node manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Opc.Ua;
using Opc.Ua.Bindings;
using Opc.Ua.Server;
using Opc.DaldaNix.Server;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Implements SessionEndpoint.IRequestProcessor through Process and ProcessCompleted. Process
    /// is also called from ProcessRequest before the stack handles a request. State that must last
    /// across one request lives in the wrapped headers and in the impersonation table.
    /// </summary>
    internal sealed class OpcServerInstance : StandardServer, SessionEndpoint.IRequestProcessor
    {
        /// <summary>
        /// Open impersonations keyed by request id. TryAuthenticate adds entries with
        /// Dictionary.Add, which throws on a key already present, so OnRequestComplete must remove
        /// a request's entry before the same id can be authenticated again. Read and written only
        /// while holding syncRoot.
        /// </summary>
        private Dictionary<uint, OpcImpersonationContext> impersonationContexts;
        /// <summary>
        /// Configuration handed to the stack's Create*Manager hooks. Each hook stores it, so it
        /// stays null until the stack calls the first of them, and each later hook overwrites it.
        /// </summary>
        private ApplicationConfiguration internalConfiguration;
        /// <summary>
        /// The OpcServer this instance serves: events are raised on it, and security,
        /// authentication limits, binding, operation limits and node managers are read from it.
        /// </summary>
        private OpcServer owner;
        /// <summary>
        /// Lock for impersonationContexts only; TryAuthenticate and OnRequestComplete take it.
        /// </summary>
        private Object syncRoot;

        /// <summary>
        /// Hands the stack's MessageContext to the owner at once; OnServerStarting hands it over
        /// again when the server starts.
        /// </summary>
        public OpcServerInstance(OpcServer owner)
        {
            Guard.NotNull(owner, nameof(owner));

            this.owner = owner;
            this.owner.AcquireMessageContext(MessageContext);

            this.impersonationContexts = new Dictionary<uint, OpcImpersonationContext>();
            this.syncRoot = new Object();
            this.Scheduler = OpcTaskSchedule.Schedule;
        }

        public OpcServer Owner
        {
            get { return this.owner; }
        }

        /// <summary>
        /// Configuration most recently passed to a Create*Manager hook; null before the stack has
        /// called one.
        /// </summary>
        internal ApplicationConfiguration InternalConfiguration
        {
            get { return this.internalConfiguration; }
        }

        /// <summary>
        /// The stack's ServerInternal, which throws a ServiceResultException while the server is
        /// not running; InternalDataOrNull gives null in that state instead.
        /// </summary>
        internal IServerInternal InternalData
        {
            get { return ServerInternal; }
        }

        internal IServerInternal InternalDataOrNull
        {
            get { return ServerInternalOrNull; }
        }

        /// <summary>
        /// Builds a BadIdentityTokenInvalid result whose localized text is the template with the
        /// request type filled into {0}, so for a Read request the text names Read. The key given
        /// to TranslationInfo lets a resource manager look up a translation.
        /// </summary>
        private static ServiceResult CreateIdentityTokenInvalidResult(OperationContext context)
        {
            var requestType = context.RequestType;
            var translationInfo = new TranslationInfo(
                "DaldaNix.IdentityInvalid",
                "en-US",
                "The user identity for operation '{0}' is invalid.",
                requestType);

            return new ServiceResult(StatusCodes.BadIdentityTokenInvalid, "DaldaNix.IdentityInvalid", "BadIdentityTokenInvalid", new LocalizedText(translationInfo));
        }

        /// <summary>
        /// Same shape as the identity result but with BadUserAccessDenied; EvaluateOperation
        /// returns it when the owner's security denies the request type to the principal.
        /// </summary>
        private static ServiceResult CreateUserAccessDeniedResult(OperationContext context)
        {
            var requestType = context.RequestType;
            var translationInfo = new TranslationInfo(
                "DaldaNix.UserAccessDenied",
                "en-US",
                "The user denied the requested operation '{0}'.",
                requestType);

            return new ServiceResult(StatusCodes.BadUserAccessDenied, "DaldaNix.UserAccessDenied", "BadUserAccessDenied", new LocalizedText(translationInfo));
        }

        /// <summary>
        /// Called from ProcessRequest before the stack's own processing. Gives each request an
        /// OpcServiceRequest and raises the owner's processing event with the current context. A
        /// request without a header cannot be wrapped, so the event then gets an
        /// UnknownServiceRequest and nothing is stored for ProcessCompleted.
        /// </summary>
        public void Process(IServiceRequest request, params Object[] data)
        {
            // Gets or creates a context for the server's default system context and also stores it
            // in OpcContext.Current.
            var context = GetContext();
            OpcServiceRequest serviceRequest = null;

            // TryWrap replaces the request's header with a DaldaNixRequestHeader the first time. Later
            // calls find the wrapper already in place and keep it.
            if (DaldaNixRequestHeader.TryWrap(context, request, data, out var header))
            {
                // The request object stored in the header when it was first wrapped, so Process
                // and ProcessCompleted work with the same object.
                serviceRequest = header.Request;
            }
            else
            {
                serviceRequest = new OpcServiceRequest.UnknownServiceRequest(request);
            }

            // raise event
            this.owner.RaiseRequestProcessing(context, serviceRequest);
        }

        /// <summary>
        /// Runs once the stack has a response. Recovers the context and request object that Process
        /// left in the wrapped request header, builds the response object, wraps the response
        /// header the same way and raises the owner's processed event together with any exception.
        /// </summary>
        public void ProcessCompleted(IServiceRequest request, IServiceResponse response, Exception exception, params Object[] data)
        {
            // get data from aggregated header
            if (!DaldaNixRequestHeader.TryUnwrap(request, out var context, out var serviceRequest))
            {
                // Fallback when the header was never wrapped or lacks its context or request
                // object: a new context and an UnknownServiceRequest, so the processed event is
                // still raised.
                context = GetContext();
                serviceRequest = new OpcServiceRequest.UnknownServiceRequest(request);
            }

            // create servicee response object
            var serviceResponse = serviceRequest.ProcessResponse(response);

            // aggregate response header
            if (DaldaNixResponseHeader.TryWrap(context, response, data, out var header))
            {
                // ProcessResponse may give null; the placeholder response held by the header then
                // becomes the event's response. Otherwise the built response is stored in the
                // header for later readers of it.
                if (serviceResponse == null)
                {
                    serviceResponse = header.Response;
                }
                else
                    header.Response = serviceResponse;
            }

            // processing exception
            if (exception is ServiceResultException serviceException)
                exception = new OpcException(Owner.SystemContext, serviceException);

            // raise event
            this.owner.RaiseRequestProcessed(context, serviceRequest, serviceResponse, exception);
        }

        /// <summary>
        /// Moves the server back to Running through the stack's SetServerState; Suspend below moves
        /// it to Suspended the same way.
        /// </summary>
        public void Resume()
        {
            SetServerState(ServerState.Running);
        }

        public void Suspend()
        {
            SetServerState(ServerState.Suspended);
        }

        /// <summary>
        /// Adds the owner's binding settings to the stack's endpoint configuration. The owner's
        /// addresses are appended to any the base configuration already holds, and the address
        /// scope is cast by numeric value, so both scope enums must keep matching values.
        /// </summary>
        internal override EndpointConfiguration CreateEndpointConfiguration(ApplicationConfiguration configuration)
        {
            var endpointConfiguration = base.CreateEndpointConfiguration(configuration);
            endpointConfiguration.AddressScope = (EndpointAddressScope)this.owner.Binding.AddressScope;
            endpointConfiguration.Addresses.AddRange(this.Owner.Binding.Addresses);
            endpointConfiguration.UseExclusiveAddress = this.Owner.Binding.UseExclusiveAddress;
            return endpointConfiguration;
        }

        /// <summary>
        /// Supplies DaldaNixInternalData in place of the stack's own type, so
        /// CreateMasterNodeManager can later load the container map into it. The owner's operation
        /// limits are set at construction and a new CertificateValidator is passed in.
        /// </summary>
        internal override ServerInternalData CreateInternalData(ApplicationConfiguration configuration)
        {
            return new DaldaNixInternalData(
                ServerProperties,
                configuration,
                MessageContext,
                new CertificateValidator(),
                InstanceCertificate)
            {
                OperationLimits = this.owner.OperationLimits
            };
        }

        /// <summary>
        /// Every Create*Manager hook stores the configuration first, so InternalConfiguration is
        /// set whichever hook the stack calls first. Events are handled by the owner's
        /// OpcEventManager.
        /// </summary>
        protected override EventManager CreateEventManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            this.internalConfiguration = configuration;
            return new OpcEventManager(this.owner);
        }

        /// <summary>
        /// Prepares the owner's node managers before the master manager exists. The order matters:
        /// the owner's namespaces are synced before any node manager is initialized, the container
        /// map is loaded after all of them, and only then is the OpcMasterNodeManager built and
        /// handed to the stack.
        /// </summary>
        protected override MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            this.internalConfiguration = configuration;
            // The owner's namespaces follow the server's table, so the node managers resolve their indexes in it.
            this.owner.UpdateNamespaceTable(server.NamespaceUris);
            // initialize node managers
            foreach (var nodeManager in this.owner.NodeManagers)
            {
                // Each manager gets internalConfiguration, set from this hook's argument above,
                // together with the owner.
                nodeManager.Initialize(server, internalConfiguration, this.owner);
            }
            // load type library into server instance
            if (server is DaldaNixInternalData instanceData)
            {
                // Only DaldaNixInternalData holds a container map; with any other internal data
                // type the map is not loaded.
                var context = GetContext();
                instanceData.Load(context);
            }
            var masterManager = new OpcMasterNodeManager(this.owner);
            return masterManager;
        }

        /// <summary>
        /// Requests are tracked by the owner's OpcRequestManager; ValidateRequest hands each
        /// accepted request to it through RequestReceived.
        /// </summary>
        protected override RequestManager CreateRequestManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            this.internalConfiguration = configuration;
            return new OpcRequestManager(this.owner);

        }

        /// <summary>
        /// LoadDefaultText runs before the manager is returned, so its texts are loaded before the
        /// stack uses the manager.
        /// </summary>
        protected override ResourceManager CreateResourceManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            this.internalConfiguration = configuration;

            var resourceManager = new OpcResourceManager(this.owner);
            resourceManager.LoadDefaultText();

            return resourceManager;
        }

        /// <summary>
        /// Sessions are managed by the owner's OpcSessionManager; OnServerStarted subscribes to its
        /// session and impersonation events.
        /// </summary>
        protected override SessionManager CreateSessionManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            this.internalConfiguration = configuration;
            return new OpcSessionManager(this.owner);
        }

        /// <summary>
        /// Subscriptions are managed by OpcSubscriptionManager; OnServerStarted subscribes to its
        /// created and deleted events.
        /// </summary>
        protected override SubscriptionManager CreateSubscriptionManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            this.internalConfiguration = configuration;
            return new OpcSubscriptionManager(this.owner);
        }

        /// <summary>
        /// Replaces the stack's default server properties with the owner's product info. A null
        /// ProductUri keeps the base value.
        /// </summary>
        protected override ServerProperties LoadServerProperties()
        {
            var properties = base.LoadServerProperties();
            var info = this.owner.GetInfo();
            properties.ManufacturerName = info.CompanyName;
            properties.ProductName = info.ProductName;
            properties.BuildDate = info.BuildDate;
            if (info.ProductUri != null)
                properties.ProductUri = info.ProductUri.ToString();
            var version = info.ProductVersion;
            properties.SoftwareVersion = String.Format("{0}.{1}", version.Major, version.Minor);
            properties.BuildNumber = String.Format("{0}.{1}", version.Revision, version.Build);
            return properties;
        }

        /// <summary>
        /// Lets the stack apply the new certificate first, then tells the owner which certificate
        /// is now the application certificate.
        /// </summary>
        protected override void OnCertificateUpdate(Object sender, CertificateUpdateEventArgs e)
        {
            base.OnCertificateUpdate(sender, e);
            var security = e.SecurityConfiguration;
            this.owner.RaiseCertificateChanged(security.ApplicationCertificate.Certificate);
        }

        /// <summary>
        /// The owner's Setup runs only after the base has started the node managers, so it runs
        /// with them already started.
        /// </summary>
        protected sealed override void OnNodeManagerStarted(IServerInternal server)
        {
            base.OnNodeManagerStarted(server);

            // setup server instance
            this.owner.Setup();
        }

        /// <summary>
        /// Ends the impersonation TryAuthenticate started for this request. Each service calls it
        /// in its finally block and ValidateRequest calls it before throwing; a request with no
        /// entry, such as one without user identity or one already completed, finds nothing and
        /// only reaches the base.
        /// </summary>
        protected sealed override void OnRequestComplete(OperationContext context)
        {
            OpcImpersonationContext impersonation = null;
            // The entry is taken and removed under the lock, while Undo and Dispose run outside it
            // so other requests are not held up by them.
            lock (this.syncRoot)
            {
                if (this.impersonationContexts.ContainsKey(context.RequestId))
                {
                    impersonation = this.impersonationContexts[context.RequestId];
                    this.impersonationContexts.Remove(context.RequestId);
                }
            }

            // didn't terminate impersonation properly
            if (impersonation != null)
            {
                impersonation.Undo();
                impersonation.Dispose();
            }

            // The base runs last, after the impersonation for the request has ended.
            base.OnRequestComplete(context);
        }

        /// <summary>
        /// Subscribes after the base start, once the stack's session and subscription managers
        /// exist. The impersonation handler decides whether a user identity may be used; the other
        /// handlers forward session and subscription changes to the owner.
        /// </summary>
        protected sealed override void OnServerStarted(IServerInternal server)
        {
            base.OnServerStarted(server);

            // subscribe to server events
            server.SessionManager.ImpersonateUser += HandleSessionManagerImpersonateUser;
            server.SessionManager.SessionCreated += HandleSessionManagerSessionCreated;
            server.SessionManager.SessionActivated += HandleSessionManagerSessionActivated;
            server.SessionManager.SessionClosing += HandleSessionManagerSessionClosing;
            server.SubscriptionManager.SubscriptionCreated += HandleSubscriptionManagerSubscriptionCreated;
            server.SubscriptionManager.SubscriptionDeleted += HandleSubscriptionManagerSubscriptionDeleted;
        }

        /// <summary>
        /// The owner receives the MessageContext again after the base has prepared the start, in
        /// addition to the hand-over in the constructor.
        /// </summary>
        protected sealed override void OnServerStarting(ApplicationConfiguration configuration)
        {
            base.OnServerStarting(configuration);

            // prepare before starting server
            this.Owner.AcquireMessageContext(MessageContext);
        }

        /// <summary>
        /// Entry point for each incoming request. The extra data comes from AsyncState when the
        /// request is an IAsyncResult, else from Calldata; a value that is not an object array
        /// gives null. Process must run before the base so the header is wrapped and the context
        /// set when the stack validates and dispatches the request.
        /// </summary>
        protected sealed override void ProcessRequest(IEndpointIncomingRequest request)
        {
            Object[] data = null;

            if (request is IAsyncResult asyncResult)
            {
                data = (asyncResult.AsyncState as Object[]);
            }
            else
                data = (request.Calldata as Object[]);

            Process(request.Request, data);

            // process request by stack
            base.ProcessRequest(request);
        }

        /// <summary>
        /// Header-only check the stack can make. It maps the header to a request object and
        /// validates it as RequestType.Unknown, which creates the context without a session lookup,
        /// and it does not register the request with the request manager. Failure throws a
        /// ServiceResultException.
        /// </summary>
        protected sealed override void ValidateRequest(RequestHeader header)
        {
            var serviceRequest = OpcServiceRequest.CreateFromHeader(header);
            ValidateRequest(serviceRequest, RequestType.Unknown, false);
        }

        /// <summary>
        /// Typed variant: returns the operation context of the validated request and throws a
        /// ServiceResultException on failure.
        /// </summary>
        protected sealed override OperationContext ValidateRequest(RequestHeader header, RequestType requestType)
        {
            var serviceRequest = OpcServiceRequest.CreateFromHeader(header);
            var validation = ValidateRequest(serviceRequest, requestType);
            return validation.OperationContext;
        }

        /// <summary>
        /// Gives Good when no principal is known, because TryAuthenticate yields a null principal
        /// for a request without user identity. Otherwise the owner's security decides for the
        /// request type, which is cast by numeric value to OpcRequestType.
        /// </summary>
        private ServiceResult EvaluateOperation(OperationContext context, OpcPrincipal principal)
        {
            var security = this.owner.Security;
            var requestType = (OpcRequestType)context.RequestType;
            // user has not enough privileges
            if (principal != null && security.IsOperationDenied(principal, requestType))
            {
                return CreateUserAccessDeniedResult(context);
            }
            return new ServiceResult(StatusCodes.Good);
        }

        /// <summary>
        /// Gets or creates an OpcContext for the server's default system context and sets it as
        /// OpcContext.Current. Process, ProcessCompleted and CreateMasterNodeManager use it when no
        /// request context is at hand.
        /// </summary>
        private OpcContext GetContext()
        {
            OpcContext.Current = OpcContext.GetOrCreate(InternalData.DefaultSystemContext.Copy(), this.owner);
            return OpcContext.Current;
        }

        /// <summary>
        /// Variant that binds the default system context to one operation context and returns its
        /// OpcOperationContext; OpcContext.Current is left unchanged.
        /// </summary>
        private OpcOperationContext GetContext(OperationContext operationContext)
        {
            return OpcOperationContext.GetOrCreate(InternalData.DefaultSystemContext.Copy(operationContext), this.owner);
        }

        /// <summary>
        /// Resolves an id to its node manager, node state and manager-owned NodeId. A null id, or
        /// one no manager claims, gives a null node and a null NodeId. A handle that is not a
        /// NodeHandle gives a null node but keeps the converted id, so callers test the node, not
        /// the id, for existence. The manager is null when it is not a CustomNodeManager2.
        /// </summary>
        private (CustomNodeManager2 manager, NodeState node, NodeId nodeId) GetHandleData(ExpandedNodeId nodeId)
        {
            INodeManager nm = null;
            NodeId identifier = null;
            NodeState node = null;

            if (nodeId != null && !nodeId.IsNull)
            {
                var internalData = InternalData;
                // convert the node identifier type
                identifier = ExpandedNodeId.ToNodeId(nodeId, internalData.NamespaceUris);
                object handleData = internalData.NodeManager.GetManagerHandle(identifier, out nm);
                if (handleData == null)
                {
                    identifier = null;
                }
                else
                {
                    var nodeHandle = handleData as NodeHandle;
                    if (nodeHandle != null)
                    {
                        // given a handle, the state is in the handle.
                        node = nodeHandle.Node;
                        // A NodeHandle's own NodeId takes the place of the converted id, so
                        // callers get the id the manager keeps for the node.
                        if (nodeHandle.NodeId != null)
                        {
                            identifier = nodeHandle.NodeId;
                        }
                    }
                }
            }
            return (nm as CustomNodeManager2, node, identifier);
        }

        /// <summary>
        /// Finds the node manager for a requested id by namespace only, not by node. The namespace
        /// index is mapped to its URI and the first manager listing that URI, compared ordinally,
        /// is returned. If that manager is not a CustomNodeManager2 the result is null and later
        /// managers are not searched. A null id or an index with no URI also gives null.
        /// </summary>
        private CustomNodeManager2 GetManager(ExpandedNodeId nodeId)
        {
            if (nodeId.IsNull)
            {
                return null;
            }

            var internalData = InternalData;
            var uri = internalData.NamespaceUris.GetString(nodeId.NamespaceIndex);

            if (String.IsNullOrEmpty(uri))
            {
                return null;
            }

            foreach (var nodeManager in internalData.NodeManager.NodeManagers)
            {
                foreach (var ns in nodeManager.NamespaceUris)
                {
                    if (String.Equals(ns, uri, StringComparison.Ordinal))
                    {
                        return nodeManager as CustomNodeManager2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Decides whether a user identity may be used for a session. An empty user name fails at
        /// once; otherwise the owner's authentication limits delay, reject or allow, the owner's
        /// security authenticates the token, and a principal on an enabled endpoint becomes the
        /// session identity. Attempts that reach the end are counted with RegisterFailure or
        /// RegisterSuccess, so the limits see every attempt that passes the first two checks.
        /// </summary>
        private void HandleSessionManagerImpersonateUser(Session session, ImpersonateEventArgs e)
        {
            var identityToken = (OpcIdentityToken)e.NewIdentity;
            var authenticationLimits = this.owner.AuthenticationLimits;
            var context = OpcOperationContext.GetOrCreate(e.Context);

            // reject any empty user name
            if (identityToken is OpcUserNameIdentityToken userIdentity && String.IsNullOrEmpty(userIdentity.UserName))
            {
                // Returns before the limits are asked or told, so an empty user name is not
                // counted as a failed attempt.
                e.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenInvalid);
                return;
            }

            // evaluate decision
            var evaluation = authenticationLimits.Evaluate(context, identityToken);

            // A Delay decision blocks the calling thread for evaluation.Delay and then goes on to
            // authenticate; a Reject decision ends the attempt without counting it.
            if (evaluation.Decision == OpcAuthenticationDecision.Delay)
            {
                Thread.Sleep(evaluation.Delay);
            }
            else if (evaluation.Decision == OpcAuthenticationDecision.Reject)
            {
                e.IdentityValidationError = new ServiceResult(StatusCodes.BadUserAccessDenied);
                return;
            }

            try
            {
                var authentication = owner.Security.Authenticate(context, identityToken);
                // Only an OpcPrincipal is accepted; any other result means the token is not
                // supported.
                if (authentication is OpcPrincipal principal)
                {
                    if (owner.Security.IsEndpointDisabled(principal))
                    {
                        // An authenticated principal on a disabled endpoint is refused, and since
                        // e.Identity stays null it is counted as a failure below.
                        e.IdentityValidationError = new ServiceResult(StatusCodes.BadUserAccessDenied);
                    }
                    else
                    {
                        e.Identity = new DaldaNixUserIdentity(e.NewIdentity, principal);
                    }
                }
                else
                {
                    // given user token is unsupported
                    if (e.OldIdentity != null)
                    {
                        // With an old identity the session was already activated, so refusing the
                        // change is an access error; without one the new token itself is rejected.
                        e.IdentityValidationError = new ServiceResult(StatusCodes.BadUserAccessDenied);
                    }
                    else // user session is not activated using a new user token also
                    {
                        e.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenRejected);
                    }
                }
            }
            catch (OpcException ex)
            {
                // Only OpcException and ServiceResultException become a validation error; any
                // other exception leaves the handler before the attempt is counted.
                e.IdentityValidationError = ex.Result.GetContent();
            }
            catch (ServiceResultException ex)
            {
                e.IdentityValidationError = ex.Result;
            }

            // e.Identity is set only on success, so it decides which counter the limits update.
            if (e.Identity == null)
            {
                authenticationLimits.RegisterFailure(context, identityToken);
            }
            else
            {
                authenticationLimits.RegisterSuccess(context, identityToken);
            }

        }
        /// <summary>
        /// The session handlers only forward to the owner's matching events; the reason argument is
        /// not passed on.
        /// </summary>
        private void HandleSessionManagerSessionActivated(Session session, SessionEventReason reason)
        {
            this.owner.RaiseSessionActivated(session);
        }
        private void HandleSessionManagerSessionClosing(Session session, SessionEventReason reason)
        {
            this.owner.RaiseSessionClosing(session);
        }
        private void HandleSessionManagerSessionCreated(Session session, SessionEventReason reason)
        {
            this.owner.RaiseSessionCreated(session);
        }
        /// <summary>
        /// Both subscription handlers ignore the deleted flag; which owner event fires depends only
        /// on which stack event was raised.
        /// </summary>
        private void HandleSubscriptionManagerSubscriptionCreated(Subscription subscription, Boolean deleted)
        {
            this.owner.RaiseSubscriptionCreated(subscription);
        }
        private void HandleSubscriptionManagerSubscriptionDeleted(Subscription subscription, Boolean deleted)
        {
            this.owner.RaiseSubscriptionDeleted(subscription);
        }

        /// <summary>
        /// Returns true with a null principal when the context carries no user identity.
        /// EvaluateOperation then skips the permission check for that request. An identity of
        /// another type than DaldaNixUserIdentity gives BadIdentityTokenInvalid.
        /// </summary>
        private Boolean TryAuthenticate(OperationContext context, out OpcPrincipal principal, out ServiceResult result)
        {
            // Because the result starts Good, a context with no user identity skips everything
            // below and leaves no impersonation entry.
            principal = null;
            result = new ServiceResult(StatusCodes.Good);

            if (context.UserIdentity != null)
            {
                try
                {
                    // The principal comes from the DaldaNixUserIdentity that the impersonation
                    // handler created when the identity was accepted.
                    principal = (context.UserIdentity as DaldaNixUserIdentity)?.Principal;

                    if (principal == null)
                    {
                        result = CreateIdentityTokenInvalidResult(context);
                    }
                    else
                    {
                        // Impersonate runs inside the lock, so starting the impersonation and
                        // storing it under the request id happen together with respect to
                        // OnRequestComplete.
                        lock (this.syncRoot)
                        {
                            var impersonation = principal.Identity.Impersonate();
                            this.impersonationContexts.Add(context.RequestId, impersonation);
                        }
                    }

                }
                catch (OpcException ex)
                {
                    // Both exception kinds become a bad result instead of propagating, so
                    // ValidateRequest can still end the request and report it.
                    result = ex.GetContent().Result;
                }
                catch (ServiceResultException Ex)
                {
                    result = Ex.Result;
                }
            }

            return ServiceResult.IsGood(result);
        }

        /// <summary>
        /// Validates the header, the request schema and the session, and on success returns the
        /// default system context bound to the request's operation context. On failure the out
        /// context stays the server's default system context and the result holds the error, so
        /// ValidateRequest still has a context to hand to the owner.
        /// </summary>
        private Boolean TryGetContext(OpcServiceRequest request, RequestType requestType, out ServerSystemContext context, out ServiceResult result)
        {
            context = InternalData.DefaultSystemContext;
            result = new ServiceResult(StatusCodes.Good);
            RequestHeader header = null;

            // UA request header
            var serviceHeader = request.Header as OpcServiceRequestHeader;
            // Only an OpcServiceRequestHeader yields the stack header; any other header type
            // leaves it null for the base check.
            if (serviceHeader != null)
            {
                header = serviceHeader.GetContent();
            }

            // The header check calls the base ValidateRequest because this class's override of
            // ValidateRequest(RequestHeader) leads back here and would recurse. Only
            // ServiceResultException is caught; other exceptions, such as from schema validation,
            // propagate.
            try
            {
                // validate request header
                base.ValidateRequest(header);

                // validate for schema restrictions
                request.Validate();

                // create or get operation context for stack
                OperationContext operationContext = null;

                // create context without session identification
                if (requestType == RequestType.Unknown)
                {
                    // RequestType.Unknown comes from the header-only check and gets a context
                    // without any session lookup.
                    operationContext = ServerInternal.SessionManager.CreateContext(header, requestType, null, null);
                }
                else
                {
                    // Any other request type is checked against its session by the stack's session
                    // manager, whose failures arrive as ServiceResultException.
                    operationContext = ServerInternal.SessionManager.ValidateRequest(header, requestType);
                }

                // check if context is created correctly
                if (operationContext != null)
                {
                    // Binds the operation context to the system context used for the rest of the
                    // request.
                    context = context.Copy(operationContext);

                    // update request header for deriving classes
                    if (serviceHeader != null)
                    {
                        // generate context for deriving classes
                        serviceHeader.SetContext(OpcOperationContext.GetOrCreate(context, this.owner));
                    }
                }
            }
            catch (ServiceResultException ex)
            {
                result = ex.Result;
            }

            return ServiceResult.IsGood(result);
        }

        /// <summary>
        /// Common gate for every service here. The owner may refuse first, then header and session
        /// are checked, the principal is impersonated, the operation is evaluated, and the owner's
        /// own ValidateRequest receives the result so far and returns the final one. Example: a
        /// Read by a principal denied Read gets BadUserAccessDenied from EvaluateOperation; if the
        /// owner keeps it, the impersonation is ended and a ServiceResultException carrying that
        /// code is thrown.
        /// </summary>
        private ServerSystemContext ValidateRequest(OpcServiceRequest request, RequestType requestType, bool addToRequestManager = true)
        {
            // Runs before any context or impersonation exists.
            this.owner.DenyIfNecessary();

            OperationContext operationContext = null;
            if (TryGetContext(request, requestType, out var systemContext, out var result))
            {
                // Authentication and the permission check run only when a context was created; a
                // failed TryAuthenticate leaves its bad result and EvaluateOperation is skipped.
                operationContext = systemContext.OperationContext;

                // check if user is authenticated
                if (operationContext != null && TryAuthenticate(operationContext, out var principal, out result))
                {
                    // evauluate requested method
                    result = EvaluateOperation(operationContext, principal);
                }
            }

            // notify changed request is first level validated for session
            if (systemContext != null)
            {
                // The owner sees the result even when it is bad and may change it; its return
                // value is what counts from here on.
                result = this.owner.ValidateRequest(systemContext, request, result);
                // On Good the request is registered with the request manager, unless the
                // header-only check asked not to, and then the owner's validated event fires
                // before the service runs.
                if (ServiceResult.IsGood(result))
                {
                    // send request to request manager for bootstrap
                    if (addToRequestManager)
                        ServerInternal.RequestManager.RequestReceived(operationContext);

                    // method can be invoked
                    this.owner.RaiseRequestValidated(systemContext, request);
                    Utils.Trace(Utils.TraceMasks.Service, "Method invoked {0} {1}.", operationContext.RequestType, operationContext.RequestId);
                }
            }

            // A bad result or no context ends the request here, since the services call
            // ValidateRequest before their try block and their finally would not run.
            if (systemContext == null || ServiceResult.IsBad(result))
            {
                // set default result
                if (ServiceResult.IsGood(result))
                {
                    // No context with a Good result still fails, as BadRequestNotAllowed.
                    result = new ServiceResult(StatusCodes.BadRequestNotAllowed);
                }

                // end any impersonation started for this request
                if (operationContext != null)
                {
                    OnRequestComplete(operationContext);
                }

                // wrap result in exception
                throw new ServiceResultException(result);
            }

            // return operation context for use in subsequent operations
            return systemContext;
        }

        #region Stack Methods

        /// <summary>
        /// Adds each requested node and returns one result per item when no exception escapes.
        /// Validation happens before the try, so its errors go straight to the stack without being
        /// counted here. OpcException and ServiceResultException count as rejected requests,
        /// security codes also as security rejections, and are rethrown translated; any other
        /// exception becomes a response built from the exception, keeping the results gathered so
        /// far.
        /// </summary>
        public override ResponseHeader AddNodes(RequestHeader header, AddNodesItemCollection nodesToAdd, out AddNodesResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var request = new OpcAddNodesRequest(header, nodesToAdd);
            var systemContext = ValidateRequest(request, RequestType.AddNodes);
            var validation = systemContext.OperationContext;
            var internalData = InternalData;

            results = new AddNodesResultCollection();
            diagnosticInfos = new DiagnosticInfoCollection();

            try
            {
                AddNodes(systemContext, nodesToAdd, results, diagnosticInfos);
                return CreateResponse(header, validation.StringTable);
            }
            catch (OpcException ex)
            {
                lock (internalData.DiagnosticsLock)
                {
                    var diagnosticsData = internalData.ServerDiagnostics;
                    diagnosticsData.RejectedRequestsCount++;
                    if (IsSecurityError((StatusCode)ex.Code))
                    {
                        diagnosticsData.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(validation, ex.GetContent());
            }
            catch (ServiceResultException ex)
            {
                lock (internalData.DiagnosticsLock)
                {
                    var diagnosticsData = internalData.ServerDiagnostics;
                    diagnosticsData.RejectedRequestsCount++;
                    if (IsSecurityError(ex.StatusCode))
                    {
                        diagnosticsData.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(validation, ex);
            }
            catch (Exception ex)
            {
                // A diagnostic entry is added only when the client asked for operation diagnostics
                // and the created result is not Good.
                var serviceResult = ServiceResult.Create(ex, StatusCodes.BadInternalError, "Unexpected error processing EMU request.");
                if ((validation.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0)
                {
                    if (serviceResult != null && serviceResult.Code != StatusCodes.Good)
                    {
                        var diagnosticInfo = ServerUtils.CreateDiagnosticInfo(internalData, validation, serviceResult);
                        diagnosticInfos.Add(diagnosticInfo);
                    }
                }
                return CreateResponse(header, ex);
            }
            finally
            {
                // Runs on every path after validation and ends the impersonation of this request.
                OnRequestComplete(validation);
            }
        }

        /// <summary>
        /// Handles the items in order: prepare and check the item, create the node, then place it
        /// in the address space. An exception from any step stops the loop, leaving later items
        /// without a result. Diagnostic entries are added only for bad items when requested, so
        /// there can be fewer of them than results.
        /// </summary>
        private void AddNodes(ServerSystemContext systemContext, AddNodesItemCollection commands, AddNodesResultCollection results, DiagnosticInfoCollection diagnosticInfos)
        {
            var context = OpcContext.GetOrCreate(systemContext, this.owner);
            var validation = systemContext.OperationContext;
            var internalData = InternalData;

            foreach (var command in commands)
            {
                StatusCode statusCode;
                var result = new AddNodesResult();

                // determine whether parent and child are in different node managers
                if (TryPrepareCommand(systemContext, command, out statusCode, out var parent, out var child))
                {
                    // create the node instance
                    // throws if error occurs
                    var node = CreateNode(context, command, parent, ref child);

                    // CreateNode returns no wrapper when no node could be produced for the item.
                    if (node == null)
                    {
                        statusCode = StatusCodes.BadNodeClassInvalid;
                    }
                    else
                    {
                        AddNodeToAddressSpace(context, parent, child, node);
                        // The id was assigned inside CreateNode, either from the request or from
                        // the node id factory.
                        result.AddedNodeId = child.Item2.NodeId;
                    }
                }

                // Every item that reaches this point adds exactly one result, in the order of the
                // request.
                result.StatusCode = statusCode;
                results.Add(result);

                // write diagnostic info
                if ((systemContext.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0 && ServiceResult.IsBad(statusCode))
                {
                    var diagnosticInfo = ServerUtils.CreateDiagnosticInfo(internalData, validation, statusCode);
                    diagnosticInfos.Add(diagnosticInfo);
                }
            }
        }

        /// <summary>
        /// Registers the new node with the manager that owns it: the child's own manager when the
        /// requested id's namespace belongs to one, else the parent's. A proxy manager takes the
        /// wrapper, while a stack manager takes the node state as a predefined node. When the
        /// child's manager differs from the parent's, the link cannot be a child entry, so matching
        /// references are added in both managers instead.
        /// </summary>
        private void AddNodeToAddressSpace(OpcContext context, (CustomNodeManager2, NodeState) parent, (CustomNodeManager2, NodeState) child, IOpcNode node)
        {
            // determine the node manager which manages the node
            var mananger = child.Item1 ?? parent.Item1;
            // is it a UA node manager proxy
            if (mananger is OpcNodeManagerProxy proxy)
            {
                // define and registrate node
                proxy.Target.AddNode(context, node);
            }
            else // the node state built in UA
            {
                // create the node (UA creates it and assign the NodeId)
                // the node state will be added to parent child collection
                // during the creation the NodeId assigned
                mananger.AddPredefinedNode(context.GetContent(), child.Item2);
            }
            // add a reference between the new node and its parent in the parent node manager
            if (child.Item1 != null && parent.Item1 != child.Item1)
            {
                // parent and child are in different node managers
                if (child.Item2 is BaseInstanceState nodeState)
                {
                    // add reference between parent and child
                    var references = new Dictionary<NodeId, IList<IReference>> {
                        { parent.Item2.NodeId,
                          new List<IReference> { new NodeStateReference(nodeState.ReferenceTypeId, false, child.Item2.NodeId) }
                        },
                        { child.Item2.NodeId,
                          new List<IReference> { new NodeStateReference(nodeState.ReferenceTypeId, true, parent.Item2.NodeId) }
                        }
                    };
                    // The same map goes to both managers: the forward reference under the parent's
                    // id and the inverse one under the child's id, both of the instance's
                    // reference type. Only instance nodes get these references.
                    parent.Item1.AddReferences(references);
                    // parent and child are in different node managers
                    child.Item1.AddReferences(references);
                }
            }
        }

        /// <summary>
        /// Copies the attributes marked in SpecifiedAttributes from the command's NodeAttributes
        /// body onto the state; without such a body nothing changes. Unmarked write masks and
        /// access levels get write permission added instead of being left alone. CreateNode calls
        /// this twice with the same command, before and after node initialization, so the client's
        /// values are applied again after initialization.
        /// </summary>
        private void AssignNodeAttributes(OpcContext context, AddNodesItem command, NodeState nodeState)
        {
            var attributeDefinition = command.NodeAttributes?.Body as NodeAttributes;
            if (attributeDefinition != null)
            {
                var attributes = (NodeAttributesMask)(Int32)attributeDefinition.SpecifiedAttributes;

                // node base attributes
                if ((attributes & NodeAttributesMask.DisplayName) == NodeAttributesMask.DisplayName)
                {
                    nodeState.DisplayName = attributeDefinition.DisplayName;
                }
                if ((attributes & NodeAttributesMask.Description) == NodeAttributesMask.Description)
                {
                    nodeState.Description = attributeDefinition.Description;
                }
                // override only specified write mask
                if ((attributes & NodeAttributesMask.WriteMask) == NodeAttributesMask.WriteMask)
                {
                    // A client write mask replaces the whole mask; without one, the AccessLevel
                    // and UserAccessLevel bits are added to the current mask for node classes that
                    // IsNode accepts. The user write mask below follows the same rule.
                    nodeState.SetWriteMask((AttributeWriteMask)attributeDefinition.WriteMask, true);
                }
                else if (nodeState.NodeClass.IsNode())
                {
                    nodeState.SetWriteMask(nodeState.WriteMask
                                                    | AttributeWriteMask.AccessLevel
                                                    | AttributeWriteMask.UserAccessLevel, true);
                }
                // override only specified user write mask
                if ((attributes & NodeAttributesMask.UserWriteMask) == NodeAttributesMask.UserWriteMask)
                {
                    nodeState.SetUserWriteMask((AttributeWriteMask)attributeDefinition.UserWriteMask, true);
                }
                else if (nodeState.NodeClass.IsNode())
                {
                    nodeState.SetUserWriteMask(nodeState.UserWriteMask
                                                        | AttributeWriteMask.AccessLevel
                                                        | AttributeWriteMask.UserAccessLevel, true);
                }
                // Variable attributes apply only when the state is a variable and the body is
                // VariableAttributes; that path returns early, so the type branch below does not
                // run for it.
                if (nodeState is BaseVariableState variableState)
                {
                    // node variable attributes
                    if (attributeDefinition is VariableAttributes variableAttributes)
                    {
                        if ((attributes & NodeAttributesMask.DataType) == NodeAttributesMask.DataType)
                        {
                            variableState.DataType = variableAttributes.DataType;
                        }
                        if ((attributes & NodeAttributesMask.Value) == NodeAttributesMask.Value)
                        {
                            variableState.Value = variableAttributes.Value;
                        }
                        if ((attributes & NodeAttributesMask.ValueRank) == NodeAttributesMask.ValueRank)
                        {
                            variableState.ValueRank = variableAttributes.ValueRank;
                        }
                        if ((attributes & NodeAttributesMask.Historizing) == NodeAttributesMask.Historizing)
                        {
                            variableState.Historizing = variableAttributes.Historizing;
                        }
                        if ((attributes & NodeAttributesMask.AccessLevel) == NodeAttributesMask.AccessLevel)
                        {
                            variableState.SetAccessLevel(variableAttributes.AccessLevel, true);
                        }
                        else // add write access by default
                        {
                            // Without a client access level CurrentWrite is OR-ed in: a level of
                            // CurrentRead (1) becomes 3 with CurrentWrite (2). The user access
                            // level gets the same treatment below.
                            variableState.SetAccessLevel((byte)(variableState.AccessLevel | AccessLevels.CurrentWrite), true);
                        }
                        if ((attributes & NodeAttributesMask.UserAccessLevel) == NodeAttributesMask.UserAccessLevel)
                        {
                            variableState.SetUserAccessLevel(variableAttributes.UserAccessLevel, true);
                        }
                        else // add write access by default
                        {
                            variableState.SetUserAccessLevel((byte)(variableState.UserAccessLevel | AccessLevels.CurrentWrite), true);
                        }
                        if ((attributes & NodeAttributesMask.ArrayDimensions) == NodeAttributesMask.ArrayDimensions)
                        {
                            // ArrayDimensions arrives as a collection and is stored as an array.
                            variableState.ArrayDimensions = variableAttributes.ArrayDimensions.ToArray();
                        }
                        if ((attributes & NodeAttributesMask.MinimumSamplingInterval) == NodeAttributesMask.MinimumSamplingInterval)
                        {
                            variableState.MinimumSamplingInterval = variableAttributes.MinimumSamplingInterval;
                        }
                        return;
                    }
                }
                // node type
                if (nodeState is BaseTypeState nodeTypeState)
                {
                    // For type nodes the parent given in the command is taken as the supertype. By
                    // now TryPrepareCommand has replaced ParentNodeId with the id the parent's
                    // manager keeps.
                    var systemContext = context.GetContent();
                    var namespaceUris = systemContext.NamespaceUris;
                    // super node id
                    nodeTypeState.SuperTypeId = ExpandedNodeId.ToNodeId(command.ParentNodeId, namespaceUris);
                    // read base variable type attributes
                    if (nodeState is BaseVariableTypeState variableTypeState)
                    {
                        // Variable type attributes apply only when the body is
                        // VariableTypeAttributes; other type nodes get only the supertype and the
                        // base attributes above.
                        if (attributeDefinition is VariableTypeAttributes variableTypeAttributes)
                        {
                            if ((attributes & NodeAttributesMask.DataType) == NodeAttributesMask.DataType)
                            {
                                variableTypeState.DataType = variableTypeAttributes.DataType;
                            }
                            if ((attributes & NodeAttributesMask.IsAbstract) == NodeAttributesMask.IsAbstract)
                            {
                                variableTypeState.IsAbstract = variableTypeAttributes.IsAbstract;
                            }
                            if ((attributes & NodeAttributesMask.Value) == NodeAttributesMask.Value)
                            {
                                variableTypeState.Value = variableTypeAttributes.Value;
                            }
                            if ((attributes & NodeAttributesMask.ValueRank) == NodeAttributesMask.ValueRank)
                            {
                                variableTypeState.ValueRank = variableTypeAttributes.ValueRank;
                            }
                            if ((attributes & NodeAttributesMask.ArrayDimensions) == NodeAttributesMask.ArrayDimensions)
                            {
                                variableTypeState.ArrayDimensions = variableTypeAttributes.ArrayDimensions.ToArray();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the node its NodeId and then gives ids to all its descendants. Without a requested
        /// id, the node id factory creates one in the namespace of the parent's index; with one, it
        /// is resolved against the namespace table. Descendants always get new factory ids in the
        /// namespace of the node's final id, replacing any ids they had.
        /// </summary>
        private void AssignNodeIdentifiers(OpcContext context, AddNodesItem command, NodeState nodeState)
        {
            NodeId nodeId = NodeId.Null;
            var node = nodeState.GetNode();
            var nodeNamespace = OpcNamespace.Default;

            // create the UA node by address space
            if (NodeId.IsNull(command.RequestedNewNodeId))
            {
                // Example: a parent in namespace 2 and no requested id give the new node an id the
                // factory creates for namespace 2.
                nodeNamespace = OpcNamespace.Get(command.ParentNodeId.NamespaceIndex);
                nodeId = context.NodeIdFactory.Create(context, nodeNamespace, node)?.ToNodeId();
            }
            else // create the node by requested identifier
            {
                var systemContext = context.GetContent();
                var namespaces = systemContext.NamespaceUris;
                nodeId = ExpandedNodeId.ToNodeId(command.RequestedNewNodeId, namespaces);
            }
            nodeState.NodeId = nodeId;
            // assign identifiers recursive in case of complex instance state node
            nodeNamespace = OpcNamespace.Get(nodeId.NamespaceIndex);
            AssignNodeIdentifiersToChildren(context, nodeNamespace, nodeState);
        }

        /// <summary>
        /// Walks the tree depth first; each child is wrapped so the factory sees an OpcNode, and
        /// its own children are handled before its next sibling.
        /// </summary>
        private void AssignNodeIdentifiersToChildren(OpcContext context, OpcNamespace nodeNamespace, NodeState nodeState)
        {
            foreach (var childNodeState in nodeState.GetChildren())
            {
                var nodeInfo = OpcNode.WrapNodeState(childNodeState);
                childNodeState.NodeId = context.NodeIdFactory.Create(context, nodeNamespace, nodeInfo)?.ToNodeId();
                AssignNodeIdentifiersToChildren(context, nodeNamespace, childNodeState);
            }
        }

        /// <summary>
        /// Makes the new instance a child of its parent state when both live in the same manager or
        /// the child has no manager of its own. An instance that already has a parent is left as
        /// is. Across managers, AddNodeToAddressSpace links them by references instead.
        /// </summary>
        private void AssignNodeParent((CustomNodeManager2, NodeState) parent, (CustomNodeManager2, NodeState) child)
        {
            // is parent and child in the same node manager or both are external?
            if (parent.Item1 == child.Item1 || child.Item1 == null)
            {
                if (child.Item2 is BaseInstanceState childNodeState && childNodeState.Parent == null)
                {
                    parent.Item2.AddChild(childNodeState);
                }
            }
        }

        /// <summary>
        /// Builds an instance from its type definition when the state does not already have the
        /// requested type. The type's node state is looked up; when found, the instance is created
        /// from it and takes the type's id and write masks, and a variable also takes data type,
        /// value, rank and dimensions from a variable type. When the type is not found, the state
        /// is left unchanged.
        /// </summary>
        private void ConstructNode(OpcContext context, AddNodesItem command, NodeState nodeState)
        {
            var systemContext = context.GetContent();

            // determine instance state type (variable, event, method etc..)
            if (nodeState is BaseInstanceState baseInstanceState)
            {
                var nodeId = ExpandedNodeId.ToNodeId(command.TypeDefinition, systemContext.NamespaceUris);

                if (baseInstanceState.TypeDefinitionId != nodeId)
                {
                    // UA specific variable instance state of variable state inherit
                    var handle = GetHandleData(command.TypeDefinition).node;

                    if (handle != null)
                    {
                        nodeState.Create(systemContext, handle);
                        baseInstanceState.TypeDefinitionId = handle.NodeId;
                        nodeState.UserWriteMask = handle.UserWriteMask;
                        nodeState.WriteMask = handle.WriteMask;

                        if (nodeState is BaseVariableState variableState)
                        {
                            if (handle is BaseVariableTypeState variableTypeState)
                            {
                                variableState.ArrayDimensions = variableTypeState.ArrayDimensions;
                                variableState.DataType = variableTypeState.DataType;
                                variableState.Value = variableTypeState.Value;
                                variableState.ValueRank = variableTypeState.ValueRank;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces the wrapper and fills the child state. Without a state from TryPrepareCommand,
        /// a DaldaNix wrapper is built from the command's class and type, and if that wrapper has
        /// no state a plain stack node is created; with a state, a wrapper is found or built around
        /// it. child is passed by ref so AddNodes sees the state that was used.
        /// </summary>
        private IOpcNode CreateNode(OpcContext context, AddNodesItem command, (CustomNodeManager2, NodeState) parent, ref (CustomNodeManager2, NodeState) child)
        {
            OpcNode nodeWrapper = null;

            if (child.Item2 == null)
            {
                // create a custom node defined by developers
                nodeWrapper = CreateDaldaNixNode(context, command);
                child.Item2 = nodeWrapper.GetContent();

                // UA node default
                if (child.Item2 == null)
                {
                    child.Item2 = CreateUaNode(context, command);
                }
            }

            // create wrap node for client access
            if (nodeWrapper == null && child.Item2 != null)
            {
                nodeWrapper = CreateDaldaNixNode(context, command, child.Item2);
            }

            // The steps run in a fixed order: construct from the type, link to the parent, assign
            // ids to the node and its children, apply the attributes, let the wrapper attach to
            // its namespace, apply the same attributes again so the client's values hold after
            // initialization, and finally apply changes.
            if (nodeWrapper != null)
            {
                // constructs node attributes
                ConstructNode(context, command, child.Item2);
                // assigns node parent nodeid to support instance declaration
                AssignNodeParent(parent, child);
                // assigns node id to support recursive constructions
                AssignNodeIdentifiers(context, command, child.Item2);
                // assigns only parent and type attributes
                AssignNodeAttributes(context, command, child.Item2);
                // node initialization may add child nodes
                nodeWrapper.AttachToOwnNamespace(context);
                // assigns rest of attributes
                AssignNodeAttributes(context, command, child.Item2);
                nodeWrapper.ApplyChanges(context);
            }
            return nodeWrapper;
        }

        /// <summary>
        /// Creates a plain stack node through the system context's node state factory, with no
        /// parent, using the command's class, browse name, reference type and resolved type
        /// definition. The factory may return null, which is passed on; a null browse name on the
        /// result is filled from the command.
        /// </summary>
        private NodeState CreateUaNode(OpcContext context, AddNodesItem command)
        {
            NodeState node = null;
            var systemContext = context.GetContent();
            var typeDefinitionId = ExpandedNodeId.ToNodeId(command.TypeDefinition, systemContext.NamespaceUris);

            node = systemContext.NodeStateFactory.CreateInstance(
                systemContext,
                null,
                command.NodeClass,
                command.BrowseName,
                command.ReferenceTypeId,
                typeDefinitionId);

            if (node != null && QualifiedName.IsNull(node.BrowseName))
                node.BrowseName = command.BrowseName;

            if (node is BaseInstanceState instanceState)
                instanceState.ReferenceTypeId = command.ReferenceTypeId;

            return node;
        }

        /// <summary>
        /// Maps an object or variable command to a wrapper by its type definition; any other class,
        /// or a type outside these families, gives null. Subtypes are tested before their
        /// supertypes, so FolderType comes before BaseObjectType and AnalogItemType before
        /// DataItemType before BaseDataVariableType. For example, a type derived from DataItemType
        /// yields an OpcDataItemNode.
        /// </summary>
        private OpcNode CreateDaldaNixNode(OpcContext context, AddNodesItem command)
        {
            OpcNode node = null;
            var typeTable = context.GetContent().TypeTable;
            var nodeClass = command.NodeClass;
            var typeDefinitionId = command.TypeDefinition;

            // create only objects and variables (properties of objects) supported
            if (nodeClass == NodeClass.Object || nodeClass == NodeClass.Variable)
            {
                OpcInstanceNode custom = null;

                // cast node definition into instance node final wrapper
                if (nodeClass == NodeClass.Object)
                {
                    // create folder or object type node
                    if (typeTable.IsTypeOf(typeDefinitionId, (ExpandedNodeId)ObjectTypeIds.FolderType))
                    {
                        custom = new OpcFolderNode((OpcName)command.BrowseName);
                    }
                    else if (typeTable.IsTypeOf(typeDefinitionId, (ExpandedNodeId)ObjectTypeIds.BaseObjectType))
                    {
                        custom = new OpcObjectNode((OpcName)command.BrowseName);
                    }
                }
                else if (nodeClass == NodeClass.Variable)
                {
                    // create specialized variable type node
                    if (typeTable.IsTypeOf(typeDefinitionId, (ExpandedNodeId)VariableTypeIds.AnalogItemType))
                    {
                        custom = new OpcAnalogItemNode((OpcName)command.BrowseName);
                    }
                    else if (typeTable.IsTypeOf(typeDefinitionId, (ExpandedNodeId)VariableTypeIds.DataItemType))
                    {
                        custom = new OpcDataItemNode((OpcName)command.BrowseName);
                    }
                    else if (typeTable.IsTypeOf(typeDefinitionId, (ExpandedNodeId)VariableTypeIds.BaseDataVariableType))
                    {
                        custom = new OpcDataVariableNode((OpcName)command.BrowseName);
                    }
                    else if (typeTable.IsTypeOf(typeDefinitionId, (ExpandedNodeId)VariableTypeIds.PropertyType))
                    {
                        custom = new OpcPropertyNode((OpcName)command.BrowseName);
                    }
                }

                // save reference type between node and its parent
                if (custom != null)
                {
                    // The wrapper keeps the client's reference type for its link to the parent.
                    custom.ReferenceTypeId = command.ReferenceTypeId;
                }

                node = custom;
            }
            return node;
        }

        /// <summary>
        /// Wraps an existing state. An instance whose parent is already an OpcNode asks that parent
        /// for its child by browse name; otherwise the state's type picks the wrapper, testing
        /// FolderState before BaseObjectState and AnalogItemState before DataItemState before
        /// BaseDataVariableState. A state of no listed type, or a parent that returns no OpcNode,
        /// gets a plain OpcNode.
        /// </summary>
        private OpcNode CreateDaldaNixNode(OpcContext context, AddNodesItem command, NodeState nodeState)
        {
            OpcNode wrapper = null;

            OpcNode parentWrapper = null;
            if (nodeState is BaseInstanceState baseInstanceState)
            {
                parentWrapper = baseInstanceState.Parent.GetNode() as OpcNode;
            }

            // get or create child instance from opc dataset parent node
            if (parentWrapper != null)
            {
                wrapper = parentWrapper.Child(context, command.BrowseName) as OpcNode;
            }
            else
            {
                // updating existing opc node information
                if (nodeState is FolderState folderState)
                {
                    wrapper = new OpcFolderNode(folderState);
                }
                else if (nodeState is BaseObjectState baseObjectState)
                {
                    wrapper = new OpcObjectNode(baseObjectState);
                }
                else if (nodeState is AnalogItemState analogItemState)
                {
                    wrapper = new OpcAnalogItemNode(analogItemState);
                }
                else if (nodeState is DataItemState dataItemState)
                {
                    wrapper = new OpcDataItemNode(dataItemState);
                }
                else if (nodeState is BaseDataVariableState dataVariableState)
                {
                    wrapper = new OpcDataVariableNode(dataVariableState);
                }
                else if (nodeState is PropertyState propertyState)
                {
                    wrapper = new OpcPropertyNode(propertyState);
                }
            }
            if (wrapper == null)
            {
                wrapper = new OpcNode(nodeState);
            }
            return wrapper;
        }

        /// <summary>
        /// Checks an add-node item before anything is created; the first failing rule decides. Type
        /// definition and reference type are checked only for classes IsNode accepts. A requested
        /// id must have a namespace index below the table size: with three URIs, index 3 gives
        /// BadNodeIdInvalid. A requested id that already resolves to a node gives BadNodeIdExists.
        /// </summary>
        private StatusCode EvaluateCommand(ServerSystemContext systemContext, AddNodesItem command)
        {
            // check for missing parent identifier
            if (NodeId.IsNull(command.ParentNodeId))
            {
                // The parent id tested here is the one TryPrepareCommand put in place after
                // resolving the parent, not the one the client sent.
                return StatusCodes.BadParentNodeIdInvalid;
            }

            // check node class is defined
            if (command.NodeClass == NodeClass.Unspecified || !Enum.IsDefined(typeof(NodeClass), command.NodeClass))
            {
                // Unspecified is refused even though it is a defined enum value; an integer
                // outside the enum is refused as well.
                return StatusCodes.BadNodeClassInvalid;
            }

            // browse name is missing
            if (QualifiedName.IsNull(command.BrowseName))
            {
                return StatusCodes.BadBrowseNameInvalid;
            }
            // type definition and reference type have only to be specified for nodes
            if (command.NodeClass.IsNode())
            {
                var typeTable = systemContext.TypeTable;
                // is type definition identifier known for nodes only
                if (!typeTable.IsKnown(command.TypeDefinition))
                {
                    return StatusCodes.BadTypeDefinitionInvalid;
                }
                // is type reference identifier known for nodes only
                if (!typeTable.IsKnown(command.ReferenceTypeId))
                {
                    return StatusCodes.BadReferenceTypeIdInvalid;
                }
            }
            // node id is assigned?
            if (!NodeId.IsNull(command.RequestedNewNodeId))
            {
                // out of original namespace range?
                if (command.RequestedNewNodeId.NamespaceIndex >= systemContext.NamespaceUris.Count)
                {
                    return StatusCodes.BadNodeIdInvalid;
                }
                // node identifier has been already registered
                if (GetHandleData(command.RequestedNewNodeId).node != null)
                {
                    return StatusCodes.BadNodeIdExists;
                }
            }
            return StatusCodes.Good;
        }

        /// <summary>
        /// Checks a state the parent created for this browse name against the command. The class is
        /// always compared; browse name, id, type definition and reference type only when the state
        /// has a value for them, the last two only for instances. For example, a created child
        /// whose type definition differs from the command's gives BadTypeDefinitionInvalid.
        /// </summary>
        private StatusCode EvaluateCommand(ServerSystemContext systemContext, AddNodesItem command, NodeState nodeState)
        {
            // evaluate class
            if (command.NodeClass != nodeState.NodeClass)
            {
                return StatusCodes.BadNodeClassInvalid;
            }
            // evaluate name
            if (!QualifiedName.IsNull(nodeState.BrowseName) && command.BrowseName != nodeState.BrowseName)
            {
                return StatusCodes.BadBrowseNameInvalid;
            }
            // is node id assigned and equals to requested id?
            if (!NodeId.IsNull(command.RequestedNewNodeId))
            {
                var requestedNodeId = ExpandedNodeId.ToNodeId(command.RequestedNewNodeId, systemContext.NamespaceUris);
                if (!NodeId.IsNull(nodeState.NodeId) && requestedNodeId != nodeState.NodeId)
                {
                    return StatusCodes.BadNodeIdExists;
                }
            }
            // evaluate only for node instance
            if (nodeState is BaseInstanceState instanceState)
            {
                // evaluate node type defintion
                var typeDefinitionId = instanceState.TypeDefinitionId;
                if (!NodeId.IsNull(typeDefinitionId) && command.TypeDefinition != typeDefinitionId)
                {
                    return StatusCodes.BadTypeDefinitionInvalid;
                }
                // evaluate reference type definition
                var referenceTypeId = instanceState.ReferenceTypeId;
                if (!NodeId.IsNull(referenceTypeId) && command.ReferenceTypeId != referenceTypeId)
                {
                    return StatusCodes.BadReferenceTypeIdInvalid;
                }
            }
            return StatusCodes.Good;
        }

        /// <summary>
        /// Resolves the parent, picks the child's manager from the requested id's namespace, and
        /// replaces ParentNodeId with the id the parent's manager keeps, so later steps use that
        /// id. After the item checks, a child already present under the browse name gives
        /// BadBrowseNameDuplicated; otherwise the parent is asked to create the child. A null from
        /// CreateChild leaves building the node to CreateNode.
        /// </summary>
        private Boolean TryPrepareCommand(ServerSystemContext systemContext, AddNodesItem command, out StatusCode statusCode, out (CustomNodeManager2, NodeState) parent, out (CustomNodeManager2, NodeState) child)
        {
            var parentHandle = GetHandleData(command.ParentNodeId);
            parent.Item1 = parentHandle.manager;
            parent.Item2 = parentHandle.node;

            // get custom node manager if any defined
            child.Item1 = GetManager(command.RequestedNewNodeId);
            child.Item2 = null;
            // only node manager owns identifier
            command.ParentNodeId = parentHandle.nodeId;
            // evaluate command
            statusCode = EvaluateCommand(systemContext, command);
            if (statusCode.IsGood())
            {
                // find existing child by browse name
                child.Item2 = parent.Item2.FindChild(systemContext, command.BrowseName);

                if (child.Item2 != null)
                {
                    statusCode = StatusCodes.BadBrowseNameDuplicated;
                }

                if (statusCode.IsGood())
                {
                    child.Item2 = parent.Item2.CreateChild(systemContext, command.BrowseName);

                    if (child.Item2 != null)
                    {
                        // A created child that disagrees with the command fails the item; its
                        // browse name is still filled in when it has none.
                        statusCode = EvaluateCommand(systemContext, command, child.Item2);
                        if (QualifiedName.IsNull(child.Item2.BrowseName))
                        {
                            child.Item2.BrowseName = command.BrowseName;
                        }
                    }
                }
            }
            return statusCode.IsGood();
        }

        /// <summary>
        /// Same frame as AddNodes: validation before the try, per-item results, known exceptions
        /// counted and translated, any other exception turned into a response, and
        /// OnRequestComplete in finally.
        /// </summary>
        public override ResponseHeader AddReferences(RequestHeader header, AddReferencesItemCollection referencesToAdd, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var request = new OpcAddReferencesRequest(header, referencesToAdd);
            var systemContext = ValidateRequest(request, RequestType.AddReferences);
            var validation = systemContext.OperationContext;
            var internalData = InternalData;

            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();

            try
            {
                AddReferences(systemContext, referencesToAdd, results, diagnosticInfos);
                return CreateResponse(header, validation.StringTable);
            }
            catch (OpcException ex)
            {
                lock (internalData.DiagnosticsLock)
                {
                    var diagnosticsData = internalData.ServerDiagnostics;
                    diagnosticsData.RejectedRequestsCount++;
                    if (IsSecurityError((StatusCode)ex.Code))
                    {
                        diagnosticsData.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(validation, ex.GetContent());
            }
            catch (ServiceResultException ex)
            {
                lock (internalData.DiagnosticsLock)
                {
                    var diagnosticsData = internalData.ServerDiagnostics;
                    diagnosticsData.RejectedRequestsCount++;
                    if (IsSecurityError(ex.StatusCode))
                    {
                        diagnosticsData.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(validation, ex);
            }
            catch (Exception ex)
            {
                var serviceResult = ServiceResult.Create(ex, StatusCodes.BadInternalError, "Unexpected error processing EMU request.");
                if ((validation.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0)
                {
                    if (serviceResult != null && serviceResult.Code != StatusCodes.Good)
                    {
                        var diagnosticInfo = ServerUtils.CreateDiagnosticInfo(internalData, validation, serviceResult);
                        diagnosticInfos.Add(diagnosticInfo);
                    }
                }
                return CreateResponse(header, ex);
            }
            finally
            {
                OnRequestComplete(validation);
            }
        }

        /// <summary>
        /// Adds one reference per item to its source node through the master node manager. Any
        /// non-null TargetServerUri, including an empty one, ends as BadServerUriInvalid here, even
        /// though the item check lets an empty one pass.
        /// </summary>
        private void AddReferences(ServerSystemContext systemContext, AddReferencesItemCollection commands, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos)
        {
            var validation = systemContext.OperationContext;
            var internalData = InternalData;

            foreach (var command in commands)
            {
                StatusCode statusCode;

                if (TryPrepareCommand(systemContext, command, out statusCode))
                {
                    // cannot add references to nodes on remote servers.
                    if (command.TargetServerUri != null)
                    {
                        statusCode = StatusCodes.BadServerUriInvalid;
                    }
                    else
                    {
                        var sourceNodeId = command.SourceNodeId;
                        // NodeStateReference takes an inverse flag, hence the negated IsForward.
                        var references = new List<IReference> { new NodeStateReference(command.ReferenceTypeId, !command.IsForward, command.TargetNodeId) };
                        internalData.NodeManager.AddReferences(sourceNodeId, references);
                    }
                }
                results.Add(statusCode);

                // report the error via diagnostic info
                if ((systemContext.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0 && ServiceResult.IsBad(statusCode))
                {
                    var diagnosticInfo = ServerUtils.CreateDiagnosticInfo(internalData, validation, statusCode);
                    diagnosticInfos.Add(diagnosticInfo);
                }
            }
        }

        /// <summary>
        /// Item checks in order: source, target, a defined target class, a known reference type,
        /// and a server URI that is empty or absolute. For example, urn:x passes because it parses
        /// as an absolute URI, while a/b gives BadServerUriInvalid.
        /// </summary>
        private StatusCode EvaluateCommand(ServerSystemContext systemContext, AddReferencesItem command)
        {
            // source node have to be defined
            if (NodeId.IsNull(command.SourceNodeId))
            {
                return StatusCodes.BadSourceNodeIdInvalid;
            }
            // target node have to be defined
            if (NodeId.IsNull(command.TargetNodeId))
            {
                return StatusCodes.BadTargetNodeIdInvalid;
            }
            // check node class type
            if (!Enum.IsDefined(typeof(NodeClass), command.TargetNodeClass))
            {
                return StatusCodes.BadNodeClassInvalid;
            }
            // check reference type id
            if (!systemContext.TypeTable.IsKnown(command.ReferenceTypeId))
            {
                return StatusCodes.BadReferenceTypeIdInvalid;
            }
            // check for valid server name
            var serverUri = command.TargetServerUri;
            if (!String.IsNullOrEmpty(serverUri) && !Uri.TryCreate(serverUri, UriKind.Absolute, out var uri))
            {
                return StatusCodes.BadServerUriInvalid;
            }
            return StatusCodes.Good;
        }

        /// <summary>
        /// The target's actual class must equal the class the client stated; no other target
        /// property is compared.
        /// </summary>
        private StatusCode EvaluateCommand(ServerSystemContext systemContext, AddReferencesItem command, NodeState nodeState)
        {
            // check target node class
            if (command.TargetNodeClass != nodeState.NodeClass)
            {
                return StatusCodes.BadNodeClassInvalid;
            }
            return StatusCodes.Good;
        }

        /// <summary>
        /// After the item checks, both nodes must resolve to states, the same reference must not
        /// already be on the source, and the target class must match. The duplicate test uses the
        /// same type, direction and target as the reference that would be added.
        /// </summary>
        private Boolean TryPrepareCommand(ServerSystemContext systemContext, AddReferencesItem command, out StatusCode statusCode)
        {
            statusCode = EvaluateCommand(systemContext, command);

            if (statusCode.IsGood())
            {
                var sourceHandleData = GetHandleData(command.SourceNodeId);
                var targetHandleData = GetHandleData(command.TargetNodeId);

                var sourceNode = sourceHandleData.node;
                var targetNode = targetHandleData.node;

                // check source existance
                if (sourceNode == null)
                {
                    statusCode = StatusCodes.BadSourceNodeIdInvalid;
                }
                // check target existance
                else if (targetNode == null)
                {
                    statusCode = StatusCodes.BadTargetNodeIdInvalid;
                }
                // check for already registered references within source node
                else if (sourceNode.ReferenceExists(command.ReferenceTypeId, !command.IsForward, command.TargetNodeId))
                {
                    statusCode = StatusCodes.BadDuplicateReferenceNotAllowed;
                }
                else // evaluate target references
                {
                    statusCode = EvaluateCommand(systemContext, command, targetNode);
                }
            }
            return statusCode.IsGood();
        }

        /// <summary>
        /// Validates, then refuses a null or empty list with BadNothingToDo inside the try, so that
        /// refusal is counted as a rejected request and translated. The browse itself runs in the
        /// master node manager. Only ServiceResultException is caught here; other exceptions pass
        /// on after the finally ends the impersonation.
        /// </summary>
        public override ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, UInt32 requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = null;
            diagnosticInfos = null;

            var request = new OpcBrowseRequest(requestHeader, view, nodesToBrowse);
            // The maximum references count is set on the request object before validation, so the
            // owner's validation hook sees it.
            request.RequestedMaxReferencesPerNode = requestedMaxReferencesPerNode;
            var systemContext = ValidateRequest(request, RequestType.Browse);

            var operationContext = systemContext?.OperationContext;

            try
            {
                // validate on maximum node manager level
                if (nodesToBrowse == null || nodesToBrowse.Count == 0)
                {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }

                ServerInternal.NodeManager.Browse(operationContext, view, requestedMaxReferencesPerNode, nodesToBrowse, out results, out diagnosticInfos);

                return CreateResponse(requestHeader, operationContext.StringTable);
            }
            catch (ServiceResultException ex)
            {
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

                    if (IsSecurityError(ex.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(operationContext, ex);
            }
            finally
            {
                OnRequestComplete(operationContext);
            }
        }

        /// <summary>
        /// Same pattern as Browse: a null or empty continuation point list gives BadNothingToDo,
        /// and the release flag is recorded on the request object before validation.
        /// </summary>
        public override ResponseHeader BrowseNext(RequestHeader requestHeader, Boolean releaseContinuationPoints, ByteStringCollection continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            results = null;
            diagnosticInfos = null;

            var request = new OpcBrowseNextRequest(requestHeader, continuationPoints);
            request.ReleaseContinuationPoints = releaseContinuationPoints;
            var systemContext = ValidateRequest(request, RequestType.BrowseNext);

            var operationContext = systemContext?.OperationContext;

            try
            {
                // validate on maximum node manager level
                if (continuationPoints == null || continuationPoints.Count == 0)
                {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }

                ServerInternal.NodeManager.BrowseNext(operationContext, releaseContinuationPoints, continuationPoints, out results, out diagnosticInfos);

                return CreateResponse(requestHeader, operationContext.StringTable);
            }
            catch (ServiceResultException ex)
            {
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

                    if (IsSecurityError(ex.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(operationContext, ex);
            }
            finally
            {
                OnRequestComplete(operationContext);
            }
        }

        /// <summary>
        /// Validates and hands all method calls to the master node manager; no empty-list check
        /// happens here. Only ServiceResultException is counted and translated.
        /// </summary>
        public override ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var request = new OpcCallMethodsRequest(requestHeader, methodsToCall);
            var systemContext = ValidateRequest(request, RequestType.Call);
            var operationContext = systemContext?.OperationContext;

            try
            {
                ServerInternal.NodeManager.Call(operationContext, methodsToCall, out results, out diagnosticInfos);
                return CreateResponse(requestHeader, operationContext.StringTable);
            }
            catch (ServiceResultException ex)
            {
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;
                    if (IsSecurityError(ex.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(operationContext, ex);
            }
            finally
            {
                OnRequestComplete(operationContext);
            }
        }


        /// <summary>
        /// Same frame as AddNodes; each item is deleted by the manager that owns its node.
        /// </summary>
        public override ResponseHeader DeleteNodes(RequestHeader header, DeleteNodesItemCollection nodesToDelete, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var request = new OpcDeleteNodesRequest(header, nodesToDelete);
            var systemContext = ValidateRequest(request, RequestType.DeleteNodes);
            var validation = systemContext.OperationContext;
            var internalData = InternalData;

            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();

            try
            {
                DeleteNodes(systemContext, nodesToDelete, results, diagnosticInfos);
                return CreateResponse(header, validation.StringTable);
            }
            catch (OpcException ex)
            {
                lock (internalData.DiagnosticsLock)
                {
                    var diagnosticsData = internalData.ServerDiagnostics;
                    diagnosticsData.RejectedRequestsCount++;
                    if (IsSecurityError((StatusCode)ex.Code))
                    {
                        diagnosticsData.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(validation, ex.GetContent());
            }
            catch (ServiceResultException ex)
            {
                lock (internalData.DiagnosticsLock)
                {
                    var diagnosticsData = internalData.ServerDiagnostics;
                    diagnosticsData.RejectedRequestsCount++;
                    if (IsSecurityError(ex.StatusCode))
                    {
                        diagnosticsData.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(validation, ex);
            }
            catch (Exception ex)
            {
                var serviceResult = ServiceResult.Create(ex, StatusCodes.BadInternalError, "Unexpected error processing EMU request.");
                if ((validation.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0)
                {
                    if (serviceResult != null && serviceResult.Code != StatusCodes.Good)
                    {
                        var diagnosticInfo = ServerUtils.CreateDiagnosticInfo(internalData, validation, serviceResult);
                        diagnosticInfos.Add(diagnosticInfo);
                    }
                }
                return CreateResponse(header, ex);
            }
            finally
            {
                OnRequestComplete(validation);
            }
        }

        /// <summary>
        /// Deletes each resolved node through its CustomNodeManager2, using the id the manager
        /// keeps rather than the requested one. A false return from DeleteNode gives
        /// BadNodeIdUnknown, and DeleteTargetReferences is passed through.
        /// </summary>
        private void DeleteNodes(ServerSystemContext systemContext, DeleteNodesItemCollection commands, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos)
        {
            var context = OpcContext.GetOrCreate(systemContext, this.owner);
            var validation = systemContext.OperationContext;
            var internalData = InternalData;

            foreach (var command in commands)
            {
                StatusCode statusCode;

                if (TryPrepareCommand(systemContext, command, out statusCode, out var nodeManager, out var nodeState))
                {
                    var nodeId = nodeState.NodeId;
                    var deleteReferences = command.DeleteTargetReferences;

                    // delete node from the address space
                    if (nodeManager.DeleteNode(systemContext, nodeId, deleteReferences))
                    {
                        statusCode = StatusCodes.Good;
                    }
                    else
                    {
                        statusCode = StatusCodes.BadNodeIdUnknown;
                    }
                }
                results.Add(statusCode);

                // write diagnostic info
                if ((systemContext.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0 && ServiceResult.IsBad(statusCode))
                {
                    var diagnosticInfo = ServerUtils.CreateDiagnosticInfo(internalData, validation, statusCode);
                    diagnosticInfos.Add(diagnosticInfo);
                }
            }
        }

        /// <summary>
        /// Only a null id is refused before lookup; an unknown one is caught in TryPrepareCommand.
        /// </summary>
        private StatusCode EvaluateCommand(ServerSystemContext systemContext, DeleteNodesItem command)
        {
            // node id cannot be null
            if (NodeId.IsNull(command.NodeId))
            {
                return StatusCodes.BadNodeIdInvalid;
            }
            return StatusCodes.Good;
        }

        /// <summary>
        /// Resolves the item's node and manager; both out values stay null when the id check fails,
        /// and a node that cannot be resolved gives BadNodeIdUnknown.
        /// </summary>
        private Boolean TryPrepareCommand(ServerSystemContext systemContext, DeleteNodesItem command, out StatusCode statusCode, out CustomNodeManager2 nodeManager, out NodeState nodeState)
        {
            statusCode = EvaluateCommand(systemContext, command);

            nodeManager = null;
            nodeState = null;

            if (statusCode.IsGood())
            {
                // get node state and its manager
                var handle = GetHandleData(command.NodeId);
                nodeManager = handle.manager;
                nodeState = handle.node;

                // target does not exist
                if (nodeState == null)
                {
                    statusCode = StatusCodes.BadNodeIdUnknown;
                }
            }
            return statusCode.IsGood();
        }

        /// <summary>
        /// Same frame as AddNodes, handing the item work to the private DeleteReferences.
        /// </summary>
        public override ResponseHeader DeleteReferences(RequestHeader header, DeleteReferencesItemCollection referencesToDelete, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var request = new OpcDeleteReferencesRequest(header, referencesToDelete);
            var systemContext = ValidateRequest(request, RequestType.DeleteReferences);
            var validation = systemContext.OperationContext;
            var internalData = InternalData;

            results = new StatusCodeCollection();
            diagnosticInfos = new DiagnosticInfoCollection();

            try
            {
                DeleteReferences(systemContext, referencesToDelete, results, diagnosticInfos);
                return CreateResponse(header, validation.StringTable);
            }
            catch (OpcException ex)
            {
                lock (internalData.DiagnosticsLock)
                {
                    var diagnosticsData = internalData.ServerDiagnostics;
                    diagnosticsData.RejectedRequestsCount++;
                    if (IsSecurityError((StatusCode)ex.Code))
                    {
                        diagnosticsData.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(validation, ex.GetContent());
            }
            catch (ServiceResultException ex)
            {
                lock (internalData.DiagnosticsLock)
                {
                    var diagnosticsData = internalData.ServerDiagnostics;
                    diagnosticsData.RejectedRequestsCount++;
                    if (IsSecurityError(ex.StatusCode))
                    {
                        diagnosticsData.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(validation, ex);
            }
            catch (Exception ex)
            {
                var serviceResult = ServiceResult.Create(ex, StatusCodes.BadInternalError, "Unexpected error processing EMU request.");
                if ((validation.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0)
                {
                    if (serviceResult != null && serviceResult.Code != StatusCodes.Good)
                    {
                        var diagnosticInfo = ServerUtils.CreateDiagnosticInfo(internalData, validation, serviceResult);
                        diagnosticInfos.Add(diagnosticInfo);
                    }
                }
                return CreateResponse(header, ex);
            }
            finally
            {
                OnRequestComplete(validation);
            }
        }

        /// <summary>
        /// Removes one reference per item from its source through the master node manager, with
        /// IsForward negated into the inverse flag as when adding. DeleteBidirectional is passed
        /// through.
        /// </summary>
        private void DeleteReferences(ServerSystemContext systemContext, DeleteReferencesItemCollection commands, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos)
        {
            var validation = systemContext.OperationContext;
            var internalData = InternalData;

            foreach (var command in commands)
            {
                StatusCode statusCode;

                if (TryPrepareCommand(systemContext, command, out statusCode))
                {
                    // delete references from the target.
                    var sourceNodeId = command.SourceNodeId;
                    var references = new List<IReference> { new ReferenceNode(command.ReferenceTypeId, !command.IsForward, command.TargetNodeId) };
                    var deleteBidirectional = command.DeleteBidirectional;
                    internalData.NodeManager.DeleteReferences(sourceNodeId, references, deleteBidirectional);
                }
                results.Add(statusCode);

                // report the error via diagnostic info
                if ((systemContext.DiagnosticsMask & DiagnosticsMasks.OperationAll) != 0 && ServiceResult.IsBad(statusCode))
                {
                    var diagnosticInfo = ServerUtils.CreateDiagnosticInfo(internalData, validation, statusCode);
                    diagnosticInfos.Add(diagnosticInfo);
                }
            }
        }

        /// <summary>
        /// Item checks in order: source, target, a known reference type, and a target on this
        /// server; a ServerIndex other than 0 gives BadServerIndexInvalid before either node is
        /// looked up.
        /// </summary>
        private StatusCode EvaluateCommand(ServerSystemContext systemContext, DeleteReferencesItem command)
        {
            // a source node is required
            if (NodeId.IsNull(command.SourceNodeId))
            {
                return StatusCodes.BadSourceNodeIdInvalid;
            }
            // a target node is required
            if (NodeId.IsNull(command.TargetNodeId))
            {
                return StatusCodes.BadTargetNodeIdInvalid;
            }
            // check reference type id
            if (!systemContext.TypeTable.IsKnown(command.ReferenceTypeId))
            {
                return StatusCodes.BadReferenceTypeIdInvalid;
            }
            // should not be able to delete references between nodes on different servers.
            if (command.TargetNodeId.ServerIndex != 0)
            {
                return StatusCodes.BadServerIndexInvalid;
            }
            return StatusCodes.Good;
        }

        /// <summary>
        /// Only the existence of both nodes is checked here; whether the reference itself exists is
        /// left to the master node manager.
        /// </summary>
        private Boolean TryPrepareCommand(ServerSystemContext systemContext, DeleteReferencesItem command, out StatusCode statusCode)
        {
            statusCode = EvaluateCommand(systemContext, command);

            if (statusCode.IsGood())
            {
                // get source and target node handle data
                var sourceHandleData = GetHandleData(command.SourceNodeId);
                var targetHandleData = GetHandleData(command.TargetNodeId);

                // get source and target nodes
                var sourceNode = sourceHandleData.node;
                var targetNode = targetHandleData.node;

                // check source node has been specified
                if (sourceNode == null)
                {
                    statusCode = StatusCodes.BadSourceNodeIdInvalid;
                }
                // check target node has been specified
                else if (targetNode == null)
                {
                    statusCode = StatusCodes.BadTargetNodeIdInvalid;
                }
            }
            return statusCode.IsGood();
        }

        /// <summary>
        /// The details are taken from the extension object's body; a body of another type gives
        /// null details on the request object, while the master node manager still gets the
        /// original extension object.
        /// </summary>
        public override ResponseHeader HistoryRead(RequestHeader requestHeader, ExtensionObject historyReadDetails, TimestampsToReturn timestampsToReturn, Boolean releaseContinuationPoints, HistoryReadValueIdCollection nodesToRead, out HistoryReadResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var details = (historyReadDetails?.Body as HistoryReadDetails);
            var request = new OpcReadNodesHistoryRequest(requestHeader, details, nodesToRead);
            request.ReleaseContinuationPoints = releaseContinuationPoints;
            request.TimestampsToReturn = (OpcTimestampsToReturn)timestampsToReturn;
            var systemContext = ValidateRequest(request, RequestType.HistoryRead);

            var operationContext = systemContext?.OperationContext;

            try
            {
                ServerInternal.NodeManager.HistoryRead(operationContext, historyReadDetails, timestampsToReturn, releaseContinuationPoints, nodesToRead, out results, out diagnosticInfos);

                return CreateResponse(requestHeader, operationContext.StringTable);
            }
            catch (ServiceResultException ex)
            {
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

                    if (IsSecurityError(ex.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(operationContext, ex);
            }
            finally
            {
                OnRequestComplete(operationContext);
            }
        }

        /// <summary>
        /// maxAge and the timestamps choice are recorded on the request object for the validation
        /// hook; the timestamps enum is cast by numeric value to OpcTimestampsToReturn.
        /// </summary>
        public override ResponseHeader Read(RequestHeader requestHeader, Double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var request = new OpcReadNodesRequest(requestHeader, nodesToRead);
            request.MaxAge = maxAge;
            request.TimestampsToReturn = (OpcTimestampsToReturn)timestampsToReturn;
            var systemContext = ValidateRequest(request, RequestType.Read);

            var operationContext = systemContext?.OperationContext;

            try
            {
                ServerInternal.NodeManager.Read(operationContext, maxAge, timestampsToReturn, nodesToRead, out results, out diagnosticInfos);

                return CreateResponse(requestHeader, operationContext.StringTable);
            }
            catch (ServiceResultException ex)
            {
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

                    if (IsSecurityError(ex.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(operationContext, ex);
            }
            finally
            {
                OnRequestComplete(operationContext);
            }
        }

        /// <summary>
        /// Only entries whose body is HistoryUpdateDetails reach the request object; null entries
        /// and other bodies are skipped there, while the master node manager gets the full
        /// collection. The query is lazy and runs each time it is enumerated.
        /// </summary>
        public override ResponseHeader HistoryUpdate(RequestHeader requestHeader, ExtensionObjectCollection historyUpdateDetails, out HistoryUpdateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var details = historyUpdateDetails
                .Select(item => new { Data = item, Body = item?.Body as HistoryUpdateDetails })
                .Where(item => item.Body != null)
                .Select(item => item.Body);

            var request = new OpcUpdateNodesHistoryRequest(requestHeader, details);
            var systemContext = ValidateRequest(request, RequestType.HistoryUpdate);

            var operationContext = systemContext?.OperationContext;

            try
            {
                ServerInternal.NodeManager.HistoryUpdate(operationContext, historyUpdateDetails, out results, out diagnosticInfos);

                return CreateResponse(requestHeader, operationContext.StringTable);
            }
            catch (ServiceResultException ex)
            {
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

                    if (IsSecurityError(ex.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(operationContext, ex);
            }
            finally
            {
                OnRequestComplete(operationContext);
            }
        }

        /// <summary>
        /// Same frame as Read: validate, hand the writes to the master node manager, count and
        /// translate ServiceResultException, and end the impersonation in finally.
        /// </summary>
        public override ResponseHeader Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var request = new OpcWriteNodesRequest(requestHeader, nodesToWrite);
            var systemContext = ValidateRequest(request, RequestType.Write);

            var operationContext = systemContext?.OperationContext;

            try
            {
                ServerInternal.NodeManager.Write(operationContext, nodesToWrite, out results, out diagnosticInfos);

                return CreateResponse(requestHeader, operationContext.StringTable);
            }
            catch (ServiceResultException ex)
            {
                lock (ServerInternal.DiagnosticsWriteLock)
                {
                    ServerInternal.ServerDiagnostics.RejectedRequestsCount++;

                    if (IsSecurityError(ex.StatusCode))
                    {
                        ServerInternal.ServerDiagnostics.SecurityRejectedRequestsCount++;
                    }
                }
                throw TranslateException(operationContext, ex);
            }
            finally
            {
                OnRequestComplete(operationContext);
            }
        }

        #endregion Stack Methods

        /// <summary>
        /// Internal data that also holds the container map. Load must run before GetWrapperType,
        /// which reads the map; CreateMasterNodeManager calls Load during startup.
        /// </summary>
        internal class DaldaNixInternalData : ServerInternalData
        {
            private OpcContainerMap containerMap;

            public DaldaNixInternalData(ServerProperties serverDescription, ApplicationConfiguration configuration, ServiceMessageContext messageContext, CertificateValidator certificateValidator, System.Security.Cryptography.X509Certificates.X509Certificate2 instanceCertificate)
                : base(serverDescription, configuration, messageContext, certificateValidator, instanceCertificate)
            {
            }

            /// <summary>
            /// Picks the container type for an instance from its type definition and its runtime
            /// type.
            /// </summary>
            public Type GetWrapperType(ISystemContext context, BaseInstanceState node)
            {
                var typeDefinitionId = node.TypeDefinitionId;
                return containerMap.GetBestContainerType(context, typeDefinitionId, node.GetType());
            }

            /// <summary>
            /// Builds the map from the given context, replacing any map loaded before.
            /// </summary>
            public void Load(OpcContext context)
            {
                this.containerMap = OpcContainerMap.Create(context);
            }
        }

        /// <summary>
        /// Stands in for a stack request header while keeping it underneath. Header fields,
        /// encoding and equality go through to the original, so the encoded form is that of the
        /// original; the wrapper adds the context, the request object and the extra data from the
        /// endpoint.
        /// </summary>
        internal class DaldaNixRequestHeader : RequestHeader, IOpcServiceRequestDedicatedHeader
        {
            private readonly RequestHeader origin;

            public DaldaNixRequestHeader(RequestHeader origin, params Object[] data)
            {
                this.origin = origin;
                this.Data = data;
            }

            public override ExtensionObject AdditionalHeader
            {
                get { return this.origin.AdditionalHeader; }
                set { this.origin.AdditionalHeader = value; }
            }

            public override String AuditEntryId
            {
                get { return this.origin.AuditEntryId; }
                set { this.origin.AuditEntryId = value; }
            }

            public override NodeId AuthenticationToken
            {
                get { return this.origin.AuthenticationToken; }
                set { this.origin.AuthenticationToken = value; }
            }

            public override ExpandedNodeId BinaryEncodingId
            {
                get { return this.origin.BinaryEncodingId; }
            }

            public OpcContext Context { get; set; }

            /// <summary>
            /// Extra objects from the endpoint call; may be null, which Sink allows for.
            /// </summary>
            public Object[] Data { get; }

            public RequestHeader Header
            {
                get { return this.origin; }
            }

            public EndPoint LocalEndpoint
            {
                get
                {
                    // Endpoints are known only for TCP message sockets; any other socket, or none,
                    // gives null.
                    if (this.Socket is TcpMessageSocket socket)
                    {
                        return socket.InnerSocket?.LocalEndPoint;
                    }
                    return null;
                }
            }

            public EndPoint RemoteEndpoint
            {
                get
                {
                    if (this.Socket is TcpMessageSocket socket)
                    {
                        return socket.InnerSocket?.RemoteEndPoint;
                    }
                    return null;
                }
            }

            public OpcServiceRequest Request { get; set; }

            public override UInt32 RequestHandle
            {
                get { return this.origin.RequestHandle; }
                set { this.origin.RequestHandle = value; }
            }

            public override UInt32 ReturnDiagnostics
            {
                get { return this.origin.ReturnDiagnostics; }
                set { this.origin.ReturnDiagnostics = value; }
            }

            /// <summary>
            /// Returns the first IMessageSink in Data, or null when there is none or Data is null.
            /// </summary>
            public IMessageSink Sink
            {
                get
                {
                    if (Data != null)
                    {
                        foreach (var item in Data)
                        {
                            if (item is IMessageSink sink)
                                return sink;
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// The socket of the sink when it is a UA binary secure channel; null otherwise.
            /// </summary>
            public IMessageSocket Socket
            {
                get { return (this.Sink as UaSCUaBinaryChannel)?.Socket; }
            }

            public override UInt32 TimeoutHint
            {
                get { return this.origin.TimeoutHint; }
                set { this.origin.TimeoutHint = value; }
            }

            public override DateTime Timestamp
            {
                get { return this.origin.Timestamp; }
                set { this.origin.Timestamp = value; }
            }

            public override ExpandedNodeId TypeId
            {
                get { return this.origin.TypeId; }
            }

            public override ExpandedNodeId XmlEncodingId
            {
                get { return this.origin.XmlEncodingId; }
            }

            public static Boolean TryUnwrap(IServiceRequest request, out DaldaNixRequestHeader header)
            {
                header = request?.RequestHeader as DaldaNixRequestHeader;
                return header != null;
            }

            /// <summary>
            /// True only when the header is wrapped and carries both a context and a request
            /// object.
            /// </summary>
            public static Boolean TryUnwrap(IServiceRequest request, out OpcContext context, out OpcServiceRequest serviceRequest)
            {
                context = null;
                serviceRequest = null;

                if (TryUnwrap(request, out var header))
                {
                    context = header.Context;
                    serviceRequest = header.Request;
                }
                return context != null && serviceRequest != null;
            }

            /// <summary>
            /// Wraps the header once and keeps a more derived context already set. With no current
            /// context the given one is stored; with a current context whose type derives from the
            /// given type, the current stays; with the same or an unrelated type, the given one
            /// replaces it. A request without a header gives false and no wrapper.
            /// </summary>
            public static Boolean TryWrap(OpcContext context, IServiceRequest request, Object[] data, out DaldaNixRequestHeader header)
            {
                var origin = request.RequestHeader;
                header = request.RequestHeader as DaldaNixRequestHeader;

                // update stack header at once
                if (header == null && origin != null)
                {
                    // The stack request now holds the wrapper, so later calls find it instead of
                    // wrapping again.
                    header = new DaldaNixRequestHeader(origin, data);
                    request.RequestHeader = header;
                    // create request at once
                    header.Request = new OpcServiceRequest.UnknownServiceRequest(request);
                }

                if (header != null)
                {
                    var currentContext = header.Context;
                    // no overwrite for derived classes
                    if (currentContext == null)
                    {
                        header.Context = context;
                    }
                    // overwrite generic service request context defined by OPC application
                    else if (!currentContext.GetType().IsSubclassOf(context.GetType()))
                    {
                        header.Context = context;
                    }
                }

                return header != null;
            }

            public override void Decode(IDecoder decoder)
            {
                this.origin.Decode(decoder);
            }

            public override void Encode(IEncoder encoder)
            {
                this.origin.Encode(encoder);
            }

            /// <summary>
            /// Equality and hashing are those of the original header, so the wrapper compares as
            /// the header it wraps.
            /// </summary>
            public override Boolean Equals(Object obj)
            {
                return this.origin.Equals(obj);
            }

            public override Int32 GetHashCode()
            {
                return this.origin.GetHashCode();
            }

            public override Boolean IsEqual(IEncodeable encodeable)
            {
                return this.origin.IsEqual(encodeable);
            }

            /// <summary>
            /// Marks the text so logs show the wrapping; an original that prints X gives DaldaNix
            /// Wrapper &gt; X &lt; DaldaNix Wrapper.
            /// </summary>
            public override String ToString()
            {
                return "DaldaNix Wrapper > " + this.origin.ToString() + " < DaldaNix Wrapper";
            }
        }

        /// <summary>
        /// Response counterpart of DaldaNixRequestHeader. Header fields, encoding and equality go
        /// through to the original response header.
        /// </summary>
        internal class DaldaNixResponseHeader : ResponseHeader, IOpcServiceResponseDedicatedHeader
        {
            /// <summary>
            /// The response header that receives every header field, encoding call and equality
            /// test of this wrapper.
            /// </summary>
            private readonly ResponseHeader origin;

            public DaldaNixResponseHeader(ResponseHeader origin, params Object[] data)
            {
                this.origin = origin;
                this.Data = data;
            }

            public override ExtensionObject AdditionalHeader
            {
                get { return this.origin.AdditionalHeader; }
                set { this.origin.AdditionalHeader = value; }
            }

            public override ExpandedNodeId BinaryEncodingId
            {
                get { return this.origin.BinaryEncodingId; }
            }

            public OpcContext Context { get; set; }

            public Object[] Data { get; }

            public ResponseHeader Header
            {
                get { return this.origin; }
            }

            public EndPoint LocalEndpoint
            {
                get
                {
                    if (this.Socket is TcpMessageSocket socket)
                    {
                        return socket.InnerSocket?.LocalEndPoint;
                    }
                    return null;
                }
            }

            public EndPoint RemoteEndpoint
            {
                get
                {
                    if (this.Socket is TcpMessageSocket socket)
                    {
                        return socket.InnerSocket?.RemoteEndPoint;
                    }
                    return null;
                }
            }

            public OpcServiceRequest Request { get; set; }

            public override UInt32 RequestHandle
            {
                get { return this.origin.RequestHandle; }
                set { this.origin.RequestHandle = value; }
            }

            /// <summary>
            /// The response object for the owner's events; TryWrap sets a placeholder, which
            /// ProcessCompleted replaces with the built response when there is one.
            /// </summary>
            public OpcServiceResponse Response { get; set; }

            public override DiagnosticInfo ServiceDiagnostics
            {
                get { return this.origin.ServiceDiagnostics; }
                set { this.origin.ServiceDiagnostics = value; }
            }

            public override StatusCode ServiceResult
            {
                get { return this.origin.ServiceResult; }
                set { this.origin.ServiceResult = value; }
            }

            public IMessageSink Sink
            {
                get
                {
                    if (Data != null)
                    {
                        foreach (var item in Data)
                        {
                            if (item is IMessageSink sink)
                                return sink;
                        }
                    }
                    return null;
                }
            }

            public IMessageSocket Socket
            {
                get { return (this.Sink as UaSCUaBinaryChannel)?.Socket; }
            }

            public override StringCollection StringTable
            {
                get { return this.origin.StringTable; }
                set { this.origin.StringTable = value; }
            }

            public override DateTime Timestamp
            {
                get { return this.origin.Timestamp; }
                set { this.origin.Timestamp = value; }
            }

            public override ExpandedNodeId TypeId
            {
                get { return this.origin.TypeId; }
            }

            public override ExpandedNodeId XmlEncodingId
            {
                get { return this.origin.XmlEncodingId; }
            }

            public static Boolean TryUnwrap(IServiceResponse response, out DaldaNixResponseHeader header)
            {
                header = response?.ResponseHeader as DaldaNixResponseHeader;
                return header != null;
            }

            public static Boolean TryUnwrap(IServiceResponse response, out OpcContext context, out OpcServiceResponse serviceResponse)
            {
                context = null;
                serviceResponse = null;

                if (TryUnwrap(response, out var header))
                {
                    context = header.Context;
                    serviceResponse = header.Response;
                }
                return context != null && serviceResponse != null;
            }

            /// <summary>
            /// A new wrapper gets an EmptyServiceResponse placeholder and is installed on the
            /// response; the context rule is the same as for request headers.
            /// </summary>
            public static Boolean TryWrap(OpcContext context, IServiceResponse response, Object[] data, out DaldaNixResponseHeader header)
            {
                var origin = response.ResponseHeader;
                header = response as DaldaNixResponseHeader;

                // update stack header at once
                if (header == null && origin != null)
                {
                    header = new DaldaNixResponseHeader(origin, data);
                    response.ResponseHeader = header;
                    // create request at once
                    header.Response = new OpcServiceResponse.EmptyServiceResponse(response);
                }

                if (header != null)
                {
                    var currentContext = header.Context;
                    // no overwrite for derived classes
                    if (currentContext == null)
                    {
                        header.Context = context;
                    }
                    // overwrite generic service request context defined by OPC application
                    else if (!currentContext.GetType().IsSubclassOf(context.GetType()))
                    {
                        header.Context = context;
                    }
                }

                return header != null;
            }

            public override void Decode(IDecoder decoder)
            {
                this.origin.Decode(decoder);
            }

            public override void Encode(IEncoder encoder)
            {
                this.origin.Encode(encoder);
            }

            public override Boolean Equals(Object obj)
            {
                return this.origin.Equals(obj);
            }

            public override Int32 GetHashCode()
            {
                return this.origin.GetHashCode();
            }

            public override Boolean IsEqual(IEncodeable encodeable)
            {
                return this.origin.IsEqual(encodeable);
            }

            public override String ToString()
            {
                return "DaldaNix Wrapper > " + this.origin.ToString() + " < DaldaNix Wrapper";
            }
        }

        /// <summary>
        /// Session identity that carries the authenticated principal, so TryAuthenticate can find
        /// it for each request. Granted roles are copied from the principal's identity when it
        /// contains a stack IUserIdentity; otherwise none are added here.
        /// </summary>
        private class DaldaNixUserIdentity : UserIdentity
        {
            public DaldaNixUserIdentity(UserIdentityToken token, OpcPrincipal principal)
                : base(token)
            {
                this.Principal = principal;
                var content = (this.Principal.Identity as IOpcContainer<IUserIdentity>)?.Content;
                if (content != null)
                {
                    this.GrantedRoleIds.AddRange(content.GrantedRoleIds);
                }
            }

            public OpcPrincipal Principal { get; }
        }
    }
}

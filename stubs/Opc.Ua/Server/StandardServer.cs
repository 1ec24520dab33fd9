// Stand-in of the OPC UA stack, written from this project's callers.
// The services of a server, each checked against the session of the request and handed to the
// session, subscription or master node manager.
using System;
using System.Collections.Generic;

namespace Opc.Ua.Server
{
    /// <summary>A server with the standard address space and all services.</summary>
    public partial class StandardServer : SessionServerBase
    {
        private readonly object startLock = new object();
        private ServerInternalData serverInternal;
        private SessionManager sessionManager;
        private SubscriptionManager subscriptionManager;

        public StandardServer()
        {
        }

        #region Properties
        /// <summary>The shared data of the running server (throws when it is not running).</summary>
        protected IServerInternal ServerInternal
        {
            get {
                var data = serverInternal;
                if (data == null) {
                    throw new ServiceResultException(StatusCodes.BadServerHalted);
                }
                return data;
            }
        }

        /// <summary>The shared data, or null when the server is not running.</summary>
        protected IServerInternal ServerInternalOrNull
        {
            get { return serverInternal; }
        }

        /// <summary>The shared data of the running server.</summary>
        public IServerInternal CurrentInstance
        {
            get { return ServerInternal; }
        }
        #endregion

        #region Start/Stop
        internal virtual ServerInternalData CreateInternalData(ApplicationConfiguration configuration)
        {
            return new ServerInternalData(ServerProperties, configuration, MessageContext, CertificateValidator, InstanceCertificate);
        }

        internal virtual EndpointConfiguration CreateEndpointConfiguration(ApplicationConfiguration configuration)
        {
            return EndpointConfiguration.Create(configuration);
        }

        /// <summary>Makes the managers, builds the address space and starts the sessions.</summary>
        protected override void StartApplication(ApplicationConfiguration configuration)
        {
            base.StartApplication(configuration);

            lock (startLock) {
                serverInternal = CreateInternalData(configuration);
                CreateEndpointConfiguration(configuration);

                serverInternal.SetEventManager(CreateEventManager(serverInternal, configuration));
                serverInternal.SetResourceManager(CreateResourceManager(serverInternal, configuration));
                serverInternal.SetRequestManager(CreateRequestManager(serverInternal, configuration));
                serverInternal.SetAggregateManager(CreateAggregateManager(serverInternal, configuration));

                var masterNodeManager = CreateMasterNodeManager(serverInternal, configuration);
                serverInternal.SetNodeManager(masterNodeManager);
                masterNodeManager.Startup();
                serverInternal.ServerObject = (masterNodeManager.CoreNodeManager as StandardNodeManager)?.ServerObject ?? serverInternal.ServerObject;

                sessionManager = CreateSessionManager(serverInternal, configuration);
                subscriptionManager = CreateSubscriptionManager(serverInternal, configuration);
                serverInternal.SetSessionManager(sessionManager, subscriptionManager);
                sessionManager.Startup();
                subscriptionManager.Startup();

                SetServerState(ServerState.Running);
            }

            OnNodeManagerStarted(serverInternal);
        }

        protected override void OnServerStarted()
        {
            base.OnServerStarted();
            OnServerStarted(ServerInternal);
            StartRegistration();
        }

        public override void Stop()
        {
            StopRegistration();
            base.Stop();
            lock (startLock) {
                var data = serverInternal;
                if (data == null) {
                    return;
                }
                data.CurrentState = ServerState.Shutdown;
                subscriptionManager?.Shutdown();
                sessionManager?.Shutdown();
                data.NodeManager?.Shutdown();
                serverInternal = null;
                data.Dispose();
            }
        }

        protected virtual MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new MasterNodeManager(server, configuration, null);
        }

        protected virtual EventManager CreateEventManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new EventManager(server, 10000);
        }

        protected virtual ResourceManager CreateResourceManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            var resourceManager = new ResourceManager(server, configuration);
            resourceManager.LoadDefaultText();
            return resourceManager;
        }

        protected virtual RequestManager CreateRequestManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new RequestManager(server);
        }

        protected virtual AggregateManager CreateAggregateManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new AggregateManager(server);
        }

        protected virtual SessionManager CreateSessionManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new SessionManager(server, configuration);
        }

        protected virtual SubscriptionManager CreateSubscriptionManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            return new SubscriptionManager(server, configuration);
        }

        protected virtual void OnNodeManagerStarted(IServerInternal server)
        {
        }

        protected virtual void OnServerStarted(IServerInternal server)
        {
        }

        /// <summary>Sets the state the Server object reports.</summary>
        protected void SetServerState(ServerState state)
        {
            var data = serverInternal;
            if (data != null) {
                data.CurrentState = state;
            }
        }
        #endregion

        #region Request handling
        /// <summary>Checks the header and the session and makes the operation context.</summary>
        protected virtual OperationContext ValidateRequest(RequestHeader requestHeader, RequestType requestType)
        {
            ValidateRequest(requestHeader);
            var data = ServerInternal;
            if (!data.IsRunning) {
                throw new ServiceResultException(StatusCodes.BadServerHalted);
            }
            if (data.CurrentState == ServerState.Suspended && requestType != RequestType.CloseSession) {
                throw new ServiceResultException(StatusCodes.BadServerHalted);
            }
            var context = data.SessionManager.ValidateRequest(requestHeader, requestType);
            data.RequestManager.RequestReceived(context);
            return context;
        }

        /// <summary>Called when a request is done.</summary>
        protected virtual void OnRequestComplete(OperationContext context)
        {
            if (context != null) {
                serverInternal?.RequestManager?.RequestCompleted(context);
            }
        }

        /// <summary>Whether the status code is one of the security errors.</summary>
        protected static bool IsSecurityError(StatusCode error)
        {
            var code = error.Code & 0xFFFF0000;
            return code == StatusCodes.BadUserAccessDenied
                || code == StatusCodes.BadSecurityChecksFailed
                || code == StatusCodes.BadIdentityTokenInvalid
                || code == StatusCodes.BadIdentityTokenRejected
                || code == StatusCodes.BadCertificateInvalid
                || code == StatusCodes.BadSecureChannelIdInvalid
                || code == StatusCodes.BadNoValidCertificates
                || code == StatusCodes.BadSessionIdInvalid;
        }

        /// <summary>Translates the error into the locales of the request.</summary>
        protected virtual ServiceResultException TranslateException(OperationContext context, ServiceResultException e)
        {
            if (e == null) {
                return null;
            }
            var translated = TranslateResult(context, e.Result);
            return ReferenceEquals(translated, e.Result) ? e : new ServiceResultException(translated);
        }

        protected virtual ServiceResultException TranslateException(OperationContext context, ServiceResult result)
        {
            return new ServiceResultException(TranslateResult(context, result));
        }

        private ServiceResult TranslateResult(OperationContext context, ServiceResult result)
        {
            var resourceManager = serverInternal?.ResourceManager;
            if (context == null || resourceManager == null || result == null) {
                return result;
            }
            return resourceManager.Translate(context.PreferredLocales, result);
        }

        /// <summary>
        /// Validates the request, runs the node manager's part of the service and completes the response
        /// header; a refusal is counted and translated.
        /// </summary>
        private ResponseHeader Serve(RequestHeader requestHeader, RequestType requestType, Action<OperationContext> service)
        {
            var context = ValidateRequest(requestHeader, requestType);
            try {
                service(context);
                return Complete(requestHeader, context);
            }
            catch (ServiceResultException e) {
                Rejected(e);
                throw TranslateException(context, e);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        private ResponseHeader Complete(RequestHeader requestHeader, OperationContext context)
        {
            return CreateResponse(requestHeader, context.StringTable);
        }

        private void Rejected(ServiceResultException e)
        {
            var data = serverInternal;
            if (data == null) {
                return;
            }
            lock (data.DiagnosticsWriteLock) {
                data.ServerDiagnostics.RejectedRequestsCount++;
                if (IsSecurityError(e.StatusCode)) {
                    data.ServerDiagnostics.SecurityRejectedRequestsCount++;
                }
            }
        }
        #endregion

        #region Discovery
        /// <summary>
        /// In this stub, endpointUrl, localeIds and serverUris are ignored, and the server
        /// describes itself whenever it has an endpoint. The OPC UA stack leaves the server out
        /// when serverUris is non-empty and does not hold its application URI.
        /// </summary>
        public override ResponseHeader FindServers(RequestHeader requestHeader, string endpointUrl, StringCollection localeIds, StringCollection serverUris, out ApplicationDescriptionCollection servers)
        {
            ValidateRequest(requestHeader);
            servers = new ApplicationDescriptionCollection();
            var endpoints = GetEndpoints();
            if (endpoints.Count > 0) {
                var server = endpoints[0].Server;
                server.DiscoveryUrls = new StringCollection(EndpointUrls);
                servers.Add(server);
            }
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        /// <summary>
        /// In this stub, endpointUrl and profileUris are ignored, so every endpoint comes back. The
        /// OPC UA stack returns only the endpoints whose transport profile is in profileUris when
        /// that list is non-empty.
        /// </summary>
        public override ResponseHeader GetEndpoints(RequestHeader requestHeader, string endpointUrl, StringCollection localeIds, StringCollection profileUris, out EndpointDescriptionCollection endpoints)
        {
            ValidateRequest(requestHeader);
            endpoints = GetEndpoints();
            return CreateResponse(requestHeader, StatusCodes.Good);
        }
        #endregion

        #region Session services
        public override ResponseHeader CreateSession(RequestHeader requestHeader, ApplicationDescription clientDescription, string serverUri, string endpointUrl, string sessionName, byte[] clientNonce, byte[] clientCertificate, double requestedSessionTimeout, uint maxResponseMessageSize, out NodeId sessionId, out NodeId authenticationToken, out double revisedSessionTimeout, out byte[] serverNonce, out byte[] serverCertificate, out EndpointDescriptionCollection serverEndpoints, out SignedSoftwareCertificateCollection serverSoftwareCertificates, out SignatureData serverSignature, out uint maxRequestMessageSize)
        {
            ValidateRequest(requestHeader);
            var data = ServerInternal;
            var context = data.SessionManager.CreateContext(requestHeader, RequestType.CreateSession, null, null);

            System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = null;
            if (clientCertificate != null && clientCertificate.Length > 0) {
                try {
                    // This stub only parses the client certificate. On a secured channel, the OPC
                    // UA stack also runs it through the certificate validator before the session
                    // is made, and a rejected certificate fails the request.
                    certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(clientCertificate);
                }
                catch (Exception) {
                    throw new ServiceResultException(StatusCodes.BadCertificateInvalid);
                }
            }

            sessionManager.CreateSession(context, InstanceCertificate, sessionName, clientNonce, clientDescription, endpointUrl, certificate, requestedSessionTimeout, maxResponseMessageSize, out sessionId, out authenticationToken, out serverNonce, out revisedSessionTimeout);

            serverCertificate = InstanceCertificate?.RawData;
            serverEndpoints = GetEndpoints();
            serverSoftwareCertificates = new SignedSoftwareCertificateCollection();
            // This stub returns an empty signature. When the security policy is not None, the OPC
            // UA stack signs the client certificate and client nonce with the server's instance
            // certificate so the client can check the server.
            serverSignature = new SignatureData();
            // This stub returns a fixed 4 * 1024 * 1024 = 4194304 bytes. The OPC UA stack reports
            // the maximum message size of its message context, so a configured limit does not show
            // here.
            maxRequestMessageSize = 4 * 1024 * 1024;
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        public override ResponseHeader ActivateSession(RequestHeader requestHeader, SignatureData clientSignature, SignedSoftwareCertificateCollection clientSoftwareCertificates, StringCollection localeIds, ExtensionObject userIdentityToken, SignatureData userTokenSignature, out byte[] serverNonce, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // The context of the activation is the one the request was validated with (the session
            // manager finds the session, BadSessionIdInvalid when there is none).
            var context = ValidateRequest(requestHeader, RequestType.ActivateSession);
            try {
                sessionManager.ActivateSession(context, requestHeader.AuthenticationToken, clientSignature, clientSoftwareCertificates, userIdentityToken, userTokenSignature, localeIds, out serverNonce);
                results = new StatusCodeCollection();
                diagnosticInfos = new DiagnosticInfoCollection();
                return CreateResponse(requestHeader, context.StringTable);
            }
            catch (ServiceResultException e) {
                Rejected(e);
                throw TranslateException(context, e);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader CloseSession(RequestHeader requestHeader, bool deleteSubscriptions)
        {
            var context = ValidateRequest(requestHeader, RequestType.CloseSession);
            try {
                subscriptionManager.SessionClosing(context.Session, deleteSubscriptions);
                sessionManager.CloseSession(context.Session.Id);
                return CreateResponse(requestHeader, context.StringTable);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader Cancel(RequestHeader requestHeader, uint requestHandle, out uint cancelCount)
        {
            var context = ValidateRequest(requestHeader, RequestType.Cancel);
            try {
                ServerInternal.RequestManager.CancelRequests(requestHandle, out cancelCount);
                return CreateResponse(requestHeader, context.StringTable);
            }
            finally {
                OnRequestComplete(context);
            }
        }
        #endregion

        #region Node management services
        public override ResponseHeader AddNodes(RequestHeader requestHeader, AddNodesItemCollection nodesToAdd, out AddNodesResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.AddNodes);
            try {
                results = new AddNodesResultCollection();
                diagnosticInfos = new DiagnosticInfoCollection();
                foreach (var item in nodesToAdd) {
                    var result = new AddNodesResult();
                    result.StatusCode = StatusCodes.BadNotSupported;
                    results.Add(result);
                }
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader AddReferences(RequestHeader requestHeader, AddReferencesItemCollection referencesToAdd, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.AddReferences);
            try {
                results = new StatusCodeCollection();
                diagnosticInfos = new DiagnosticInfoCollection();
                foreach (var item in referencesToAdd) {
                    results.Add(StatusCodes.BadNotSupported);
                }
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader DeleteNodes(RequestHeader requestHeader, DeleteNodesItemCollection nodesToDelete, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.DeleteNodes);
            try {
                results = new StatusCodeCollection();
                diagnosticInfos = new DiagnosticInfoCollection();
                foreach (var item in nodesToDelete) {
                    results.Add(StatusCodes.BadNotSupported);
                }
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader DeleteReferences(RequestHeader requestHeader, DeleteReferencesItemCollection referencesToDelete, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.DeleteReferences);
            try {
                results = new StatusCodeCollection();
                diagnosticInfos = new DiagnosticInfoCollection();
                foreach (var item in referencesToDelete) {
                    results.Add(StatusCodes.BadNotSupported);
                }
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }
        #endregion

        #region View services
        public override ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            BrowseResultCollection found = null;
            DiagnosticInfoCollection diagnostics = null;
            var header = Serve(requestHeader, RequestType.Browse, context => ServerInternal.NodeManager.Browse(context, view, requestedMaxReferencesPerNode, nodesToBrowse, out found, out diagnostics));
            results = found;
            diagnosticInfos = diagnostics;
            return header;
        }

        public override ResponseHeader BrowseNext(RequestHeader requestHeader, bool releaseContinuationPoints, ByteStringCollection continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            BrowseResultCollection found = null;
            DiagnosticInfoCollection diagnostics = null;
            var header = Serve(requestHeader, RequestType.BrowseNext, context => ServerInternal.NodeManager.BrowseNext(context, releaseContinuationPoints, continuationPoints, out found, out diagnostics));
            results = found;
            diagnosticInfos = diagnostics;
            return header;
        }

        public override ResponseHeader TranslateBrowsePathsToNodeIds(RequestHeader requestHeader, BrowsePathCollection browsePaths, out BrowsePathResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            BrowsePathResultCollection found = null;
            DiagnosticInfoCollection diagnostics = null;
            var header = Serve(requestHeader, RequestType.TranslateBrowsePathsToNodeIds, context => ServerInternal.NodeManager.TranslateBrowsePathsToNodeIds(context, browsePaths, out found, out diagnostics));
            results = found;
            diagnosticInfos = diagnostics;
            return header;
        }

        public override ResponseHeader RegisterNodes(RequestHeader requestHeader, NodeIdCollection nodesToRegister, out NodeIdCollection registeredNodeIds)
        {
            var context = ValidateRequest(requestHeader, RequestType.RegisterNodes);
            try {
                if (nodesToRegister == null || nodesToRegister.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }
                ServerInternal.NodeManager.RegisterNodes(context, nodesToRegister, out registeredNodeIds);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader UnregisterNodes(RequestHeader requestHeader, NodeIdCollection nodesToUnregister)
        {
            var context = ValidateRequest(requestHeader, RequestType.UnregisterNodes);
            try {
                if (nodesToUnregister == null || nodesToUnregister.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }
                ServerInternal.NodeManager.UnregisterNodes(context, nodesToUnregister);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }
        #endregion

        #region Attribute and method services
        public override ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            DataValueCollection found = null;
            DiagnosticInfoCollection diagnostics = null;
            var header = Serve(requestHeader, RequestType.Read, context => ServerInternal.NodeManager.Read(context, maxAge, timestampsToReturn, nodesToRead, out found, out diagnostics));
            results = found;
            diagnosticInfos = diagnostics;
            return header;
        }

        public override ResponseHeader HistoryRead(RequestHeader requestHeader, ExtensionObject historyReadDetails, TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, HistoryReadValueIdCollection nodesToRead, out HistoryReadResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            HistoryReadResultCollection found = null;
            DiagnosticInfoCollection diagnostics = null;
            var header = Serve(requestHeader, RequestType.HistoryRead, context => ServerInternal.NodeManager.HistoryRead(context, historyReadDetails, timestampsToReturn, releaseContinuationPoints, nodesToRead, out found, out diagnostics));
            results = found;
            diagnosticInfos = diagnostics;
            return header;
        }

        public override ResponseHeader Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection found = null;
            DiagnosticInfoCollection diagnostics = null;
            var header = Serve(requestHeader, RequestType.Write, context => ServerInternal.NodeManager.Write(context, nodesToWrite, out found, out diagnostics));
            results = found;
            diagnosticInfos = diagnostics;
            return header;
        }

        public override ResponseHeader HistoryUpdate(RequestHeader requestHeader, ExtensionObjectCollection historyUpdateDetails, out HistoryUpdateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            HistoryUpdateResultCollection found = null;
            DiagnosticInfoCollection diagnostics = null;
            var header = Serve(requestHeader, RequestType.HistoryUpdate, context => ServerInternal.NodeManager.HistoryUpdate(context, historyUpdateDetails, out found, out diagnostics));
            results = found;
            diagnosticInfos = diagnostics;
            return header;
        }

        public override ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            CallMethodResultCollection found = null;
            DiagnosticInfoCollection diagnostics = null;
            var header = Serve(requestHeader, RequestType.Call, context => ServerInternal.NodeManager.Call(context, methodsToCall, out found, out diagnostics));
            results = found;
            diagnosticInfos = diagnostics;
            return header;
        }
        #endregion

        #region Monitored item services
        public override ResponseHeader CreateMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequestCollection itemsToCreate, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.CreateMonitoredItems);
            try {
                if (itemsToCreate == null || itemsToCreate.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }
                subscriptionManager.CreateMonitoredItems(context, subscriptionId, timestampsToReturn, itemsToCreate, out results, out diagnosticInfos);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader ModifyMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemModifyRequestCollection itemsToModify, out MonitoredItemModifyResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.ModifyMonitoredItems);
            try {
                if (itemsToModify == null || itemsToModify.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }
                subscriptionManager.ModifyMonitoredItems(context, subscriptionId, timestampsToReturn, itemsToModify, out results, out diagnosticInfos);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader SetMonitoringMode(RequestHeader requestHeader, uint subscriptionId, MonitoringMode monitoringMode, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.SetMonitoringMode);
            try {
                if (monitoredItemIds == null || monitoredItemIds.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }
                subscriptionManager.SetMonitoringMode(context, subscriptionId, monitoringMode, monitoredItemIds, out results, out diagnosticInfos);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader DeleteMonitoredItems(RequestHeader requestHeader, uint subscriptionId, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.DeleteMonitoredItems);
            try {
                if (monitoredItemIds == null || monitoredItemIds.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }
                subscriptionManager.DeleteMonitoredItems(context, subscriptionId, monitoredItemIds, out results, out diagnosticInfos);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }
        #endregion

        #region Subscription services
        public override ResponseHeader CreateSubscription(RequestHeader requestHeader, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, bool publishingEnabled, byte priority, out uint subscriptionId, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            var context = ValidateRequest(requestHeader, RequestType.CreateSubscription);
            try {
                subscriptionManager.CreateSubscription(context, requestedPublishingInterval, requestedLifetimeCount, requestedMaxKeepAliveCount, maxNotificationsPerPublish, publishingEnabled, priority, out subscriptionId, out revisedPublishingInterval, out revisedLifetimeCount, out revisedMaxKeepAliveCount);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader ModifySubscription(RequestHeader requestHeader, uint subscriptionId, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, byte priority, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            var context = ValidateRequest(requestHeader, RequestType.ModifySubscription);
            try {
                subscriptionManager.ModifySubscription(context, subscriptionId, requestedPublishingInterval, requestedLifetimeCount, requestedMaxKeepAliveCount, maxNotificationsPerPublish, priority, out revisedPublishingInterval, out revisedLifetimeCount, out revisedMaxKeepAliveCount);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader SetPublishingMode(RequestHeader requestHeader, bool publishingEnabled, UInt32Collection subscriptionIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.SetPublishingMode);
            try {
                if (subscriptionIds == null || subscriptionIds.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }
                subscriptionManager.SetPublishingMode(context, publishingEnabled, subscriptionIds, out results, out diagnosticInfos);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader Publish(RequestHeader requestHeader, SubscriptionAcknowledgementCollection subscriptionAcknowledgements, out uint subscriptionId, out UInt32Collection availableSequenceNumbers, out bool moreNotifications, out NotificationMessage notificationMessage, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.Publish);
            try {
                notificationMessage = subscriptionManager.Publish(context, subscriptionAcknowledgements, out subscriptionId, out availableSequenceNumbers, out moreNotifications, out results, out diagnosticInfos);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader Republish(RequestHeader requestHeader, uint subscriptionId, uint retransmitSequenceNumber, out NotificationMessage notificationMessage)
        {
            var context = ValidateRequest(requestHeader, RequestType.Republish);
            try {
                notificationMessage = subscriptionManager.Republish(context, subscriptionId, retransmitSequenceNumber);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }

        public override ResponseHeader DeleteSubscriptions(RequestHeader requestHeader, UInt32Collection subscriptionIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            var context = ValidateRequest(requestHeader, RequestType.DeleteSubscriptions);
            try {
                if (subscriptionIds == null || subscriptionIds.Count == 0) {
                    throw new ServiceResultException(StatusCodes.BadNothingToDo);
                }
                subscriptionManager.DeleteSubscriptions(context, subscriptionIds, out results, out diagnosticInfos);
                return Complete(requestHeader, context);
            }
            finally {
                OnRequestComplete(context);
            }
        }
        #endregion
    }
}

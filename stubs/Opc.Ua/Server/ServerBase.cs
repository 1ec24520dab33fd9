// Stand-in of the OPC UA stack, written from this project's callers.
// There is no wire protocol: Start registers each endpoint URL in InProcessServers, and a client
// session opened on that URL calls the service methods of SessionServerBase directly.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua
{
    /// <summary>A server application.</summary>
    public partial interface IServerBase
    {
        ServiceMessageContext MessageContext { get; }
        void ScheduleIncomingRequest(IEndpointIncomingRequest request);
    }

    /// <summary>The session services of a server.</summary>
    public partial interface ISessionServer
    {
    }

    /// <summary>The base of a server: configuration, certificate, message context and endpoints.</summary>
    public partial class ServerBase : IServerBase, IDisposable
    {
        private ServiceMessageContext messageContext;
        private EndpointDescriptionCollection endpoints;
        private List<string> endpointUrls;

        public ServerBase()
        {
            messageContext = new ServiceMessageContext();
            endpoints = new EndpointDescriptionCollection();
            endpointUrls = new List<string>();
        }

        #region Properties
        public ServiceMessageContext MessageContext
        {
            get { return messageContext; }
            protected set { messageContext = value; }
        }

        public X509Certificate2 InstanceCertificate { get; protected set; }

        public CertificateValidator CertificateValidator { get; protected set; }

        public ApplicationConfiguration Configuration { get; private set; }

        public ServerProperties ServerProperties { get; private set; }

        /// <summary>The URLs this server is registered under.</summary>
        public IList<string> EndpointUrls
        {
            get { return endpointUrls; }
        }

        /// <summary>Runs each queued action (set by the owner); null runs it on the calling thread.</summary>
        public Action<Action> Scheduler { get; set; }
        #endregion

        #region Start/Stop
        /// <summary>Starts the server with the configuration and registers its endpoint URLs.</summary>
        public void Start(ApplicationConfiguration configuration)
        {
            if (configuration == null) {
                throw new ArgumentNullException(nameof(configuration));
            }

            Configuration = configuration;
            CertificateValidator = configuration.CertificateValidator ?? new CertificateValidator();
            InstanceCertificate = configuration.SecurityConfiguration?.ApplicationCertificate?.Certificate;
            ServerProperties = LoadServerProperties();

            OnServerStarting(configuration);

            endpointUrls.Clear();
            endpoints.Clear();
            // A discovery server listens on the addresses of its discovery section.
            var baseAddresses = configuration.ApplicationType == ApplicationType.DiscoveryServer
                ? configuration.DiscoveryServerConfiguration?.BaseAddresses
                : configuration.ServerConfiguration?.BaseAddresses ?? configuration.DiscoveryServerConfiguration?.BaseAddresses;
            if (baseAddresses != null) {
                foreach (var address in baseAddresses) {
                    endpointUrls.Add(address);
                    // Each base address gets exactly one description, and no security mode or
                    // security policy is set on it. The stack builds one description for each pair
                    // of base address and configured security policy, so callers here see only one
                    // endpoint per URL.
                    var endpoint = new EndpointDescription(address) {
                        ServerCertificate = InstanceCertificate?.RawData,
                        Server = new ApplicationDescription() {
                            ApplicationUri = configuration.ApplicationUri,
                            ProductUri = configuration.ProductUri,
                            ApplicationName = new LocalizedText(configuration.ApplicationName),
                            ApplicationType = configuration.ApplicationType
                        }
                    };
                    var policies = configuration.ServerConfiguration?.UserTokenPolicies;
                    if (policies != null) {
                        endpoint.UserIdentityTokens.AddRange(policies);
                    }
                    endpoints.Add(endpoint);
                }
            }

            // Like a bound port, a URL that a running server holds can't be taken.
            foreach (var url in endpointUrls) {
                var running = InProcessServers.Find(url);
                if (running != null && !ReferenceEquals(running, this)) {
                    throw ServiceResultException.Create(StatusCodes.BadNoCommunication, "The endpoint URL {0} is in use by a running server.", url);
                }
            }

            StartApplication(configuration);

            var sessionServer = this as SessionServerBase;
            if (sessionServer != null) {
                foreach (var url in endpointUrls) {
                    InProcessServers.Register(url, sessionServer);
                }
            }

            OnServerStarted();
        }

        /// <summary>Stops the server and removes its endpoint URLs from the registry.</summary>
        public virtual void Stop()
        {
            var sessionServer = this as SessionServerBase;
            if (sessionServer != null) {
                InProcessServers.Unregister(sessionServer);
            }
            OnServerStopping();
        }

        /// <summary>Returns the endpoints the server listens on.</summary>
        public virtual EndpointDescriptionCollection GetEndpoints()
        {
            return new EndpointDescriptionCollection(endpoints);
        }
        #endregion

        #region Overridables
        protected virtual ServerProperties LoadServerProperties()
        {
            return new ServerProperties();
        }

        protected virtual void OnServerStarting(ApplicationConfiguration configuration)
        {
        }

        protected virtual void StartApplication(ApplicationConfiguration configuration)
        {
        }

        protected virtual void OnServerStarted()
        {
        }

        protected virtual void OnServerStopping()
        {
        }

        protected virtual void OnCertificateUpdate(object sender, CertificateUpdateEventArgs e)
        {
            // Only this property is replaced. The endpoint descriptions built in Start keep the
            // old certificate bytes. The stack also passes the new certificate on to its transport
            // listeners and endpoints.
            InstanceCertificate = e.SecurityConfiguration?.ApplicationCertificate?.Certificate;
        }

        /// <summary>Checks the request header.</summary>
        protected virtual void ValidateRequest(RequestHeader requestHeader)
        {
            if (requestHeader == null) {
                throw new ServiceResultException(StatusCodes.BadRequestHeaderInvalid);
            }
        }

        /// <summary>Handles a request an endpoint received.</summary>
        protected virtual void ProcessRequest(IEndpointIncomingRequest request)
        {
            request.CallSynchronously();
        }

        public virtual void ScheduleIncomingRequest(IEndpointIncomingRequest request)
        {
            var scheduler = Scheduler;
            if (scheduler != null) {
                scheduler(() => ProcessRequest(request));
            }
            else {
                // The stack puts each incoming request on a queue served by worker threads. Here,
                // with no Scheduler, the service method has finished before
                // ScheduleIncomingRequest returns.
                ProcessRequest(request);
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Disposing only removes the registry entry and does not call OnServerStopping. The
            // stack's Dispose also closes its transport listeners and request queue, which this
            // stub does not have.
            if (disposing) {
                var sessionServer = this as SessionServerBase;
                if (sessionServer != null) {
                    InProcessServers.Unregister(sessionServer);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The services of the OPC UA specification, one virtual method each, parameters in the specification's
    /// order. The base methods reject the call; StandardServer implements them.
    /// </summary>
    public partial class SessionServerBase : ServerBase, ISessionServer
    {
        #region Helpers
        /// <summary>Builds a good response header for the request.</summary>
        protected virtual ResponseHeader CreateResponse(RequestHeader requestHeader, uint statusCode)
        {
            if (StatusCode.IsBad(statusCode)) {
                throw new ServiceResultException(statusCode);
            }
            var responseHeader = new ResponseHeader();
            responseHeader.Timestamp = DateTime.UtcNow;
            responseHeader.RequestHandle = requestHeader != null ? requestHeader.RequestHandle : 0;
            responseHeader.ServiceResult = statusCode;
            return responseHeader;
        }

        /// <summary>Builds a response header carrying the strings of the diagnostics.</summary>
        protected virtual ResponseHeader CreateResponse(RequestHeader requestHeader, StringTable stringTable)
        {
            var responseHeader = CreateResponse(requestHeader, StatusCodes.Good);
            if (stringTable != null && stringTable.Count > 0) {
                responseHeader.StringTable = new StringCollection(stringTable.ToArray());
            }
            return responseHeader;
        }

        /// <summary>Builds a response header reporting the exception.</summary>
        protected virtual ResponseHeader CreateResponse(RequestHeader requestHeader, Exception exception)
        {
            var result = new ServiceResult(exception);
            var responseHeader = new ResponseHeader();
            responseHeader.Timestamp = DateTime.UtcNow;
            responseHeader.RequestHandle = requestHeader != null ? requestHeader.RequestHandle : 0;
            // Only the status code from the exception is kept. The stack also fills the header's
            // service diagnostics and string table when the request header asks for them.
            responseHeader.ServiceResult = result.StatusCode;
            return responseHeader;
        }

        private static ServiceResultException Unsupported()
        {
            // The stack's base service methods call ValidateRequest before reporting
            // BadServiceUnsupported. These methods skip that check, so a null request header also
            // gets BadServiceUnsupported here, not BadRequestHeaderInvalid.
            return new ServiceResultException(StatusCodes.BadServiceUnsupported);
        }
        #endregion

        #region Discovery
        public virtual ResponseHeader FindServers(RequestHeader requestHeader, string endpointUrl, StringCollection localeIds, StringCollection serverUris, out ApplicationDescriptionCollection servers)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader GetEndpoints(RequestHeader requestHeader, string endpointUrl, StringCollection localeIds, StringCollection profileUris, out EndpointDescriptionCollection endpoints)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader RegisterServer(RequestHeader requestHeader, RegisteredServer server)
        {
            throw Unsupported();
        }
        #endregion

        #region Session services
        public virtual ResponseHeader CreateSession(RequestHeader requestHeader, ApplicationDescription clientDescription, string serverUri, string endpointUrl, string sessionName, byte[] clientNonce, byte[] clientCertificate, double requestedSessionTimeout, uint maxResponseMessageSize, out NodeId sessionId, out NodeId authenticationToken, out double revisedSessionTimeout, out byte[] serverNonce, out byte[] serverCertificate, out EndpointDescriptionCollection serverEndpoints, out SignedSoftwareCertificateCollection serverSoftwareCertificates, out SignatureData serverSignature, out uint maxRequestMessageSize)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader ActivateSession(RequestHeader requestHeader, SignatureData clientSignature, SignedSoftwareCertificateCollection clientSoftwareCertificates, StringCollection localeIds, ExtensionObject userIdentityToken, SignatureData userTokenSignature, out byte[] serverNonce, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader CloseSession(RequestHeader requestHeader, bool deleteSubscriptions)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader Cancel(RequestHeader requestHeader, uint requestHandle, out uint cancelCount)
        {
            throw Unsupported();
        }
        #endregion

        #region Node management services
        public virtual ResponseHeader AddNodes(RequestHeader requestHeader, AddNodesItemCollection nodesToAdd, out AddNodesResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader AddReferences(RequestHeader requestHeader, AddReferencesItemCollection referencesToAdd, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader DeleteNodes(RequestHeader requestHeader, DeleteNodesItemCollection nodesToDelete, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader DeleteReferences(RequestHeader requestHeader, DeleteReferencesItemCollection referencesToDelete, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }
        #endregion

        #region View services
        public virtual ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader BrowseNext(RequestHeader requestHeader, bool releaseContinuationPoints, ByteStringCollection continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader TranslateBrowsePathsToNodeIds(RequestHeader requestHeader, BrowsePathCollection browsePaths, out BrowsePathResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader RegisterNodes(RequestHeader requestHeader, NodeIdCollection nodesToRegister, out NodeIdCollection registeredNodeIds)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader UnregisterNodes(RequestHeader requestHeader, NodeIdCollection nodesToUnregister)
        {
            throw Unsupported();
        }
        #endregion

        #region Attribute and method services
        public virtual ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader HistoryRead(RequestHeader requestHeader, ExtensionObject historyReadDetails, TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, HistoryReadValueIdCollection nodesToRead, out HistoryReadResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader HistoryUpdate(RequestHeader requestHeader, ExtensionObjectCollection historyUpdateDetails, out HistoryUpdateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }
        #endregion

        #region Monitored item services
        public virtual ResponseHeader CreateMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequestCollection itemsToCreate, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader ModifyMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemModifyRequestCollection itemsToModify, out MonitoredItemModifyResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader SetMonitoringMode(RequestHeader requestHeader, uint subscriptionId, MonitoringMode monitoringMode, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader DeleteMonitoredItems(RequestHeader requestHeader, uint subscriptionId, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }
        #endregion

        #region Subscription services
        public virtual ResponseHeader CreateSubscription(RequestHeader requestHeader, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, bool publishingEnabled, byte priority, out uint subscriptionId, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader ModifySubscription(RequestHeader requestHeader, uint subscriptionId, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, byte priority, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader SetPublishingMode(RequestHeader requestHeader, bool publishingEnabled, UInt32Collection subscriptionIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader Publish(RequestHeader requestHeader, SubscriptionAcknowledgementCollection subscriptionAcknowledgements, out uint subscriptionId, out UInt32Collection availableSequenceNumbers, out bool moreNotifications, out NotificationMessage notificationMessage, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader Republish(RequestHeader requestHeader, uint subscriptionId, uint retransmitSequenceNumber, out NotificationMessage notificationMessage)
        {
            throw Unsupported();
        }

        public virtual ResponseHeader DeleteSubscriptions(RequestHeader requestHeader, UInt32Collection subscriptionIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            throw Unsupported();
        }
        #endregion
    }
}

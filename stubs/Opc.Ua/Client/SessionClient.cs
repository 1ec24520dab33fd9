// Stand-in of the OPC UA stack, written from this project's callers: the session services of a
// client, one method each with the parameters of the OPC UA specification, called on the server of
// the channel (in process; see SessionChannel).
using System;

namespace Opc.Ua
{
    /// <summary>The session services of a client.</summary>
    public partial class SessionClient : ClientBase
    {
        /// <summary>
        /// Each service hands its arguments to the same-named method of the server object that
        /// Invoke passes to the lambda, then copies that method's out values into the caller's out
        /// parameters once Invoke returns. The real OPC UA client instead encodes a request message
        /// and sends it over the transport channel. In this stub, most services also give Invoke a
        /// filled request object and a function that builds the typed response from the returned
        /// header. The session and subscription services (CreateSession through Cancel, and the
        /// monitored item and subscription calls) give it only the request header.
        /// </summary>
        public SessionClient(ITransportChannel channel) : base(channel)
        {
        }

        /// <summary>The id of the session (null while none is created).</summary>
        public NodeId SessionId { get; protected set; }

        /// <summary>True while a session is open on a channel whose server is still started.</summary>
        public virtual bool Connected
        {
            get
            {
                return SessionId != null && !Disposed && TransportChannel is SessionChannel channel && InProcessServers.FindForClient(channel.EndpointDescription.EndpointUrl) != null;
            }
        }

        public virtual ResponseHeader CreateSession(RequestHeader requestHeader, ApplicationDescription clientDescription, string serverUri, string endpointUrl, string sessionName, byte[] clientNonce, byte[] clientCertificate, double requestedSessionTimeout, uint maxResponseMessageSize, out NodeId sessionId, out NodeId authenticationToken, out double revisedSessionTimeout, out byte[] serverNonce, out byte[] serverCertificate, out EndpointDescriptionCollection serverEndpoints, out SignedSoftwareCertificateCollection serverSoftwareCertificates, out SignatureData serverSignature, out uint maxRequestMessageSize)
        {
            NodeId sessionIdValue = default(NodeId);
            NodeId authenticationTokenValue = default(NodeId);
            double revisedSessionTimeoutValue = default(double);
            byte[] serverNonceValue = default(byte[]);
            byte[] serverCertificateValue = default(byte[]);
            EndpointDescriptionCollection serverEndpointsValue = default(EndpointDescriptionCollection);
            SignedSoftwareCertificateCollection serverSoftwareCertificatesValue = default(SignedSoftwareCertificateCollection);
            SignatureData serverSignatureValue = default(SignatureData);
            uint maxRequestMessageSizeValue = default(uint);
            var response = Invoke(requestHeader, (server, header) => server.CreateSession(header, clientDescription, serverUri, endpointUrl, sessionName, clientNonce, clientCertificate, requestedSessionTimeout, maxResponseMessageSize, out sessionIdValue, out authenticationTokenValue, out revisedSessionTimeoutValue, out serverNonceValue, out serverCertificateValue, out serverEndpointsValue, out serverSoftwareCertificatesValue, out serverSignatureValue, out maxRequestMessageSizeValue));
            sessionId = sessionIdValue;
            authenticationToken = authenticationTokenValue;
            revisedSessionTimeout = revisedSessionTimeoutValue;
            serverNonce = serverNonceValue;
            serverCertificate = serverCertificateValue;
            serverEndpoints = serverEndpointsValue;
            serverSoftwareCertificates = serverSoftwareCertificatesValue;
            serverSignature = serverSignatureValue;
            maxRequestMessageSize = maxRequestMessageSizeValue;
            return response;
        }

        public virtual ResponseHeader ActivateSession(RequestHeader requestHeader, SignatureData clientSignature, SignedSoftwareCertificateCollection clientSoftwareCertificates, StringCollection localeIds, ExtensionObject userIdentityToken, SignatureData userTokenSignature, out byte[] serverNonce, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            byte[] serverNonceValue = default(byte[]);
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(requestHeader, (server, header) => server.ActivateSession(header, clientSignature, clientSoftwareCertificates, localeIds, userIdentityToken, userTokenSignature, out serverNonceValue, out resultsValue, out diagnosticInfosValue));
            serverNonce = serverNonceValue;
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader CloseSession(RequestHeader requestHeader, bool deleteSubscriptions)
        {
            var response = Invoke(requestHeader, (server, header) => server.CloseSession(header, deleteSubscriptions));
            return response;
        }

        public virtual ResponseHeader Cancel(RequestHeader requestHeader, uint requestHandle, out uint cancelCount)
        {
            uint cancelCountValue = default(uint);
            var response = Invoke(requestHeader, (server, header) => server.Cancel(header, requestHandle, out cancelCountValue));
            cancelCount = cancelCountValue;
            return response;
        }

        public virtual ResponseHeader AddNodes(RequestHeader requestHeader, AddNodesItemCollection nodesToAdd, out AddNodesResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            AddNodesResultCollection resultsValue = default(AddNodesResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new AddNodesRequest { RequestHeader = requestHeader, NodesToAdd = nodesToAdd }, (server, header) => server.AddNodes(header, nodesToAdd, out resultsValue, out diagnosticInfosValue), responseHeader => new AddNodesResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader AddReferences(RequestHeader requestHeader, AddReferencesItemCollection referencesToAdd, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new AddReferencesRequest { RequestHeader = requestHeader, ReferencesToAdd = referencesToAdd }, (server, header) => server.AddReferences(header, referencesToAdd, out resultsValue, out diagnosticInfosValue), responseHeader => new AddReferencesResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader DeleteNodes(RequestHeader requestHeader, DeleteNodesItemCollection nodesToDelete, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new DeleteNodesRequest { RequestHeader = requestHeader, NodesToDelete = nodesToDelete }, (server, header) => server.DeleteNodes(header, nodesToDelete, out resultsValue, out diagnosticInfosValue), responseHeader => new DeleteNodesResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader DeleteReferences(RequestHeader requestHeader, DeleteReferencesItemCollection referencesToDelete, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new DeleteReferencesRequest { RequestHeader = requestHeader, ReferencesToDelete = referencesToDelete }, (server, header) => server.DeleteReferences(header, referencesToDelete, out resultsValue, out diagnosticInfosValue), responseHeader => new DeleteReferencesResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader Browse(RequestHeader requestHeader, ViewDescription view, uint requestedMaxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            BrowseResultCollection resultsValue = default(BrowseResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new BrowseRequest { RequestHeader = requestHeader, View = view, RequestedMaxReferencesPerNode = requestedMaxReferencesPerNode, NodesToBrowse = nodesToBrowse }, (server, header) => server.Browse(header, view, requestedMaxReferencesPerNode, nodesToBrowse, out resultsValue, out diagnosticInfosValue), responseHeader => new BrowseResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader BrowseNext(RequestHeader requestHeader, bool releaseContinuationPoints, ByteStringCollection continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            BrowseResultCollection resultsValue = default(BrowseResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new BrowseNextRequest { RequestHeader = requestHeader, ReleaseContinuationPoints = releaseContinuationPoints, ContinuationPoints = continuationPoints }, (server, header) => server.BrowseNext(header, releaseContinuationPoints, continuationPoints, out resultsValue, out diagnosticInfosValue), responseHeader => new BrowseNextResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader TranslateBrowsePathsToNodeIds(RequestHeader requestHeader, BrowsePathCollection browsePaths, out BrowsePathResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            BrowsePathResultCollection resultsValue = default(BrowsePathResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new TranslateBrowsePathsToNodeIdsRequest { RequestHeader = requestHeader, BrowsePaths = browsePaths }, (server, header) => server.TranslateBrowsePathsToNodeIds(header, browsePaths, out resultsValue, out diagnosticInfosValue), responseHeader => new TranslateBrowsePathsToNodeIdsResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader RegisterNodes(RequestHeader requestHeader, NodeIdCollection nodesToRegister, out NodeIdCollection registeredNodeIds)
        {
            NodeIdCollection registeredNodeIdsValue = default(NodeIdCollection);
            var response = Invoke(new RegisterNodesRequest { RequestHeader = requestHeader, NodesToRegister = nodesToRegister }, (server, header) => server.RegisterNodes(header, nodesToRegister, out registeredNodeIdsValue), responseHeader => new RegisterNodesResponse { ResponseHeader = responseHeader, RegisteredNodeIds = registeredNodeIdsValue });
            registeredNodeIds = registeredNodeIdsValue;
            return response;
        }

        public virtual ResponseHeader UnregisterNodes(RequestHeader requestHeader, NodeIdCollection nodesToUnregister)
        {
            var response = Invoke(new UnregisterNodesRequest { RequestHeader = requestHeader, NodesToUnregister = nodesToUnregister }, (server, header) => server.UnregisterNodes(header, nodesToUnregister), responseHeader => new UnregisterNodesResponse { ResponseHeader = responseHeader });
            return response;
        }

        public virtual ResponseHeader Read(RequestHeader requestHeader, double maxAge, TimestampsToReturn timestampsToReturn, ReadValueIdCollection nodesToRead, out DataValueCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            DataValueCollection resultsValue = default(DataValueCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new ReadRequest { RequestHeader = requestHeader, MaxAge = maxAge, TimestampsToReturn = timestampsToReturn, NodesToRead = nodesToRead }, (server, header) => server.Read(header, maxAge, timestampsToReturn, nodesToRead, out resultsValue, out diagnosticInfosValue), responseHeader => new ReadResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader HistoryRead(RequestHeader requestHeader, ExtensionObject historyReadDetails, TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, HistoryReadValueIdCollection nodesToRead, out HistoryReadResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            HistoryReadResultCollection resultsValue = default(HistoryReadResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new HistoryReadRequest { RequestHeader = requestHeader, HistoryReadDetails = historyReadDetails, TimestampsToReturn = timestampsToReturn, ReleaseContinuationPoints = releaseContinuationPoints, NodesToRead = nodesToRead }, (server, header) => server.HistoryRead(header, historyReadDetails, timestampsToReturn, releaseContinuationPoints, nodesToRead, out resultsValue, out diagnosticInfosValue), responseHeader => new HistoryReadResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader Write(RequestHeader requestHeader, WriteValueCollection nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new WriteRequest { RequestHeader = requestHeader, NodesToWrite = nodesToWrite }, (server, header) => server.Write(header, nodesToWrite, out resultsValue, out diagnosticInfosValue), responseHeader => new WriteResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader HistoryUpdate(RequestHeader requestHeader, ExtensionObjectCollection historyUpdateDetails, out HistoryUpdateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            HistoryUpdateResultCollection resultsValue = default(HistoryUpdateResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new HistoryUpdateRequest { RequestHeader = requestHeader, HistoryUpdateDetails = historyUpdateDetails }, (server, header) => server.HistoryUpdate(header, historyUpdateDetails, out resultsValue, out diagnosticInfosValue), responseHeader => new HistoryUpdateResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            CallMethodResultCollection resultsValue = default(CallMethodResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(new CallRequest { RequestHeader = requestHeader, MethodsToCall = methodsToCall }, (server, header) => server.Call(header, methodsToCall, out resultsValue, out diagnosticInfosValue), responseHeader => new CallResponse { ResponseHeader = responseHeader, Results = resultsValue, DiagnosticInfos = diagnosticInfosValue });
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader CreateMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemCreateRequestCollection itemsToCreate, out MonitoredItemCreateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            MonitoredItemCreateResultCollection resultsValue = default(MonitoredItemCreateResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(requestHeader, (server, header) => server.CreateMonitoredItems(header, subscriptionId, timestampsToReturn, itemsToCreate, out resultsValue, out diagnosticInfosValue));
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader ModifyMonitoredItems(RequestHeader requestHeader, uint subscriptionId, TimestampsToReturn timestampsToReturn, MonitoredItemModifyRequestCollection itemsToModify, out MonitoredItemModifyResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            MonitoredItemModifyResultCollection resultsValue = default(MonitoredItemModifyResultCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(requestHeader, (server, header) => server.ModifyMonitoredItems(header, subscriptionId, timestampsToReturn, itemsToModify, out resultsValue, out diagnosticInfosValue));
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader SetMonitoringMode(RequestHeader requestHeader, uint subscriptionId, MonitoringMode monitoringMode, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(requestHeader, (server, header) => server.SetMonitoringMode(header, subscriptionId, monitoringMode, monitoredItemIds, out resultsValue, out diagnosticInfosValue));
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader DeleteMonitoredItems(RequestHeader requestHeader, uint subscriptionId, UInt32Collection monitoredItemIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(requestHeader, (server, header) => server.DeleteMonitoredItems(header, subscriptionId, monitoredItemIds, out resultsValue, out diagnosticInfosValue));
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader CreateSubscription(RequestHeader requestHeader, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, bool publishingEnabled, byte priority, out uint subscriptionId, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            uint subscriptionIdValue = default(uint);
            double revisedPublishingIntervalValue = default(double);
            uint revisedLifetimeCountValue = default(uint);
            uint revisedMaxKeepAliveCountValue = default(uint);
            var response = Invoke(requestHeader, (server, header) => server.CreateSubscription(header, requestedPublishingInterval, requestedLifetimeCount, requestedMaxKeepAliveCount, maxNotificationsPerPublish, publishingEnabled, priority, out subscriptionIdValue, out revisedPublishingIntervalValue, out revisedLifetimeCountValue, out revisedMaxKeepAliveCountValue));
            subscriptionId = subscriptionIdValue;
            revisedPublishingInterval = revisedPublishingIntervalValue;
            revisedLifetimeCount = revisedLifetimeCountValue;
            revisedMaxKeepAliveCount = revisedMaxKeepAliveCountValue;
            return response;
        }

        public virtual ResponseHeader ModifySubscription(RequestHeader requestHeader, uint subscriptionId, double requestedPublishingInterval, uint requestedLifetimeCount, uint requestedMaxKeepAliveCount, uint maxNotificationsPerPublish, byte priority, out double revisedPublishingInterval, out uint revisedLifetimeCount, out uint revisedMaxKeepAliveCount)
        {
            double revisedPublishingIntervalValue = default(double);
            uint revisedLifetimeCountValue = default(uint);
            uint revisedMaxKeepAliveCountValue = default(uint);
            var response = Invoke(requestHeader, (server, header) => server.ModifySubscription(header, subscriptionId, requestedPublishingInterval, requestedLifetimeCount, requestedMaxKeepAliveCount, maxNotificationsPerPublish, priority, out revisedPublishingIntervalValue, out revisedLifetimeCountValue, out revisedMaxKeepAliveCountValue));
            revisedPublishingInterval = revisedPublishingIntervalValue;
            revisedLifetimeCount = revisedLifetimeCountValue;
            revisedMaxKeepAliveCount = revisedMaxKeepAliveCountValue;
            return response;
        }

        public virtual ResponseHeader SetPublishingMode(RequestHeader requestHeader, bool publishingEnabled, UInt32Collection subscriptionIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(requestHeader, (server, header) => server.SetPublishingMode(header, publishingEnabled, subscriptionIds, out resultsValue, out diagnosticInfosValue));
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader Publish(RequestHeader requestHeader, SubscriptionAcknowledgementCollection subscriptionAcknowledgements, out uint subscriptionId, out UInt32Collection availableSequenceNumbers, out bool moreNotifications, out NotificationMessage notificationMessage, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            uint subscriptionIdValue = default(uint);
            UInt32Collection availableSequenceNumbersValue = default(UInt32Collection);
            bool moreNotificationsValue = default(bool);
            NotificationMessage notificationMessageValue = default(NotificationMessage);
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(requestHeader, (server, header) => server.Publish(header, subscriptionAcknowledgements, out subscriptionIdValue, out availableSequenceNumbersValue, out moreNotificationsValue, out notificationMessageValue, out resultsValue, out diagnosticInfosValue));
            subscriptionId = subscriptionIdValue;
            availableSequenceNumbers = availableSequenceNumbersValue;
            moreNotifications = moreNotificationsValue;
            notificationMessage = notificationMessageValue;
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }

        public virtual ResponseHeader Republish(RequestHeader requestHeader, uint subscriptionId, uint retransmitSequenceNumber, out NotificationMessage notificationMessage)
        {
            NotificationMessage notificationMessageValue = default(NotificationMessage);
            var response = Invoke(requestHeader, (server, header) => server.Republish(header, subscriptionId, retransmitSequenceNumber, out notificationMessageValue));
            notificationMessage = notificationMessageValue;
            return response;
        }

        public virtual ResponseHeader DeleteSubscriptions(RequestHeader requestHeader, UInt32Collection subscriptionIds, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            StatusCodeCollection resultsValue = default(StatusCodeCollection);
            DiagnosticInfoCollection diagnosticInfosValue = default(DiagnosticInfoCollection);
            var response = Invoke(requestHeader, (server, header) => server.DeleteSubscriptions(header, subscriptionIds, out resultsValue, out diagnosticInfosValue));
            results = resultsValue;
            diagnosticInfos = diagnosticInfosValue;
            return response;
        }
    }
}

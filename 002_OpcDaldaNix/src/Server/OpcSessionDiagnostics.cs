namespace Opc.DaldaNix.Server {
    using Opc.Ua;

    /// <summary>
    /// Diagnostics information for a single session open in the server.
    /// </summary>
    public class OpcSessionDiagnostics : IOpcContainer<SessionDiagnosticsDataType>, IOpcContainer {
        /// <summary>
        /// Every counter below reads this same instance through a lambda, so counters reflect live
        /// values and never hold a snapshot taken at construction.
        /// </summary>
        private readonly SessionDiagnosticsDataType diagnostics;
        private readonly OpcServiceCounter addNodesCounter;
        private readonly OpcServiceCounter addReferenceCounter;
        private readonly OpcServiceCounter browseCounter;
        private readonly OpcServiceCounter browseNextCounter;
        private readonly OpcServiceCounter callCounter;
        private readonly OpcServiceCounter changeMonitoringModeCounter;
        private readonly OpcServiceCounter changePublishingModeCounter;
        private readonly OpcServiceCounter changeTriggeringCounter;
        private readonly OpcServiceCounter createMonitoredItemCounter;
        private readonly OpcServiceCounter createSubscriptionCounter;
        private readonly OpcServiceCounter deleteMonitoredItemCounter;
        private readonly OpcServiceCounter deleteNodeCounter;
        private readonly OpcServiceCounter deleteReferenceCounter;
        private readonly OpcServiceCounter deleteSubscriptionCounter;
        private readonly OpcServiceCounter historyReadCounter;
        private readonly OpcServiceCounter historyUpdateCounter;
        private readonly OpcServiceCounter modifyMonitoredItemCounter;
        private readonly OpcServiceCounter modifySubscriptionCounter;
        private readonly OpcServiceCounter publishCounter;
        private readonly OpcServiceCounter queryFirstCounter;
        private readonly OpcServiceCounter queryNextCounter;
        private readonly OpcServiceCounter readCounter;
        private readonly OpcServiceCounter registerNodeCounter;
        private readonly OpcServiceCounter republishCounter;
        private readonly OpcServiceCounter totalRequestCounter;
        private readonly OpcServiceCounter transferSubscriptionCounter;
        private readonly OpcServiceCounter translateBrowsePathsToNodeIdCounter;
        private readonly OpcServiceCounter unregisterNodeCounter;
        private readonly OpcServiceCounter writeCounter;

        /// <summary>
        /// Internal because the wrapper is built around the stack's diagnostics record for one
        /// session. A null record is rejected here rather than failing later inside a counter
        /// lambda.
        /// </summary>
        internal OpcSessionDiagnostics(SessionDiagnosticsDataType diagnostics) {
            ArgumentValidator.Ensure(diagnostics, "diagnostics", false);

            this.diagnostics = diagnostics;

            // Each lambda captures the constructor parameter, which is the same object stored in
            // the field. Reading through it means a counter sees later updates the stack makes to
            // this record.
            addNodesCounter = new OpcServiceCounter(() => diagnostics.AddNodesCount);
            addReferenceCounter = new OpcServiceCounter(() => diagnostics.AddReferencesCount);
            browseCounter = new OpcServiceCounter(() => diagnostics.BrowseCount);
            browseNextCounter = new OpcServiceCounter(() => diagnostics.BrowseNextCount);
            callCounter = new OpcServiceCounter(() => diagnostics.CallCount);
            // The public name says "Change" while the stack's counter says "SetMonitoringMode".
            // Keep this pairing when renaming either side.
            changeMonitoringModeCounter = new OpcServiceCounter(() => diagnostics.SetMonitoringModeCount);
            // Maps onto SetPublishingModeCount, not a field named after the public property.
            changePublishingModeCounter = new OpcServiceCounter(() => diagnostics.SetPublishingModeCount);
            // Maps onto SetTriggeringCount, not a field named after the public property.
            changeTriggeringCounter = new OpcServiceCounter(() => diagnostics.SetTriggeringCount);
            createMonitoredItemCounter = new OpcServiceCounter(() => diagnostics.CreateMonitoredItemsCount);
            createSubscriptionCounter = new OpcServiceCounter(() => diagnostics.CreateSubscriptionCount);
            deleteMonitoredItemCounter = new OpcServiceCounter(() => diagnostics.DeleteMonitoredItemsCount);
            deleteNodeCounter = new OpcServiceCounter(() => diagnostics.DeleteNodesCount);
            deleteReferenceCounter = new OpcServiceCounter(() => diagnostics.DeleteReferencesCount);
            deleteSubscriptionCounter = new OpcServiceCounter(() => diagnostics.DeleteSubscriptionsCount);
            historyReadCounter = new OpcServiceCounter(() => diagnostics.HistoryReadCount);
            historyUpdateCounter = new OpcServiceCounter(() => diagnostics.HistoryUpdateCount);
            modifyMonitoredItemCounter = new OpcServiceCounter(() => diagnostics.ModifyMonitoredItemsCount);
            modifySubscriptionCounter = new OpcServiceCounter(() => diagnostics.ModifySubscriptionCount);
            publishCounter = new OpcServiceCounter(() => diagnostics.PublishCount);
            queryFirstCounter = new OpcServiceCounter(() => diagnostics.QueryFirstCount);
            queryNextCounter = new OpcServiceCounter(() => diagnostics.QueryNextCount);
            readCounter = new OpcServiceCounter(() => diagnostics.ReadCount);
            registerNodeCounter = new OpcServiceCounter(() => diagnostics.RegisterNodesCount);
            republishCounter = new OpcServiceCounter(() => diagnostics.RepublishCount);
            // The total is read from the stack's own TotalRequestCount and is not summed from the
            // per-service counters here.
            totalRequestCounter = new OpcServiceCounter(() => diagnostics.TotalRequestCount);
            transferSubscriptionCounter = new OpcServiceCounter(() => diagnostics.TransferSubscriptionsCount);
            translateBrowsePathsToNodeIdCounter = new OpcServiceCounter(() => diagnostics.TranslateBrowsePathsToNodeIdsCount);
            unregisterNodeCounter = new OpcServiceCounter(() => diagnostics.UnregisterNodesCount);
            writeCounter = new OpcServiceCounter(() => diagnostics.WriteCount);
        }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="AddNodesResponse"/> service.
        /// </summary>
        public OpcServiceCounter AddNodesCounter { get { return addNodesCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="AddReferencesResponse"/> service.
        /// </summary>
        public OpcServiceCounter AddReferenceCounter { get { return addReferenceCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="BrowseResponse"/> service.
        /// </summary>
        public OpcServiceCounter BrowseCounter { get { return browseCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="BrowseNextResponse"/> service.
        /// </summary>
        public OpcServiceCounter BrowseNextCounter { get { return browseNextCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="CallResponse"/> service.
        /// </summary>
        public OpcServiceCounter CallCounter { get { return callCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="SetMonitoringModeResponse"/> service.
        /// </summary>
        public OpcServiceCounter ChangeMonitoringModeCounter { get { return changeMonitoringModeCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="SetPublishingModeResponse"/> service.
        /// </summary>
        public OpcServiceCounter ChangePublishingModeCounter { get { return changePublishingModeCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="SetTriggeringResponse"/> service.
        /// </summary>
        public OpcServiceCounter ChangeTriggeringCounter { get { return changeTriggeringCounter; } }

        /// <summary>
        /// Explicit interface implementations hand out the wrapped stack object itself, not a copy.
        /// Callers through the container interface therefore see and can change the live
        /// diagnostics.
        /// </summary>
        SessionDiagnosticsDataType IOpcContainer<SessionDiagnosticsDataType>.Content {
            get { return diagnostics; }
        }

        object IOpcContainer.Content {
            get { return diagnostics; }
        }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="CreateMonitoredItemsResponse"/> service.
        /// </summary>
        public OpcServiceCounter CreateMonitoredItemCounter { get { return createMonitoredItemCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="CreateSubscriptionResponse"/> service.
        /// </summary>
        public OpcServiceCounter CreateSubscriptionCounter { get { return createSubscriptionCounter; } }

        /// <summary>
        /// Gets the number of <see cref="OpcMonitoredItem"/>s.
        /// </summary>
        public long CurrentMonitoredItemsCount { get { return diagnostics.CurrentMonitoredItemsCount; } }

        /// <summary>
        /// Gets the number of outstanding <see cref="PublishResponse"/>s.
        /// </summary>
        public long CurrentPublishRequestsInQueue { get { return diagnostics.CurrentPublishRequestsInQueue; } }

        /// <summary>
        /// Gets the number of <see cref="OpcSubscription"/>s.
        /// </summary>
        public long CurrentSubscriptionsCount { get { return diagnostics.CurrentSubscriptionsCount; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="DeleteMonitoredItemsResponse"/> service.
        /// </summary>
        public OpcServiceCounter DeleteMonitoredItemCounter { get { return deleteMonitoredItemCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="DeleteNodesResponse"/> service.
        /// </summary>
        public OpcServiceCounter DeleteNodeCounter { get { return deleteNodeCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="DeleteReferencesResponse"/> service.
        /// </summary>
        public OpcServiceCounter DeleteReferenceCounter { get { return deleteReferenceCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="DeleteSubscriptionsResponse"/> service.
        /// </summary>
        public OpcServiceCounter DeleteSubscriptionCounter { get { return deleteSubscriptionCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="HistoryReadResponse"/> service.
        /// </summary>
        public OpcServiceCounter HistoryReadCounter { get { return historyReadCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="HistoryUpdateResponse"/> service.
        /// </summary>
        public OpcServiceCounter HistoryUpdateCounter { get { return historyUpdateCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="ModifyMonitoredItemsResponse"/> service.
        /// </summary>
        public OpcServiceCounter ModifyMonitoredItemCounter { get { return modifyMonitoredItemCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="ModifySubscriptionResponse"/> service.
        /// </summary>
        public OpcServiceCounter ModifySubscriptionCounter { get { return modifySubscriptionCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="PublishResponse"/> service.
        /// </summary>
        public OpcServiceCounter PublishCounter { get { return publishCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="QueryFirstResponse"/> service.
        /// </summary>
        public OpcServiceCounter QueryFirstCounter { get { return queryFirstCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="QueryNextResponse"/> service.
        /// </summary>
        public OpcServiceCounter QueryNextCounter { get { return queryNextCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="ReadResponse"/> service.
        /// </summary>
        public OpcServiceCounter ReadCounter { get { return readCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="RegisterNodesResponse"/> service.
        /// </summary>
        public OpcServiceCounter RegisterNodeCounter { get { return registerNodeCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="RepublishResponse"/> service.
        /// </summary>
        public OpcServiceCounter RepublishCounter { get { return republishCounter; } }

        /// <summary>
        /// Gets the total number of requests handled.
        /// </summary>
        public OpcServiceCounter TotalRequestCounter { get { return totalRequestCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="TransferSubscriptionsResponse"/> service.
        /// </summary>
        public OpcServiceCounter TransferSubscriptionCounter { get { return transferSubscriptionCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="TranslateBrowsePathsToNodeIdsResponse"/> service.
        /// </summary>
        public OpcServiceCounter TranslateBrowsePathsToNodeIdCounter { get { return translateBrowsePathsToNodeIdCounter; } }

        /// <summary>
        /// Gets the number of times the session established by the client has been used by some other client
        /// (the session cookie sent on the incoming message did not match the session cookie expected by the server).
        /// </summary>
        public long UnauthorizedRequestsCount { get { return diagnostics.UnauthorizedRequestCount; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="UnregisterNodesResponse"/> service.
        /// </summary>
        public OpcServiceCounter UnregisterNodeCounter { get { return unregisterNodeCounter; } }

        /// <summary>
        /// Gets the <see cref="OpcServiceCounter"/> for the <see cref="WriteResponse"/> service.
        /// </summary>
        public OpcServiceCounter WriteCounter { get { return writeCounter; } }
    }
}

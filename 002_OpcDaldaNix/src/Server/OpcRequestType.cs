namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Specifies the service a request belongs to (the services of the OPC UA specification, numbered in its
    /// order; the same numbers as the request types of the stack).
    /// </summary>
    public enum OpcRequestType
    {
        /// <summary>
        /// The kind of the request is not known.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// A FindServers request.
        /// </summary>
        FindServers = 1,
        /// <summary>
        /// A GetEndpoints request.
        /// </summary>
        GetEndpoints = 2,
        /// <summary>
        /// A CreateSession request.
        /// </summary>
        CreateSession = 3,
        /// <summary>
        /// A ActivateSession request.
        /// </summary>
        ActivateSession = 4,
        /// <summary>
        /// A CloseSession request.
        /// </summary>
        CloseSession = 5,
        /// <summary>
        /// A Cancel request.
        /// </summary>
        Cancel = 6,
        /// <summary>
        /// A Read request.
        /// </summary>
        Read = 7,
        /// <summary>
        /// A HistoryRead request.
        /// </summary>
        HistoryRead = 8,
        /// <summary>
        /// A Write request.
        /// </summary>
        Write = 9,
        /// <summary>
        /// A HistoryUpdate request.
        /// </summary>
        HistoryUpdate = 10,
        /// <summary>
        /// A Call request.
        /// </summary>
        Call = 11,
        /// <summary>
        /// A CreateMonitoredItems request.
        /// </summary>
        CreateMonitoredItems = 12,
        /// <summary>
        /// A ModifyMonitoredItems request.
        /// </summary>
        ModifyMonitoredItems = 13,
        /// <summary>
        /// A SetMonitoringMode request.
        /// </summary>
        SetMonitoringMode = 14,
        /// <summary>
        /// A SetTriggering request.
        /// </summary>
        SetTriggering = 15,
        /// <summary>
        /// A DeleteMonitoredItems request.
        /// </summary>
        DeleteMonitoredItems = 16,
        /// <summary>
        /// A CreateSubscription request.
        /// </summary>
        CreateSubscription = 17,
        /// <summary>
        /// A ModifySubscription request.
        /// </summary>
        ModifySubscription = 18,
        /// <summary>
        /// A SetPublishingMode request.
        /// </summary>
        SetPublishingMode = 19,
        /// <summary>
        /// A Publish request.
        /// </summary>
        Publish = 20,
        /// <summary>
        /// A Republish request.
        /// </summary>
        Republish = 21,
        /// <summary>
        /// A TransferSubscriptions request.
        /// </summary>
        TransferSubscriptions = 22,
        /// <summary>
        /// A DeleteSubscriptions request.
        /// </summary>
        DeleteSubscriptions = 23,
        /// <summary>
        /// A AddNodes request.
        /// </summary>
        AddNodes = 24,
        /// <summary>
        /// A AddReferences request.
        /// </summary>
        AddReferences = 25,
        /// <summary>
        /// A DeleteNodes request.
        /// </summary>
        DeleteNodes = 26,
        /// <summary>
        /// A DeleteReferences request.
        /// </summary>
        DeleteReferences = 27,
        /// <summary>
        /// A Browse request.
        /// </summary>
        Browse = 28,
        /// <summary>
        /// A BrowseNext request.
        /// </summary>
        BrowseNext = 29,
        /// <summary>
        /// A TranslateBrowsePathsToNodeIds request.
        /// </summary>
        TranslateBrowsePathsToNodeIds = 30,
        /// <summary>
        /// A QueryFirst request.
        /// </summary>
        QueryFirst = 31,
        /// <summary>
        /// A QueryNext request.
        /// </summary>
        QueryNext = 32,
        /// <summary>
        /// A RegisterNodes request.
        /// </summary>
        RegisterNodes = 33,
        /// <summary>
        /// A UnregisterNodes request.
        /// </summary>
        UnregisterNodes = 34
    }
}

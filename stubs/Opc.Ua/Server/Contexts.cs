// Stand-in of the OPC UA stack, written from this project's callers.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Opc.Ua
{
    /// <summary>The context of one operation a client asked for.</summary>
    public partial interface IOperationContext
    {
        NodeId SessionId { get; }
        IUserIdentity UserIdentity { get; }
        IList<string> PreferredLocales { get; }
        DiagnosticsMasks DiagnosticsMask { get; }
        StringTable StringTable { get; }
        DateTime OperationDeadline { get; }
        StatusCode OperationStatus { get; }
        string AuditEntryId { get; }
    }

    /// <summary>A node that an event filter can be evaluated against.</summary>
    public partial interface IFilterTarget
    {
        bool IsTypeOf(FilterContext context, NodeId typeDefinitionId);
        object GetAttributeValue(FilterContext context, NodeId typeDefinitionId, IList<QualifiedName> relativePath, uint attributeId, NumericRange indexRange);
    }

    /// <summary>The context an event filter is evaluated in.</summary>
    public partial class FilterContext
    {
        public FilterContext(NamespaceTable namespaceUris, ITypeTable typeTree)
            : this(namespaceUris, typeTree, (IList<string>)null)
        {
        }

        /// <summary>
        /// A null namespace table or type tree is stored as given in this stub, unlike the stack,
        /// whose filter context throws ArgumentNullException for either.
        /// </summary>
        public FilterContext(NamespaceTable namespaceUris, ITypeTable typeTree, IList<string> preferredLocales)
        {
            NamespaceUris = namespaceUris;
            TypeTree = typeTree;
            PreferredLocales = preferredLocales;
        }

        public FilterContext(NamespaceTable namespaceUris, ITypeTable typeTree, IOperationContext context)
            : this(namespaceUris, typeTree, context?.PreferredLocales)
        {
        }

        public NamespaceTable NamespaceUris { get; private set; }
        public ITypeTable TypeTree { get; private set; }
        public IList<string> PreferredLocales { get; private set; }
    }

    /// <summary>The secure channel a request came in on (in-process: the endpoint the client opened).</summary>
    public partial class SecureChannelContext
    {
        private static readonly ThreadLocal<SecureChannelContext> current = new ThreadLocal<SecureChannelContext>();

        public SecureChannelContext(string secureChannelId, EndpointDescription endpointDescription, RequestEncoding messageEncoding)
        {
            SecureChannelId = secureChannelId;
            EndpointDescription = endpointDescription;
            MessageEncoding = messageEncoding;
        }

        public string SecureChannelId { get; private set; }
        public EndpointDescription EndpointDescription { get; private set; }
        public RequestEncoding MessageEncoding { get; private set; }

        /// <summary>The channel of the request the calling thread handles.</summary>
        public static SecureChannelContext Current
        {
            get { return current.Value; }
            set { current.Value = value; }
        }
    }

    /// <summary>The encoding a request came in.</summary>
    public enum RequestEncoding
    {
        Binary = 0,
        Xml = 1
    }

    /// <summary>A request an endpoint received.</summary>
    public partial interface IEndpointIncomingRequest
    {
        object Calldata { get; set; }
        SecureChannelContext SecureChannelContext { get; }
        IServiceRequest Request { get; }
        void CallSynchronously();
        void OperationCompleted(IServiceResponse response, ServiceResult error);
    }
}

namespace Opc.Ua.Server
{
    /// <summary>The service a request belongs to (numbered in the specification's order of the services).</summary>
    public enum RequestType
    {
        Unknown = 0,
        FindServers = 1,
        GetEndpoints = 2,
        CreateSession = 3,
        ActivateSession = 4,
        CloseSession = 5,
        Cancel = 6,
        Read = 7,
        HistoryRead = 8,
        Write = 9,
        HistoryUpdate = 10,
        Call = 11,
        CreateMonitoredItems = 12,
        ModifyMonitoredItems = 13,
        SetMonitoringMode = 14,
        SetTriggering = 15,
        DeleteMonitoredItems = 16,
        CreateSubscription = 17,
        ModifySubscription = 18,
        SetPublishingMode = 19,
        Publish = 20,
        Republish = 21,
        TransferSubscriptions = 22,
        DeleteSubscriptions = 23,
        AddNodes = 24,
        AddReferences = 25,
        DeleteNodes = 26,
        DeleteReferences = 27,
        Browse = 28,
        BrowseNext = 29,
        TranslateBrowsePathsToNodeIds = 30,
        QueryFirst = 31,
        QueryNext = 32,
        RegisterNodes = 33,
        UnregisterNodes = 34
    }

    /// <summary>The context of one request: session, identity, locales and diagnostics.</summary>
    public partial class OperationContext : IOperationContext
    {
        private static long lastRequestId;
        private StatusCode operationStatus;

        public OperationContext(RequestHeader requestHeader, RequestType requestType, IUserIdentity identity = null)
        {
            ChannelContext = SecureChannelContext.Current;
            RequestType = requestType;
            RequestId = (uint)Interlocked.Increment(ref lastRequestId);
            UserIdentity = identity;
            PreferredLocales = new string[0];
            StringTable = new StringTable();
            if (requestHeader != null) {
                DiagnosticsMask = (DiagnosticsMasks)requestHeader.ReturnDiagnostics;
                ClientHandle = requestHeader.RequestHandle;
                AuditEntryId = requestHeader.AuditEntryId;
                OperationDeadline = requestHeader.TimeoutHint > 0 ? DateTime.UtcNow.AddMilliseconds(requestHeader.TimeoutHint) : DateTime.MaxValue;
            }
            else {
                OperationDeadline = DateTime.MaxValue;
            }
        }

        public OperationContext(RequestHeader requestHeader, RequestType requestType, Session session)
            : this(requestHeader, requestType, session?.EffectiveIdentity)
        {
            Session = session;
            if (session != null) {
                SessionId = session.Id;
                PreferredLocales = session.PreferredLocales ?? new string[0];
            }
        }

        public OperationContext(Session session, DiagnosticsMasks diagnosticsMasks)
            : this(null, RequestType.Unknown, session)
        {
            DiagnosticsMask = diagnosticsMasks;
        }

        public OperationContext(MonitoredItem monitoredItem)
            : this(monitoredItem?.Session, monitoredItem != null ? monitoredItem.DiagnosticsMasks : DiagnosticsMasks.None)
        {
        }

        public SecureChannelContext ChannelContext { get; private set; }
        public Session Session { get; private set; }
        public NodeId SessionId { get; private set; }
        public IUserIdentity UserIdentity { get; private set; }
        public IList<string> PreferredLocales { get; private set; }
        public DiagnosticsMasks DiagnosticsMask { get; private set; }
        public StringTable StringTable { get; private set; }
        public DateTime OperationDeadline { get; private set; }
        public StatusCode OperationStatus { get { return operationStatus; } }
        public uint ClientHandle { get; private set; }
        public uint RequestId { get; private set; }
        public RequestType RequestType { get; private set; }
        public string AuditEntryId { get; private set; }

        /// <summary>Sets the status of the operation (e.g. BadRequestCancelledByClient).</summary>
        public void SetStatusCode(StatusCode statusCode)
        {
            operationStatus = statusCode;
        }
    }
}

// Stand-in of the OPC UA stack, written from this project's callers.
// The master node manager routes each operation to the node manager that owns the node.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    #region Handles, continuation points, references
    /// <summary>The handle a CustomNodeManager2 gives for a node it owns.</summary>
    public partial class NodeHandle
    {
        public NodeHandle()
        {
        }

        public NodeHandle(NodeId nodeId, NodeState node)
        {
            NodeId = nodeId;
            Node = node;
            Validated = node != null;
        }

        public NodeId NodeId { get; set; }
        public NodeState Node { get; set; }
        public bool Validated { get; set; }
        public object ParsedNodeId { get; set; }
        public int Index { get; set; }
    }

    /// <summary>Where a browse goes on in a later BrowseNext.</summary>
    public partial class ContinuationPoint : IDisposable
    {
        public ContinuationPoint()
        {
            Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }
        public INodeManager Manager { get; set; }
        public ViewDescription View { get; set; }
        public object NodeToBrowse { get; set; }
        public uint MaxResultsToReturn { get; set; }
        public BrowseDirection BrowseDirection { get; set; }
        public NodeId ReferenceTypeId { get; set; }
        public bool IncludeSubtypes { get; set; }
        public uint NodeClassMask { get; set; }
        public BrowseResultMask ResultMask { get; set; }
        public int Index { get; set; }
        public object Data { get; set; }

        public void Dispose()
        {
            (Data as IDisposable)?.Dispose();
        }
    }

    /// <summary>A reference between two nodes of the server.</summary>
    public partial class LocalReference
    {
        public LocalReference(NodeId sourceId, NodeId referenceTypeId, bool isInverse, NodeId targetId)
        {
            SourceId = sourceId;
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetId = targetId;
        }

        public NodeId SourceId { get; private set; }
        public NodeId ReferenceTypeId { get; private set; }
        public bool IsInverse { get; private set; }
        public NodeId TargetId { get; private set; }
    }

    /// <summary>The attributes of a node a browse reports.</summary>
    public partial class NodeMetadata
    {
        public NodeMetadata(object handle, NodeId nodeId)
        {
            Handle = handle;
            NodeId = nodeId;
        }

        public object Handle { get; private set; }
        public NodeId NodeId { get; private set; }
        public NodeClass NodeClass { get; set; }
        public QualifiedName BrowseName { get; set; }
        public LocalizedText DisplayName { get; set; }
        public ExpandedNodeId TypeDefinition { get; set; }
        public AttributeWriteMask WriteMask { get; set; }
        public object EventNotifier { get; set; }
    }
    #endregion

    #region Interfaces
    /// <summary>A node manager: owns the nodes of some namespaces and does the operations on them.</summary>
    public partial interface INodeManager
    {
        IEnumerable<string> NamespaceUris { get; }
        void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences);
        void DeleteAddressSpace();
        object GetManagerHandle(NodeId nodeId);
        void AddReferences(IDictionary<NodeId, IList<IReference>> references);
        ServiceResult DeleteReference(object sourceHandle, NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId, bool deleteBidirectional);
        NodeMetadata GetNodeMetadata(OperationContext context, object targetHandle, BrowseResultMask resultMask);
        void Browse(OperationContext context, ref ContinuationPoint continuationPoint, IList<ReferenceDescription> references);
        void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors);
        void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors);
        void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results, IList<ServiceResult> errors);
        void HistoryRead(OperationContext context, HistoryReadDetails details, TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors);
        void HistoryUpdate(OperationContext context, Type detailsType, IList<HistoryUpdateDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors);
        void CreateMonitoredItems(OperationContext context, uint subscriptionId, double publishingInterval, TimestampsToReturn timestampsToReturn, IList<MonitoredItemCreateRequest> itemsToCreate, IList<ServiceResult> errors, IList<MonitoringFilterResult> filterErrors, IList<IMonitoredItem> monitoredItems);
        void ModifyMonitoredItems(OperationContext context, TimestampsToReturn timestampsToReturn, IList<IMonitoredItem> monitoredItems, IList<MonitoredItemModifyRequest> itemsToModify, IList<ServiceResult> errors, IList<MonitoringFilterResult> filterErrors);
        void DeleteMonitoredItems(OperationContext context, IList<IMonitoredItem> monitoredItems, IList<ServiceResult> errors);
        void SetMonitoringMode(OperationContext context, MonitoringMode monitoringMode, IList<IMonitoredItem> monitoredItems, IList<ServiceResult> errors);
    }

    /// <summary>A node manager that knows views.</summary>
    public partial interface INodeManager2 : INodeManager
    {
        bool IsNodeInView(OperationContext context, NodeId viewId, object nodeHandle);
    }
    #endregion

    /// <summary>Routes each operation to the node manager that owns the node.</summary>
    public partial class MasterNodeManager : IDisposable
    {
        private readonly List<INodeManager> nodeManagers = new List<INodeManager>();
        /// <summary>
        /// Continuation points are kept in one dictionary on this class for every caller, with no
        /// limit and no owner check, so any 16-byte id that a BrowseNext sends is accepted. The OPC
        /// UA .NET stack instead saves them on the client's session and answers
        /// BadNoContinuationPoints once that session's limit is reached.
        /// </summary>
        private readonly Dictionary<Guid, ContinuationPoint> continuationPoints = new Dictionary<Guid, ContinuationPoint>();
        private readonly object syncRoot = new object();

        public MasterNodeManager(IServerInternal server, ApplicationConfiguration configuration, string dynamicNamespaceUri, params INodeManager[] additionalManagers)
        {
            Server = server;
            Configuration = configuration;
            CoreNodeManager = new StandardNodeManager(server, configuration);
            nodeManagers.Add(CoreNodeManager);
            if (!String.IsNullOrEmpty(dynamicNamespaceUri) && server.NamespaceUris.GetIndex(dynamicNamespaceUri) < 0) {
                server.NamespaceUris.Append(dynamicNamespaceUri);
            }
            if (additionalManagers != null) {
                foreach (var manager in additionalManagers) {
                    if (manager != null) {
                        nodeManagers.Add(manager);
                    }
                }
            }
        }

        #region Properties
        protected IServerInternal Server { get; private set; }
        protected ApplicationConfiguration Configuration { get; private set; }

        /// <summary>The manager of the standard address space (Objects, Types, Views, Server).</summary>
        public CustomNodeManager2 CoreNodeManager { get; private set; }

        public IList<INodeManager> NodeManagers
        {
            get { return nodeManagers; }
        }
        #endregion

        #region Startup
        /// <summary>Builds the address spaces and connects the references across managers.</summary>
        public virtual void Startup()
        {
            var externalReferences = new Dictionary<NodeId, IList<IReference>>();
            foreach (var manager in nodeManagers.ToArray()) {
                manager.CreateAddressSpace(externalReferences);
            }
            // the reverse of each reference into another manager (e.g. a folder organized by Objects).
            foreach (var manager in nodeManagers.OfType<CustomNodeManager2>()) {
                manager.CollectReverseReferences(externalReferences);
            }
            AddReferences(externalReferences);
        }

        public virtual void Shutdown()
        {
            foreach (var manager in nodeManagers) {
                manager.DeleteAddressSpace();
            }
        }

        /// <summary>Hands each reference to the manager of its source node.</summary>
        protected void AddReferences(IDictionary<NodeId, IList<IReference>> references)
        {
            foreach (var manager in nodeManagers) {
                manager.AddReferences(references);
            }
        }

        public void AddReferences(NodeId sourceId, IList<IReference> references)
        {
            var table = new Dictionary<NodeId, IList<IReference>>();
            table[sourceId] = references;
            INodeManager manager;
            if (GetManagerHandle(sourceId, out manager) != null) {
                manager.AddReferences(table);
            }
        }

        public void DeleteReferences(NodeId targetId, IList<IReference> references, bool deleteBidirectional)
        {
            INodeManager manager;
            var handle = GetManagerHandle(targetId, out manager);
            if (handle == null) {
                return;
            }
            foreach (var reference in references) {
                manager.DeleteReference(handle, reference.ReferenceTypeId, reference.IsInverse, reference.TargetId, deleteBidirectional);
            }
        }

        public void RegisterNodeManager(INodeManager nodeManager)
        {
            nodeManagers.Add(nodeManager);
        }
        #endregion

        #region Lookup
        /// <summary>Finds the manager that owns the node and its handle for it.</summary>
        public virtual object GetManagerHandle(NodeId nodeId, out INodeManager nodeManager)
        {
            nodeManager = null;
            if (NodeId.IsNull(nodeId)) {
                return null;
            }
            // Every manager is asked in list order, whatever the namespace index of the node, and
            // the first one that returns a handle owns the node. The OPC UA .NET stack instead
            // asks only the managers registered for that namespace index.
            foreach (var manager in nodeManagers) {
                var handle = manager.GetManagerHandle(nodeId);
                if (handle != null) {
                    nodeManager = manager;
                    return handle;
                }
            }
            return null;
        }

        private NodeState FindNode(NodeId nodeId)
        {
            INodeManager manager;
            return (GetManagerHandle(nodeId, out manager) as NodeHandle)?.Node;
        }

        private NodeId ToNodeId(ExpandedNodeId nodeId)
        {
            return nodeId == null ? null : ExpandedNodeId.ToNodeId(nodeId, Server.NamespaceUris);
        }

        /// <summary>Groups the items by the manager that owns their node; items no manager owns get BadNodeIdUnknown.</summary>
        private Dictionary<INodeManager, List<int>> Route(int count, Func<int, NodeId> nodeIdOf, IList<ServiceResult> errors)
        {
            var routes = new Dictionary<INodeManager, List<int>>();
            for (var i = 0; i < count; i++) {
                var nodeId = nodeIdOf(i);
                if (NodeId.IsNull(nodeId)) {
                    errors[i] = new ServiceResult(StatusCodes.BadNodeIdInvalid);
                    continue;
                }
                INodeManager manager;
                if (GetManagerHandle(nodeId, out manager) == null) {
                    errors[i] = new ServiceResult(StatusCodes.BadNodeIdUnknown);
                    continue;
                }
                List<int> indexes;
                if (!routes.TryGetValue(manager, out indexes)) {
                    routes[manager] = indexes = new List<int>();
                }
                indexes.Add(i);
            }
            return routes;
        }

        private static List<T> Pick<T>(IList<T> items, List<int> indexes)
        {
            var list = new List<T>(indexes.Count);
            foreach (var i in indexes) {
                list.Add(items[i]);
            }
            return list;
        }

        private static List<T> Empty<T>(int count)
        {
            return new List<T>(new T[count]);
        }

        private DiagnosticInfoCollection Diagnostics(OperationContext context, IList<ServiceResult> errors)
        {
            var diagnosticInfos = new DiagnosticInfoCollection();
            if ((context.DiagnosticsMask & DiagnosticsMasks.OperationAll) == 0) {
                return diagnosticInfos;
            }
            var any = false;
            foreach (var error in errors) {
                if (error != null && ServiceResult.IsBad(error)) {
                    diagnosticInfos.Add(ServerUtils.CreateDiagnosticInfo(Server, context, error));
                    any = true;
                }
                else {
                    diagnosticInfos.Add(null);
                }
            }
            if (!any) {
                diagnosticInfos.Clear();
            }
            return diagnosticInfos;
        }
        #endregion

        #region Read/Write
        /// <summary>Parses the index range of the item and marks it unprocessed; a bad range marks it processed with BadIndexRangeInvalid.</summary>
        private static ServiceResult Validate(ReadValueId nodeToRead)
        {
            NumericRange range;
            var result = NumericRange.Validate(nodeToRead.IndexRange, out range);
            nodeToRead.ParsedIndexRange = range;
            nodeToRead.Processed = ServiceResult.IsBad(result);
            return ServiceResult.IsBad(result) ? new ServiceResult(StatusCodes.BadIndexRangeInvalid) : null;
        }

        /// <summary>Parses the index range of the item and marks it unprocessed; a bad range marks it processed with BadIndexRangeInvalid.</summary>
        private static ServiceResult Validate(WriteValue nodeToWrite)
        {
            NumericRange range;
            var result = NumericRange.Validate(nodeToWrite.IndexRange, out range);
            nodeToWrite.ParsedIndexRange = range;
            nodeToWrite.Processed = ServiceResult.IsBad(result);
            return ServiceResult.IsBad(result) ? new ServiceResult(StatusCodes.BadIndexRangeInvalid) : null;
        }

        public virtual void Read(OperationContext context, double maxAge, TimestampsToReturn timestampsToReturn, IList<ReadValueId> nodesToRead, out DataValueCollection values, out DiagnosticInfoCollection diagnosticInfos)
        {
            if (nodesToRead == null || nodesToRead.Count == 0) {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
            if (maxAge < 0) {
                throw new ServiceResultException(StatusCodes.BadMaxAgeInvalid);
            }

            // This stub does not check the range of timestampsToReturn, so a value outside Source
            // to Neither is treated as Both by the loop below. The OPC UA .NET stack throws
            // BadTimestampsToReturnInvalid for such a value.
            var count = nodesToRead.Count;
            var errors = Empty<ServiceResult>(count);
            var results = Empty<DataValue>(count);
            var rangeErrors = Empty<ServiceResult>(count);
            for (var i = 0; i < count; i++) {
                rangeErrors[i] = Validate(nodesToRead[i]);
            }

            foreach (var route in Route(count, i => nodesToRead[i].NodeId, errors)) {
                var items = Pick(nodesToRead, route.Value);
                var subValues = Empty<DataValue>(items.Count);
                var subErrors = Empty<ServiceResult>(items.Count);
                route.Key.Read(context, maxAge, items, subValues, subErrors);
                for (var j = 0; j < items.Count; j++) {
                    results[route.Value[j]] = subValues[j];
                    errors[route.Value[j]] = subErrors[j];
                }
            }
            for (var i = 0; i < count; i++) {
                if (rangeErrors[i] != null) {
                    errors[i] = rangeErrors[i];
                }
            }

            values = new DataValueCollection();
            for (var i = 0; i < count; i++) {
                var value = results[i];
                if (errors[i] != null && ServiceResult.IsBad(errors[i])) {
                    value = new DataValue(errors[i].StatusCode);
                }
                else if (value == null) {
                    value = new DataValue((StatusCode)StatusCodes.BadNodeIdUnknown);
                }
                if (timestampsToReturn == TimestampsToReturn.Neither || timestampsToReturn == TimestampsToReturn.Server) {
                    value.SourceTimestamp = DateTime.MinValue;
                    value.SourcePicoseconds = 0;
                }
                if (timestampsToReturn == TimestampsToReturn.Neither || timestampsToReturn == TimestampsToReturn.Source) {
                    value.ServerTimestamp = DateTime.MinValue;
                    value.ServerPicoseconds = 0;
                }
                else if (value.ServerTimestamp == DateTime.MinValue) {
                    value.ServerTimestamp = DateTime.UtcNow;
                }
                values.Add(value);
            }
            diagnosticInfos = Diagnostics(context, errors);
        }

        public virtual void Write(OperationContext context, IList<WriteValue> nodesToWrite, out StatusCodeCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            if (nodesToWrite == null || nodesToWrite.Count == 0) {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
            var count = nodesToWrite.Count;
            var errors = Empty<ServiceResult>(count);
            var rangeErrors = Empty<ServiceResult>(count);
            for (var i = 0; i < count; i++) {
                rangeErrors[i] = Validate(nodesToWrite[i]);
            }
            foreach (var route in Route(count, i => nodesToWrite[i].NodeId, errors)) {
                var items = Pick(nodesToWrite, route.Value);
                var subErrors = Empty<ServiceResult>(items.Count);
                route.Key.Write(context, items, subErrors);
                for (var j = 0; j < items.Count; j++) {
                    errors[route.Value[j]] = subErrors[j];
                }
            }
            for (var i = 0; i < count; i++) {
                if (rangeErrors[i] != null) {
                    errors[i] = rangeErrors[i];
                }
            }
            results = new StatusCodeCollection();
            foreach (var error in errors) {
                results.Add(error != null ? error.StatusCode : (StatusCode)StatusCodes.Good);
            }
            diagnosticInfos = Diagnostics(context, errors);
        }
        #endregion

        #region Call
        public virtual void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            if (methodsToCall == null || methodsToCall.Count == 0) {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
            var count = methodsToCall.Count;
            var errors = Empty<ServiceResult>(count);
            var callResults = Empty<CallMethodResult>(count);
            foreach (var route in Route(count, i => methodsToCall[i].ObjectId, errors)) {
                var items = Pick(methodsToCall, route.Value);
                var subResults = Empty<CallMethodResult>(items.Count);
                var subErrors = Empty<ServiceResult>(items.Count);
                for (var j = 0; j < items.Count; j++) {
                    subResults[j] = new CallMethodResult();
                }
                route.Key.Call(context, items, subResults, subErrors);
                for (var j = 0; j < items.Count; j++) {
                    callResults[route.Value[j]] = subResults[j];
                    errors[route.Value[j]] = subErrors[j];
                }
            }
            results = new CallMethodResultCollection();
            for (var i = 0; i < count; i++) {
                var result = callResults[i] ?? new CallMethodResult();
                if (errors[i] != null && ServiceResult.IsBad(errors[i])) {
                    result.StatusCode = errors[i].StatusCode;
                }
                results.Add(result);
            }
            diagnosticInfos = Diagnostics(context, errors);
        }
        #endregion

        #region History
        public virtual void HistoryRead(OperationContext context, ExtensionObject historyReadDetails, TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, IList<HistoryReadValueId> nodesToRead, out HistoryReadResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            if (nodesToRead == null || nodesToRead.Count == 0) {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
            var details = historyReadDetails?.Body as HistoryReadDetails;
            if (details == null) {
                throw new ServiceResultException(StatusCodes.BadHistoryOperationInvalid);
            }

            var count = nodesToRead.Count;
            var errors = Empty<ServiceResult>(count);
            var historyResults = Empty<HistoryReadResult>(count);
            foreach (var route in Route(count, i => nodesToRead[i].NodeId, errors)) {
                var items = Pick(nodesToRead, route.Value);
                var subResults = Empty<HistoryReadResult>(items.Count);
                var subErrors = Empty<ServiceResult>(items.Count);
                for (var j = 0; j < items.Count; j++) {
                    subResults[j] = new HistoryReadResult();
                }
                route.Key.HistoryRead(context, details, timestampsToReturn, releaseContinuationPoints, items, subResults, subErrors);
                for (var j = 0; j < items.Count; j++) {
                    historyResults[route.Value[j]] = subResults[j];
                    errors[route.Value[j]] = subErrors[j];
                }
            }
            results = new HistoryReadResultCollection();
            for (var i = 0; i < count; i++) {
                var result = historyResults[i] ?? new HistoryReadResult();
                if (errors[i] != null) {
                    result.StatusCode = errors[i].StatusCode;
                }
                results.Add(result);
            }
            diagnosticInfos = Diagnostics(context, errors);
        }

        public virtual void HistoryUpdate(OperationContext context, ExtensionObjectCollection historyUpdateDetails, out HistoryUpdateResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            if (historyUpdateDetails == null || historyUpdateDetails.Count == 0) {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
            var count = historyUpdateDetails.Count;
            var errors = Empty<ServiceResult>(count);
            var updateResults = Empty<HistoryUpdateResult>(count);
            var details = new List<HistoryUpdateDetails>();
            for (var i = 0; i < count; i++) {
                var item = historyUpdateDetails[i]?.Body as HistoryUpdateDetails;
                details.Add(item);
                if (item == null) {
                    errors[i] = new ServiceResult(StatusCodes.BadHistoryOperationInvalid);
                }
            }

            var valid = new List<int>();
            for (var i = 0; i < count; i++) {
                if (details[i] != null) {
                    valid.Add(i);
                }
            }
            var validErrors = Empty<ServiceResult>(valid.Count);
            foreach (var route in Route(valid.Count, k => details[valid[k]].NodeId, validErrors)) {
                // one call per manager and details type
                foreach (var group in route.Value.GroupBy(k => details[valid[k]].GetType())) {
                    var indexes = group.Select(k => valid[k]).ToList();
                    var items = Pick(details, indexes);
                    var subResults = Empty<HistoryUpdateResult>(items.Count);
                    var subErrors = Empty<ServiceResult>(items.Count);
                    for (var j = 0; j < items.Count; j++) {
                        subResults[j] = new HistoryUpdateResult();
                    }
                    route.Key.HistoryUpdate(context, group.Key, items, subResults, subErrors);
                    for (var j = 0; j < items.Count; j++) {
                        updateResults[indexes[j]] = subResults[j];
                        errors[indexes[j]] = subErrors[j];
                    }
                }
            }
            for (var k = 0; k < valid.Count; k++) {
                if (validErrors[k] != null) {
                    errors[valid[k]] = validErrors[k];
                }
            }

            results = new HistoryUpdateResultCollection();
            for (var i = 0; i < count; i++) {
                var result = updateResults[i] ?? new HistoryUpdateResult();
                if (errors[i] != null) {
                    result.StatusCode = errors[i].StatusCode;
                }
                results.Add(result);
            }
            diagnosticInfos = Diagnostics(context, errors);
        }
        #endregion

        #region Browse
        public virtual void Browse(OperationContext context, ViewDescription view, uint maxReferencesPerNode, BrowseDescriptionCollection nodesToBrowse, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            if (nodesToBrowse == null || nodesToBrowse.Count == 0) {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
            results = new BrowseResultCollection();
            var errors = new List<ServiceResult>();
            foreach (var nodeToBrowse in nodesToBrowse) {
                var result = new BrowseResult();
                ServiceResult error = null;
                INodeManager manager;
                var handle = GetManagerHandle(nodeToBrowse.NodeId, out manager);
                if (handle == null) {
                    error = new ServiceResult(NodeId.IsNull(nodeToBrowse.NodeId) ? StatusCodes.BadNodeIdInvalid : StatusCodes.BadNodeIdUnknown);
                }
                else if (!NodeId.IsNull(nodeToBrowse.ReferenceTypeId) && !Server.TypeTree.IsKnown(nodeToBrowse.ReferenceTypeId)) {
                    error = new ServiceResult(StatusCodes.BadReferenceTypeIdInvalid);
                }
                else {
                    var continuationPoint = new ContinuationPoint();
                    continuationPoint.Manager = manager;
                    // The view is only copied into the continuation point, and its ViewId is never
                    // checked here. The OPC UA .NET stack rejects a view it does not know with
                    // BadViewIdUnknown.
                    continuationPoint.View = view ?? new ViewDescription();
                    continuationPoint.NodeToBrowse = handle;
                    continuationPoint.MaxResultsToReturn = maxReferencesPerNode;
                    continuationPoint.BrowseDirection = nodeToBrowse.BrowseDirection;
                    continuationPoint.ReferenceTypeId = nodeToBrowse.ReferenceTypeId;
                    continuationPoint.IncludeSubtypes = nodeToBrowse.IncludeSubtypes;
                    continuationPoint.NodeClassMask = nodeToBrowse.NodeClassMask;
                    continuationPoint.ResultMask = (BrowseResultMask)nodeToBrowse.ResultMask;
                    error = Fetch(context, continuationPoint, result);
                }
                if (error != null) {
                    result.StatusCode = error.StatusCode;
                }
                errors.Add(error);
                results.Add(result);
            }
            diagnosticInfos = Diagnostics(context, errors);
        }

        public virtual void BrowseNext(OperationContext context, bool releaseContinuationPoints, ByteStringCollection continuationPoints, out BrowseResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            if (continuationPoints == null || continuationPoints.Count == 0) {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
            results = new BrowseResultCollection();
            var errors = new List<ServiceResult>();
            foreach (var bytes in continuationPoints) {
                var result = new BrowseResult();
                ServiceResult error = null;
                ContinuationPoint continuationPoint = null;
                if (bytes != null && bytes.Length == 16) {
                    var id = new Guid(bytes);
                    lock (syncRoot) {
                        if (this.continuationPoints.TryGetValue(id, out continuationPoint)) {
                            this.continuationPoints.Remove(id);
                        }
                    }
                }
                if (continuationPoint == null) {
                    error = new ServiceResult(StatusCodes.BadContinuationPointInvalid);
                }
                else if (releaseContinuationPoints) {
                    continuationPoint.Dispose();
                }
                else {
                    error = Fetch(context, continuationPoint, result);
                }
                if (error != null) {
                    result.StatusCode = error.StatusCode;
                }
                errors.Add(error);
                results.Add(result);
            }
            diagnosticInfos = Diagnostics(context, errors);
        }

        /// <summary>Lets the manager browse, completes the target attributes and keeps the continuation point.</summary>
        private ServiceResult Fetch(OperationContext context, ContinuationPoint continuationPoint, BrowseResult result)
        {
            var references = new List<ReferenceDescription>();
            try {
                continuationPoint.Manager.Browse(context, ref continuationPoint, references);
            }
            catch (ServiceResultException e) {
                return e.Result;
            }

            foreach (var reference in references) {
                result.References.Add(reference);
            }

            if (continuationPoint != null) {
                lock (syncRoot) {
                    continuationPoints[continuationPoint.Id] = continuationPoint;
                }
                result.ContinuationPoint = continuationPoint.Id.ToByteArray();
            }
            return null;
        }

        /// <summary>Fills in the attributes of a browse target that lives in another manager.</summary>
        public virtual NodeMetadata GetNodeMetadata(OperationContext context, ExpandedNodeId targetId, BrowseResultMask resultMask)
        {
            INodeManager manager;
            var handle = GetManagerHandle(ToNodeId(targetId), out manager);
            return handle == null ? null : manager.GetNodeMetadata(context, handle, resultMask);
        }
        #endregion

        #region TranslateBrowsePaths, Register
        public virtual void TranslateBrowsePathsToNodeIds(OperationContext context, BrowsePathCollection browsePaths, out BrowsePathResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            if (browsePaths == null || browsePaths.Count == 0) {
                throw new ServiceResultException(StatusCodes.BadNothingToDo);
            }
            var systemContext = Server.DefaultSystemContext.Copy(context);
            results = new BrowsePathResultCollection();
            var errors = new List<ServiceResult>();
            foreach (var browsePath in browsePaths) {
                var result = new BrowsePathResult();
                var current = new List<NodeState>();
                var start = FindNode(browsePath.StartingNode);
                var elements = browsePath.RelativePath?.Elements;
                ServiceResult error = null;
                if (start == null) {
                    error = new ServiceResult(StatusCodes.BadNodeIdUnknown);
                }
                else if (elements == null || elements.Count == 0) {
                    error = new ServiceResult(StatusCodes.BadNothingToDo);
                }
                else {
                    current.Add(start);
                    foreach (var element in elements) {
                        if (QualifiedName.IsNull(element.TargetName)) {
                            error = new ServiceResult(StatusCodes.BadBrowseNameInvalid);
                            break;
                        }
                        var next = new List<NodeState>();
                        foreach (var node in current) {
                            var references = new List<IReference>();
                            node.GetReferences(systemContext, references);
                            foreach (var reference in references) {
                                if (reference.IsInverse != element.IsInverse) {
                                    continue;
                                }
                                if (!NodeId.IsNull(element.ReferenceTypeId) && reference.ReferenceTypeId != element.ReferenceTypeId && !(element.IncludeSubtypes && Server.TypeTree.IsTypeOf(reference.ReferenceTypeId, element.ReferenceTypeId))) {
                                    continue;
                                }
                                var target = (reference as NodeStateReference)?.Target ?? FindNode(ToNodeId(reference.TargetId));
                                if (target != null && target.BrowseName == element.TargetName && !next.Contains(target)) {
                                    next.Add(target);
                                }
                            }
                        }
                        current = next;
                        if (current.Count == 0) {
                            break;
                        }
                    }
                    if (error == null && current.Count == 0) {
                        error = new ServiceResult(StatusCodes.BadNoMatch);
                    }
                    foreach (var node in current) {
                        var target = new BrowsePathTarget();
                        target.TargetId = node.NodeId;
                        target.RemainingPathIndex = UInt32.MaxValue;
                        result.Targets.Add(target);
                    }
                }
                result.StatusCode = error != null ? error.StatusCode : (StatusCode)StatusCodes.Good;
                errors.Add(error);
                results.Add(result);
            }
            diagnosticInfos = Diagnostics(context, errors);
        }

        public virtual void RegisterNodes(OperationContext context, NodeIdCollection nodesToRegister, out NodeIdCollection registeredNodeIds)
        {
            registeredNodeIds = new NodeIdCollection(nodesToRegister);
        }

        public virtual void UnregisterNodes(OperationContext context, NodeIdCollection nodesToUnregister)
        {
        }
        #endregion

        #region Monitored items
        public virtual void CreateMonitoredItems(OperationContext context, uint subscriptionId, double publishingInterval, TimestampsToReturn timestampsToReturn, IList<MonitoredItemCreateRequest> itemsToCreate, IList<ServiceResult> errors, IList<MonitoringFilterResult> filterResults, IList<IMonitoredItem> monitoredItems)
        {
            var count = itemsToCreate.Count;
            foreach (var route in Route(count, i => itemsToCreate[i].ItemToMonitor?.NodeId, errors)) {
                var items = Pick(itemsToCreate, route.Value);
                var subErrors = Empty<ServiceResult>(items.Count);
                var subFilters = Empty<MonitoringFilterResult>(items.Count);
                var subItems = Empty<IMonitoredItem>(items.Count);
                route.Key.CreateMonitoredItems(context, subscriptionId, publishingInterval, timestampsToReturn, items, subErrors, subFilters, subItems);
                for (var j = 0; j < items.Count; j++) {
                    var i = route.Value[j];
                    errors[i] = subErrors[j];
                    filterResults[i] = subFilters[j];
                    monitoredItems[i] = subItems[j];
                }
            }
        }

        public virtual void ModifyMonitoredItems(OperationContext context, TimestampsToReturn timestampsToReturn, IList<IMonitoredItem> monitoredItems, IList<MonitoredItemModifyRequest> itemsToModify, IList<ServiceResult> errors, IList<MonitoringFilterResult> filterResults)
        {
            foreach (var group in Groups(monitoredItems)) {
                var items = Pick(monitoredItems, group.Value);
                var requests = Pick(itemsToModify, group.Value);
                var subErrors = Empty<ServiceResult>(items.Count);
                var subFilters = Empty<MonitoringFilterResult>(items.Count);
                group.Key.ModifyMonitoredItems(context, timestampsToReturn, items, requests, subErrors, subFilters);
                for (var j = 0; j < items.Count; j++) {
                    errors[group.Value[j]] = subErrors[j];
                    filterResults[group.Value[j]] = subFilters[j];
                }
            }
        }

        public virtual void DeleteMonitoredItems(OperationContext context, uint subscriptionId, IList<IMonitoredItem> monitoredItems, IList<ServiceResult> errors)
        {
            foreach (var group in Groups(monitoredItems)) {
                var items = Pick(monitoredItems, group.Value);
                var subErrors = Empty<ServiceResult>(items.Count);
                group.Key.DeleteMonitoredItems(context, items, subErrors);
                for (var j = 0; j < items.Count; j++) {
                    errors[group.Value[j]] = subErrors[j];
                }
            }
        }

        public virtual void SetMonitoringMode(OperationContext context, MonitoringMode monitoringMode, IList<IMonitoredItem> monitoredItems, IList<ServiceResult> errors)
        {
            foreach (var group in Groups(monitoredItems)) {
                var items = Pick(monitoredItems, group.Value);
                var subErrors = Empty<ServiceResult>(items.Count);
                group.Key.SetMonitoringMode(context, monitoringMode, items, subErrors);
                for (var j = 0; j < items.Count; j++) {
                    errors[group.Value[j]] = subErrors[j];
                }
            }
        }

        private static Dictionary<INodeManager, List<int>> Groups(IList<IMonitoredItem> monitoredItems)
        {
            var groups = new Dictionary<INodeManager, List<int>>();
            for (var i = 0; i < monitoredItems.Count; i++) {
                var manager = monitoredItems[i]?.NodeManager;
                if (manager == null) {
                    continue;
                }
                List<int> indexes;
                if (!groups.TryGetValue(manager, out indexes)) {
                    groups[manager] = indexes = new List<int>();
                }
                indexes.Add(i);
            }
            return groups;
        }
        #endregion

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This stub only drops the stored continuation points, without disposing them, and
            // leaves the node managers alone. The OPC UA .NET stack disposes each registered node
            // manager when the master manager is disposed.
            lock (syncRoot) {
                continuationPoints.Clear();
            }
        }
    }
}

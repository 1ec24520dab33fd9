// Stand-in of the OPC UA stack, written from this project's callers.
// A node manager over NodeStates: it keeps the predefined nodes of its namespaces and hands each
// read, write, browse, call, history and monitoring request to the node states.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Opc.Ua.Server
{
    /// <summary>The node manager the project derives from.</summary>
    public partial class CustomNodeManager2 : INodeManager2, INodeIdFactory, IDisposable
    {
        private readonly object lockObject = new object();
        private readonly Dictionary<NodeState, List<MonitoredItem>> monitoredNodes = new Dictionary<NodeState, List<MonitoredItem>>();
        private NodeIdDictionary<NodeState> predefinedNodes = new NodeIdDictionary<NodeState>();
        private List<NodeState> rootNotifiers;
        private string[] namespaceUris = new string[0];
        private ushort[] namespaceIndexes = new ushort[0];
        private long lastUsedId;
        private bool autoCompleteEncoding;
        private bool autoCompleteFields;

        #region Constructors
        protected CustomNodeManager2(IServerInternal server, params string[] namespaceUris)
            : this(server, null, namespaceUris)
        {
        }

        protected CustomNodeManager2(IServerInternal server, ApplicationConfiguration configuration, params string[] namespaceUris)
        {
            Server = server;
            Configuration = configuration;
            SystemContext = server.DefaultSystemContext.Copy();
            SystemContext.NodeIdFactory = this;
            if (namespaceUris != null && namespaceUris.Length > 0) {
                SetNamespaces(namespaceUris);
            }
        }
        #endregion

        #region Properties
        public IServerInternal Server { get; private set; }
        protected ApplicationConfiguration Configuration { get; private set; }
        public ServerSystemContext SystemContext { get; private set; }

        /// <summary>The lock that guards the nodes of the manager.</summary>
        public object Lock
        {
            get { return lockObject; }
        }

        /// <summary>The nodes of the manager by node id.</summary>
        protected internal NodeIdDictionary<NodeState> PredefinedNodes
        {
            get { return predefinedNodes; }
        }

        /// <summary>The notifiers the manager linked to the Server object.</summary>
        protected internal List<NodeState> RootNotifiers
        {
            get { return rootNotifiers; }
        }

        public IEnumerable<string> NamespaceUris
        {
            get { return namespaceUris; }
            protected set { SetNamespaces(value != null ? value.ToArray() : new string[0]); }
        }

        /// <summary>The indexes of the namespaces in the server's table; the first one is the default.</summary>
        public IReadOnlyList<ushort> NamespaceIndexes
        {
            get { return namespaceIndexes; }
        }

        public ushort NamespaceIndex
        {
            get { return namespaceIndexes.Length > 0 ? namespaceIndexes[0] : (ushort)0; }
        }

        /// <summary>Whether methods are called on a worker thread (the plain stand-in calls them in place).</summary>
        internal virtual bool UseAsyncMethodCalls
        {
            get { return false; }
        }

        /// <summary>Whether data type definitions get their encodings filled in.</summary>
        internal virtual bool AutoCompleteDataTypeDefinitionEncoding
        {
            get { return autoCompleteEncoding; }
            set { autoCompleteEncoding = value; }
        }

        /// <summary>Whether data type definitions get their fields filled in.</summary>
        internal virtual bool AutoCompleteDataTypeDefinitionFields
        {
            get { return autoCompleteFields; }
            set { autoCompleteFields = value; }
        }

        /// <summary>Whether imported nodes become the specific state classes rather than the generic ones.</summary>
        internal virtual bool UseNonGenericNodeInstances
        {
            get { return false; }
        }
        #endregion

        #region Namespaces
        /// <summary>Sets the namespaces of the manager, adding them to the server's table.</summary>
        protected void SetNamespaces(params string[] namespaceUris)
        {
            this.namespaceUris = namespaceUris ?? new string[0];
            var indexes = new List<ushort>();
            foreach (var uri in this.namespaceUris) {
                var index = Server.NamespaceUris.GetIndex(uri);
                if (index < 0) {
                    index = (int)Server.NamespaceUris.Append(uri);
                }
                indexes.Add((ushort)index);
            }
            namespaceIndexes = indexes.ToArray();
        }

        protected virtual bool IsNodeIdInNamespace(NodeId nodeId)
        {
            if (NodeId.IsNull(nodeId)) {
                return false;
            }
            return Array.IndexOf(namespaceIndexes, nodeId.NamespaceIndex) >= 0;
        }

        /// <summary>Makes a new numeric node id in the default namespace.</summary>
        public virtual NodeId New(ISystemContext context, NodeState node)
        {
            lock (lockObject) {
                NodeId nodeId;
                do {
                    nodeId = new NodeId((uint)Interlocked.Increment(ref lastUsedId), NamespaceIndex);
                }
                while (predefinedNodes.ContainsKey(nodeId));
                return nodeId;
            }
        }
        #endregion

        #region Address space
        public virtual void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            // In the OPC UA stack, CreateAddressSpace loads the manager's predefined nodes and
            // links their references. This stub loads nothing: it only makes sure the node
            // dictionary exists, so the address space stays empty until a derived class adds
            // nodes.
            lock (lockObject) {
                if (predefinedNodes == null) {
                    predefinedNodes = new NodeIdDictionary<NodeState>();
                }
            }
        }

        public virtual void DeleteAddressSpace()
        {
            lock (lockObject) {
                predefinedNodes.Clear();
                monitoredNodes.Clear();
                rootNotifiers = null;
            }
        }

        /// <summary>Returns the node of the manager with the id, or null.</summary>
        public NodeState Find(NodeId nodeId)
        {
            if (NodeId.IsNull(nodeId)) {
                return null;
            }
            lock (lockObject) {
                NodeState node;
                return predefinedNodes.TryGetValue(nodeId, out node) ? node : null;
            }
        }

        protected virtual NodeState AddBehaviourToPredefinedNode(ISystemContext context, NodeState predefinedNode)
        {
            return predefinedNode;
        }

        /// <summary>Adds the node and its children to the manager and links the reverse references.</summary>
        protected internal virtual void AddPredefinedNode(ISystemContext context, NodeState predefinedNode)
        {
            var activeNode = AddBehaviourToPredefinedNode(context, predefinedNode) ?? predefinedNode;
            lock (lockObject) {
                Register(context, activeNode);
            }
            AddReverseReferences(context, activeNode);
        }

        private void Register(ISystemContext context, NodeState node)
        {
            if (!NodeId.IsNull(node.NodeId)) {
                predefinedNodes[node.NodeId] = node;
            }
            var type = node as BaseTypeState;
            if (type != null && !NodeId.IsNull(type.SuperTypeId)) {
                Server.TypeTree.AddSubtype(type.NodeId, type.SuperTypeId);
            }
            var children = new List<BaseInstanceState>();
            node.GetChildren(context, children);
            foreach (var child in children) {
                Register(context, child);
            }
        }

        /// <summary>Adds the reverse of each reference of the node (and its children) to the target.</summary>
        private void AddReverseReferences(ISystemContext context, NodeState node)
        {
            var references = new List<IReference>();
            node.GetReferences(context, references);
            foreach (var reference in references) {
                if (reference.TargetId == null || reference.TargetId.IsAbsolute) {
                    continue;
                }
                var targetId = ExpandedNodeId.ToNodeId(reference.TargetId, Server.NamespaceUris);
                var target = (reference as NodeStateReference)?.Target ?? Find(targetId);
                if (target == null && Server.NodeManager != null) {
                    INodeManager manager;
                    target = (Server.NodeManager.GetManagerHandle(targetId, out manager) as NodeHandle)?.Node;
                }
                if (target != null && !target.ReferenceExists(reference.ReferenceTypeId, !reference.IsInverse, node.NodeId)) {
                    target.AddReference(reference.ReferenceTypeId, !reference.IsInverse, node.NodeId);
                }
            }
            var children = new List<BaseInstanceState>();
            node.GetChildren(context, children);
            foreach (var child in children) {
                AddReverseReferences(context, child);
            }
        }

        /// <summary>Adds the reverse references that point to nodes of other managers to the table.</summary>
        protected void AddReverseReferences(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            List<NodeState> nodes;
            lock (lockObject) {
                nodes = predefinedNodes.Values.ToList();
            }
            foreach (var node in nodes) {
                var references = new List<IReference>();
                node.GetReferences(SystemContext, references);
                foreach (var reference in references) {
                    if (reference.TargetId == null || reference.TargetId.IsAbsolute) {
                        continue;
                    }
                    var targetId = ExpandedNodeId.ToNodeId(reference.TargetId, Server.NamespaceUris);
                    var target = Find(targetId);
                    if (target != null) {
                        if (!target.ReferenceExists(reference.ReferenceTypeId, !reference.IsInverse, node.NodeId)) {
                            target.AddReference(reference.ReferenceTypeId, !reference.IsInverse, node.NodeId);
                        }
                        continue;
                    }
                    IList<IReference> list;
                    if (!externalReferences.TryGetValue(targetId, out list)) {
                        externalReferences[targetId] = list = new List<IReference>();
                    }
                    list.Add(new NodeStateReference(reference.ReferenceTypeId, !reference.IsInverse, node.NodeId));
                }
            }
        }

        internal void CollectReverseReferences(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            AddReverseReferences(externalReferences);
        }

        /// <summary>Adds the references whose source node belongs to this manager (and takes them out of the table).</summary>
        public virtual void AddReferences(IDictionary<NodeId, IList<IReference>> references)
        {
            lock (lockObject) {
                foreach (var sourceId in references.Keys.ToList()) {
                    NodeState source;
                    if (!predefinedNodes.TryGetValue(sourceId, out source)) {
                        continue;
                    }
                    foreach (var reference in references[sourceId]) {
                        source.AddReference(reference.ReferenceTypeId, reference.IsInverse, reference.TargetId);
                    }
                    references.Remove(sourceId);
                }
            }
        }

        public virtual ServiceResult DeleteReference(object sourceHandle, NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId, bool deleteBidirectional)
        {
            var source = (sourceHandle as NodeHandle)?.Node;
            if (source == null) {
                return StatusCodes.BadNodeIdUnknown;
            }
            lock (lockObject) {
                source.RemoveReference(referenceTypeId, isInverse, targetId);
                if (deleteBidirectional) {
                    var target = Find(ExpandedNodeId.ToNodeId(targetId, Server.NamespaceUris));
                    target?.RemoveReference(referenceTypeId, !isInverse, source.NodeId);
                }
            }
            return ServiceResult.Good;
        }

        /// <summary>Removes the node and its children, and the node from its parent; the references to other nodes go into the list.</summary>
        protected virtual void RemovePredefinedNode(ISystemContext context, NodeState node, List<LocalReference> referencesToRemove)
        {
            lock (lockObject) {
                predefinedNodes.Remove(node.NodeId);
                (node as BaseInstanceState)?.Parent?.RemoveChild((BaseInstanceState)node);
                var references = new List<IReference>();
                node.GetReferences(context, references);
                foreach (var reference in references) {
                    if (reference.TargetId == null || reference.TargetId.IsAbsolute) {
                        continue;
                    }
                    referencesToRemove.Add(new LocalReference(node.NodeId, reference.ReferenceTypeId, reference.IsInverse, ExpandedNodeId.ToNodeId(reference.TargetId, Server.NamespaceUris)));
                }
                var children = new List<BaseInstanceState>();
                node.GetChildren(context, children);
                foreach (var child in children) {
                    RemovePredefinedNode(context, child, referencesToRemove);
                }
                rootNotifiers?.Remove(node);
            }
        }

        /// <summary>Deletes the node and removes it from its parent; with deleteReferences also the reverse references from the targets.</summary>
        protected internal virtual bool DeleteNode(ServerSystemContext context, NodeId nodeId, bool deleteReferences = true)
        {
            var node = Find(nodeId);
            if (node == null) {
                return false;
            }
            var referencesToRemove = new List<LocalReference>();
            RemovePredefinedNode(context, node, referencesToRemove);

            var instance = node as BaseInstanceState;
            if (instance != null && instance.Parent != null) {
                instance.Parent.RemoveChild(instance);
            }

            foreach (var reference in referencesToRemove) {
                if (!deleteReferences) {
                    break;
                }
                var target = Find(reference.TargetId);
                if (target == null && Server.NodeManager != null) {
                    INodeManager manager;
                    target = (Server.NodeManager.GetManagerHandle(reference.TargetId, out manager) as NodeHandle)?.Node;
                }
                target?.RemoveReference(reference.ReferenceTypeId, !reference.IsInverse, reference.SourceId);
            }
            return true;
        }

        /// <summary>Links the notifier to the Server object, so its events reach the items monitoring the server.</summary>
        protected virtual void AddRootNotifier(NodeState notifier)
        {
            lock (lockObject) {
                if (rootNotifiers == null) {
                    rootNotifiers = new List<NodeState>();
                }
                if (rootNotifiers.Contains(notifier)) {
                    return;
                }
                rootNotifiers.Add(notifier);
            }
            var server = Server.ServerObject;
            if (server != null && !ReferenceEquals(server, notifier)) {
                notifier.AddNotifier(SystemContext, ReferenceTypeIds.HasNotifier, true, server);
                server.AddNotifier(SystemContext, ReferenceTypeIds.HasNotifier, false, notifier);
            }
        }

        protected virtual void RemoveRootNotifier(NodeState notifier)
        {
            lock (lockObject) {
                rootNotifiers?.Remove(notifier);
            }
            Server.ServerObject?.RemoveNotifier(SystemContext, notifier, true);
        }
        #endregion

        #region Handles
        public virtual object GetManagerHandle(NodeId nodeId)
        {
            lock (lockObject) {
                return GetManagerHandle(SystemContext, nodeId, null);
            }
        }

        protected virtual NodeHandle GetManagerHandle(ServerSystemContext context, NodeId nodeId, IDictionary<NodeId, NodeState> cache)
        {
            if (!IsNodeIdInNamespace(nodeId)) {
                return null;
            }
            NodeState node;
            if (!predefinedNodes.TryGetValue(nodeId, out node)) {
                return null;
            }
            return new NodeHandle(nodeId, node);
        }

        public virtual NodeMetadata GetNodeMetadata(OperationContext context, object targetHandle, BrowseResultMask resultMask)
        {
            var node = (targetHandle as NodeHandle)?.Node;
            if (node == null) {
                return null;
            }
            var metadata = new NodeMetadata(targetHandle, node.NodeId);
            metadata.NodeClass = node.NodeClass;
            metadata.BrowseName = node.BrowseName;
            metadata.DisplayName = node.DisplayName;
            metadata.WriteMask = node.WriteMask;
            var instance = node as BaseInstanceState;
            if (instance != null && !NodeId.IsNull(instance.TypeDefinitionId)) {
                metadata.TypeDefinition = instance.TypeDefinitionId;
            }
            return metadata;
        }
        #endregion

        #region Views
        public virtual bool IsNodeInView(OperationContext context, NodeId viewId, object nodeHandle)
        {
            var node = (nodeHandle as NodeHandle)?.Node;
            return node != null && IsNodeInView(SystemContext.Copy(context), viewId, node);
        }

        protected virtual bool IsNodeInView(ServerSystemContext context, ContinuationPoint continuationPoint, NodeState node)
        {
            return IsNodeInView(context, continuationPoint.View?.ViewId, node);
        }

        /// <summary>Views are not modelled: every node is in every view.</summary>
        protected virtual bool IsNodeInView(ServerSystemContext context, NodeId viewId, NodeState node)
        {
            return true;
        }
        #endregion

        #region Browse
        /// <summary>Adds the references of the node to browse; keeps a continuation point when the maximum is reached.</summary>
        public virtual void Browse(OperationContext context, ref ContinuationPoint continuationPoint, IList<ReferenceDescription> references)
        {
            var handle = continuationPoint.NodeToBrowse as NodeHandle;
            var node = handle?.Node;
            if (node == null) {
                throw new ServiceResultException(StatusCodes.BadNodeIdUnknown);
            }

            var systemContext = SystemContext.Copy(context);
            if (continuationPoint.View != null && !NodeId.IsNull(continuationPoint.View.ViewId) && !IsNodeInView(systemContext, continuationPoint, node)) {
                throw new ServiceResultException(StatusCodes.BadNodeNotInView);
            }

            var browser = continuationPoint.Data as NodeBrowser;
            if (browser == null) {
                lock (lockObject) {
                    browser = node.CreateBrowser(systemContext, continuationPoint.View, continuationPoint.ReferenceTypeId, continuationPoint.IncludeSubtypes, continuationPoint.BrowseDirection, null, null, false);
                }
            }

            var mask = continuationPoint.ResultMask;
            var added = 0;
            for (var reference = browser.Next(); reference != null; reference = browser.Next()) {
                var description = CreateReferenceDescription(context, reference, mask, continuationPoint.NodeClassMask);
                if (description == null) {
                    continue;
                }
                references.Add(description);
                added++;
                if (continuationPoint.MaxResultsToReturn > 0 && added >= continuationPoint.MaxResultsToReturn) {
                    continuationPoint.Data = browser;
                    continuationPoint.Index += added;
                    return;
                }
            }
            continuationPoint = null;
        }

        private ReferenceDescription CreateReferenceDescription(OperationContext context, IReference reference, BrowseResultMask mask, uint nodeClassMask)
        {
            var target = (reference as NodeStateReference)?.Target;
            if (target == null && !reference.TargetId.IsAbsolute) {
                target = Find(ExpandedNodeId.ToNodeId(reference.TargetId, Server.NamespaceUris));
            }

            var nodeClass = NodeClass.Unspecified;
            QualifiedName browseName = null;
            LocalizedText displayName = null;
            ExpandedNodeId typeDefinition = null;

            if (target != null) {
                nodeClass = target.NodeClass;
                browseName = target.BrowseName;
                displayName = target.DisplayName;
                var instance = target as BaseInstanceState;
                if (instance != null && !NodeId.IsNull(instance.TypeDefinitionId)) {
                    typeDefinition = instance.TypeDefinitionId;
                }
            }
            else if (Server.NodeManager != null) {
                var metadata = Server.NodeManager.GetNodeMetadata(context, reference.TargetId, mask);
                if (metadata != null) {
                    nodeClass = metadata.NodeClass;
                    browseName = metadata.BrowseName;
                    displayName = metadata.DisplayName;
                    typeDefinition = metadata.TypeDefinition;
                }
            }

            if (nodeClassMask != 0 && nodeClass != NodeClass.Unspecified && (nodeClassMask & (uint)nodeClass) == 0) {
                return null;
            }

            var description = new ReferenceDescription();
            description.NodeId = reference.TargetId;
            if ((mask & BrowseResultMask.ReferenceTypeId) != 0) {
                description.ReferenceTypeId = reference.ReferenceTypeId;
            }
            if ((mask & BrowseResultMask.IsForward) != 0) {
                description.IsForward = !reference.IsInverse;
            }
            if ((mask & BrowseResultMask.NodeClass) != 0) {
                description.NodeClass = nodeClass;
            }
            if ((mask & BrowseResultMask.BrowseName) != 0) {
                description.BrowseName = browseName;
            }
            if ((mask & BrowseResultMask.DisplayName) != 0) {
                description.DisplayName = displayName;
            }
            if ((mask & BrowseResultMask.TypeDefinition) != 0 && (nodeClass == NodeClass.Object || nodeClass == NodeClass.Variable)) {
                description.TypeDefinition = typeDefinition;
            }
            return description;
        }
        #endregion

        #region Read/Write
        public virtual void Read(OperationContext context, double maxAge, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            var cache = new NodeIdDictionary<NodeState>();
            var nodesToValidate = new List<NodeHandle>();
            lock (lockObject) {
                for (var i = 0; i < nodesToRead.Count; i++) {
                    var handle = GetManagerHandle(systemContext, nodesToRead[i].NodeId, cache);
                    if (handle == null) {
                        errors[i] = StatusCodes.BadNodeIdUnknown;
                        continue;
                    }
                    handle.Index = i;
                    nodesToValidate.Add(handle);
                }
            }
            Read(systemContext, nodesToRead, values, errors, nodesToValidate, cache);
        }

        /// <summary>Reads the attributes of the nodes in the list.</summary>
        protected virtual void Read(ServerSystemContext context, IList<ReadValueId> nodesToRead, IList<DataValue> values, IList<ServiceResult> errors, List<NodeHandle> nodesToValidate, IDictionary<NodeId, NodeState> cache)
        {
            foreach (var handle in nodesToValidate) {
                var nodeToRead = nodesToRead[handle.Index];
                var value = new DataValue();
                values[handle.Index] = value;
                if (handle.Node == null) {
                    errors[handle.Index] = StatusCodes.BadNodeIdUnknown;
                    continue;
                }
                try {
                    lock (lockObject) {
                        errors[handle.Index] = handle.Node.ReadAttribute(context, nodeToRead.AttributeId, NumericRange.Parse(nodeToRead.IndexRange), nodeToRead.DataEncoding, value);
                    }
                }
                catch (ServiceResultException e) {
                    errors[handle.Index] = e.Result;
                }
            }
        }

        public virtual void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            var cache = new NodeIdDictionary<NodeState>();
            var nodesToValidate = new List<NodeHandle>();
            lock (lockObject) {
                for (var i = 0; i < nodesToWrite.Count; i++) {
                    var handle = GetManagerHandle(systemContext, nodesToWrite[i].NodeId, cache);
                    if (handle == null) {
                        errors[i] = StatusCodes.BadNodeIdUnknown;
                        continue;
                    }
                    handle.Index = i;
                    nodesToValidate.Add(handle);
                }
            }
            Write(systemContext, nodesToWrite, errors, nodesToValidate, cache);
        }

        /// <summary>Writes the attributes of the nodes in the list and reports the changes.</summary>
        protected virtual void Write(ServerSystemContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors, List<NodeHandle> nodesToValidate, IDictionary<NodeId, NodeState> cache)
        {
            foreach (var handle in nodesToValidate) {
                var nodeToWrite = nodesToWrite[handle.Index];
                if (handle.Node == null) {
                    errors[handle.Index] = StatusCodes.BadNodeIdUnknown;
                    continue;
                }
                try {
                    lock (lockObject) {
                        errors[handle.Index] = handle.Node.WriteAttribute(context, nodeToWrite.AttributeId, NumericRange.Parse(nodeToWrite.IndexRange), nodeToWrite.Value);
                        handle.Node.ClearChangeMasks(context, false);
                    }
                }
                catch (ServiceResultException e) {
                    errors[handle.Index] = e.Result;
                }
            }
        }
        #endregion

        #region Call
        public virtual void Call(OperationContext context, IList<CallMethodRequest> methodsToCall, IList<CallMethodResult> results, IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            for (var i = 0; i < methodsToCall.Count; i++) {
                var request = methodsToCall[i];
                MethodState method;
                lock (lockObject) {
                    method = GetManagerHandle(systemContext, request.MethodId, null)?.Node as MethodState;
                    // a method of the object's type (a condition's Acknowledge, ...) is the object's method declared by it.
                    if (method == null) {
                        method = GetManagerHandle(systemContext, request.ObjectId, null)?.Node?.GetChildren().OfType<MethodState>().FirstOrDefault(m => m.MethodDeclarationId == request.MethodId);
                    }
                }
                if (method == null) {
                    errors[i] = StatusCodes.BadMethodInvalid;
                    continue;
                }
                if (results[i] == null) {
                    results[i] = new CallMethodResult();
                }
                try {
                    errors[i] = Call(systemContext, request, method, results[i]);
                }
                catch (ServiceResultException e) {
                    errors[i] = e.Result;
                }
            }
        }

        /// <summary>Calls the method and fills the result.</summary>
        protected virtual ServiceResult Call(ISystemContext context, CallMethodRequest methodToCall, MethodState method, CallMethodResult result)
        {
            var argumentErrors = new List<ServiceResult>();
            var outputArguments = new List<Variant>();
            var inputArguments = methodToCall.InputArguments != null ? (IList<Variant>)methodToCall.InputArguments : new List<Variant>();

            var error = method.Call(context, methodToCall.ObjectId, inputArguments, argumentErrors, outputArguments);

            var argumentResults = new StatusCodeCollection();
            var anyArgumentError = false;
            foreach (var argumentError in argumentErrors) {
                var code = argumentError != null ? argumentError.StatusCode : (StatusCode)StatusCodes.Good;
                anyArgumentError |= StatusCode.IsBad(code);
                argumentResults.Add(code);
            }
            if (anyArgumentError) {
                result.InputArgumentResults = argumentResults;
            }
            result.OutputArguments = new VariantCollection(outputArguments);
            result.StatusCode = error != null ? error.StatusCode : (StatusCode)StatusCodes.Good;
            return error ?? ServiceResult.Good;
        }
        #endregion

        #region History
        public virtual void HistoryRead(OperationContext context, HistoryReadDetails details, TimestampsToReturn timestampsToReturn, bool releaseContinuationPoints, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            var cache = new NodeIdDictionary<NodeState>();
            var nodesToProcess = new List<NodeHandle>();
            lock (lockObject) {
                for (var i = 0; i < nodesToRead.Count; i++) {
                    var handle = GetManagerHandle(systemContext, nodesToRead[i].NodeId, cache);
                    if (handle == null) {
                        errors[i] = StatusCodes.BadNodeIdUnknown;
                        continue;
                    }
                    handle.Index = i;
                    nodesToProcess.Add(handle);
                }
            }

            if (releaseContinuationPoints) {
                HistoryReleaseContinuationPoints(systemContext, nodesToRead, errors, nodesToProcess, cache);
            }
            else if (details is ReadRawModifiedDetails) {
                HistoryReadRawModified(systemContext, (ReadRawModifiedDetails)details, timestampsToReturn, nodesToRead, results, errors, nodesToProcess, cache);
            }
            else if (details is ReadProcessedDetails) {
                HistoryReadProcessed(systemContext, (ReadProcessedDetails)details, timestampsToReturn, nodesToRead, results, errors, nodesToProcess, cache);
            }
            else if (details is ReadAtTimeDetails) {
                HistoryReadAtTime(systemContext, (ReadAtTimeDetails)details, timestampsToReturn, nodesToRead, results, errors, nodesToProcess, cache);
            }
            else if (details is ReadEventDetails) {
                HistoryReadEvents(systemContext, (ReadEventDetails)details, timestampsToReturn, nodesToRead, results, errors, nodesToProcess, cache);
            }
            else {
                Unsupported(errors, nodesToProcess);
            }
        }

        private static void Unsupported(IList<ServiceResult> errors, List<NodeHandle> nodesToProcess)
        {
            foreach (var handle in nodesToProcess) {
                errors[handle.Index] = StatusCodes.BadHistoryOperationUnsupported;
            }
        }

        protected virtual void HistoryReleaseContinuationPoints(ServerSystemContext context, IList<HistoryReadValueId> nodesToRead, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryReadRawModified(ServerSystemContext context, ReadRawModifiedDetails details, TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryReadProcessed(ServerSystemContext context, ReadProcessedDetails details, TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryReadAtTime(ServerSystemContext context, ReadAtTimeDetails details, TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryReadEvents(ServerSystemContext context, ReadEventDetails details, TimestampsToReturn timestampsToReturn, IList<HistoryReadValueId> nodesToRead, IList<HistoryReadResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        public virtual void HistoryUpdate(OperationContext context, Type detailsType, IList<HistoryUpdateDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            var cache = new NodeIdDictionary<NodeState>();
            var nodesToProcess = new List<NodeHandle>();
            lock (lockObject) {
                for (var i = 0; i < nodesToUpdate.Count; i++) {
                    var handle = GetManagerHandle(systemContext, nodesToUpdate[i].NodeId, cache);
                    if (handle == null) {
                        errors[i] = StatusCodes.BadNodeIdUnknown;
                        continue;
                    }
                    handle.Index = i;
                    nodesToProcess.Add(handle);
                }
            }

            if (detailsType == typeof(UpdateDataDetails)) {
                HistoryUpdateData(systemContext, nodesToUpdate.Cast<UpdateDataDetails>().ToList(), results, errors, nodesToProcess, cache);
            }
            else if (detailsType == typeof(UpdateStructureDataDetails)) {
                HistoryUpdateStructureData(systemContext, nodesToUpdate.Cast<UpdateStructureDataDetails>().ToList(), results, errors, nodesToProcess, cache);
            }
            else if (detailsType == typeof(UpdateEventDetails)) {
                HistoryUpdateEvents(systemContext, nodesToUpdate.Cast<UpdateEventDetails>().ToList(), results, errors, nodesToProcess, cache);
            }
            else if (detailsType == typeof(DeleteRawModifiedDetails)) {
                HistoryDeleteRawModified(systemContext, nodesToUpdate.Cast<DeleteRawModifiedDetails>().ToList(), results, errors, nodesToProcess, cache);
            }
            else if (detailsType == typeof(DeleteAtTimeDetails)) {
                HistoryDeleteAtTime(systemContext, nodesToUpdate.Cast<DeleteAtTimeDetails>().ToList(), results, errors, nodesToProcess, cache);
            }
            else if (detailsType == typeof(DeleteEventDetails)) {
                HistoryDeleteEvents(systemContext, nodesToUpdate.Cast<DeleteEventDetails>().ToList(), results, errors, nodesToProcess, cache);
            }
            else {
                Unsupported(errors, nodesToProcess);
            }
        }

        protected virtual void HistoryUpdateData(ServerSystemContext context, IList<UpdateDataDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryUpdateStructureData(ServerSystemContext context, IList<UpdateStructureDataDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryUpdateEvents(ServerSystemContext context, IList<UpdateEventDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryDeleteRawModified(ServerSystemContext context, IList<DeleteRawModifiedDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryDeleteAtTime(ServerSystemContext context, IList<DeleteAtTimeDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }

        protected virtual void HistoryDeleteEvents(ServerSystemContext context, IList<DeleteEventDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache)
        {
            Unsupported(errors, nodesToProcess);
        }
        #endregion

        #region Monitored items
        /// <summary>
        /// The filterErrors list is never written here. In the stack, CreateMonitoredItems puts
        /// each item's filter result there, such as the outcome of checking an event filter.
        /// </summary>
        public virtual void CreateMonitoredItems(OperationContext context, uint subscriptionId, double publishingInterval, TimestampsToReturn timestampsToReturn, IList<MonitoredItemCreateRequest> itemsToCreate, IList<ServiceResult> errors, IList<MonitoringFilterResult> filterErrors, IList<IMonitoredItem> monitoredItems)
        {
            var systemContext = SystemContext.Copy(context);
            var createdHandles = new List<NodeHandle>();
            var createdItems = new List<IMonitoredItem>();

            for (var i = 0; i < itemsToCreate.Count; i++) {
                try {
                    var request = itemsToCreate[i];
                    var itemToMonitor = request.ItemToMonitor;
                    NodeHandle handle;
                    lock (lockObject) {
                        handle = GetManagerHandle(systemContext, itemToMonitor.NodeId, null);
                    }
                    if (handle == null || handle.Node == null) {
                        errors[i] = StatusCodes.BadNodeIdUnknown;
                        continue;
                    }

                    var parameters = request.RequestedParameters ?? new MonitoringParameters();
                    var filter = parameters.Filter?.Body as MonitoringFilter;
                    var isEvent = itemToMonitor.AttributeId == Attributes.EventNotifier;

                    if (isEvent) {
                        if (handle.Node.NodeClass != NodeClass.Object && handle.Node.NodeClass != NodeClass.View) {
                            errors[i] = StatusCodes.BadAttributeIdInvalid;
                            continue;
                        }
                        if (filter != null && !(filter is EventFilter)) {
                            errors[i] = StatusCodes.BadFilterNotAllowed;
                            continue;
                        }
                    }
                    else {
                        if (filter != null && !(filter is DataChangeFilter)) {
                            errors[i] = StatusCodes.BadFilterNotAllowed;
                            continue;
                        }
                        var probe = new DataValue();
                        ServiceResult probeResult;
                        lock (lockObject) {
                            probeResult = handle.Node.ReadAttribute(systemContext, itemToMonitor.AttributeId, NumericRange.Parse(itemToMonitor.IndexRange), itemToMonitor.DataEncoding, probe);
                        }
                        if (probeResult != null && (probeResult.StatusCode == StatusCodes.BadAttributeIdInvalid || probeResult.StatusCode == StatusCodes.BadNodeIdUnknown)) {
                            errors[i] = probeResult;
                            continue;
                        }
                    }

                    var samplingInterval = parameters.SamplingInterval < 0 ? publishingInterval : parameters.SamplingInterval;
                    var item = new MonitoredItem(Server, this, handle, subscriptionId, Subscription.NextMonitoredItemId(), context.Session, itemToMonitor, context.DiagnosticsMask, timestampsToReturn, request.MonitoringMode, parameters.ClientHandle, filter, filter, null, samplingInterval, parameters.QueueSize, parameters.DiscardOldest, 0);

                    lock (lockObject) {
                        List<MonitoredItem> items;
                        if (!monitoredNodes.TryGetValue(handle.Node, out items)) {
                            monitoredNodes[handle.Node] = items = new List<MonitoredItem>();
                            handle.Node.OnReportEvent += OnReportEvent;
                        }
                        items.Add(item);
                    }
                    if (isEvent) {
                        handle.Node.SetAreEventsMonitored(systemContext, true, true);
                    }

                    monitoredItems[i] = item;
                    errors[i] = ServiceResult.Good;
                    createdHandles.Add(handle);
                    createdItems.Add(item);

                    OnMonitoredItemCreated(systemContext, handle, item);
                    if (!isEvent) {
                        ReadInitialValue(systemContext, handle, item);
                    }
                }
                catch (ServiceResultException e) {
                    errors[i] = e.Result;
                }
            }

            OnCreateMonitoredItemsComplete(systemContext, createdHandles, createdItems);
        }

        /// <summary>Hands an event the node reported to the event items monitoring the node.</summary>
        private void OnReportEvent(ISystemContext context, NodeState node, IFilterTarget e)
        {
            List<MonitoredItem> items;
            lock (lockObject) {
                if (!monitoredNodes.TryGetValue(node, out items)) {
                    return;
                }
                items = items.ToList();
            }
            foreach (var item in items) {
                if (item.IsEventItem) {
                    item.QueueEvent(e);
                }
            }
        }

        /// <summary>Queues the retained conditions of the monitored nodes to their event items (a client's ConditionRefresh).</summary>
        public virtual ServiceResult ConditionRefresh(OperationContext context, IList<IEventMonitoredItem> monitoredItems)
        {
            var systemContext = SystemContext.Copy(context);
            foreach (var item in monitoredItems) {
                var node = ((item as MonitoredItem)?.ManagerHandle as NodeHandle)?.Node;
                if (node == null) {
                    continue;
                }
                var events = new List<IFilterTarget>();
                lock (lockObject) {
                    node.ConditionRefresh(systemContext, events, true);
                }
                foreach (var e in events) {
                    item.QueueEvent(e);
                }
            }
            return ServiceResult.Good;
        }

        /// <summary>Queues the current value of the node as the item's first value.</summary>
        protected virtual void ReadInitialValue(ServerSystemContext context, NodeHandle handle, MonitoredItem monitoredItem)
        {
            var value = new DataValue();
            ServiceResult error;
            lock (lockObject) {
                error = handle.Node.ReadAttribute(context, monitoredItem.AttributeId, monitoredItem.IndexRange, monitoredItem.DataEncoding, value);
            }
            monitoredItem.QueueValue(value, error);
        }

        /// <summary>
        /// As when items are created, filterErrors is left untouched here, unlike the stack, which
        /// writes each modified item's filter result into it.
        /// </summary>
        public virtual void ModifyMonitoredItems(OperationContext context, TimestampsToReturn timestampsToReturn, IList<IMonitoredItem> monitoredItems, IList<MonitoredItemModifyRequest> itemsToModify, IList<ServiceResult> errors, IList<MonitoringFilterResult> filterErrors)
        {
            var systemContext = SystemContext.Copy(context);
            var handles = new List<NodeHandle>();
            var modified = new List<IMonitoredItem>();
            for (var i = 0; i < monitoredItems.Count; i++) {
                var item = monitoredItems[i] as MonitoredItem;
                if (item == null) {
                    continue;
                }
                var parameters = itemsToModify[i].RequestedParameters ?? new MonitoringParameters();
                var filter = parameters.Filter?.Body as MonitoringFilter;
                var samplingInterval = parameters.SamplingInterval < 0 ? item.SamplingInterval : parameters.SamplingInterval;
                errors[i] = item.ModifyAttributes(context.DiagnosticsMask, timestampsToReturn, parameters.ClientHandle, filter ?? item.OriginalFilter, filter ?? item.Filter, null, samplingInterval, parameters.QueueSize, parameters.DiscardOldest);
                var handle = item.ManagerHandle as NodeHandle;
                handles.Add(handle);
                modified.Add(item);
                OnMonitoredItemModified(systemContext, handle, item);
            }
            OnModifyMonitoredItemsComplete(systemContext, handles, modified);
        }

        public virtual void DeleteMonitoredItems(OperationContext context, IList<IMonitoredItem> monitoredItems, IList<ServiceResult> errors)
        {
            var systemContext = SystemContext.Copy(context);
            var handles = new List<NodeHandle>();
            var deleted = new List<IMonitoredItem>();
            for (var i = 0; i < monitoredItems.Count; i++) {
                var item = monitoredItems[i] as MonitoredItem;
                if (item == null) {
                    continue;
                }
                var handle = item.ManagerHandle as NodeHandle;
                var node = handle?.Node;
                if (node != null) {
                    lock (lockObject) {
                        List<MonitoredItem> items;
                        if (monitoredNodes.TryGetValue(node, out items)) {
                            items.Remove(item);
                            if (items.Count == 0) {
                                monitoredNodes.Remove(node);
                                node.OnReportEvent -= OnReportEvent;
                            }
                        }
                    }
                    if (item.IsEventItem) {
                        node.SetAreEventsMonitored(systemContext, false, true);
                    }
                }
                errors[i] = ServiceResult.Good;
                handles.Add(handle);
                deleted.Add(item);
                OnMonitoredItemDeleted(systemContext, handle, item);
            }
            OnDeleteMonitoredItemsComplete(systemContext, handles, deleted);
        }

        public virtual void SetMonitoringMode(OperationContext context, MonitoringMode monitoringMode, IList<IMonitoredItem> monitoredItems, IList<ServiceResult> errors)
        {
            for (var i = 0; i < monitoredItems.Count; i++) {
                var item = monitoredItems[i] as MonitoredItem;
                if (item == null) {
                    continue;
                }
                item.SetMonitoringMode(monitoringMode);
                errors[i] = ServiceResult.Good;
            }
        }

        protected virtual void OnMonitoredItemCreated(ServerSystemContext context, NodeHandle handle, MonitoredItem monitoredItem)
        {
        }

        protected virtual void OnMonitoredItemModified(ServerSystemContext context, NodeHandle handle, MonitoredItem monitoredItem)
        {
        }

        protected virtual void OnMonitoredItemDeleted(ServerSystemContext context, NodeHandle handle, MonitoredItem monitoredItem)
        {
        }

        private protected virtual void OnCreateMonitoredItemsComplete(ServerSystemContext context, IList<NodeHandle> handles, IList<IMonitoredItem> monitoredItems)
        {
        }

        private protected virtual void OnModifyMonitoredItemsComplete(ServerSystemContext context, IList<NodeHandle> handles, IList<IMonitoredItem> monitoredItems)
        {
        }

        private protected virtual void OnDeleteMonitoredItemsComplete(ServerSystemContext context, IList<NodeHandle> handles, IList<IMonitoredItem> monitoredItems)
        {
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) {
                lock (lockObject) {
                    predefinedNodes.Clear();
                    monitoredNodes.Clear();
                }
            }
        }
        #endregion
    }
}

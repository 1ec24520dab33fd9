#if OPCUAFX_UASDK
namespace Opc.DaldaNix.Server {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Opc.Ua;
    using Opc.Ua.Server;

    internal class OpcNodeManagerProxy : CustomNodeManager2, IOpcNamespaceResolver {
        private readonly IOpcNamespaceResolver namespacesOwner;
        private Boolean addressSpaceIsCreated;
        private List<IOpcNode> preparedNotifierNodes;
        private List<OpcDataTypeNode> preparedDataTypeNodes;
        private Dictionary<OpcDataTypeDictionary, OpcDataTypeDictionaryNode> typeDictionaryNodes;

        public OpcNodeManagerProxy(OpcNodeManager target, IServerInternal server, ApplicationConfiguration configuration, IOpcNamespaceResolver namespacesOwner)
        : base(server, configuration) {
            Debug.Assert(target != null, "The parameter 'target' must not be null.");
            Debug.Assert(server != null, "The parameter 'server' must not be null.");
            Debug.Assert(configuration != null, "The parameter 'configuration' must not be null.");
            Debug.Assert(namespacesOwner != null, "The parameter 'namespacesOwner' must not be null.");

            this.Target = target;
            this.InternalData = server;
            this.InternalConfiguration = configuration;

            this.SetNamespaces(target.Namespaces.Select(item => item.Value).ToArray());
            this.namespacesOwner = namespacesOwner;
            target.ResolveNamespaces(this.namespacesOwner);

            this.typeDictionaryNodes = new Dictionary<OpcDataTypeDictionary, OpcDataTypeDictionaryNode>();
        }

        internal override Boolean UseAsyncMethodCalls {
            get { return this.Target.UseAsyncMethodCalls; }
        }

        internal ApplicationConfiguration InternalConfiguration { get; }

        internal IServerInternal InternalData { get; }

        internal OpcServer Owner {
            get {
                IServerInternal server = this.Server;
                if (server != null) {
                    OpcMasterNodeManager manager = server.NodeManager as OpcMasterNodeManager;
                    if (manager != null) {
                        return manager.Owner;
                    }
                }
                return this.namespacesOwner as OpcServer;
            }
        }

        internal OpcNodeManager Target { get; }

        internal void AddNode(
            OpcContext context,
            IOpcNode node) {
            this.AddNode(context, node, () => null);
        }

        internal void AddNode(
            OpcContext context,
            IOpcNode node,
            OpcNodeReference.ReferenceMapProvider resolver) {
            NodeState state = node.GetNodeState();
            if (state == null || !this.HasPredefinedNode(state)) {
                (node as OpcNode)?.Attach(context, this.Target.DefaultNamespace);
                OpcNodeReferenceCollection references = new OpcNodeReferenceCollection();

                OpcDataTypeNode dataTypeNode = node as OpcDataTypeNode;
                if (dataTypeNode != null) {
                    this.AddDataTypeNode(context, dataTypeNode, references);
                }
                else {
                    OpcDataTypeDictionaryNode dictionaryNode = node as OpcDataTypeDictionaryNode;
                    if (dictionaryNode != null) {
                        this.AddDataTypeDictionaryNode(context, dictionaryNode, references);
                    }
                    else {
                        this.AddNodeCore(context, node, references, resolver);
                    }
                }
            }
        }

        internal void AddNotifierNode(IOpcNode node) {
            // if the node manager has been started then we need to find the parent and 
            // add any notifier references and add a notifier reference to the Server object.

            // otherwise the node is kept and added once the address space is created.

            if (this.addressSpaceIsCreated) {
                NodeState state = node.GetNodeState();
                this.AddRootNotifier(state);

                if (state.NodeId != ObjectIds.Server) {
                    this.Server.NodeManager.AddReferences(
                        ObjectIds.Server,
                        new List<IReference> {
                            new NodeStateReference(ReferenceTypeIds.HasNotifier, false, state.NodeId)
                        });
                }
            }
            else {
                if (this.preparedNotifierNodes == null) {
                    this.preparedNotifierNodes = new List<IOpcNode>();
                }
                this.preparedNotifierNodes.Add(node);
            }
        }

        internal void ImplementNode(IOpcNode node) {
            base.AddBehaviourToPredefinedNode(this.SystemContext, node.GetNodeState());
        }

        internal void RemoveNode(
            OpcContext context,
            IOpcNode node,
            OpcLocalReferenceCollection references) {
            OpcDataTypeNode dataTypeNode = node as OpcDataTypeNode;
            if (dataTypeNode != null) {
                this.RemoveDataTypeNode(context, dataTypeNode, references);
            }
            else {
                OpcDataTypeDictionaryNode dictionaryNode = node as OpcDataTypeDictionaryNode;
                if (dictionaryNode != null) {
                    this.RemoveDataTypeDictionaryNode(context, dictionaryNode, references);
                }
                else {
                    this.RemoveNodeCore(context, node, references);
                }
            }
        }

        internal void RemoveNotifierNode(IOpcNode node) {
            // check it the node manager has been started.
            // if it has then we need to remoe any notifier references and
            // remove the notifier reference to the Server object.

            // otherwise the node is only removed from the prepared notifier nodes.
            if (this.addressSpaceIsCreated) {
                NodeState state = node.GetNodeState();
                this.RemoveRootNotifier(state);

                if (state.NodeId != ObjectIds.Server) {
                    this.Server.NodeManager.DeleteReferences(
                        state.NodeId,
                        new List<IReference> {
                            new ReferenceNode(ReferenceTypeIds.HasNotifier, true, ObjectIds.Server)
                        });
                }
            }
            else if (this.preparedNotifierNodes != null) {
                this.preparedNotifierNodes.Remove(node);
            }
        }

        internal void ReplaceNode(IOpcNode node) {
            NodeState state = node.GetNodeState();
            this.ReplacePredefinedNode(this.SystemContext, state);
        }

        protected override void Dispose(Boolean disposing) {
            base.Dispose(disposing);
            this.Target.Dispose(disposing);
        }

        private void AddDataTypeNode(
            OpcContext context,
            OpcDataTypeNode node,
            OpcNodeReferenceCollection references) {
            if (this.addressSpaceIsCreated) {
                OpcDataTypeDictionary typeDictionary = node.TypeInfo.TypeDictionary;
                OpcDataTypeDictionaryNode dictionaryNode;
                if (this.typeDictionaryNodes.TryGetValue(typeDictionary, out dictionaryNode)) {
                    this.PublishTypeDictionaryNode(context, dictionaryNode, true);
                }
                else if (typeDictionary.IsNodeRequired()) {
                    OpcNodeId typeDictionaryId = typeDictionary.NodeId.Resolve(context);
                    OpcName typeDictionaryName = typeDictionaryId.Namespace.GetName(typeDictionary.Name.Value);

                    Boolean typeDictionaryWasCreated;
                    NodeState typeDictionaryNodeState = this.GetNodeInServer(typeDictionaryId.GetUaNodeId());
                    typeDictionaryWasCreated = false;
                    dictionaryNode = typeDictionaryNodeState.GetNode() as OpcDataTypeDictionaryNode;
                    if (dictionaryNode == null) {
                        dictionaryNode = new OpcDataTypeDictionaryNode(typeDictionaryName, typeDictionaryId, typeDictionary);
                        this.AddDataTypeDictionaryNode(context, dictionaryNode, references);
                        typeDictionaryWasCreated = true;
                    }
                    this.PublishTypeDictionaryNode(context, dictionaryNode, !typeDictionaryWasCreated || this.addressSpaceIsCreated);
                }

                this.AddNodeCore(context, node, references);
            }
            else {
                if (this.preparedDataTypeNodes == null) {
                    this.preparedDataTypeNodes = new List<OpcDataTypeNode>();
                }
                this.preparedDataTypeNodes.Add(node);
            }
        }

        private void AddDataTypeDictionaryNode(
            OpcContext context,
            OpcDataTypeDictionaryNode node,
            OpcNodeReferenceCollection references) {
            OpcDataTypeDictionary typeDictionary = node.TypeDictionary;
            if (!this.typeDictionaryNodes.ContainsKey(typeDictionary)) {
                node?.Attach(context, this.Target.DefaultNamespace);

                NodeId dictionaryNodeId = Opc.Ua.ObjectIds.OPCBinarySchema_TypeSystem;
                if (node.TypeDictionary.EncodingType == OpcEncodingType.Xml) {
                    dictionaryNodeId = Opc.Ua.ObjectIds.XmlSchema_TypeSystem;
                }
                references.Add(node, dictionaryNodeId, null, node.ReferenceTypeId);

                this.AddNodeCore(context, node, references);

                this.typeDictionaryNodes.Add(typeDictionary, node);
            }
        }

        private void AddDataTypeNodes() {
            if (this.preparedDataTypeNodes != null) {
                // Create missing type dictionary nodes.
                List<OpcDataTypeDictionary> missingTypeDictionaries = new List<OpcDataTypeDictionary>();
                List<OpcDataTypeDictionaryNode> typeDictionaryNodes = new List<OpcDataTypeDictionaryNode>();

                foreach (OpcDataTypeNode node in this.preparedDataTypeNodes) {
                    OpcDataTypeDictionary typeDictionary = node.TypeInfo.TypeDictionary;
                    if (!missingTypeDictionaries.Contains(typeDictionary)) {
                        OpcDataTypeDictionaryNode dictionaryNode;
                        if (this.typeDictionaryNodes.TryGetValue(typeDictionary, out dictionaryNode)) {
                            if (!typeDictionaryNodes.Contains(dictionaryNode)) {
                                typeDictionaryNodes.Add(dictionaryNode);
                            }
                        }
                        else {
                            missingTypeDictionaries.Add(typeDictionary);
                        }
                    }
                }

                OpcContext systemContext = this.Target.SystemContext;
                foreach (OpcDataTypeDictionary typeDictionary in missingTypeDictionaries) {
                    if (typeDictionary.IsNodeRequired()) {
                        OpcNodeId typeDictionaryId = typeDictionary.NodeId.Resolve(systemContext);
                        OpcName typeDictionaryName = typeDictionaryId.Namespace.GetName(typeDictionary.Name.Value);
                        OpcDataTypeDictionaryNode typeDictionaryNode = this.GetNodeInServer(typeDictionaryId.GetUaNodeId()).GetNode() as OpcDataTypeDictionaryNode;

                        if (typeDictionaryNode == null) {
                            typeDictionaryNode = new OpcDataTypeDictionaryNode(typeDictionaryName, typeDictionaryId, typeDictionary);
                            this.AddNode(systemContext, typeDictionaryNode);
                        }

                        typeDictionaryNodes.Add(typeDictionaryNode);
                    }
                }

                // Publish type dictionaries.
                foreach (OpcDataTypeDictionaryNode typeDictionaryNode in typeDictionaryNodes) {
                    this.PublishTypeDictionaryNode(systemContext, typeDictionaryNode, true);
                }

                // Publish type nodes.
                OpcNodeReferenceCollection references = new OpcNodeReferenceCollection();
                foreach (OpcDataTypeNode node in this.preparedDataTypeNodes) {
                    this.AddNodeCore(systemContext, node, references);
                }

                this.preparedDataTypeNodes.Clear();
                this.preparedDataTypeNodes = null;
            }
        }

        private void AddNodeCore(
            OpcContext context,
            IOpcNode node,
            OpcNodeReferenceCollection references) {
            this.AddNodeCore(context, node, references, () => null);
        }

        private void AddNodeCore(
            OpcContext context,
            IOpcNode node,
            OpcNodeReferenceCollection references,
            OpcNodeReference.ReferenceMapProvider resolver) {
            NodeState state = node.GetNodeState();
            if (state != null) {
                OpcNodeAddedEventArgs e = new OpcNodeAddedEventArgs(references);
                (node as OpcNode)?.OnBeforeAdded(e);
                base.AddPredefinedNode(context.GetContent(), state);
                (node as OpcNode)?.OnAfterAdded(e);

                OpcDataTypeNode dataTypeNode = node as OpcDataTypeNode;
                if (dataTypeNode != null) {
                    OpcDataTypeInfo typeInfo = dataTypeNode.TypeInfo;
                    if (typeInfo != null && typeInfo.Encoding != null) {
                        NodeId typeId = dataTypeNode.Id?.ToNodeId();
                        NodeId encodingId = typeInfo.Encoding.Id.Resolve(context)?.ToNodeId();
                        this.Server.TypeTree.AddEncoding(typeId, encodingId);
                    }
                }

                if (references != null) {
                    IDictionary<NodeId, IList<IReference>> externalReferences = references.ExportReferences(resolver());
                    // Add external references.
                    if (externalReferences.Count != 0) {
                        foreach (INodeManager nodeManager in this.Server.NodeManager.NodeManagers) {
                            nodeManager.AddReferences(externalReferences);
                        }
                    }
                }
            }
        }

        private void AddNotifierNodes(IDictionary<NodeId, IList<IReference>> externalReferences) {
            if (this.preparedNotifierNodes != null) {
                foreach (IOpcNode node in this.preparedNotifierNodes) {
                    NodeState notifier = node.GetNodeState();
                    this.AddRootNotifier(notifier);
                    AddServerNotifierReference(notifier, externalReferences);
                }

                this.preparedNotifierNodes.Clear();
                this.preparedNotifierNodes = null;
            }
        }

        private static void AddServerNotifierReference(NodeState notifier, IDictionary<NodeId, IList<IReference>> externalReferences) {
            if (notifier.NodeId == Opc.Ua.ObjectIds.Server) {
                return;
            }

            IList<IReference> references;
            if (!externalReferences.TryGetValue(Opc.Ua.ObjectIds.Server, out references)) {
                references = new List<IReference>();
                externalReferences[Opc.Ua.ObjectIds.Server] = references;
            }
            references.Add(new NodeStateReference(Opc.Ua.ReferenceTypeIds.HasNotifier, false, notifier.NodeId));
        }

        private void PublishTypeDictionaryNode(OpcContext context, OpcDataTypeDictionaryNode node, Boolean isRepublish = false) {
            IEnumerable<NodeState> publishedNodes = node.PublishTypeDictionary(context);
            if (isRepublish) {
                foreach (NodeState childNode in publishedNodes) {
                    this.AddPredefinedNode(childNode);
                }
            }
        }

        private void RemoveDataTypeNode(
            OpcContext context,
            OpcDataTypeNode node,
            OpcLocalReferenceCollection references) {
            if (this.preparedDataTypeNodes != null) {
                this.preparedDataTypeNodes.Remove(node);
            }

            this.RemoveNodeCore(context, node, references);
        }

        private void RemoveDataTypeDictionaryNode(
            OpcContext context,
            OpcDataTypeDictionaryNode node,
            OpcLocalReferenceCollection references) {
            this.typeDictionaryNodes.Remove(node.TypeDictionary);
            this.RemoveNodeCore(context, node, references);
        }

        private void RemoveNodeCore(
            OpcContext context,
            IOpcNode node,
            OpcLocalReferenceCollection references) {
            NodeState state = node.GetNodeState();
            base.RemovePredefinedNode(context.GetContent(), state, references.GetContent());
            references.SyncContent();
        }
        #region IOpcNamespaceResolver

        public OpcNamespace Resolve(OpcNamespace source) {
            return this.Owner?.Namespaces?.Resolve(source);
        }

        public Int32 ResolveIndex(String namespaceValue) {
            return this.Owner?.Namespaces?.ResolveIndex(namespaceValue) ?? -1;
        }

        public String ResolveValue(Int32 namespaceIndex) {
            return this.Owner?.Namespaces?.ResolveValue(namespaceIndex);
        }

        #endregion

        #region NodeManager Override        

        internal override Boolean AutoCompleteDataTypeDefinitionEncoding {
            get { return (this.Target.NodeSetImportOptions & OpcNodeSetImportOptions.CompleteDataTypeDefinitionDefaultEncoding) == OpcNodeSetImportOptions.CompleteDataTypeDefinitionDefaultEncoding; }
            set { this.Target.NodeSetImportOptions |= OpcNodeSetImportOptions.CompleteDataTypeDefinitionDefaultEncoding; }
        }

        internal override Boolean AutoCompleteDataTypeDefinitionFields {
            get { return (this.Target.NodeSetImportOptions & OpcNodeSetImportOptions.CompleteDataTypeDefinitionFields) == OpcNodeSetImportOptions.CompleteDataTypeDefinitionFields; }
            set { this.Target.NodeSetImportOptions |= OpcNodeSetImportOptions.CompleteDataTypeDefinitionFields; }
        }

        internal Boolean UseNonGenericNodeInstances {
            get { return OpcAutomatism.UseNonGenericNodeInstances || (this.Target.NodeSetImportOptions & OpcNodeSetImportOptions.CreateNonGenericNodeInstances) == OpcNodeSetImportOptions.CreateNonGenericNodeInstances; }
            set { this.Target.NodeSetImportOptions |= OpcNodeSetImportOptions.CreateNonGenericNodeInstances; }
        }
        
        private static void EnsureHierarchicalTypeOrder(NodeState[] nodes) {
            HashSet<NodeState> visitedNodes = null;
            for (Int32 i = 0; i < nodes.Length; i++) {
                NodeState node = nodes[i];
                BaseTypeState typeState = node as BaseTypeState;
                if (typeState != null && typeState.SuperTypeId != null) {
                    // There is a faster way of finding this node, but there is no
                    // IndexOf extension method available for FxCore.
                    Int32 superTypeIndex = Array.FindIndex(nodes, (e) => e.NodeId == typeState.SuperTypeId);
                    if (superTypeIndex >= 0 && superTypeIndex >= i) {
                        // Move the type node to circumvent an exception caused by the found super type with an index
                        // greater or equals to the current type node index.
                        // Note that a cyclic dependency throws an exception.
                        NodeState superTypeNode = nodes[superTypeIndex];
                        if (!(visitedNodes ?? (visitedNodes = new HashSet<NodeState>())).Add(superTypeNode)) {
                            throw new InvalidOperationException("Found a cyclic dependency starting with node '" + superTypeNode.NodeId + "'.");
                        }
                        Array.Copy(nodes, i, nodes, i + 1, superTypeIndex - i);
                        nodes[i] = superTypeNode;
                        i--;
                    }
                }
            }
        }

        public void AddPredefinedNode(NodeState node) {
            this.AddPredefinedNode(this.SystemContext, node);
        }

        public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences) {
            if (!this.addressSpaceIsCreated) {
                this.ImportNodes(externalReferences);
                this.AddNodes(externalReferences);
                this.AddDataTypeNodes();
                this.AddNotifierNodes(externalReferences);

                NodeIdDictionary<NodeState> predefinedNodes = this.PredefinedNodes;
                if (predefinedNodes != null) {
                    this.Target.SetNodeCollection(new OpcReadOnlyNodeCollection(predefinedNodes));
                }

                List<NodeState> rootNotifiers = this.RootNotifiers;
                if (rootNotifiers != null) {
                    this.Target.SetNotifierNodeCollection(new OpcReadOnlyNodeCollection(rootNotifiers));
                }

                this.addressSpaceIsCreated = true;
            }
        }

        public override void DeleteAddressSpace() {
            base.DeleteAddressSpace();
            this.Target.DeleteNodes();
        }

        protected override NodeState AddBehaviourToPredefinedNode(ISystemContext context, NodeState predefinedNode) {
            var node = predefinedNode.GetNode() ?? this.WrapPredefinedNode(predefinedNode);
            if (node == null) {
                predefinedNode = base.AddBehaviourToPredefinedNode(context, predefinedNode);
            }
            else {
                if (OpcAutomatism.AssignDefaultNamespaceOfManager) {
                    this.AssignNamespaceIndex(predefinedNode);
                }
                this.Target.ImplementNode(node);
            }

            NodeState nodeState = node?.GetNodeState();
            if ((nodeState != null) && !ReferenceEquals(nodeState, predefinedNode)) {
                return nodeState;
            }

            return predefinedNode;
        }

        protected internal override void AddPredefinedNode(ISystemContext context, NodeState predefinedNode) {
            var node = predefinedNode.GetNode();
            if (node == null) {
                base.AddPredefinedNode(context, predefinedNode);
            }
            else {
                this.Target.AddNode(OpcContext.GetOrCreate(context, this.Owner), node);
            }
        }

        protected override void RemovePredefinedNode(ISystemContext context, NodeState node, List<LocalReference> referencesToRemove) {
            var wrapped = node.GetNode();
            if (wrapped == null) {
                base.RemovePredefinedNode(context, node, referencesToRemove);
            }
            else {
                OpcLocalReferenceCollection references = new OpcLocalReferenceCollection(referencesToRemove);
                this.Target.RemoveNode(OpcContext.GetOrCreate(context, this.Owner), wrapped, references);
            }
        }

        private void AddNodes(IDictionary<NodeId, IList<IReference>> externalReferences) {
            OpcContext systemContext = this.Target.SystemContext;
            IOpcNode[] nodes = { };
            OpcNodeReferenceCollection references = new OpcNodeReferenceCollection();
            try {
                nodes = this.Target.CreateNodes(references).ToArray();
            }
            catch (ServiceResultException ex) {
                throw new OpcException(systemContext, ex);
            }
            catch (OpcException) {
                throw;
            }
            catch (Exception ex) {
                throw new OpcException(systemContext, OpcStatusCode.Bad, ex);
            }

            for (Int32 i = 0; i < nodes.Length; i++) {
                this.AddNode(systemContext, nodes[i]);
            }

            references.ExportReferences(externalReferences);
        }

        private void ImportNodes(IDictionary<NodeId, IList<IReference>> externalReferences) {
            ServerSystemContext context = this.SystemContext;
            try {
                IEnumerable<OpcNodeSet> nodeSets = this.Target.ImportNodes();
                Boolean useNonGenericNodeInstances = this.UseNonGenericNodeInstances;
                foreach (OpcNodeSet nodeSet in nodeSets) {
                    if (nodeSet != null) {
                        NodeState[] states = nodeSet.Import(context, useNonGenericNodeInstances).ToArray();
                        EnsureHierarchicalTypeOrder(states);
                        foreach (NodeState state in states) {
                            state.ContaineeStates |= OpcContaineeStates.AwaitingWrapper;
                            base.AddPredefinedNode(context, state);
                        }
                    }
                }

                if (nodeSets.Any()) {
                    this.AddReverseReferences(externalReferences);
                }
            }
            catch (ServiceResultException ex) {
                if (ex.StatusCode == StatusCodes.BadNodeIdInvalid) {
                    throw new OpcException(this.Target.SystemContext, OpcStatusCode.BadNodeIdInvalid, "Import of node set failed. A Node with specified Node ID already exists in the address space.", ex);
                }
                throw new OpcException(this.Target.SystemContext, ex);
            }
            catch (OpcException) {
                throw;
            }
            catch (Exception ex) {
                throw new OpcException(this.Target.SystemContext, OpcStatusCode.Bad, ex);
            }
        }

        private IOpcNode WrapPredefinedNode(NodeState predefinedNode) {
            BaseInstanceState instance = predefinedNode as BaseInstanceState;
            if (instance != null) {
                NodeState parent = instance.Parent;
                if (parent == null || parent.GetNode() != null) {
                    // This node will be wrapped directly, so mark the node
                    // as awaiting wrapper.
                    predefinedNode.ContaineeStates |= OpcContaineeStates.AwaitingWrapper;
                    OpcServerInstance.DaldaNixInternalData internalData = this.Server as OpcServerInstance.DaldaNixInternalData;
                    if (internalData != null && this.UseNonGenericNodeInstances) {
                        // See whether a user-defined type overrides this standard node type.
                        Type wrapperType = internalData.GetWrapperType(this.SystemContext, instance);
                        if (wrapperType != null) {
                            try {
                                OpcNode node =
                                    Activator.CreateInstance(
                                        wrapperType,
                                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public,
                                        null,
                                        new Object[1] { instance },
                                        null
                                    ) as OpcNode;
                                if (node != null) {
                                    node.AttachToOwnNamespace(this.Target.SystemContext);
                                    return node;
                                }
                            }
                            catch {
                                // We may not expose the internal OpcNodeHolder type, so
                                // declare this as an exception with limited scope, as we
                                // don't know which exceptions it may throw. The standard node
                                // wrapper is used in all but the desired situations.
                            }
                        }
                    }

                    BaseObjectState baseObject = instance as BaseObjectState;
                    if (baseObject != null) {
                        return new OpcObjectNode(baseObject);
                    }

                    BaseVariableState baseVariable = instance as BaseVariableState;
                    if (baseVariable != null) {
                        BaseDataVariableState baseDataVariable = baseVariable as BaseDataVariableState;
                        if (baseDataVariable != null) {
                            return new OpcDataVariableNode(baseDataVariable);
                        }

                        PropertyState propertyVariable = baseVariable as PropertyState;
                        if (propertyVariable != null) {
                            return new OpcPropertyNode(propertyVariable);
                        }

                        return null;
                    }

                    MethodState method = instance as MethodState;
                    if (method != null) {
                        return new OpcMethodNode(method, OpcMethodCommands.NotImplemented, new OpcArgument[0], new OpcArgument[0]);
                    }
                }
            }

            return null;
        }
        #endregion

        #region New Override

        internal void AssignNamespace(IOpcNode node) {
            NodeState nodeState = node.GetNodeState();
            if (nodeState != null) {
                this.AssignNamespaceIndex(nodeState);
            }
        }

        protected override Boolean IsNodeIdInNamespace(NodeId nodeId) {
            if (NodeId.IsNull(nodeId)) {
                return false;
            }

            UInt16 index = this.GetNamespaceIndex(nodeId);
            return this.NamespaceIndexes.Contains(index);
        }

        private void AssignNamespaceIndex(NodeState nodeState) {
            IOpcNode node = nodeState.GetNode();
            if (node != null) {
                NodeId nodeId = nodeState.NodeId;
                UInt16 namespaceIndex = this.GetNamespaceIndex(nodeId);
                if (namespaceIndex == 0) {
                    namespaceIndex = this.NamespaceIndex;
                }

                // Check NodeId namespace.
                if (nodeId != null && nodeId.NamespaceIndex == 0 && !node.Id.IsFixed) {
                    nodeState.NodeId = new NodeId(nodeId.Identifier, namespaceIndex);
                }

                // Check QualifiedName namespace.
                QualifiedName name = nodeState.BrowseName;
                if (name != null && name.NamespaceIndex == 0 || node.Name.IsPlaceholder) {
                    if (!node.Name.IsFixed) {
                        nodeState.BrowseName = new QualifiedName(nodeState.BrowseName.Name, namespaceIndex);
                    }
                }

                // Assign namespace index to all children.
                foreach (NodeState child in nodeState.GetChildren()) {
                    this.AssignNamespaceIndex(child);
                }
            }
        }

        private UInt16 GetNamespaceIndex(NodeId nodeId) {
            if (nodeId == null) {
                return 0;
            }

            UInt16 index = nodeId.NamespaceIndex;
            if (index == 0) {
                Uri uriIdentifier = OpcNodeId.UriIdentifier(nodeId);
                if (uriIdentifier != null) {
                    UInt16 resolvedIndex = this.GetNamespaceIndex(uriIdentifier);
                    if (resolvedIndex != 0) {
                        index = resolvedIndex;
                    }
                }
            }

            return index;
        }

        private UInt16 GetNamespaceIndex(Uri uriIdentifier) {
            OpcNodeManager manager = this.Target;
            Uri uri = manager.DefaultNamespaceUri;
            if (uri == null) {
                return 0;
            }
            if (uri.IsBaseOf(uriIdentifier)) {
                return (UInt16)manager.DefaultNamespaceIndex;
            }

            OpcReadOnlyNamespaceCollection namespaces = manager.Namespaces;
            for (Int32 i = 0; i < namespaces.Count; i++) {
                uri = namespaces[i].Uri;
                if (uri != null && uri.IsBaseOf(uriIdentifier)) {
                    return (UInt16)namespaces[i].Index;
                }
            }

            return 0;
        }
        #endregion

        #region Service Handling

        protected override NodeHandle GetManagerHandle(
            ServerSystemContext context,
            NodeId nodeId,
            IDictionary<NodeId, NodeState> cache) {
            NodeHandle handle = null;

            if (this.IsNodeIdInNamespace(nodeId) && (this.PredefinedNodes != null)) {
                handle = this.GetManagerDefaultHandle(nodeId);
                if (handle == null) {
                    handle = this.GetManagerNodeHandle(nodeId);
                }
                if (handle == null) {
                    handle = this.GetManagerQueryHandle(nodeId);
                }
            }

            if (handle != null) {
                var nodeInfo = OpcNode.WrapNodeState(handle.Node);
                var operationContext = context.ToOperationContext(this.Owner);
                if (!this.Target.IsNodeAccessible(operationContext, OpcNodeId.Null, nodeInfo)) {
                    handle = null;
                }
            }

            return handle;
        }

        private NodeHandle GetManagerDefaultHandle(NodeId nodeId) {
            NodeHandle handle = null;
            NodeState node;

            if (this.PredefinedNodes.TryGetValue(nodeId, out node)) {
                handle = new NodeHandle(nodeId, node, this.GetNode, this.SetNode);
            }

            return handle;
        }

        private NodeHandle GetManagerNodeHandle(NodeId nodeId) {
            NodeHandle handle = null;
            OpcNodeId id = new OpcNodeId(nodeId);
            if (!id.Path.IsEmpty) {
                OpcNamePath namePath = id.Path;
                id = id.ExcludePath();
                NodeId containerId = id.ToNodeId();
                handle = this.GetManagerDefaultHandle(containerId);
                if (handle != null) {
                    QualifiedNameCollection relativePath = namePath.ToQualifiedNameCollection();
                    BaseInstanceState instance = handle.Node.FindChild(this.SystemContext, relativePath, 0);
                    if (instance == null) {
                        handle = null;
                    }
                    else {
                        handle = new NodeHandle(nodeId, instance, this.GetNode, this.SetNode);
                    }
                }
            }

            if (handle == null) {
                IOpcNode node = this.Target.QueryNode(id);
                if (node != null) {
                    handle = new NodeHandle(nodeId, node.GetNodeState(), this.GetNode, this.SetNode);
                }
            }

            return handle;
        }

        private NodeHandle GetManagerQueryHandle(NodeId nodeId) {
            Uri uri = OpcNodeId.UriIdentifier(nodeId);
            if (uri != null) {
                return this.GetManagerDefaultHandle(new NodeId(uri.Query.TrimStart('?'), this.GetNamespaceIndex(uri)));
            }
            return null;
        }

        public override NodeId New(ISystemContext systemContext, NodeState nodeState) {
            IOpcNode node = nodeState.GetNode();
            IOpcNodeInfo nodeInfo = ((IOpcNodeInfo)node ?? OpcNodeLight.Create(nodeState));
            OpcNodeManager manager = this.Target;
            OpcNodeIdFactory nodeIdFactory = manager.NodeIdFactory ?? OpcNodeId.Factory;

            OpcContext context = systemContext.ToOpcContext(this.Owner);
            OpcNamespace nodeIdNamespace = node?.Namespace ??
                                           node?.Parent?.Namespace ??
                                           (nodeInfo?.Parent as IOpcNode)?.Namespace ??
                                           manager.DefaultNamespace;

            return nodeIdFactory.Create(context, nodeIdNamespace, nodeInfo).ToNodeId();
        }

        public override NodeMetadata GetNodeMetadata(
            OperationContext context,
            Object targetHandle,
            BrowseResultMask resultMask) {
            var nodeHandle = targetHandle as NodeHandle;
            if (nodeHandle != null) {
                ServerSystemContext systemContext = this.SystemContext.Copy(context, this);
                var nodeInfo = OpcNode.WrapNodeState(nodeHandle.Node);
                OpcOperationContext operationContext = systemContext.ToOperationContext(this.Owner);
                if (!this.Target.IsNodeAccessible(operationContext, OpcNodeId.Null, nodeInfo)) {
                    targetHandle = null;
                }
            }

            if (targetHandle == null) {
                return null;
            }

            return base.GetNodeMetadata(context, targetHandle, resultMask);
        }

        private DataValue CreateDataValue() {
            return new DataValue {
                Value = null,
                ServerTimestamp = DateTime.UtcNow,
                SourceTimestamp = DateTime.MinValue,
                StatusCode = StatusCodes.Good
            };
        }

        private OpcNodeAccessTokenCollection GetAccessTokens(
            ServerSystemContext systemContext,
            IList<WriteValue> nodesToWrite,
            IList<ServiceResult> errors) {
            OpcNodeAccessTokenCollection tokens = new OpcNodeAccessTokenCollection();
            NodeIdDictionary<NodeState> cache = new NodeIdDictionary<NodeState>();

            for (Int32 i = 0; i < nodesToWrite.Count; i++) {
                WriteValue nodeToWrite = nodesToWrite[i];
                if (nodeToWrite.Processed) {
                    continue;
                }

                NodeHandle handle = this.GetManagerHandle(systemContext, nodeToWrite.NodeId, cache);
                if (handle == null) {
                    continue;
                }

                nodeToWrite.Processed = true;
                errors[i] = this.ValidateNodeToWrite(nodeToWrite);
                if (errors[i].Code != StatusCodes.Good) {
                    continue;
                }

                errors[i] = this.ValidateNodeToWrite(handle.Node, nodeToWrite.Value);
                if (errors[i].Code != StatusCodes.Good) {
                    continue;
                }

                if ((handle.Node != null) && !handle.Validated) {
                    errors[i] = StatusCodes.BadNodeIdUnknown;
                    this.ValidateNode(systemContext, handle, cache);
                }

                if (handle.Validated) {
                    handle.Index = i;
                    tokens.Add(new OpcNodeAccessToken(i, handle, (OpcAttribute)nodeToWrite.AttributeId, nodeToWrite.ParsedIndexRange, OpcName.Null, errors[i], nodeToWrite.Value));
                }
            }

            return tokens;
        }

        private OpcNodeAccessTokenCollection GetAccessTokens(
            ServerSystemContext systemContext,
            IList<ReadValueId> nodesToRead,
            IList<ServiceResult> errors,
            IList<DataValue> values) {
            OpcNodeAccessTokenCollection tokens = new OpcNodeAccessTokenCollection();
            NodeIdDictionary<NodeState> cache = new NodeIdDictionary<NodeState>();

            for (Int32 i = 0; i < nodesToRead.Count; i++) {
                ReadValueId nodeToRead = nodesToRead[i];
                if (nodeToRead.Processed) {
                    continue;
                }

                NodeHandle handle = this.GetManagerHandle(systemContext, nodeToRead.NodeId, cache);
                if (handle == null) {
                    continue;
                }

                nodeToRead.Processed = true;
                values[i] = this.CreateDataValue();

                if (!handle.Validated) {
                    errors[i] = StatusCodes.BadNodeIdUnknown;
                    this.ValidateNode(systemContext, handle, cache);
                }

                if (handle.Node != null && handle.Validated) {
                    handle.Index = i;
                    tokens.Add(new OpcNodeAccessToken(i, handle, (OpcAttribute)nodeToRead.AttributeId, nodeToRead.ParsedIndexRange, nodeToRead.DataEncoding, errors[i], values[i]));
                }
            }

            return tokens;
        }

        private T LoadOperation<T>(ServerSystemContext context, Byte[] continuationPoint) where T : class, IOpcContinuableOperation {
            Session session = context.OperationContext.Session;
            if (session == null) {
                return null;
            }

            T data = session.RestoreHistoryContinuationPoint(continuationPoint) as T;
            if (data == null) {
                return null;
            }

            return data;
        }

        private Byte[] SaveOperation<T>(ServerSystemContext context, T data) where T : IOpcContinuableOperation {
            Session session = context.OperationContext.Session;
            if (session == null) {
                return null;
            }

            Guid id = Guid.NewGuid();
            session.SaveHistoryContinuationPoint(id, data);
            data.ContinuationPoint = id.ToByteArray();
            return data.ContinuationPoint;
        }

        public override Boolean IsNodeInView(OperationContext context, NodeId viewId, Object nodeHandle) {
            Boolean isInView = false;

            NodeHandle handle = nodeHandle as NodeHandle;
            if (handle != null) {
                ServerSystemContext systemContext = this.SystemContext.Copy(context, this);
                var nodeInfo = OpcNode.WrapNodeState(handle.Node);
                OpcOperationContext operationContext = systemContext.ToOperationContext(this.Owner);
                isInView = this.Target.IsNodeAccessible(operationContext, viewId, nodeInfo);
            }

            return isInView;
        }

        protected override Boolean IsNodeInView(ServerSystemContext context, ContinuationPoint continuationPoint, NodeState node) {
            Boolean isInView = false;
            if (continuationPoint == null || ViewDescription.IsDefault(continuationPoint.View)) {
                var opcNodeInfo = OpcNode.WrapNodeState(node);
                OpcOperationContext operationContext = context.ToOperationContext(this.Owner);
                isInView = this.Target.IsNodeAccessible(operationContext, OpcNodeId.Null, opcNodeInfo);
            }
            else {
                isInView = base.IsNodeInView(context, continuationPoint, node);
            }
            return isInView;
        }

        protected override Boolean IsNodeInView(ServerSystemContext context, NodeId viewId, NodeState node) {
            Boolean isInView = false;

            if (base.IsNodeInView(context, viewId, node)) {
                var opcNodeInfo = OpcNode.WrapNodeState(node);
                OpcOperationContext operationContext = context.ToOperationContext(this.Owner);
                isInView = this.Target.IsNodeAccessible(operationContext, viewId, opcNodeInfo);
            }

            return isInView;
        }

        public override void Browse(
            OperationContext context,
            ref ContinuationPoint continuationPoint,
            IList<ReferenceDescription> references) {

            OpcOperationContext operationContext = this.SystemContext.Copy(context, this).ToOperationContext(this.Owner);
            OpcBrowsePoint point = null;
            if (continuationPoint != null) {
                point = new OpcBrowsePoint(continuationPoint);
            }
            OpcReferenceDescriptionCollection browseReferences = new OpcReferenceDescriptionCollection();
            foreach (ReferenceDescription reference in references) {
                browseReferences.Add(new OpcReferenceDescription(reference));
            }
            point = this.Target.Browse(operationContext, point, browseReferences);
            if (point == null) {
                continuationPoint = null;
            }
            else {
                continuationPoint = point.GetContent();
            }
            references.Clear();
            foreach (OpcReferenceDescription reference in browseReferences) {
                references.Add(reference.GetContent());
            }
        }

        internal void BrowseCore(
            OperationContext context,
            ref ContinuationPoint continuationPoint,
            IList<ReferenceDescription> references) {
            base.Browse(context, ref continuationPoint, references);
        }

        public override void Call(
            OperationContext context,
            IList<CallMethodRequest> methodsToCall,
            IList<CallMethodResult> results,
            IList<ServiceResult> errors) {
            base.Call(context, methodsToCall, results, errors);
        }

        protected override ServiceResult Call(
            ISystemContext context,
            CallMethodRequest methodToCall,
            MethodState method,
            CallMethodResult result) {
            return base.Call(context, methodToCall, method, result);
        }

        public override void Read(
            OperationContext context,
            Double maxAge,
            IList<ReadValueId> nodesToRead,
            IList<DataValue> values,
            IList<ServiceResult> errors) {
            ServerSystemContext systemContext = this.SystemContext.Copy(context, this);
            OpcNodeAccessTokenCollection accessTokens = this.GetAccessTokens(systemContext, nodesToRead, errors, values);
            OpcOperationContext operationContext = systemContext.ToOperationContext(this.Owner);
            this.Target.Read(operationContext, accessTokens);

            for (Int32 i = 0; i < accessTokens.Count; i++) {
                OpcNodeAccessToken accessToken = accessTokens[i];
                errors[accessToken.GetClientHandle()] = accessToken.Result.GetContent();
            }
        }

        protected override void Read(
            ServerSystemContext context,
            IList<ReadValueId> nodesToRead,
            IList<DataValue> values,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToValidate,
            IDictionary<NodeId, NodeState> cache) {
            base.Read(context, nodesToRead, values, errors, nodesToValidate, cache);
        }

        protected override void ReadInitialValue(
            ServerSystemContext context,
            NodeHandle handle,
            MonitoredItem monitoredItem) {
            // The base behaviour of OPC UA SDK regards StatusCodes.BadAggregateInvalidInputs as an
            // error which is not acceptable for aggregates. The monitored item will be deleted by OPC UA SDK if the
            // monitoring mode is OpcMonitoringMode.Reporting or OpcMonitoringMode.Sampling.

            // See also http://opcfoundation.org/UA/Part4/5.12.1.4/#Table78.

            BaseVariableState variable = handle.Node as BaseVariableState;
            if (variable == null || ((variable.AccessLevel & AccessLevels.HistoryRead) != AccessLevels.HistoryRead) || monitoredItem.AttributeId != Attributes.Value) {
                base.ReadInitialValue(context, handle, monitoredItem);
                return;
            }

            AggregateFilter aggregate = monitoredItem.Filter as AggregateFilter;
            DateTime timestamp = DateTime.UtcNow;

            if (aggregate != null) {
                timestamp = timestamp.AddMilliseconds(-aggregate.ProcessingInterval);
            }

            if ((aggregate == null) || (aggregate.StartTime >= timestamp)) {
                base.ReadInitialValue(context, handle, monitoredItem);
                return;
            }

            ReadRawModifiedDetails details = new ReadRawModifiedDetails();

            details.StartTime = aggregate.StartTime;
            details.EndTime = DateTime.UtcNow;
            details.ReturnBounds = true;
            details.IsReadModified = false;
            details.NumValuesPerNode = 0;

            HistoryReadValueId value = new HistoryReadValueId();
            value.NodeId = handle.NodeId;
            value.ParsedIndexRange = NumericRange.Empty;

            IEnumerable<OpcHistoryValue> results = this.HistoryReadRawModifiedCore(context, details, variable, value);

            try {
                foreach (OpcHistoryValue result in results) {
                    monitoredItem.QueueValue((DataValue)result, null);
                }
            }
            catch (Exception ex) {
                ServiceResult error = ServiceResult.Create(ex, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.ReadInitialValue)}");
                monitoredItem.QueueValue(null, error);
            }
        }
        #endregion

        #region History Override

        protected override void HistoryReadAtTime(
            ServerSystemContext context,
            ReadAtTimeDetails details,
            TimestampsToReturn timestampsToReturn,
            IList<HistoryReadValueId> nodesToRead,
            IList<HistoryReadResult> results,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToProcess,
            IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];
                HistoryReadValueId nodeToRead = nodesToRead[handle.Index];
                HistoryReadResult result = results[handle.Index];

                try {
                    NodeState node = this.ValidateNode(context, handle, cache);
                    if (node == null) {
                        continue;
                    }

                    errors[handle.Index] = this.HistoryReadAtTimeCore(context, details, node, nodeToRead, result);
                }
                catch (OpcException ex) {
                    errors[handle.Index] = ServiceResult.Create(ex.GetContent(), StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryReadAtTime)}");
                }
                catch (Exception ex) {
                    errors[handle.Index] = ServiceResult.Create(ex, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryReadAtTime)}");
                }
            }
        }

        protected override void HistoryReadProcessed(
            ServerSystemContext context,
            ReadProcessedDetails details,
            TimestampsToReturn timestampsToReturn,
            IList<HistoryReadValueId> nodesToRead,
            IList<HistoryReadResult> results,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToProcess,
            IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];
                HistoryReadValueId nodeToRead = nodesToRead[handle.Index];
                HistoryReadResult result = results[handle.Index];

                try {
                    if ((details.AggregateType.Count <= handle.Index) || !this.Server.AggregateManager.IsSupported(details.AggregateType[handle.Index])) {
                        errors[handle.Index] = StatusCodes.BadAggregateNotSupported;
                        continue;
                    }

                    NodeState node = this.ValidateNode(context, handle, cache);
                    if (node == null) {
                        continue;
                    }

                    errors[handle.Index] = this.HistoryReadProcessedCore(context, details, details.AggregateType[handle.Index], node, nodeToRead, result);
                }
                catch (OpcException ex) {
                    errors[handle.Index] = ServiceResult.Create(ex.GetContent(), StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryReadProcessed)}");
                }
                catch (Exception ex) {
                    errors[handle.Index] = ServiceResult.Create(ex, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryReadProcessed)}");
                }
            }
        }

        protected override void HistoryReadRawModified(
            ServerSystemContext context,
            ReadRawModifiedDetails details,
            TimestampsToReturn timestampsToReturn,
            IList<HistoryReadValueId> nodesToRead,
            IList<HistoryReadResult> results,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToProcess,
            IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];
                HistoryReadValueId nodeToRead = nodesToRead[handle.Index];
                HistoryReadResult result = results[handle.Index];

                try {
                    NodeState node = this.ValidateNode(context, handle, cache);
                    if (node == null) {
                        continue;
                    }

                    errors[handle.Index] = this.HistoryReadRawModifiedCore(context, details, node, nodeToRead, result);
                }
                catch (OpcException ex) {
                    errors[handle.Index] = ServiceResult.Create(ex.GetContent(), StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryReadRawModified)}");
                }
                catch (Exception ex) {
                    errors[handle.Index] = ServiceResult.Create(ex, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryReadRawModified)}");
                }
            }
        }

        protected override void HistoryReadEvents(
            ServerSystemContext context,
            ReadEventDetails details,
            TimestampsToReturn timestampsToReturn,
            IList<HistoryReadValueId> nodesToRead,
            IList<HistoryReadResult> results,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToProcess,
            IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];
                HistoryReadValueId nodeToRead = nodesToRead[handle.Index];
                HistoryReadResult result = results[handle.Index];

                try {
                    NodeState node = this.ValidateNode(context, handle, cache);
                    if (node == null) {
                        continue;
                    }

                    errors[handle.Index] = this.HistoryReadEventsCore(context, details, node, nodeToRead, result);
                }
                catch (OpcException ex) {
                    errors[handle.Index] = ServiceResult.Create(ex.GetContent(), StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryReadEvents)}");
                }
                catch (Exception ex) {
                    errors[handle.Index] = ServiceResult.Create(ex, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryReadEvents)}");
                }
            }
        }

        protected override void HistoryReleaseContinuationPoints(
            ServerSystemContext context,
            IList<HistoryReadValueId> nodesToRead,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToProcess,
            IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];
                HistoryReadValueId nodeToRead = nodesToRead[handle.Index];
                OpcHistoryOperation operation = this.LoadOperation<OpcHistoryOperation>(context, nodeToRead.ContinuationPoint);
                if (operation == null) {
                    errors[handle.Index] = StatusCodes.BadContinuationPointInvalid;
                    continue;
                }

                operation.Dispose();
                errors[handle.Index] = StatusCodes.Good;
            }
        }

        private Int32 IndexOfHistoryValueAfter(OpcHistoryValue[] historyValues, Int32 startIndex, Boolean skipBadValues, out Boolean valuesSkipped) {
            Int32 index = -1;
            valuesSkipped = false;

            if (startIndex >= 0 && startIndex < historyValues.Length) {
                index = startIndex;
                DateTime timestamp = historyValues[index].Timestamp;

                // Skip any values with the same timestamp.
                while (index < historyValues.Length && historyValues[index].Timestamp == timestamp) {
                    index++;
                }

                if (index >= historyValues.Length) {
                    index = -1;
                    return index;
                }
                timestamp = historyValues[index].Timestamp;
                
                // Skip any values after the specified timestamp that have BAD status codes.
                while (index < historyValues.Length) {
                    timestamp = historyValues[index].Timestamp;
                    if (!skipBadValues || !StatusCode.IsBad(((DataValue)historyValues[index]).StatusCode)) {
                        break;
                    }
                    
                    // Skip the rest of the time stamp.
                    index++;
                    valuesSkipped = true;
                }
                
                if (index >= historyValues.Length) {
                    index = -1;
                }
            }

            return index;
        }

        private Int32 IndexOfHistoryValueAtOrBefore(OpcHistoryValue[] historyValues, DateTime time, Boolean skipBadValues, out Boolean valuesBeforeSkipped) {
            Int32 index = -1;
            valuesBeforeSkipped = false;

            // search for the first match.
            Int32 lower = 0;
            Int32 upper = historyValues.Length - 1;
            while (lower <= upper) {
                Int32 mid = lower + ((upper - lower) / 2);
                if (historyValues[mid].Timestamp <= time) {
                    index = mid;
                    lower = mid + 1;
                }
                else {
                    upper = mid - 1;
                }
            }

            if (index != -1 && historyValues[index].Timestamp == time) {
                while (index > 0 && historyValues[index - 1].Timestamp == time) {
                    index--;
                }

                return index;
            }

            // Skip any values before the specified timestamp that have BAD status codes.
            while (index >= 0) {
                time = historyValues[index].Timestamp;

                while (index > 0 && historyValues[index - 1].Timestamp == time) {
                    index--;
                }

                if (!skipBadValues || !StatusCode.IsBad(((DataValue)historyValues[index]).StatusCode)) {
                    break;
                }
                
                // Skip the rest of the time stamp.
                index--;
                valuesBeforeSkipped = true;
            }
                
            return index;
        }

        private IEnumerable<OpcHistoryValue> HistoryReadAtTimeCore(ServerSystemContext context, ReadAtTimeDetails details, NodeState node, HistoryReadValueId nodeToRead) {
            OpcReadNodeHistoryAtTimeDetails requestDetails = new OpcReadNodeHistoryAtTimeDetails(details);

            IEnumerable<OpcHistoryValue> values =
                this.ReadHistory(context.ToOpcContext(), node.GetNode(), requestDetails.StartTime, requestDetails.EndTime, false, null, OpcReadHistoryOptions.None);
            if (values == null) {
                throw new ServiceResultException(StatusCodes.BadNotSupported);
            }

            OpcHistoryValue[] historyValues = values.ToArray();

            for (Int32 i = 0; i < requestDetails.ReqTimes.Count; i++) {
                DateTime time = requestDetails.ReqTimes[i];

                Boolean beforeSkipped = false;
                Boolean atSkipped;
                Int32 index = this.IndexOfHistoryValueAtOrBefore(historyValues, time, !requestDetails.UseSimpleBounds, out atSkipped);

                // return bad data if no raw values in range.
                if (index == -1) {
                    yield return new OpcHistoryValue(null, time, OpcStatusCode.BadNoData);
                    continue;
                }

                // return the raw value directly.
                if (historyValues[index].Timestamp == time) {
                    yield return historyValues[index];
                    continue;
                }
                
                DataValue lower = null;

                // construct a synthetic value by interpolation.
                DataValue upper = (DataValue)historyValues[index];
                Int32 indexAfter = this.IndexOfHistoryValueAfter(historyValues, index, !requestDetails.UseSimpleBounds, out beforeSkipped);

                // check for extrapolation.
                if (indexAfter == -1) {
                    lower = AggregateCalculator.SteppedInterpolate(time, upper);
                    
                    // ensure bounding value is uncertain.
                    if (StatusCode.IsNotBad(lower.StatusCode) && atSkipped) {
                        lower.StatusCode = lower.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);
                    }

                    yield return new OpcHistoryValue(lower);
                    continue;
                }

                // interpolate between two points.
                lower = AggregateCalculator.SlopedInterpolate(time, upper, (DataValue)historyValues[indexAfter]);

                // ensure bounding value is uncertain.
                if (StatusCode.IsNotBad(lower.StatusCode) && (atSkipped || beforeSkipped)) {
                    lower.StatusCode = lower.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);
                }

                yield return new OpcHistoryValue(lower);
            }
        }

        private ServiceResult HistoryReadAtTimeCore(ServerSystemContext context, ReadAtTimeDetails details, NodeState node, HistoryReadValueId nodeToRead, HistoryReadResult result) {
            StatusCode response = StatusCodes.Good;
            Int32 numberOfValues = 0;
            IEnumerator<OpcHistoryValue> entries = null;
            try {
                Boolean hasValues;
                if (nodeToRead.ContinuationPoint == null) {
                    entries = this.HistoryReadAtTimeCore(context, details, node, nodeToRead).GetEnumerator();
                    hasValues = entries.MoveNext();
                }
                else {
                    OpcHistoryOperation operation = this.LoadOperation<OpcHistoryOperation>(context, nodeToRead.ContinuationPoint);
                    if (operation == null) {
                        response = StatusCodes.BadContinuationPointInvalid;
                        hasValues = false;
                    }
                    else {
                        entries = operation.HistoryEnumerator;
                        numberOfValues = operation.NumberOfValues;
                        hasValues = true;
                    }
                }

                if (response == StatusCodes.Good) {
                    HistoryData data = new HistoryData();
                    while (hasValues) {
                        if (numberOfValues != 0 && data.DataValues.Count >= numberOfValues) {
                            break;
                        }
                        OpcHistoryValue entry = entries.Current;
                        data.DataValues.Add((DataValue)entry);
                        hasValues = entries.MoveNext();
                    }

                    if (hasValues) {
                        OpcHistoryOperation operation = new OpcHistoryOperation(numberOfValues, entries);
                        result.ContinuationPoint = this.SaveOperation(context, operation);
                        if (result.ContinuationPoint != null) {
                            entries = null;
                        }
                    }
                    else if (data.DataValues.Count == 0) {
                        response = StatusCodes.GoodNoData;
                    }

                    result.HistoryData = new ExtensionObject(data);
                }
            }
            finally {
                entries?.Dispose();
            }

            return response;
        }

        private IEnumerable<OpcHistoryValue> HistoryReadProcessedCore(
            ServerSystemContext context,
            ReadProcessedDetails details,
            NodeId aggregateType,
            NodeState node,
            HistoryReadValueId nodeToRead) {
            Boolean timeFlowsBackward =
                (details.EndTime < details.StartTime);
            OpcReadNodeHistoryProcessedDetails requestDetails = new OpcReadNodeHistoryProcessedDetails(details);

            IEnumerable<OpcHistoryValue> enumerable =
                this.ReadHistory(context.ToOpcContext(), node.GetNode(), requestDetails.StartTime, requestDetails.EndTime, timeFlowsBackward, null, OpcReadHistoryOptions.None);
            if (enumerable == null) {
                throw new ServiceResultException(StatusCodes.BadNotSupported);
            }
            OpcHistoryValue[] values = enumerable.ToArray();

            AggregateConfiguration configuration = (AggregateConfiguration)details.AggregateConfiguration.MemberwiseClone();
            this.PrepareAggregateConfiguration(context, configuration);

            IAggregateCalculator calculator =
                this.Server.AggregateManager.CreateCalculator(
                    aggregateType,
                    details.StartTime,
                    details.EndTime,
                    details.ProcessingInterval,
                    false,
                    configuration);

            for (Int32 i = 0; i < values.Length; i++) {
                OpcHistoryValue rawValue = values[i];
                calculator.QueueRawValue((DataValue)rawValue);

                DataValue value;
                while ((value = calculator.GetProcessedValue(false)) != null) {
                    OpcHistoryValue historyValue = new OpcHistoryValue(value);
                    this.PrepareHistoryValue(context, nodeToRead, historyValue);
                    yield return historyValue;
                }
            }
            values = null;

            DataValue tailValue;
            while ((tailValue = calculator.GetProcessedValue(true)) != null) {
                OpcHistoryValue historyValue = new OpcHistoryValue(tailValue);
                this.PrepareHistoryValue(context, nodeToRead, historyValue);
                yield return historyValue;
            }
        }

        private ServiceResult HistoryReadProcessedCore(
            ServerSystemContext context,
            ReadProcessedDetails details,
            NodeId aggregateType,
            NodeState node,
            HistoryReadValueId nodeToRead,
            HistoryReadResult result) {
            StatusCode response = StatusCodes.Good;
            Int32 numberOfValues = 0;
            IEnumerator<OpcHistoryValue> entries = null;
            try {
                Boolean hasValues;
                if (nodeToRead.ContinuationPoint == null) {
                    entries = this.HistoryReadProcessedCore(context, details, aggregateType, node, nodeToRead).GetEnumerator();
                    hasValues = entries.MoveNext();
                }
                else {
                    OpcHistoryOperation operation = this.LoadOperation<OpcHistoryOperation>(context, nodeToRead.ContinuationPoint);
                    if (operation == null) {
                        response = StatusCodes.BadContinuationPointInvalid;
                        hasValues = false;
                    }
                    else {
                        entries = operation.HistoryEnumerator;
                        numberOfValues = operation.NumberOfValues;
                        hasValues = true;
                    }
                }

                if (response == StatusCodes.Good) {
                    HistoryData data = new HistoryData();
                    
                    while (hasValues) {
                        if (numberOfValues != 0 && data.DataValues.Count >= numberOfValues) {
                            break;
                        }
                        OpcHistoryValue entry = entries.Current;
                        data.DataValues.Add((DataValue)entry);
                        hasValues = entries.MoveNext();
                    }

                    if (hasValues) {
                        OpcHistoryOperation operation = new OpcHistoryOperation(numberOfValues, entries);
                        result.ContinuationPoint = this.SaveOperation(context, operation);
                        if (result.ContinuationPoint != null) {
                            entries = null;
                        }
                    }
                    else if (data.DataValues.Count == 0) {
                        response = StatusCodes.GoodNoData;
                    }

                    result.HistoryData = new ExtensionObject(data);
                }
            }
            finally {
                entries?.Dispose();
            }

            return response;
        }

        private IEnumerable<OpcHistoryValue> HistoryReadRawModifiedCore(ServerSystemContext context, ReadRawModifiedDetails details, NodeState node, HistoryReadValueId nodeToRead) {
            Boolean readRaw = (!details.IsReadModified && details.ReturnBounds);
            Boolean isOpenRange = (
                details.StartTime == DateTime.MinValue ||
                details.EndTime == DateTime.MinValue);
            Boolean timeFlowsBackward =
                (details.StartTime == DateTime.MinValue ||
                details.EndTime != DateTime.MinValue && details.EndTime < details.StartTime);
            OpcReadHistoryOptions options = OpcReadHistoryOptions.None;
            if (details.IsReadModified) {
                options |= OpcReadHistoryOptions.Modified;
            }

            UInt32? maxCount = (isOpenRange && details.NumValuesPerNode > 0) ? new UInt32?(details.NumValuesPerNode) : null;
            IEnumerable<OpcHistoryValue> values =
                this.ReadHistory(context.ToOpcContext(), node.GetNode(), details.StartTime, details.EndTime, timeFlowsBackward, maxCount, options);
            if (values == null) {
                throw new ServiceResultException(StatusCodes.BadNotSupported);
            }

            Int32 valuesReturned = 0;

            OpcHistoryValue boundValue = null;
            OpcHistoryValue lastValue = null;
            OpcHistoryValue value;
            using (IEnumerator<OpcHistoryValue> entries = values.GetEnumerator()) {
                while (entries.MoveNext()) {
                    value = entries.Current;
                    Boolean isBoundValue = false;

                    DateTime timestamp;
                    if (!details.IsReadModified) {
                        timestamp = value.Timestamp;
                    }
                    else {
                        timestamp = value.ValueTimestamp;
                    }

                    // check if we have the initial bounding value.
                    if (valuesReturned == 0) {
                        if (timeFlowsBackward) {
                            if (((details.StartTime != DateTime.MinValue && timestamp >= details.StartTime)) ||
                                ((details.StartTime == DateTime.MinValue && timestamp >= details.EndTime))) {
                                boundValue = value;
                                isBoundValue = true;
                                if (timestamp > details.StartTime) {
                                    continue;
                                }
                            }
                        }
                        else {
                            if (timestamp <= details.StartTime) {
                                boundValue = value;
                                isBoundValue = true;
                                if (timestamp < details.StartTime) {
                                    continue;
                                }
                            }
                        }
                    }

                    // check if we are on the ending boundary.
                    if (isOpenRange && details.NumValuesPerNode > 0 && valuesReturned >= details.NumValuesPerNode) {
                        break;
                    }

                    // check against end time for reading out.
                    if (details.EndTime != DateTime.MinValue && details.StartTime != DateTime.MinValue) {
                        if ((!timeFlowsBackward && timestamp >= details.EndTime) ||
                            ( timeFlowsBackward && timestamp <= details.EndTime)) {
                            lastValue = value;
                            break;
                        }
                    }
                    
                    // write out the bounding value.
                    if (readRaw && valuesReturned == 0 && !isBoundValue && details.StartTime != DateTime.MinValue) {
                        if (boundValue == null) {
                            yield return new OpcHistoryValue(new DataValue(Variant.Null, StatusCodes.BadBoundNotFound, details.StartTime, details.StartTime));
                        }
                        else {
                            this.PrepareHistoryValue(context, nodeToRead, boundValue);
                            yield return boundValue;
                        }
                        valuesReturned = valuesReturned + 1;

                        if (isOpenRange && details.NumValuesPerNode > 0 && valuesReturned >= details.NumValuesPerNode) {
                            break;
                        }
                    }

                    // write out the value.
                    this.PrepareHistoryValue(context, nodeToRead, value);
                    yield return value;
                    valuesReturned = valuesReturned + 1;
                    value = null;
                }
            }

            if (readRaw && details.EndTime != DateTime.MinValue) {
                // write out the bounding value.
                if (valuesReturned == 0) {
                    if (boundValue == null) {
                        yield return new OpcHistoryValue(new DataValue(Variant.Null, StatusCodes.BadBoundNotFound, details.StartTime, details.StartTime));
                    }
                    else {
                        this.PrepareHistoryValue(context, nodeToRead, boundValue);
                        yield return boundValue;
                    }
                    valuesReturned = valuesReturned + 1;
                }

                // write out the ending boundary.
                if (!(isOpenRange && (details.NumValuesPerNode > 0) && (valuesReturned >= details.NumValuesPerNode))) {
                    if (lastValue == null) {
                        yield return new OpcHistoryValue(new DataValue(Variant.Null, StatusCodes.BadBoundNotFound, details.EndTime, details.EndTime));
                    }
                    else {
                        this.PrepareHistoryValue(context, nodeToRead, lastValue);
                        yield return lastValue;
                    }
                    valuesReturned = valuesReturned + 1;
                }
            }
        }

        private StatusCode HistoryReadRawModifiedCore(ServerSystemContext context, ReadRawModifiedDetails details, NodeState node, HistoryReadValueId nodeToRead, HistoryReadResult result) {
            StatusCode response = StatusCodes.Good;
            IEnumerator<OpcHistoryValue> entries = null;
            try {
                Int32 maxNumberOfValues = Math.Min(UInt16.MaxValue, this.InternalConfiguration.TransportQuotas.MaxArrayLength);
                Int32 numValuesPerNode = ((Int32)details.NumValuesPerNode <= 0) ? maxNumberOfValues : Math.Min((Int32)details.NumValuesPerNode, maxNumberOfValues);

                Boolean hasValues;
                if (nodeToRead.ContinuationPoint == null) {
                    entries = this.HistoryReadRawModifiedCore(context, details, node, nodeToRead).GetEnumerator();
                    hasValues = entries.MoveNext();
                }
                else {
                    OpcHistoryOperation operation = this.LoadOperation<OpcHistoryOperation>(context, nodeToRead.ContinuationPoint);
                    if (operation == null) {
                        response = StatusCodes.BadContinuationPointInvalid;
                        hasValues = false;
                    }
                    else {
                        entries = operation.HistoryEnumerator;
                        numValuesPerNode = operation.NumberOfValues;
                        hasValues = true;
                    }
                }

                if (response == StatusCodes.Good) {
                    HistoryModifiedData modifiedData = null;
                    HistoryData data = ((details.IsReadModified) ? (modifiedData = new HistoryModifiedData()) : new HistoryData());

                    while (hasValues) {
                        if (data.DataValues.Count >= numValuesPerNode) {
                            break;
                        }
                        OpcHistoryValue entry = entries.Current;
                        data.DataValues.Add((DataValue)entry);
                        if (entry is OpcModifiedHistoryValue info) {
                            ModificationInfo modificationInfo = info.GetContent();
                            modifiedData.ModificationInfos.Add(modificationInfo);
                        }
                        hasValues = entries.MoveNext();
                    }

                    if (hasValues) {
                        OpcHistoryOperation operation = new OpcHistoryOperation(numValuesPerNode, entries);
                        result.ContinuationPoint = this.SaveOperation(context, operation);
                        if (result.ContinuationPoint != null) {
                            entries = null;
                        }
                    }
                    else if (data.DataValues.Count == 0) {
                        response = StatusCodes.GoodNoData;
                    }

                    result.HistoryData = new ExtensionObject(data);
                }
            }
            finally {
                entries?.Dispose();
            }

            return response;
        }

        private IEnumerable<Variant[]> HistoryReadEventsCore(ServerSystemContext context, ReadEventDetails details, NodeState node, HistoryReadValueId nodeToRead) {
            Boolean bounds = ((details.StartTime == DateTime.MinValue) || (details.EndTime == DateTime.MinValue));
            Boolean timeFlowsBackward =
                ((details.StartTime == DateTime.MinValue) || (details.EndTime != DateTime.MinValue) && (details.EndTime < details.StartTime));
            OpcEventFilter eventFilter = new OpcEventFilter(details.Filter);
            UInt32? maxCount = ((bounds && details.NumValuesPerNode > 0) ? new UInt32?(details.NumValuesPerNode) : null);
            IEnumerable<OpcEvent> values = this.ReadEventHistory(context.ToOpcContext(), node.GetNode(), eventFilter, details.StartTime, details.EndTime, timeFlowsBackward, maxCount);
            if (values == null) {
                throw new ServiceResultException(StatusCodes.BadNotSupported);
            }
            IEnumerable<Variant[]> results =
                from @event in values
                select OpcEventDataView.GetValues(@event.DataStore, eventFilter);
            return results;
        }

        private StatusCode HistoryReadEventsCore(ServerSystemContext context, ReadEventDetails details, NodeState node, HistoryReadValueId nodeToRead, HistoryReadResult result) {
            StatusCode response = StatusCodes.Good;
            IEnumerator<Variant[]> entries = null;
            try {
                Int32 maxNumberOfValues = Math.Min(UInt16.MaxValue, this.InternalConfiguration.TransportQuotas.MaxArrayLength);
                Int32 numValuesPerNode = ((Int32)details.NumValuesPerNode <= 0) ? maxNumberOfValues : Math.Min((Int32)details.NumValuesPerNode, maxNumberOfValues);

                Boolean hasValues;
                if (nodeToRead.ContinuationPoint == null) {
                    entries = this.HistoryReadEventsCore(context, details, node, nodeToRead).GetEnumerator();
                    hasValues = entries.MoveNext();
                }
                else {
                    OpcEventHistoryOperation operation = this.LoadOperation<OpcEventHistoryOperation>(context, nodeToRead.ContinuationPoint);
                    if (operation == null) {
                        response = StatusCodes.BadContinuationPointInvalid;
                        hasValues = false;
                    }
                    else {
                        entries = operation.HistoryEnumerator;
                        numValuesPerNode = operation.NumberOfEvents;
                        hasValues = true;
                    }
                }

                if (response == StatusCodes.Good) {
                    HistoryEvent eventData = new HistoryEvent();
                    while (hasValues) {
                        if (eventData.Events.Count >= numValuesPerNode) {
                            break;
                        }
                        Variant[] values = entries.Current;
                        eventData.Events.Add(new HistoryEventFieldList {
                            EventFields = new VariantCollection(values)
                        });
                        hasValues = entries.MoveNext();
                    }

                    if (hasValues) {
                        OpcEventHistoryOperation operation = new OpcEventHistoryOperation(numValuesPerNode, entries);
                        result.ContinuationPoint = this.SaveOperation(context, operation);
                        if (result.ContinuationPoint != null) {
                            entries = null;
                        }
                    }
                    else if (eventData.Events.Count == 0) {
                        response = StatusCodes.GoodNoData;
                    }

                    result.HistoryData = new ExtensionObject(eventData);
                }
            }
            finally {
                entries?.Dispose();
            }

            return response;
        }

        private void PrepareAggregateConfiguration(ServerSystemContext context, AggregateConfiguration configuration) {
            // Handle configuration defaults.
            if (configuration.UseServerCapabilitiesDefaults) {
                AggregateConfiguration defaultConfiguration = this.Server.AggregateManager.GetDefaultConfiguration(null);
                configuration.PercentDataBad = defaultConfiguration.PercentDataBad;
                configuration.PercentDataGood = defaultConfiguration.PercentDataGood;
                configuration.TreatUncertainAsBad = defaultConfiguration.TreatUncertainAsBad;
                configuration.UseSlopedExtrapolation = defaultConfiguration.UseSlopedExtrapolation;
            }
            configuration.UseServerCapabilitiesDefaults = false;
        }

        private void PrepareHistoryValue(ServerSystemContext context, HistoryReadValueId historyRead, OpcHistoryValue value) {
            if (historyRead.ParsedIndexRange != NumericRange.Empty || !QualifiedName.IsNull(historyRead.DataEncoding)) {
                Object rawValue = value.Value;
                ServiceResult result = BaseVariableState.ApplyIndexRangeAndDataEncoding(context, historyRead.ParsedIndexRange, historyRead.DataEncoding, ref rawValue);

                if (ServiceResult.IsBad(result)) {
                    value.Value = null;
                    value.Status.Update(result.StatusCode);
                }
                else {
                    value.Value = rawValue;
                }
            }
        }

        private IEnumerable<OpcHistoryValue> ReadHistory(
            OpcContext context,
            IOpcNode node,
            DateTime startTime,
            DateTime endTime,
            Boolean timeFlowsBackward,
            UInt32? maxCount,
            OpcReadHistoryOptions options) {
            DateTime? startTimeValue = new DateTime?(startTime);
            DateTime? endTimeValue = new DateTime?(endTime);
            if (startTime == DateTime.MinValue || startTime == DateTime.MaxValue) {
                startTimeValue = default;
            }
            if (endTime == DateTime.MinValue || endTime == DateTime.MaxValue) {
                endTimeValue = default;
            }
            return this.Target.ReadHistory(context, node, startTimeValue, endTimeValue, timeFlowsBackward, maxCount, options);
        }

        private IEnumerable<OpcEvent> ReadEventHistory(
            OpcContext context,
            IOpcNode node,
            OpcEventFilter eventFilter,
            DateTime startTime,
            DateTime endTime,
            Boolean timeFlowsBackward,
            UInt32? maxCount) {
            DateTime? startTimeValue = new DateTime?(startTime);
            DateTime? endTimeValue = new DateTime?(endTime);
            if (startTime == DateTime.MinValue || startTime == DateTime.MaxValue) {
                startTimeValue = default;
            }
            if (endTime == DateTime.MinValue || endTime == DateTime.MaxValue) {
                endTimeValue = default;
            }
            return this.Target.ReadEventHistory(context, node, eventFilter, startTimeValue, endTimeValue, timeFlowsBackward, maxCount);
        }
        #endregion

        #region Subscription Dispatch
        protected override void OnMonitoredItemCreated(
            ServerSystemContext systemContext,
            NodeHandle handle,
            MonitoredItem item) {
            base.OnMonitoredItemCreated(systemContext, handle, item);
            OpcOperationContext operationContext = systemContext.ToOperationContext(this.Owner);
            OpcMonitoredItem monitoredItem = OpcMonitoredItem.Wrap(item);
            this.Target.RaiseMonitoredItemCreated(operationContext, monitoredItem, handle?.Node?.GetNode());
        }

        protected override void OnMonitoredItemDeleted(
            ServerSystemContext systemContext,
            NodeHandle handle,
            MonitoredItem item) {
            base.OnMonitoredItemDeleted(systemContext, handle, item);
            OpcOperationContext operationContext = systemContext.ToOperationContext(this.Owner);
            OpcMonitoredItem monitoredItem = OpcMonitoredItem.Wrap(item);
            this.Target.RaiseMonitoredItemDeleted(operationContext, monitoredItem, handle?.Node?.GetNode());
        }

        protected override void OnMonitoredItemModified(
            ServerSystemContext systemContext,
            NodeHandle handle,
            MonitoredItem item) {
            base.OnMonitoredItemModified(systemContext, handle, item);
            OpcOperationContext operationContext = systemContext.ToOperationContext(this.Owner);
            OpcMonitoredItem monitoredItem = OpcMonitoredItem.Wrap(item);
            this.Target.RaiseMonitoredItemModified(operationContext, monitoredItem, handle?.Node?.GetNode());
        }

        private protected override void OnCreateMonitoredItemsComplete(
            ServerSystemContext systemContext,
            IList<NodeHandle> handles,
            IList<IMonitoredItem> monitoredItems) {
            base.OnCreateMonitoredItemsComplete(systemContext, handles, monitoredItems);

            OpcMonitoredItem[] monitoredItemArray = monitoredItems
                .OfType<MonitoredItem>()
                .Select(monitoredItem => OpcMonitoredItem.Wrap(monitoredItem))
                .ToArray();
            IOpcNode[] nodeArray = handles
                .Select(handle => new { Handle = handle, Node = handle?.Node?.GetNode() })
                .Where(item => item.Node != null)
                .Select(item => item.Node)
                .ToArray();

            OpcContext context = systemContext.ToOpcContext(this.Owner);
            this.Target.RaiseMonitoredItemsCreated(context, monitoredItemArray, nodeArray);
        }

        private protected override void OnDeleteMonitoredItemsComplete(
            ServerSystemContext systemContext,
            IList<NodeHandle> handles,
            IList<IMonitoredItem> monitoredItems) {
            base.OnDeleteMonitoredItemsComplete(systemContext, handles, monitoredItems);

            OpcMonitoredItem[] monitoredItemArray = monitoredItems
                .OfType<MonitoredItem>()
                .Select(monitoredItem => OpcMonitoredItem.Wrap(monitoredItem))
                .ToArray();
            IOpcNode[] nodeArray = handles
                .Select(handle => new { Handle = handle, Node = handle?.Node?.GetNode() })
                .Where(item => item.Node != null)
                .Select(item => item.Node)
                .ToArray();

            OpcContext context = systemContext.ToOpcContext(this.Owner);
            this.Target.RaiseMonitoredItemsDeleted(context, monitoredItemArray, nodeArray);
        }

        private protected override void OnModifyMonitoredItemsComplete(
            ServerSystemContext systemContext,
            IList<NodeHandle> handles,
            IList<IMonitoredItem> monitoredItems) {
            base.OnModifyMonitoredItemsComplete(systemContext, handles, monitoredItems);

            OpcMonitoredItem[] monitoredItemArray = monitoredItems
                .OfType<MonitoredItem>()
                .Select(monitoredItem => OpcMonitoredItem.Wrap(monitoredItem))
                .ToArray();
            IOpcNode[] nodeArray = handles
                .Select(handle => new { Handle = handle, Node = handle?.Node?.GetNode() })
                .Where(item => item.Node != null)
                .Select(item => item.Node)
                .ToArray();

            OpcContext context = systemContext.ToOpcContext(this.Owner);
            this.Target.RaiseMonitoredItemsModified(context, monitoredItemArray, nodeArray);
        }
        #endregion

        protected override void HistoryDeleteAtTime(ServerSystemContext context, IList<DeleteAtTimeDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];

                var detail = nodesToUpdate[handle.Index];
                var result = results[handle.Index];

                try {
                    var nodeState = this.ValidateNode(context, handle, cache);
                    if (nodeState == null) {
                        continue;
                    }

                    var operationResults = this.DeleteHistory(nodeState.GetNode(), this.CreateModificationInfo(context, OpcHistoryUpdateType.Delete), detail.ReqTimes);

                    // Return operation status codes.
                    result.OperationResults.AddRange(operationResults.Select(operationResult => new StatusCode((UInt32)operationResult.Code)));
                    errors[handle.Index] = ServiceResult.Good;
                }
                catch (OpcException e) {
                    errors[handle.Index] = ServiceResult.Create(e.GetContent(), StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryDeleteAtTime)}");
                }
                catch (Exception e) {
                    errors[handle.Index] = ServiceResult.Create(e, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryDeleteAtTime)}");
                }
            }
        }

        protected override void HistoryDeleteRawModified(ServerSystemContext context, IList<DeleteRawModifiedDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];

                var detail = nodesToUpdate[handle.Index];
                var result = results[handle.Index];

                try {
                    var nodeState = this.ValidateNode(context, handle, cache);
                    if (nodeState == null) {
                        continue;
                    }

                    OpcDeleteHistoryOptions options = OpcDeleteHistoryOptions.None;
                    if (detail.IsDeleteModified) {
                        options |= OpcDeleteHistoryOptions.Modified;
                    }

                    var operationResults = this.DeleteHistory(nodeState.GetNode(), this.CreateModificationInfo(context, OpcHistoryUpdateType.Delete), detail.StartTime, detail.EndTime, options);

                    // Return operation status codes.
                    result.OperationResults.AddRange(operationResults.Select(operationResult => new StatusCode((UInt32)operationResult.Code)));
                    errors[handle.Index] = ServiceResult.Good;
                }
                catch (OpcException e) {
                    errors[handle.Index] = ServiceResult.Create(e.GetContent(), StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryDeleteRawModified)}");
                }
                catch (Exception e) {
                    errors[handle.Index] = ServiceResult.Create(e, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryDeleteRawModified)}");
                }
            }
        }

        protected override void HistoryUpdateData(ServerSystemContext context, IList<UpdateDataDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];

                var detail = nodesToUpdate[handle.Index];
                var result = results[handle.Index];

                try {
                    var nodeState = this.ValidateNode(context, handle, cache);
                    if (nodeState == null) {
                        continue;
                    }

                    OpcHistoryUpdateType updateType = (OpcHistoryUpdateType)detail.PerformInsertReplace;
                    var operationResults = this.UpdateHistory(updateType, nodeState.GetNode(), this.CreateModificationInfo(context, updateType), new OpcValueCollection(detail.UpdateValues));

                    // Return operation status codes.
                    result.OperationResults.AddRange(operationResults.Select(operationResult => new StatusCode((UInt32)operationResult.Code)));
                    errors[handle.Index] = ServiceResult.Good;
                }
                catch (OpcException e) {
                    errors[handle.Index] = ServiceResult.Create(e.GetContent(), StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryUpdateData)}");
                }
                catch (Exception e) {
                    errors[handle.Index] = ServiceResult.Create(e, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryUpdateData)}");
                }
            }
        }

        protected override void HistoryUpdateEvents(ServerSystemContext context, IList<UpdateEventDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache) {
            base.HistoryUpdateEvents(context, nodesToUpdate, results, errors, nodesToProcess, cache);
        }

        protected override void HistoryUpdateStructureData(ServerSystemContext context, IList<UpdateStructureDataDetails> nodesToUpdate, IList<HistoryUpdateResult> results, IList<ServiceResult> errors, List<NodeHandle> nodesToProcess, IDictionary<NodeId, NodeState> cache) {
            for (Int32 i = 0; i < nodesToProcess.Count; i++) {
                NodeHandle handle = nodesToProcess[i];

                var detail = nodesToUpdate[handle.Index];
                var result = results[handle.Index];

                try {
                    var nodeState = this.ValidateNode(context, handle, cache);
                    if (nodeState == null) {
                        continue;
                    }

                    OpcHistoryUpdateType updateType = (OpcHistoryUpdateType)detail.PerformInsertReplace;
                    var operationResults = this.UpdateHistory(updateType, nodeState.GetNode(), this.CreateModificationInfo(context, updateType), new OpcValueCollection(detail.UpdateValues));

                    // Return operation status codes.
                    result.OperationResults.AddRange(operationResults.Select(operationResult => new StatusCode((UInt32)operationResult.Code)));
                    errors[handle.Index] = ServiceResult.Good;
                }
                catch (OpcException e) {
                    errors[handle.Index] = ServiceResult.Create(e.GetContent(), StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryUpdateStructureData)}");
                }
                catch (Exception e) {
                    errors[handle.Index] = ServiceResult.Create(e, StatusCodes.BadUnexpectedError, $"{nameof(OpcNodeManagerProxy)}.{nameof(this.HistoryUpdateStructureData)}");
                }
            }
        }

        private OpcHistoryModificationInfo CreateModificationInfo(ServerSystemContext context, OpcHistoryUpdateType updateType) {
            OpcHistoryModificationType modificationType = OpcHistoryModificationType.Create;
            if (updateType == OpcHistoryUpdateType.Delete) {
                modificationType = OpcHistoryModificationType.Delete;
            }
            else if (updateType == OpcHistoryUpdateType.Replace) {
                modificationType = OpcHistoryModificationType.Replace;
            }
            else if (updateType == OpcHistoryUpdateType.Update) {
                modificationType = OpcHistoryModificationType.Update;
            }

            OperationContext operationContext = context.OperationContext;
            if (operationContext?.UserIdentity != null) {
                String userName = operationContext.UserIdentity.DisplayName;
                return new OpcHistoryModificationInfo(modificationType, userName);
            }

            return new OpcHistoryModificationInfo(modificationType);
        }

        private OpcStatusCollection DeleteHistory(IOpcNode node, OpcHistoryModificationInfo modificationInfo, IEnumerable<DateTime> times) {
            return this.Target.DeleteHistory(node, modificationInfo, times);
        }
        
        private OpcStatusCollection DeleteHistory(IOpcNode node, OpcHistoryModificationInfo modificationInfo, DateTime startTime, DateTime endTime, OpcDeleteHistoryOptions options) {
            DateTime? startTimeValue = new DateTime?(startTime);
            DateTime? endTimeValue = new DateTime?(endTime);
            if (startTime > endTime && endTime != DateTime.MinValue) {
                startTimeValue = new DateTime?(endTime);
                endTimeValue = new DateTime?(startTime);
            }
            if (startTime == DateTime.MinValue || startTime == DateTime.MaxValue) {
                startTimeValue = default;
            }
            if (endTime == DateTime.MinValue || endTime == DateTime.MaxValue) {
                endTimeValue = default;
            }
            return this.Target.DeleteHistory(node, modificationInfo, startTimeValue, endTimeValue, options);
        }

        private OpcStatusCollection UpdateHistory(OpcHistoryUpdateType updateType, IOpcNode node, OpcHistoryModificationInfo modificationInfo, OpcValueCollection values) {
            if (updateType == OpcHistoryUpdateType.Create) {
                return this.Target.CreateHistory(node, modificationInfo, values);
            }
            if (updateType == OpcHistoryUpdateType.Delete) {
                return this.Target.DeleteHistory(node, modificationInfo, values);
            }
            if (updateType == OpcHistoryUpdateType.Replace) {
                return this.Target.ReplaceHistory(node, modificationInfo, values);
            }
            if (updateType == OpcHistoryUpdateType.Update) {
                return this.Target.UpdateHistory(node, modificationInfo, values);
            }
            return new OpcStatusCollection(Enumerable.Repeat<OpcStatus>(
                new OpcStatus(OpcStatusCode.BadHistoryOperationUnsupported),
                values.Count
            )); // No exception
        }

        public override void Write(OperationContext context, IList<WriteValue> nodesToWrite, IList<ServiceResult> errors) {
            ServerSystemContext systemContext = this.SystemContext.Copy(context, this);
            OpcNodeAccessTokenCollection accessTokens = this.GetAccessTokens(systemContext, nodesToWrite, errors);
            OpcOperationContext operationContext = systemContext.ToOperationContext(this.Owner);
            this.Target.Write(operationContext, accessTokens);
            for (Int32 i = 0; i < accessTokens.Count; i++) {
                OpcNodeAccessToken accessToken = accessTokens[i];
                errors[accessToken.GetClientHandle()] = accessToken.Result.GetContent();
            }
        }

        internal void CheckIfSemanticsHaveChanged(ISystemContext systemContext, PropertyState property, Object oldPropertyValue, Object newPropertyValue) {
            Boolean changed = !Utils.IsEqual(newPropertyValue, oldPropertyValue);
            if (changed) {
                String browseName = property.BrowseName.Name;
                if (this.IsSemanticPropertyName(browseName)) {
                    foreach (var monitoredNode in this.MonitoredNodes.Values) {
                        BaseInstanceState monitoredInstance = monitoredNode.Node.FindChild(systemContext, property.BrowseName);
                        if (monitoredInstance != null && monitoredInstance.NodeId == property.NodeId) {
                            foreach (MonitoredItem monitoredItem in monitoredNode.DataChangeMonitoredItems) {
                                if (monitoredItem.AttributeId == Attributes.Value) {
                                    NodeState node = monitoredNode.Node;
                                    if (this.IsSemanticNode(node, browseName)) {
                                        monitoredItem.SetSemanticsChanged();
                                        DataValue value = new DataValue();
                                        value.ServerTimestamp = DateTime.UtcNow;
                                        monitoredNode.Node.ReadAttribute(systemContext, Attributes.Value, monitoredItem.IndexRange, null, value);
                                        monitoredItem.QueueValue(value, ServiceResult.Good, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override void Write(
            ServerSystemContext context,
            IList<WriteValue> nodesToWrite,
            IList<ServiceResult> errors,
            List<NodeHandle> nodesToValidate,
            IDictionary<NodeId, NodeState> cache) {
            base.Write(context, nodesToWrite, errors, nodesToValidate, cache);
        }

        private Boolean IsSemanticPropertyName(String propertyName) {
            return propertyName == "EURange" ||
                   propertyName == "InstrumentRange" ||
                   propertyName == "Title" ||
                   propertyName == "AxisScaleType" ||
                   propertyName == "ArrayDimensions" ||
                   propertyName == "ZeroState" ||
                   propertyName == "OneState" ||
                   propertyName == "ValuePrecision" ||
                   propertyName == "XDefinition" ||
                   propertyName == "YDefinition" ||
                   propertyName == "ZDefinition";
        }

        private Boolean IsSemanticNode(NodeState node, String propertyName) {
            if (node is AnalogItemState) {
                return propertyName == "EURange" || propertyName == "Title";
            }
            if (node is TwoStateDiscreteState) {
                return propertyName == "ZeroState" || propertyName == "OneState";
            }
            if (node is MultiStateDiscreteState) {
                return propertyName == "ValuePrecision";
            }
            if (node is ArrayItemState) {
                return propertyName == "EURange" || propertyName == "InstrumentRange" || propertyName == "Title" || propertyName == "AxisScaleType";
            }
            if (node is YArrayItemState || node is XYArrayItemState) {
                return propertyName == "EURange" || propertyName == "InstrumentRange" || propertyName == "Title" || propertyName == "AxisScaleType" || propertyName == "XDefinition";
            }
            if (node is ImageItemState) {
                return propertyName == "EURange" || propertyName == "InstrumentRange" || propertyName == "Title" || propertyName == "AxisScaleType" || propertyName == "XDefinition" || propertyName == "YDefinition";
            }
            if (node is CubeItemState) {
                return propertyName == "EURange" || propertyName == "InstrumentRange" || propertyName == "Title" || propertyName == "AxisScaleType" || propertyName == "XDefinition" || propertyName == "YDefinition" || propertyName == "ZDefinition";
            }
            return node is NDimensionArrayItemState && (propertyName == "EURange" || propertyName == "InstrumentRange" || propertyName == "Title" || propertyName == "AxisScaleType" || propertyName == "ArrayDimensions");
        }

        private Boolean TryConvertToDouble(Object value, out Double result) {
            result = 0;
            try {
                result = Convert.ToDouble(value);
                return true;
            }
            catch { }
            return false;
        }

        private StatusCode ValidateNodeToWrite(NodeState node, DataValue value) {
            AnalogItemState analogItem = node as AnalogItemState;
            if (analogItem != null && analogItem.InstrumentRange != null) {
                Double item;
                if (this.TryConvertToDouble(value.Value, out item)) {
                    Range range = analogItem.InstrumentRange?.Value;
                    if (range != null) {
                        if (item < range.Low || item > range.High) {
                            return StatusCodes.BadOutOfRange;
                        }
                    }
                }
            }
            return StatusCodes.Good;
        }

        private StatusCode ValidateNodeToWrite(WriteValue nodeToWrite) {
            if (nodeToWrite.AttributeId != Attributes.Value && !String.IsNullOrEmpty(nodeToWrite.IndexRange)) {
                return StatusCodes.BadWriteNotSupported;
            }
            return StatusCodes.Good;
        }
    }
}
#endif

/*
 * Builds the server's data type systems from the nodes that the server's custom node managers
 * predefine. Create takes one snapshot of those nodes (SpaceSlim) and sorts it by kind: data
 * types, encodings, type systems, descriptions and dictionaries. It adds whatever Define returns
 * for types that need no schema dictionary, then one instance per XML or binary schema type system
 * node. All instances share the snapshot. Each fills its own name and description indexes on its
 * first type lookup, and finds its dictionaries by following references from its system node.
 */
using Opc.Ua;
using Opc.Ua.Server;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Opc.DaldaNix.Server
{
    using Opc.DaldaNix;

    internal partial class OpcServerDataTypeSystem : OpcDataTypeSystem
    {
        #region Private Fields

        /// <summary>
        /// Maps a browse name, without its namespace, to each data type node id that carries it.
        /// Several namespaces can declare the same name, which is why the value is a list. Filled
        /// by AddDataTypeNode.
        /// </summary>
        private readonly Dictionary<string, List<NodeId>> declaredTypes;
        /// <summary>
        /// Maps a description node id to the data type whose encoding points at that description.
        /// The first mapping found is kept.
        /// </summary>
        private readonly NodeIdDictionary<NodeId> describedTypes;
        /// <summary>
        /// The XML or binary schema type system node whose dictionaries this instance reports.
        /// </summary>
        private readonly BaseObjectState node;
        /// <summary>
        /// Snapshot shared by every instance built in the same Create call.
        /// </summary>
        private readonly SpaceSlim space;
        /// <summary>
        /// Maps a data type node id to its encoding nodes. EncodingType is null for encodings whose
        /// browse name is neither the well-known binary nor the XML name. Any entry here marks the
        /// caches as filled.
        /// </summary>
        private readonly NodeIdDictionary<List<(OpcEncodingType? EncodingType, OpcNodeId Id)>> types;

        #endregion

        #region Private Constructors

        /// <summary>
        /// Id and browse name come from the system node. The three caches start empty and are
        /// filled lazily by QueryTypesOnDemand.
        /// </summary>
        private OpcServerDataTypeSystem(BaseObjectState node, SpaceSlim space, OpcEncodingType encodingType)
            : base(node.NodeId, node.BrowseName, encodingType, Of(encodingType))
        {
            this.node = node;
            this.space = space;

            this.declaredTypes = new Dictionary<string, List<NodeId>>();
            this.describedTypes = new NodeIdDictionary<NodeId>();
            this.types = new NodeIdDictionary<List<(OpcEncodingType? EncodingType, OpcNodeId Id)>>();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The context the snapshot was built with, which is the server's system context.
        /// </summary>
        public OpcContext Context
        {
            get { return this.space.Context; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Independent types are added to the result first, then one instance per matching system
        /// node in snapshot order. The result is empty when the snapshot holds neither.
        /// </summary>
        public static OpcDataTypeSystem[] Create(OpcServer server)
        {
            SpaceSlim space = SpaceSlim.Create(server);
 
            List<OpcDataTypeSystem> dataTypeSystems = new List<OpcDataTypeSystem>();

            // These types carry a definition, are enumerations, or have no HasEncoding reference.
            // Define is only called when at least one such type exists.
            IEnumerable<BaseTypeState> independentTypeNodes = space.GetTypeNodesIndependent();
            if (independentTypeNodes.Any())
            {
                dataTypeSystems.AddRange(
                    Define(server.SystemContext, independentTypeNodes));
            }

            // System nodes other than the XML and binary schema type systems are skipped by the
            // continue below.
            foreach (BaseObjectState node in space.GetSystemNodes())
            {
                NodeId nodeId = node.NodeId;
                OpcEncodingType encodingType = OpcEncodingType.Binary;

                if (nodeId == ObjectIds.XmlSchema_TypeSystem)
                {
                    encodingType = OpcEncodingType.Xml;
                }
                else if (nodeId == ObjectIds.OPCBinarySchema_TypeSystem)
                {
                    // Binary is already the default. This branch exists so the binary system is
                    // not skipped by the else.
                    encodingType = OpcEncodingType.Binary;
                }
                else
                {
                    continue;
                }

                dataTypeSystems.Add(new OpcServerDataTypeSystem(node, space, encodingType));
            }

            return dataTypeSystems.ToArray();
        }

        /// <summary>
        /// Returns the description nodes that are HasComponent children or references of the
        /// dictionary, limited to descriptions in the snapshot.
        /// </summary>
        internal IEnumerable<BaseDataVariableState> GetDescriptionNodes(BaseDataVariableState dictionaryNode)
        {
            return this.space.LookUpDescriptions(dictionaryNode);
        }

        /// <summary>
        /// Description nodes are reached from encodings by HasDescription, so this follows that
        /// reference backwards.
        /// </summary>
        internal IEnumerable<BaseObjectState> GetEncodingNodes(BaseDataVariableState descriptionNode)
        {
            return this.space.LookUpEncodings(descriptionNode);
        }

        /// <summary>
        /// Returns one entry per data type declared under the name, each paired with a copy of its
        /// encoding list. For example, a name declared in two namespaces yields two entries. It
        /// returns false and a null array when the name is unknown.
        /// </summary>
        internal bool TryGetDeclaredTypeData(
            string typeName,
            out (OpcNodeId Id, (OpcEncodingType? EncodingType, OpcNodeId Id)[] Encodings)[] typeData)
        {
            typeData = null;

            // Initialize the type cache ...
            this.QueryTypesOnDemand();

            if (this.declaredTypes.TryGetValue(typeName, out List<NodeId> dataTypeNodeIds))
            {
                var typeDataBuffer = new List<(OpcNodeId, (OpcEncodingType? EncodingType, OpcNodeId Id)[])>(dataTypeNodeIds.Count);

                for (int i = 0; i < dataTypeNodeIds.Count; i++)
                {
                    NodeId dataTypeNodeId = dataTypeNodeIds[i];

                    // A type without an entry here is reported with an empty encoding array
                    // instead of being dropped.
                    if (this.types.TryGetValue(dataTypeNodeId, out List<(OpcEncodingType?, OpcNodeId)> encodings))
                    {
                        typeDataBuffer.Add((dataTypeNodeId, encodings.ToArray()));
                    }
                    else
                    {
                        typeDataBuffer.Add((dataTypeNodeId, Array.Empty<(OpcEncodingType?, OpcNodeId)>()));
                    }
                }

                // An empty buffer leaves typeData null, so the method returns false.
                if (typeDataBuffer.Count != 0)
                {
                    typeData = typeDataBuffer.ToArray();
                }
            }

            return (typeData != null);
        }

        /// <summary>
        /// Resolves a description node to the data type it describes, through the describedTypes
        /// map built while walking encodings. The encodings are returned as a copy, and the array
        /// is empty when none are recorded.
        /// </summary>
        internal bool TryGetDescribedTypeData(
            NodeId typeDescriptionId,
            out (OpcNodeId Id, (OpcEncodingType? EncodingType, OpcNodeId Id)[] Encodings) typeData)
        {
            typeData = default;

            // Initialize the type cache ...
            this.QueryTypesOnDemand();

            if (this.describedTypes.TryGetValue(typeDescriptionId, out NodeId dataTypeNodeId))
            {
                if (this.types.TryGetValue(dataTypeNodeId, out List<(OpcEncodingType?, OpcNodeId)> encodings))
                {
                    typeData = (dataTypeNodeId, encodings.ToArray());
                }
                else
                {
                    typeData = (dataTypeNodeId, Array.Empty<(OpcEncodingType?, OpcNodeId)>());
                }

                return true;
            }

            return false;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Iterated lazily. The base class's dictionaries come first, then the dictionary
        /// components of this system node that are neither already known nor accepted by
        /// IsFoundationDictionary.
        /// </summary>
        protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries)
        {
            foreach (var dataTypeDictionary in base.RetrieveDictionariesCore(knownDictionaries))
            {
                yield return dataTypeDictionary;
            }

            IEnumerable<BaseDataVariableState> dictionaryNodes = this.space.LookUpDictionaries(this.node);
            foreach (BaseDataVariableState dictionaryNode in dictionaryNodes)
            {
                // Do not reload known dictionaries ...
                var knownDictionary = knownDictionaries
                    .Where(c => c.Name.GetContent<QualifiedName>() == dictionaryNode.BrowseName && c.NodeId == dictionaryNode.NodeId)
                    .FirstOrDefault();

                // A known dictionary must match on both browse name and node id. A dictionary with
                // the same name under a different id is still created.
                if (knownDictionary != null)
                {
                    continue;
                }

                if (IsFoundationDictionary(dictionaryNode.NodeId))
                {
                    continue;
                }

                yield return OpcServerDataTypeDictionary.Create(dictionaryNode, this);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the type's encoding list, creating and registering an empty one on first sight,
        /// and appends the node id under its browse name. The caller fills the returned list in
        /// place.
        /// </summary>
        private List<(OpcEncodingType? EncodingType, OpcNodeId Id)> AddDataTypeNode(BaseTypeState typeNode)
        {
            NodeId nodeId = typeNode.NodeId;
            if (!this.types.TryGetValue(nodeId, out List<(OpcEncodingType? EncodingType, OpcNodeId Id)> encodings))
            {
                encodings = new List<(OpcEncodingType?, OpcNodeId)>(2);
                this.types.Add(nodeId, encodings);
            }

            string name = typeNode.BrowseName.Name;
            if (!this.declaredTypes.TryGetValue(name, out List<NodeId> nodeIds))
            {
                nodeIds = new List<NodeId>(2);
                this.declaredTypes.Add(name, nodeIds);
            }

            nodeIds.Add(nodeId);

            return encodings;
        }

        /// <summary>
        /// Classifies each encoding node of the type by its browse name. Each description that
        /// encoding points to via HasDescription is then mapped back to this data type.
        /// </summary>
        private void AddDataTypeMetadataNodes(BaseTypeState typeNode, List<(OpcEncodingType? EncodingType, OpcNodeId Id)> encodings)
        {
            NodeId dataTypeNodeId = typeNode.NodeId;

            IEnumerable<BaseObjectState> encodingNodes = this.space.LookUpEncodings(typeNode);
            foreach (BaseObjectState encodingNode in encodingNodes)
            {
                string encodingName = encodingNode.BrowseName.Name;
                if (encodingName == OpcWellKnownDataTypeEncoding.Binary)
                {
                    encodings.Add((OpcEncodingType.Binary, encodingNode.NodeId));
                }
                else if (encodingName == OpcWellKnownDataTypeEncoding.Xml)
                {
                    encodings.Add((OpcEncodingType.Xml, encodingNode.NodeId));
                }
                else
                {
                    encodings.Add((null, encodingNode.NodeId));
                }

                IEnumerable<BaseDataVariableState> descriptionNodes = this.space.LookUpDescriptions(encodingNode);
                foreach (BaseDataVariableState descriptionNode in descriptionNodes)
                {
                    NodeId descriptionNodeId = descriptionNode.NodeId;
                    // A description already mapped by an earlier type is not overwritten, so the
                    // first type that reaches it wins.
                    if (!this.describedTypes.ContainsKey(descriptionNodeId))
                    {
                        this.describedTypes.Add(descriptionNodeId, dataTypeNodeId);
                    }
                }
            }
        }

        /// <summary>
        /// Walks every snapshot type, including the independent ones that Create passes to Define,
        /// so lookups also find those.
        /// </summary>
        private void QueryTypes()
        {
            IEnumerable<BaseTypeState> typeNodes = this.space.GetTypeNodes();
            foreach (BaseTypeState typeNode in typeNodes)
            {
                List<(OpcEncodingType?, OpcNodeId)> encodings = this.AddDataTypeNode(typeNode);
                this.AddDataTypeMetadataNodes(typeNode, encodings);
            }
        }

        /// <summary>
        /// The check is on the number of cached types. When the snapshot holds no data types, the
        /// walk runs again on each call and finds nothing.
        /// </summary>
        private void QueryTypesOnDemand()
        {
            if (types.Count == 0)
            {
                this.QueryTypes();
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Node-id indexes of predefined nodes, one per kind. Lookups follow references from a node
        /// but only return targets present in the matching index, so nodes outside the snapshot
        /// never appear.
        /// </summary>
        private class SpaceSlim
        {
            private readonly NodeIdDictionary<BaseDataVariableState> descriptionNodes;
            private readonly NodeIdDictionary<BaseDataVariableState> dictionaryNodes;
            private readonly NodeIdDictionary<BaseObjectState> encodingNodes;
            private readonly NodeIdDictionary<BaseObjectState> systemNodes;
            private readonly NodeIdDictionary<BaseTypeState> typeNodes;

            public SpaceSlim(OpcContext context)
            {
                this.Context = context;

                this.descriptionNodes = new NodeIdDictionary<BaseDataVariableState>();
                this.dictionaryNodes = new NodeIdDictionary<BaseDataVariableState>();
                this.encodingNodes = new NodeIdDictionary<BaseObjectState>();
                this.systemNodes = new NodeIdDictionary<BaseObjectState>();
                this.typeNodes = new NodeIdDictionary<BaseTypeState>();
            }

            public OpcContext Context { get; }

            /// <summary>
            /// Each CustomNodeManager2 is scanned in turn. Managers without predefined nodes are
            /// skipped, and other kinds of node manager contribute nothing.
            /// </summary>
            public static SpaceSlim Create(OpcServer server)
            {
                NodeId nodeId;
                SpaceSlim space = new SpaceSlim(server.SystemContext);

                var customNodeManagers = server.Instance.InternalDataOrNull.NodeManager.NodeManagers.OfType<CustomNodeManager2>();
                foreach (var customNodeManager in customNodeManagers)
                {
                    // Access dictionary directly with thread exclusion ...
                    ICollection<NodeState> predefinedNodes = customNodeManager.PredefinedNodes?.Values;
                    if (predefinedNodes == null)
                    {
                        continue;
                    }

                    // The lock is held for the whole enumeration of the values collection obtained
                    // above.
                    lock (customNodeManager.Lock)
                    {
                        foreach (var predefinedNode in predefinedNodes)
                        {
                            nodeId = predefinedNode.NodeId;
                            if (predefinedNode is DataTypeState dataType)
                            {
                                // Types in namespace 0 are left out, so only server-defined data
                                // types are indexed.
                                if (nodeId.NamespaceIndex != 0)
                                {
                                    space.typeNodes.Add(nodeId, dataType);
                                }
                            }
                            else if (predefinedNode is Opc.Ua.v104.DataTypeState dataType104)
                            {
                                if (nodeId.NamespaceIndex != 0)
                                {
                                    space.typeNodes.Add(nodeId, dataType104);
                                }
                            }
                            else if (predefinedNode is BaseInstanceState instance)
                            {
                                // Instances are sorted by type definition. Objects and variables
                                // with any other type definition are not indexed.
                                NodeId instanceTypeDefinitionId = instance.TypeDefinitionId;
                                if (predefinedNode is BaseObjectState @object)
                                {
                                    if (instanceTypeDefinitionId == Opc.Ua.ObjectTypeIds.DataTypeEncodingType)
                                    {
                                        space.encodingNodes.Add(nodeId, @object);
                                    }
                                    else if (instanceTypeDefinitionId == Opc.Ua.ObjectTypeIds.DataTypeSystemType)
                                    {
                                        space.systemNodes.Add(nodeId, @object);
                                    }
                                }
                                else if (predefinedNode is BaseDataVariableState variable)
                                {
                                    if (instanceTypeDefinitionId == Opc.Ua.VariableTypeIds.DataTypeDescriptionType)
                                    {
                                        space.descriptionNodes.Add(nodeId, variable);
                                    }
                                    else if (instanceTypeDefinitionId == Opc.Ua.VariableTypeIds.DataTypeDictionaryType)
                                    {
                                        space.dictionaryNodes.Add(nodeId, variable);
                                    }
                                }
                            }
                        }
                    }
                }

                return space;
            }

            /// <summary>
            /// Holds only nodes whose type definition is DataTypeSystemType. Create further narrows
            /// them to the XML and binary schema systems.
            /// </summary>
            public IEnumerable<BaseObjectState> GetSystemNodes()
            {
                return this.systemNodes.Values;
            }

            public IEnumerable<BaseTypeState> GetTypeNodes()
            {
                return this.typeNodes.Values;
            }

            /// <summary>
            /// Yields types that need no encoding-based dictionary, in index order. These are types
            /// with a definition of either flavour, direct subtypes of Enumeration, or types
            /// without any HasEncoding reference. For example, a structure that has HasEncoding but
            /// no definition is not yielded.
            /// </summary>
            public IEnumerable<BaseTypeState> GetTypeNodesIndependent()
            {
                ISystemContext context = this.Context.GetContent<ISystemContext>();
                List<IReference> buffer = new List<IReference>();

                foreach (BaseTypeState typeNode in this.typeNodes.Values)
                {
                    if (typeNode is DataTypeState dataTypeState
                        && dataTypeState.Definition != null)
                    {
                        yield return typeNode;
                        continue;
                    }

                    if (typeNode is Opc.Ua.v104.DataTypeState dataTypeState104
                        && dataTypeState104.DataTypeDefinition != null)
                    {
                        yield return typeNode;
                        continue;
                    }

                    // Only the direct supertype is compared, so a subtype of an enumeration
                    // subtype falls through to the reference check.
                    if (typeNode.SuperTypeId == DataTypeIds.Enumeration)
                    {
                        yield return typeNode;
                        continue;
                    }

                    // One buffer is reused across types. Clearing it keeps the previous type's
                    // references from counting here.
                    buffer.Clear();

                    typeNode.GetReferences(context, buffer);
                    if (!buffer.Any(c => c.ReferenceTypeId == ReferenceTypeIds.HasEncoding))
                    {
                        yield return typeNode;
                        continue;
                    }
                }
            }

            /// <summary>
            /// Dictionaries are HasComponent children or references of the type system node.
            /// </summary>
            public IEnumerable<BaseDataVariableState> LookUpDictionaries(BaseObjectState systemNode)
            {
                return LookUpNodes(systemNode, this.dictionaryNodes, ReferenceTypeIds.HasComponent);
            }

            public IEnumerable<BaseDataVariableState> LookUpDescriptions(BaseDataVariableState dictionaryNode)
            {
                return LookUpNodes(dictionaryNode, this.descriptionNodes, ReferenceTypeIds.HasComponent);
            }

            /// <summary>
            /// Follows HasDescription forward, from an encoding to its description.
            /// </summary>
            public IEnumerable<BaseDataVariableState> LookUpDescriptions(BaseObjectState encodingNode)
            {
                return LookUpNodes(encodingNode, this.descriptionNodes, ReferenceTypeIds.HasDescription);
            }

            public IEnumerable<BaseObjectState> LookUpEncodings(BaseTypeState typeNode)
            {
                return LookUpNodes(typeNode, this.encodingNodes, ReferenceTypeIds.HasEncoding);
            }

            /// <summary>
            /// The inverse flag turns the same HasDescription link into a lookup from a description
            /// back to its encodings.
            /// </summary>
            public IEnumerable<BaseObjectState> LookUpEncodings(BaseDataVariableState descriptionNode)
            {
                return LookUpNodes(descriptionNode, this.encodingNodes, ReferenceTypeIds.HasDescription, isInverse: true);
            }

            /// <summary>
            /// Works in two passes. The first pass looks at child instances whose own
            /// ReferenceTypeId matches, but only for forward lookups of instance types. The second
            /// looks at the node's stored references in the requested direction and resolves their
            /// targets through the given index.
            /// </summary>
            private IEnumerable<T> LookUpNodes<T>(
                NodeState node,
                NodeIdDictionary<T> nodes,
                NodeId referenceTypeId,
                bool isInverse = false)
                where T : NodeState
            {
                ISystemContext systemContext = this.Context.GetContent<ISystemContext>();

#pragma warning disable CA1062 // Validate arguments of public methods
                // Every caller passes BaseDataVariableState or BaseObjectState, both subclasses of
                // BaseInstanceState, so this pass runs for every forward lookup.
                if (!isInverse && typeof(T).IsSubclassOf(typeof(BaseInstanceState)))
                {
                    List<BaseInstanceState> children = new List<BaseInstanceState>();
                    node.GetChildren(systemContext, children);

                    foreach (BaseInstanceState child in children)
                    {
                        if (child is T t &&
                            child.ReferenceTypeId == referenceTypeId)
                        {
                            yield return t;
                        }
                    }
                }

                {
                    List<IReference> references = new List<IReference>();
                    node.GetReferences(systemContext, references);

                    foreach (IReference reference in references)
                    {
                        // Inverse and forward references are kept apart, so a forward
                        // HasDescription never matches an inverse lookup.
                        if (reference.IsInverse != isInverse)
                        {
                            continue;
                        }

                        if (reference.ReferenceTypeId != referenceTypeId)
                        {
                            continue;
                        }

                        // The target is converted to a local NodeId with the context's namespace
                        // table. Targets missing from the index, including nodes of another kind,
                        // are skipped.
                        NodeId nodeId = ExpandedNodeId.ToNodeId(reference.TargetId, systemContext.NamespaceUris);
                        if (!nodes.TryGetValue(nodeId, out T value))
                        {
                            continue;
                        }

                        yield return value;
                    }
                }

#pragma warning restore CA1062 // Validate arguments of public methods
            }
        }

        #endregion
    }
}

// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Opc.Ua.Export
{
    /// <summary>Turns the nodes of a node set into node states.</summary>
    public partial class UANodeSet
    {
        #region Identifiers
        /// <summary>Parses "2,3" into array dimensions; empty text gives null.</summary>
        public uint[] ImportArrayDimensions(string arrayDimensions)
        {
            if (string.IsNullOrWhiteSpace(arrayDimensions)) return null;
            return arrayDimensions.Split(',').Select(d => uint.Parse(d.Trim(), CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>Moves a node id from the namespace indexes of this node set to those of the table.</summary>
        public NodeId ImportNodeId(NodeId nodeId, NamespaceTable namespaceUris)
        {
            if (NodeId.IsNull(nodeId) || nodeId.NamespaceIndex == 0) return nodeId;
            return new NodeId(nodeId.Identifier, ImportNamespaceIndex(nodeId.NamespaceIndex, namespaceUris));
        }

        private ushort ImportNamespaceIndex(ushort index, NamespaceTable namespaceUris)
        {
            if (index == 0 || NamespaceUris == null || index > NamespaceUris.Length || namespaceUris == null) return index;
            return namespaceUris.GetIndexOrAppend(NamespaceUris[index - 1]);
        }

        /// <summary>Parses a node id or an alias of this node set.</summary>
        private NodeId ImportNodeId(string text, NamespaceTable namespaceUris)
        {
            if (string.IsNullOrEmpty(text)) return null;
            var alias = Aliases?.FirstOrDefault(a => a.Alias == text);
            return ImportNodeId(NodeId.Parse(alias != null ? alias.Value : text), namespaceUris);
        }

        private QualifiedName ImportQualifiedName(string text, NamespaceTable namespaceUris)
        {
            if (string.IsNullOrEmpty(text)) return null;
            var name = QualifiedName.Parse(text);
            return name == null ? null : new QualifiedName(name.Name, ImportNamespaceIndex(name.NamespaceIndex, namespaceUris));
        }

        private static Opc.Ua.LocalizedText ImportText(LocalizedText[] texts)
        {
            var text = texts?.FirstOrDefault();
            return text == null ? null : new Opc.Ua.LocalizedText(string.IsNullOrEmpty(text.Locale) ? null : text.Locale, text.Value);
        }
        #endregion

        #region Data type definitions
        /// <summary>
        /// Imports a definition: an enumeration (fields with values) as an EnumDefinition, any
        /// other as a StructureDefinition.
        /// </summary>
        public Opc.Ua.DataTypeDefinition Import(DataTypeDefinition source, NamespaceTable namespaceUris)
        {
            if (source == null) return null;
            var definition = ImportStructureOrEnumeration(source, namespaceUris);
            definition.Name = ImportQualifiedName(source.Name, namespaceUris);
            definition.SymbolicName = source.SymbolicName;
            definition.BaseType = ImportQualifiedName(source.BaseType, namespaceUris);
            return definition;
        }

        private Opc.Ua.DataTypeDefinition ImportStructureOrEnumeration(DataTypeDefinition source, NamespaceTable namespaceUris)
        {
            var fields = source.Field ?? new DataTypeField[0];
            if (fields.Length > 0 && fields.All(f => f.Value != -1))
            {
                var enumeration = new EnumDefinition();
                foreach (var field in fields)
                {
                    enumeration.Fields.Add(new EnumField { Name = field.Name, Value = field.Value, DisplayName = ImportText(field.DisplayName) ?? new Opc.Ua.LocalizedText(field.Name), Description = ImportText(field.Description) });
                }
                return enumeration;
            }
            var structure = new v104.StructureDefinition { StructureType = source.IsUnion ? StructureType.Union : fields.Any(f => f.IsOptional) ? StructureType.StructureWithOptionalFields : StructureType.Structure };
            foreach (var field in fields)
            {
                structure.Fields.Add(new v104.StructureField
                {
                    Name = field.Name,
                    Description = ImportText(field.Description),
                    DataType = ImportNodeId(field.DataType, namespaceUris),
                    ValueRank = field.ValueRank,
                    ArrayDimensions = new UInt32Collection(ImportArrayDimensions(field.ArrayDimensions) ?? new uint[0]),
                    MaxStringLength = field.MaxStringLength,
                    IsOptional = field.IsOptional
                });
            }
            return structure;
        }

        private UADataTypeDefinition ImportDefinition(DataTypeDefinition source, NamespaceTable namespaceUris)
        {
            if (source == null) return null;
            var definition = new UADataTypeDefinition { Name = ImportQualifiedName(source.Name, namespaceUris), SymbolicName = source.SymbolicName, BaseType = ImportQualifiedName(source.BaseType, namespaceUris) };
            foreach (var field in source.Field ?? new DataTypeField[0])
            {
                definition.Fields.Add(new DataTypeDefinitionField
                {
                    Name = field.Name,
                    SymbolicName = field.SymbolicName,
                    Description = ImportText(field.Description),
                    DataType = ImportNodeId(field.DataType, namespaceUris),
                    ValueRank = field.ValueRank,
                    Value = field.Value
                });
            }
            return definition;
        }
        #endregion

        #region Nodes
        /// <summary>
        /// Imports every node; an instance whose parent is in the node set becomes its parent's
        /// child, the other nodes are added to the collection.
        /// </summary>
        public void ImportRecursive(ISystemContext context, NodeStateCollection nodes)
        {
            ImportRecursive(context, nodes, false);
        }

        /// <summary>
        /// Imports every node as <see cref="ImportRecursive(ISystemContext, NodeStateCollection)"/> does; with
        /// <paramref name="nonGeneric"/> the objects and variables are made by the context's node state factory
        /// from their type definition, so a type with a registered class gets that class.
        /// </summary>
        public void ImportRecursive(ISystemContext context, NodeStateCollection nodes, bool nonGeneric)
        {
            var imported = new List<KeyValuePair<UANode, NodeState>>();
            var byId = new Dictionary<NodeId, NodeState>();
            foreach (var node in Items ?? new UANode[0])
            {
                var state = Import(context, node, nonGeneric);
                if (state == null) continue;
                imported.Add(new KeyValuePair<UANode, NodeState>(node, state));
                byId[state.NodeId] = state;
            }
            foreach (var item in imported)
            {
                if (item.Value is BaseInstanceState child && item.Key is UAInstance instance && !string.IsNullOrEmpty(instance.ParentNodeId)
                    && byId.TryGetValue(ImportNodeId(instance.ParentNodeId, context.NamespaceUris), out var parent) && AttachChild(parent, child))
                {
                    continue;
                }
                nodes.Add(item.Value);
            }
        }

        /// <summary>Makes the child a child of the parent when a reference links them, dropping that reference.</summary>
        private static bool AttachChild(NodeState parent, BaseInstanceState child)
        {
            var references = new List<IReference>();
            child.GetReferences(null, references);
            var link = references.FirstOrDefault(r => r.IsInverse && r.TargetId == parent.NodeId);
            bool isInverse = link != null;
            if (link == null)
            {
                references.Clear();
                parent.GetReferences(null, references);
                link = references.FirstOrDefault(r => !r.IsInverse && r.TargetId == child.NodeId);
            }
            if (link == null) return false;
            child.RemoveReference(link.ReferenceTypeId, true, parent.NodeId);
            parent.RemoveReference(link.ReferenceTypeId, false, child.NodeId);
            child.ReferenceTypeId = link.ReferenceTypeId;
            parent.AddChild(child);
            return true;
        }

        /// <summary>Makes an instance's state by the context's node state factory from its type definition.</summary>
        private NodeState CreateInstance(ISystemContext context, UAInstance node, NodeClass nodeClass, NodeId referenceTypeId)
        {
            var ns = context.NamespaceUris;
            var typeDefinition = node.References?.FirstOrDefault(r => r.IsForward && ImportNodeId(r.ReferenceType, ns) == ReferenceTypeIds.HasTypeDefinition);
            return context.NodeStateFactory?.CreateInstance(context, null, nodeClass, ImportQualifiedName(node.BrowseName, ns), referenceTypeId, typeDefinition == null ? null : ImportNodeId(typeDefinition.Value, ns));
        }

        private NodeState Import(ISystemContext context, UANode node, bool nonGeneric)
        {
            var ns = context.NamespaceUris;
            NodeState state;
            switch (node)
            {
                case UAObject o:
                    var objectState = (nonGeneric ? CreateInstance(context, o, NodeClass.Object, null) as BaseObjectState : null) ?? new BaseObjectState(null);
                    objectState.EventNotifier = o.EventNotifier;
                    state = objectState;
                    break;
                case UAVariable v:
                    bool isProperty = v.References?.Any(r => !r.IsForward && ImportNodeId(r.ReferenceType, ns) == ReferenceTypeIds.HasProperty) == true;
                    BaseVariableState variable = (nonGeneric ? CreateInstance(context, v, NodeClass.Variable, isProperty ? ReferenceTypeIds.HasProperty : null) as BaseVariableState : null)
                        ?? (isProperty ? new PropertyState(null) : new BaseDataVariableState(null));
                    variable.DataType = ImportNodeId(v.DataType, ns);
                    variable.ValueRank = v.ValueRank;
                    var dimensions = ImportArrayDimensions(v.ArrayDimensions);
                    variable.ArrayDimensions = dimensions == null ? null : new ReadOnlyList<uint>(dimensions);
                    variable.AccessLevel = (byte)v.AccessLevel;
                    variable.UserAccessLevel = (byte)v.UserAccessLevel;
                    variable.MinimumSamplingInterval = v.MinimumSamplingInterval;
                    variable.Historizing = v.Historizing;
                    if (v.Value != null) variable.Value = new XmlDecoder(v.Value, null).ReadVariantContents(out _);
                    state = variable;
                    break;
                case UAMethod m:
                    state = new MethodState(null) { Executable = m.Executable, UserExecutable = m.UserExecutable, MethodDeclarationId = ImportNodeId(m.MethodDeclarationId, ns) };
                    break;
                case UAObjectType _:
                    state = new BaseObjectTypeState();
                    break;
                case UAVariableType vt:
                    var variableType = new BaseVariableTypeState { DataType = ImportNodeId(vt.DataType, ns), ValueRank = vt.ValueRank };
                    var typeDimensions = ImportArrayDimensions(vt.ArrayDimensions);
                    variableType.ArrayDimensions = typeDimensions == null ? null : new ReadOnlyList<uint>(typeDimensions);
                    if (vt.Value != null) variableType.Value = new XmlDecoder(vt.Value, null).ReadVariantContents(out _);
                    state = variableType;
                    break;
                case UADataType dt:
                    state = new DataTypeState { Definition = ImportDefinition(dt.Definition, ns) };
                    break;
                case UAReferenceType rt:
                    state = new ReferenceTypeState { Symmetric = rt.Symmetric, InverseName = ImportText(rt.InverseName) };
                    break;
                default:
                    // A view node, or any node type not matched above, gives null here and is
                    // skipped by the caller, unlike the OPC UA stack, which imports a view node as
                    // a ViewState.
                    return null;
            }
            if (state is BaseTypeState type) type.IsAbstract = ((UAType)node).IsAbstract;
            state.NodeId = ImportNodeId(node.NodeId, ns);
            state.BrowseName = ImportQualifiedName(node.BrowseName, ns);
            state.DisplayName = ImportText(node.DisplayName) ?? new Opc.Ua.LocalizedText(state.BrowseName?.Name);
            state.Description = ImportText(node.Description);
            state.WriteMask = (AttributeWriteMask)node.WriteMask;
            state.UserWriteMask = (AttributeWriteMask)node.UserWriteMask;
            state.SymbolicName = node.SymbolicName ?? state.BrowseName?.Name;
            foreach (var reference in node.References ?? new Reference[0])
            {
                var referenceTypeId = ImportNodeId(reference.ReferenceType, ns);
                var targetId = ImportNodeId(reference.Value, ns);
                if (state is BaseInstanceState instance && reference.IsForward && referenceTypeId == ReferenceTypeIds.HasTypeDefinition) instance.TypeDefinitionId = targetId;
                else if (state is BaseInstanceState rule && reference.IsForward && referenceTypeId == ReferenceTypeIds.HasModellingRule) rule.ModellingRuleId = targetId;
                else if (state is BaseTypeState subtype && !reference.IsForward && referenceTypeId == ReferenceTypeIds.HasSubtype) subtype.SuperTypeId = targetId;
                else state.AddReference(referenceTypeId, !reference.IsForward, targetId);
            }
            return state;
        }
        #endregion
    }
}

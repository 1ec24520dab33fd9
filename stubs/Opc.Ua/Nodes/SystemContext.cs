// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the context nodes are used in, the node id factory, the provider interfaces a node's Handle may
// implement, the type table and the browser.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    #region Context
    /// <summary>The context in which nodes are read, written and created.</summary>
    public partial interface ISystemContext
    {
        object SystemHandle { get; }
        NodeId SessionId { get; }
        IUserIdentity UserIdentity { get; }
        IList<string> PreferredLocales { get; }
        string AuditEntryId { get; }
        NamespaceTable NamespaceUris { get; }
        StringTable ServerUris { get; }
        ITypeTable TypeTable { get; }
        EncodeableFactory EncodeableFactory { get; }
        INodeIdFactory NodeIdFactory { get; }
        NodeStateFactory NodeStateFactory { get; }
    }

    /// <summary>A context that can be filled in.</summary>
    public partial class SystemContext : ISystemContext
    {
        public SystemContext()
        {
        }

        public object SystemHandle { get; set; }
        public NodeId SessionId { get; set; }
        public IUserIdentity UserIdentity { get; set; }
        public IList<string> PreferredLocales { get; set; }
        public string AuditEntryId { get; set; }
        public NamespaceTable NamespaceUris { get; set; }
        public StringTable ServerUris { get; set; }
        public ITypeTable TypeTable { get; set; }
        public IEncodeableFactory EncodeableFactory { get; set; }
        EncodeableFactory ISystemContext.EncodeableFactory => EncodeableFactory as EncodeableFactory;
        public INodeIdFactory NodeIdFactory { get; set; }
        public NodeStateFactory NodeStateFactory { get; set; } = new NodeStateFactory();

    }

    /// <summary>Makes the node state for a node of a class and type (the registered class of the type, else a plain one).</summary>
    public partial class NodeStateFactory
    {
        /// <summary>Makes the given class stand for instances of the type.</summary>
        public void RegisterType(NodeId typeDefinitionId, Type type)
        {
            if (!NodeId.IsNull(typeDefinitionId) && type != null) m_types[typeDefinitionId] = type;
        }

        public virtual NodeState CreateInstance(ISystemContext context, NodeState parent, NodeClass nodeClass, QualifiedName browseName, NodeId referenceTypeId, NodeId typeDefinitionId)
        {
            if (!NodeId.IsNull(typeDefinitionId) && m_types.TryGetValue(typeDefinitionId, out var type))
            {
                var registered = NodeState.CreateInstanceOf(type, parent);
                if (registered != null) return registered;
            }

            switch (nodeClass)
            {
                case NodeClass.Object:
                    return typeDefinitionId == ObjectTypeIds.FolderType ? new FolderState(parent) : new BaseObjectState(parent);
                case NodeClass.Variable:
                    return typeDefinitionId == VariableTypeIds.PropertyType || referenceTypeId == ReferenceTypeIds.HasProperty
                        ? new PropertyState(parent)
                        : new BaseDataVariableState(parent);
                case NodeClass.Method: return new MethodState(parent);
                case NodeClass.ObjectType: return new BaseObjectTypeState();
                case NodeClass.VariableType: return new BaseVariableTypeState();
                case NodeClass.DataType: return new DataTypeState();
                case NodeClass.ReferenceType: return new ReferenceTypeState();
            }

            return null;
        }

        private readonly Dictionary<NodeId, Type> m_types = new Dictionary<NodeId, Type>();
    }

    /// <summary>Makes node ids for new nodes.</summary>
    public partial interface INodeIdFactory
    {
        NodeId New(ISystemContext context, NodeState node);
    }
    #endregion

    #region Providers a node's Handle may implement
    /// <summary>Reads and writes the display name of a node.</summary>
    public partial interface INodeDisplayNameProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref LocalizedText value);
        ServiceResult Write(ISystemContext context, NodeState node, ref LocalizedText value);
    }

    /// <summary>Reads and writes the description of a node.</summary>
    public partial interface INodeDescriptionProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref LocalizedText value);
        ServiceResult Write(ISystemContext context, NodeState node, ref LocalizedText value);
    }

    /// <summary>Reads and writes the write mask of a node.</summary>
    public partial interface INodeWriteMaskProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref AttributeWriteMask value);
        ServiceResult Write(ISystemContext context, NodeState node, ref AttributeWriteMask value);
    }

    /// <summary>Reads and writes the user write mask of a node.</summary>
    public partial interface INodeUserWriteMaskProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref AttributeWriteMask value);
        ServiceResult Write(ISystemContext context, NodeState node, ref AttributeWriteMask value);
    }

    /// <summary>Reads and writes the access level of a variable.</summary>
    public partial interface INodeAccessLevelProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref byte value);
        ServiceResult Write(ISystemContext context, NodeState node, ref byte value);
    }

    /// <summary>Reads and writes the user access level of a variable.</summary>
    public partial interface INodeUserAccessLevelProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref byte value);
        ServiceResult Write(ISystemContext context, NodeState node, ref byte value);
    }

    /// <summary>Reads and writes the array dimensions of a variable.</summary>
    public partial interface INodeArrayDimensionsProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref IList<uint> value);
        ServiceResult Write(ISystemContext context, NodeState node, ref IList<uint> value);
    }

    /// <summary>Reads and writes the data type of a variable.</summary>
    public partial interface INodeDataTypeProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref NodeId value);
        ServiceResult Write(ISystemContext context, NodeState node, ref NodeId value);
    }

    /// <summary>Reads and writes whether a variable is historizing.</summary>
    public partial interface INodeHistorizingProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref bool value);
        ServiceResult Write(ISystemContext context, NodeState node, ref bool value);
    }

    /// <summary>Reads and writes the value rank of a variable.</summary>
    public partial interface INodeValueRankProvider
    {
        ServiceResult Read(ISystemContext context, NodeState node, ref int value);
        ServiceResult Write(ISystemContext context, NodeState node, ref int value);
    }

    /// <summary>Reads and writes the value of a variable, and hears of values set on it.</summary>
    public partial interface INodeValueProvider
    {
        void ChangeValue(object value);
        ServiceResult Read(ISystemContext context, NodeState node, NumericRange range, QualifiedName dataEncoding, ref object value, ref StatusCode statusCode, ref DateTime timestamp);
        ServiceResult Write(ISystemContext context, NodeState node, NumericRange range, QualifiedName dataEncoding, ref object value, ref StatusCode statusCode, ref DateTime timestamp);
    }

    /// <summary>Decides whether a method can be called and calls it.</summary>
    public partial interface INodeInvocationProvider
    {
        bool CanInvoke(ISystemContext context, MethodState method, NodeId objectId);
        ServiceResult Invoke(ISystemContext context, MethodState method, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments);
    }

    /// <summary>Hears when the change masks of a node are cleared.</summary>
    public partial interface INodeChangeMaskObserver
    {
        void BeforeClearChangeMask();
        void AfterClearChangeMask();
    }

    /// <summary>Marks a node state class made by the model compiler.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed partial class GeneratedStateAttribute : Attribute
    {
    }
    #endregion

    #region Type table
    /// <summary>The types known to a server or client and their super types.</summary>
    public partial class TypeTable : ITypeTable
    {
        public TypeTable(NamespaceTable namespaceUris)
        {
            m_namespaceUris = namespaceUris;

            // The standard type trees of namespace 0 (parts 3, 5, 8 and 9 of the specification), as
            // pairs of a type and its super type: reference types, data types, object types
            // (events, conditions, state machines) and variable types.
            uint[] tree =
            {
                32, 31, 33, 31, 34, 33, 35, 33, 36, 33, 44, 34, 45, 34, 46, 44, 47, 44, 48, 36, 56, 47,
                37, 32, 38, 32, 39, 32, 40, 32, 41, 32, 51, 32, 52, 32, 53, 32, 54, 32, 117, 47, 129, 32,
                1, 24, 26, 24, 27, 26, 28, 26, 10, 26, 11, 26, 2, 27, 4, 27, 6, 27, 8, 27, 3, 28, 5, 28,
                7, 28, 9, 28, 12, 24, 13, 24, 14, 24, 15, 24, 16, 24, 17, 24, 18, 24, 19, 24, 20, 24,
                21, 24, 22, 24, 23, 24, 25, 24, 29, 24, 30, 15, 290, 11, 294, 13, 295, 12,
                61, 58, 2041, 58, 2052, 2041, 2058, 2052, 2069, 2058, 2071, 2069, 2748, 2071, 2099, 2052,
                2100, 2099, 2127, 2052, 2315, 2127, 2782, 2041, 2830, 2782, 2881, 2782, 2915, 2881,
                2955, 2915, 9341, 2955, 9482, 9341, 9764, 9341, 9623, 9341, 9906, 2955, 10060, 9906,
                10368, 9906, 10214, 9906, 10523, 2915, 10637, 10523, 10751, 10637, 11753, 10637,
                2299, 58, 2771, 2299, 2929, 2771, 9318, 2771, 2132, 2041, 2133, 2132, 2738, 2041,
                2130, 2041, 11436, 2041, 11163, 58,
                63, 62, 68, 62, 2365, 63, 15318, 2365, 2368, 15318, 2372, 2365, 2373, 2372, 2376, 2372,
                11238, 2372, 2755, 63, 2762, 63, 2760, 2755, 2767, 2762, 8995, 2755, 9002, 63,
                17497, 15318, 17570, 2368
            };

            foreach (var root in new uint[] { 31, 24, 58, 62 })
            {
                Add(new NodeId(root), null);
            }

            for (int i = 0; i < tree.Length; i += 2)
            {
                AddSubtype(new NodeId(tree[i]), new NodeId(tree[i + 1]));
            }
        }

        /// <summary>A table of the standard types alone.</summary>
        internal static TypeTable Standard { get; } = new TypeTable(new NamespaceTable());

        public NamespaceTable NamespaceUris => m_namespaceUris;

        /// <summary>Adds a type below its super type.</summary>
        public void AddSubtype(NodeId subTypeId, NodeId superTypeId)
        {
            if (!NodeId.IsNull(superTypeId) && !m_superTypes.ContainsKey(superTypeId))
            {
                Add(superTypeId, null);
            }

            Add(subTypeId, superTypeId);
        }

        /// <summary>Adds an encoding of a data type.</summary>
        public void AddEncoding(NodeId dataTypeId, ExpandedNodeId encodingId)
        {
            m_encodings[ToNodeId(encodingId)] = dataTypeId;
        }

        /// <summary>The data type an encoding belongs to.</summary>
        public NodeId FindDataTypeId(ExpandedNodeId encodingId)
        {
            m_encodings.TryGetValue(ToNodeId(encodingId) ?? NodeId.Null, out var dataTypeId);
            return dataTypeId;
        }

        public bool IsKnown(ExpandedNodeId typeId) => IsKnown(ToNodeId(typeId));

        public bool IsKnown(NodeId typeId) => !NodeId.IsNull(typeId) && m_superTypes.ContainsKey(typeId);

        public NodeId FindSuperType(ExpandedNodeId typeId) => FindSuperType(ToNodeId(typeId));

        public NodeId FindSuperType(NodeId typeId)
        {
            if (NodeId.IsNull(typeId)) return null;
            m_superTypes.TryGetValue(typeId, out var superTypeId);
            return superTypeId;
        }

        public IList<NodeId> FindSubTypes(ExpandedNodeId typeId)
        {
            var id = ToNodeId(typeId);
            return m_superTypes.Where(p => p.Value != null && p.Value == id).Select(p => p.Key).ToList();
        }

        public bool IsTypeOf(ExpandedNodeId subTypeId, ExpandedNodeId superTypeId) => IsTypeOf(ToNodeId(subTypeId), ToNodeId(superTypeId));

        public bool IsTypeOf(NodeId subTypeId, NodeId superTypeId)
        {
            if (NodeId.IsNull(subTypeId) || NodeId.IsNull(superTypeId)) return false;

            for (var id = subTypeId; !NodeId.IsNull(id); id = FindSuperType(id))
            {
                if (id == superTypeId) return true;
            }

            return false;
        }

        private void Add(NodeId typeId, NodeId superTypeId)
        {
            if (!NodeId.IsNull(typeId)) m_superTypes[typeId] = superTypeId;
        }

        private NodeId ToNodeId(ExpandedNodeId id) => id == null ? null : ExpandedNodeId.ToNodeId(id, m_namespaceUris);

        private readonly NamespaceTable m_namespaceUris;
        private readonly Dictionary<NodeId, NodeId> m_superTypes = new Dictionary<NodeId, NodeId>();
        private readonly Dictionary<NodeId, NodeId> m_encodings = new Dictionary<NodeId, NodeId>();
    }
    #endregion

}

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
        IEncodeableFactory EncodeableFactory { get; }
        INodeIdFactory NodeIdFactory { get; }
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
        public INodeIdFactory NodeIdFactory { get; set; }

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

            // The standard reference type tree (part 5 of the specification).
            uint[,] tree =
            {
                { 32, 31 }, { 33, 31 }, { 34, 33 }, { 35, 33 }, { 36, 33 }, { 44, 34 }, { 45, 34 },
                { 46, 44 }, { 47, 44 }, { 48, 36 }, { 56, 47 }, { 37, 32 }, { 38, 32 }, { 39, 32 },
                { 40, 32 }, { 41, 32 }, { 51, 32 }, { 52, 32 }, { 53, 32 }, { 54, 32 }, { 117, 47 }, { 129, 32 }
            };

            Add(new NodeId(31u), null);

            for (int i = 0; i < tree.GetLength(0); i++)
            {
                AddSubtype(new NodeId(tree[i, 0]), new NodeId(tree[i, 1]));
            }
        }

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

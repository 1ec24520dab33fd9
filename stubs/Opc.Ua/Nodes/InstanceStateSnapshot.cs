// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// the copy of an event that is reported and filtered.
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua
{
    /// <summary>A copy of an instance and its children at one moment, used as a reported event.</summary>
    public partial class InstanceStateSnapshot : IFilterTarget
    {
        /// <summary>Any object the owner attaches.</summary>
        public object Handle { get; set; }

        /// <summary>One node of the copy: its attributes and children.</summary>
        public partial class ChildNode
        {
            public NodeClass NodeClass;
            public QualifiedName BrowseName;
            public NodeId NodeId;
            public object Value;
            public List<ChildNode> Children;
        }

        /// <summary>Copies the instance and its children.</summary>
        public void Initialize(ISystemContext context, BaseInstanceState state)
        {
            m_typeDefinitionId = state.TypeDefinitionId;
            m_snapshot = CreateChildNode(context, state);
        }

        public NodeId TypeDefinitionId => m_typeDefinitionId;

        private static ChildNode CreateChildNode(ISystemContext context, NodeState state)
        {
            var node = new ChildNode
            {
                NodeClass = state.NodeClass,
                BrowseName = state.BrowseName,
                NodeId = state.NodeId,
                Value = state is BaseVariableState variable ? BaseVariableState.CopyValue(variable.Value) : null,
                Children = new List<ChildNode>()
            };

            foreach (var child in state.GetChildren())
            {
                node.Children.Add(CreateChildNode(context, child));
            }

            return node;
        }

        /// <summary>Whether the copied instance is of the type (or a subtype of it).</summary>
        public bool IsTypeOf(FilterContext context, NodeId typeDefinitionId)
        {
            if (NodeId.IsNull(typeDefinitionId) || typeDefinitionId == m_typeDefinitionId)
            {
                return true;
            }

            return (context?.TypeTree ?? TypeTable.Standard).IsTypeOf(m_typeDefinitionId, typeDefinitionId)
                || TypeTable.Standard.IsTypeOf(m_typeDefinitionId, typeDefinitionId);
        }

        /// <summary>The value of an attribute of the node at the browse path (NodeId of the root for an empty path).</summary>
        public object GetAttributeValue(FilterContext context, NodeId typeDefinitionId, IList<QualifiedName> relativePath, uint attributeId, NumericRange indexRange)
        {
            if (m_snapshot == null || !NodeId.IsNull(typeDefinitionId) && !IsTypeOf(context, typeDefinitionId))
            {
                return null;
            }

            var node = m_snapshot;

            if (relativePath != null)
            {
                foreach (var name in relativePath)
                {
                    node = node.Children.FirstOrDefault(c => c.BrowseName == name);

                    if (node == null)
                    {
                        return null;
                    }
                }
            }

            object value;

            switch (attributeId)
            {
                case Attributes.NodeId: value = node.NodeId; break;
                case Attributes.NodeClass: value = node.NodeClass; break;
                case Attributes.BrowseName: value = node.BrowseName; break;
                case Attributes.Value: value = node.Value; break;
                default: return null;
            }

            return StatusCode.IsBad(indexRange.ApplyRange(ref value)) ? null : value;
        }

        private NodeId m_typeDefinitionId;
        private ChildNode m_snapshot;
    }
}

namespace Opc.DaldaNix
{
    public abstract partial class OpcAddVariableNode
    {
        /// <summary>
        /// The variable node the client adds by its <see cref="OpcVariableType"/> (opens the
        /// type-based constructors to the client).
        /// </summary>
        internal sealed class VariableNodeRequest : OpcAddVariableNode
        {
            public VariableNodeRequest(OpcVariableType type, OpcName name)
                : base(type, name) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, object value)
                : base(type, name, value) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, OpcNodeId nodeId)
                : base(type, name, nodeId) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, OpcNodeId nodeId, object value)
                : base(type, name, nodeId, value) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId)
                : base(type, name, nodeId, parentNodeId) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, object value)
                : base(type, name, nodeId, parentNodeId, value) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType)
                : base(type, name, nodeId, parentNodeId, referenceType) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcReferenceType referenceType, object value)
                : base(type, name, nodeId, parentNodeId, referenceType, value) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId)
                : base(type, name, nodeId, parentNodeId, referenceTypeId) { }

            public VariableNodeRequest(OpcVariableType type, OpcName name, OpcNodeId nodeId, OpcNodeId parentNodeId, OpcNodeId referenceTypeId, object value)
                : base(type, name, nodeId, parentNodeId, referenceTypeId, value) { }
        }
    }
}

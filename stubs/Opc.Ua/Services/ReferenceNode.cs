// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.

namespace Opc.Ua
{
    /// <summary>A reference from a node: its type, direction and target.</summary>
    public partial class ReferenceNode : IReference
    {
        public ReferenceNode() { }

        public ReferenceNode(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetId = targetId;
        }

        public NodeId ReferenceTypeId { get; set; }
        public bool IsInverse { get; set; }
        public ExpandedNodeId TargetId { get; set; }
    }
}

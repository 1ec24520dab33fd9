using Opc.Ua;
using Opc.DaldaNix;

/// <summary>
/// The node ids of the manager: they come from the node id factory of the <see cref="OpcNodeManager"/>.
/// </summary>
internal sealed partial class NodeHistoryManager
{
    #region Public Methods

    /// <summary>
    /// Creates the id of a node by the factory of the <see cref="OpcNodeManager"/>, in the namespace of
    /// the node, else of its parent, else the default namespace of the manager.
    /// </summary>
    public override NodeId New(ISystemContext context, NodeState node)
    {
        var opcNode = node.GetNode();
        var nodeInfo = (IOpcNodeInfo)opcNode ?? OpcNodeLight.Create(node);
        var nodeIdFactory = this.owner.NodeIdFactory ?? OpcNodeId.Factory;

        var nodeNamespace = opcNode?.Namespace
            ?? opcNode?.Parent?.Namespace
            ?? (nodeInfo?.Parent as IOpcNode)?.Namespace
            ?? this.owner.DefaultNamespace;

        return (NodeId)nodeIdFactory.Create(OpcContext.GetOrCreate(context, this.GetApplication()), nodeNamespace, nodeInfo);
    }

    #endregion
}

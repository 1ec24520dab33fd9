using Opc.DaldaNix;

/// <summary>
/// Converts between the node identifiers and the nodes of the SDK and of the OPC UA stack.
/// </summary>
internal static class NodeIdConverter
{
    public static OpcNodeId ToOpcNodeId(Opc.Ua.NodeId nodeId) => NodeIdExtensions.ToOpcNodeId(nodeId);

    public static Opc.Ua.NodeId ToNodeId(OpcNodeId nodeId) => NodeIdExtensions.ToNodeId(nodeId);

    public static Opc.Ua.NodeId ToUaNodeId(OpcNodeId nodeId) => NodeIdExtensions.ToNodeId(nodeId);

    public static Opc.Ua.NodeId a(OpcNodeId nodeId) => NodeIdExtensions.ToNodeId(nodeId);

    public static Opc.Ua.NodeId bxu(OpcNodeId nodeId) => NodeIdExtensions.ToNodeId(nodeId);

    public static IOpcNode Convert(Opc.Ua.NodeState node) => NodeStateBinder.ToOpcNode(node);

    public static Opc.Ua.NodeState Convert(IOpcNode node) => NodeStateBinder.ToNodeState(node);

    public static IOpcNode ToNode(Opc.Ua.NodeState node) => NodeStateBinder.ToOpcNode(node);
}

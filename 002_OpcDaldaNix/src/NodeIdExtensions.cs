using Opc.DaldaNix;

/// <summary>
/// Converts between the node identifiers of the SDK and of the OPC UA stack.
/// </summary>
internal static class NodeIdExtensions
{
    public static OpcNodeId ToOpcNodeId(this Opc.Ua.NodeId nodeId) => nodeId == null ? null : (OpcNodeId)nodeId;

    public static Opc.Ua.NodeId ToNodeId(this OpcNodeId nodeId) => (object)nodeId == null ? null : (Opc.Ua.NodeId)nodeId;
}

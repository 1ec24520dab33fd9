using Opc.DaldaNix;

/// <summary>
/// Binds the node states of the OPC UA stack to the nodes of the SDK that wrap them (the same as the
/// extensions in <c>NodeExtensions</c>: the node is the handle of its state).
/// </summary>
internal static class NodeStateBinder
{
    /// <summary>
    /// Gets the parent of the node that wraps the state specified, or <c>null</c>.
    /// </summary>
    public static IOpcNode GetParentNode(Opc.Ua.NodeState state) => NodeExtensions.GetParentNode(state);

    /// <summary>
    /// Gets the state wrapped by the node specified, or <c>null</c>.
    /// </summary>
    public static Opc.Ua.NodeState ToNodeState(IOpcNode node) => NodeExtensions.ToNodeState(node);

    /// <summary>
    /// Gets the node that wraps the state specified, or <c>null</c>.
    /// </summary>
    public static IOpcNode ToOpcNode(Opc.Ua.NodeState state) => NodeExtensions.ToOpcNode(state);
}

/// <summary>
/// The same as <see cref="NodeStateBinder"/>.
/// </summary>
internal static class NodeStateExtensions
{
    public static IOpcNode GetParentNode(Opc.Ua.NodeState state) => NodeStateBinder.GetParentNode(state);

    public static Opc.Ua.NodeState ToNodeState(IOpcNode node) => NodeStateBinder.ToNodeState(node);

    public static IOpcNode ToOpcNode(Opc.Ua.NodeState state) => NodeStateBinder.ToOpcNode(state);
}

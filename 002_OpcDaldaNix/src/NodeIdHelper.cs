/*
 * Passes each conversion between stack node states and SDK nodes straight on to NodeStateBinder,
 * adding no checks of its own.
 */
using Opc.DaldaNix;

/// <summary>
/// The same as <see cref="NodeStateBinder"/>.
/// </summary>
internal static class NodeIdHelper
{
    public static IOpcNode Q(Opc.Ua.NodeState state) => NodeStateBinder.ToOpcNode(state);

    public static Opc.Ua.NodeState Q(IOpcNode node) => NodeStateBinder.ToNodeState(node);

    public static IOpcNode ToNode(Opc.Ua.NodeState state) => NodeStateBinder.ToOpcNode(state);
}

/*
 * A history update command of type Create. Every constructor hands the node id and values to the
 * OpcUpdateNodeHistory base and then sets UpdateType to Create. The overloads cover the node id as
 * OpcNodeId, string or int, with or without a namespace index, and the values as either an
 * enumerable or a params array.
 */
namespace Opc.DaldaNix.Client;

[DebuggerDisplay("Create.Node.History: NodeId = {NodeId}")]
public class OpcCreateNodeHistory : OpcUpdateNodeHistory {

    /// <summary>
    /// The expression body runs after the base constructor, so Create replaces any update type the
    /// base set.
    /// </summary>
    public OpcCreateNodeHistory(OpcNodeId nodeId, IEnumerable<OpcValue> values) : base(nodeId, values) => UpdateType = OpcHistoryUpdateType.Create;
    /// <summary>
    /// With params, new OpcCreateNodeHistory(id, v1, v2) passes a two-element array to the base,
    /// and a call with no values passes an empty one.
    /// </summary>
    public OpcCreateNodeHistory(OpcNodeId nodeId, params OpcValue[] values) : base(nodeId, values) => UpdateType = OpcHistoryUpdateType.Create;

    public OpcCreateNodeHistory(string nodeId, IEnumerable<OpcValue> values) : base(nodeId, values) => UpdateType = OpcHistoryUpdateType.Create;
    public OpcCreateNodeHistory(string nodeId, params OpcValue[] values) : base(nodeId, values) => UpdateType = OpcHistoryUpdateType.Create;

    public OpcCreateNodeHistory(int nodeId, IEnumerable<OpcValue> values) : base(nodeId, values) => UpdateType = OpcHistoryUpdateType.Create;
    public OpcCreateNodeHistory(int nodeId, params OpcValue[] values) : base(nodeId, values) => UpdateType = OpcHistoryUpdateType.Create;

    /// <summary>
    /// The namespace index is forwarded so the base builds the id from both parts.
    /// </summary>
    public OpcCreateNodeHistory(string nodeId, int namespaceIndex, IEnumerable<OpcValue> values) : base(nodeId, namespaceIndex, values) => UpdateType = OpcHistoryUpdateType.Create;
    public OpcCreateNodeHistory(string nodeId, int namespaceIndex, params OpcValue[] values) : base(nodeId, namespaceIndex, values) => UpdateType = OpcHistoryUpdateType.Create;

    public OpcCreateNodeHistory(int nodeId, int namespaceIndex, IEnumerable<OpcValue> values) : base(nodeId, namespaceIndex, values) => UpdateType = OpcHistoryUpdateType.Create;
    public OpcCreateNodeHistory(int nodeId, int namespaceIndex, params OpcValue[] values) : base(nodeId, namespaceIndex, values) => UpdateType = OpcHistoryUpdateType.Create;

}

/*
 * A history command that deletes a node's stored values within an optional time range. Each
 * node-id form (OpcNodeId, string, int, and string or int with a namespace index) has three
 * chained constructors. The shortest passes the id to the base, the next adds startTime and the
 * longest adds endTime, so an omitted bound stays null. CreateUpdateDetails resolves the node id
 * against the client and builds OpcDeleteNodeHistoryRawDetails from both bounds.
 */
namespace Opc.DaldaNix.Client;

[DebuggerDisplay("Delete.Node.History: NodeId = {NodeId}")]
public class OpcDeleteNodeHistory : OpcNodeHistoryCommand {
    /// <summary>
    /// Null means no bound was given for that end of the range.
    /// </summary>
    private DateTime? endTime;
    private DateTime? startTime;

    public OpcDeleteNodeHistory(OpcNodeId nodeId) : base(nodeId) { }
    public OpcDeleteNodeHistory(OpcNodeId nodeId, DateTime? startTime) : this(nodeId) => this.startTime = startTime;
    /// <summary>
    /// For example, new OpcDeleteNodeHistory(id, t1, t2) runs base(id), then sets startTime to t1,
    /// then sets endTime to t2.
    /// </summary>
    public OpcDeleteNodeHistory(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime) => this.endTime = endTime;

    public OpcDeleteNodeHistory(string nodeId) : base(nodeId) { }
    public OpcDeleteNodeHistory(string nodeId, DateTime? startTime) : this(nodeId) => this.startTime = startTime;
    public OpcDeleteNodeHistory(string nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime) => this.endTime = endTime;

    public OpcDeleteNodeHistory(int nodeId) : base(nodeId) { }
    public OpcDeleteNodeHistory(int nodeId, DateTime? startTime) : this(nodeId) => this.startTime = startTime;
    public OpcDeleteNodeHistory(int nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime) => this.endTime = endTime;

    public OpcDeleteNodeHistory(string nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }
    public OpcDeleteNodeHistory(string nodeId, int namespaceIndex, DateTime? startTime) : this(nodeId, namespaceIndex) => this.startTime = startTime;
    public OpcDeleteNodeHistory(string nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) : this(nodeId, namespaceIndex, startTime) => this.endTime = endTime;

    public OpcDeleteNodeHistory(int nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }
    public OpcDeleteNodeHistory(int nodeId, int namespaceIndex, DateTime? startTime) : this(nodeId, namespaceIndex) => this.startTime = startTime;
    public OpcDeleteNodeHistory(int nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) : this(nodeId, namespaceIndex, startTime) => this.endTime = endTime;

    /// <summary>
    /// The null-conditional call passes null on to the details when NodeId is null instead of
    /// throwing here.
    /// </summary>
    internal override OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client) =>
        new OpcDeleteNodeHistoryRawDetails(NodeId?.Resolve(client), startTime, endTime);
}

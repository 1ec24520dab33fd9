/*
 * A history command that deletes modified values of a node within an optional time range. For each
 * node-id form, three constructors chain from the bare id to id plus startTime to id plus both
 * bounds, so an omitted bound stays null. CreateUpdateDetails resolves the node id against the
 * client and builds OpcDeleteNodeHistoryModifiedDetails from the two bounds.
 */
namespace Opc.DaldaNix.Client;

[DebuggerDisplay("Delete.Node.HistoryModified: NodeId = {NodeId}")]
public class OpcDeleteNodeHistoryModified : OpcNodeHistoryCommand {
    /// <summary>
    /// Null marks a bound the caller did not give.
    /// </summary>
    private DateTime? endTime;
    private DateTime? startTime;

    public OpcDeleteNodeHistoryModified(OpcNodeId nodeId) : base(nodeId) { }
    public OpcDeleteNodeHistoryModified(OpcNodeId nodeId, DateTime? startTime) : this(nodeId) => this.startTime = startTime;
    /// <summary>
    /// For example, new OpcDeleteNodeHistoryModified(id, null, t2) leaves startTime null and sets
    /// only endTime.
    /// </summary>
    public OpcDeleteNodeHistoryModified(OpcNodeId nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime) => this.endTime = endTime;

    public OpcDeleteNodeHistoryModified(string nodeId) : base(nodeId) { }
    public OpcDeleteNodeHistoryModified(string nodeId, DateTime? startTime) : this(nodeId) => this.startTime = startTime;
    public OpcDeleteNodeHistoryModified(string nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime) => this.endTime = endTime;

    public OpcDeleteNodeHistoryModified(int nodeId) : base(nodeId) { }
    public OpcDeleteNodeHistoryModified(int nodeId, DateTime? startTime) : this(nodeId) => this.startTime = startTime;
    public OpcDeleteNodeHistoryModified(int nodeId, DateTime? startTime, DateTime? endTime) : this(nodeId, startTime) => this.endTime = endTime;

    public OpcDeleteNodeHistoryModified(string nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }
    public OpcDeleteNodeHistoryModified(string nodeId, int namespaceIndex, DateTime? startTime) : this(nodeId, namespaceIndex) => this.startTime = startTime;
    public OpcDeleteNodeHistoryModified(string nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) : this(nodeId, namespaceIndex, startTime) => this.endTime = endTime;

    public OpcDeleteNodeHistoryModified(int nodeId, int namespaceIndex) : base(nodeId, namespaceIndex) { }
    public OpcDeleteNodeHistoryModified(int nodeId, int namespaceIndex, DateTime? startTime) : this(nodeId, namespaceIndex) => this.startTime = startTime;
    public OpcDeleteNodeHistoryModified(int nodeId, int namespaceIndex, DateTime? startTime, DateTime? endTime) : this(nodeId, namespaceIndex, startTime) => this.endTime = endTime;

    /// <summary>
    /// NodeId is resolved against the client only when the details are built, and a null NodeId
    /// passes on as null.
    /// </summary>
    internal override OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client) =>
        new OpcDeleteNodeHistoryModifiedDetails(NodeId?.Resolve(client), startTime, endTime);
}

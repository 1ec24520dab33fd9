/*
 * A history command that deletes a node's values at given timestamps. Each node-id form has three
 * constructors. A single time is wrapped in a one-element array, a params array is cast to
 * IEnumerable to reach the enumerable constructor, and that constructor rejects a null sequence
 * before storing it. CreateUpdateDetails resolves the node id against the client and passes the
 * stored times to OpcDeleteNodeHistoryAtTimeDetails.
 */
namespace Opc.DaldaNix.Client;

[DebuggerDisplay("Delete.Node.HistoryAtTime: NodeId = {NodeId}")]
public class OpcDeleteNodeHistoryAtTime : OpcNodeHistoryCommand {
    /// <summary>
    /// Holds the caller's sequence itself; it is not copied into a new collection here.
    /// </summary>
    private IEnumerable<DateTime> requestTimes;

    /// <summary>
    /// For example, (id, t) becomes (id, new[] { t }) and then goes through the params constructor
    /// to the checked enumerable one.
    /// </summary>
    public OpcDeleteNodeHistoryAtTime(OpcNodeId nodeId, DateTime time) : this(nodeId, new DateTime[] { time }) { }
    public OpcDeleteNodeHistoryAtTime(OpcNodeId nodeId, IEnumerable<DateTime> times) : base(nodeId) {
        ArgumentGuard.ThrowIfNullDeep(times, nameof(times), false);

        requestTimes = times;
    }

    /// <summary>
    /// The cast is needed: passing the array uncast would match this params constructor again
    /// rather than the enumerable one.
    /// </summary>
    public OpcDeleteNodeHistoryAtTime(OpcNodeId nodeId, params DateTime[] times) : this(nodeId, (IEnumerable<DateTime>)times) { }

    public OpcDeleteNodeHistoryAtTime(string nodeId, DateTime time) : this(nodeId, new DateTime[] { time }) { }
    public OpcDeleteNodeHistoryAtTime(string nodeId, IEnumerable<DateTime> times) : base(nodeId) {
        ArgumentGuard.ThrowIfNullDeep(times, nameof(times), false);

        requestTimes = times;
    }

    public OpcDeleteNodeHistoryAtTime(string nodeId, params DateTime[] times) : this(nodeId, (IEnumerable<DateTime>)times) { }

    public OpcDeleteNodeHistoryAtTime(int nodeId, DateTime time) : this(nodeId, new DateTime[] { time }) { }
    public OpcDeleteNodeHistoryAtTime(int nodeId, IEnumerable<DateTime> times) : base(nodeId) {
        ArgumentGuard.ThrowIfNullDeep(times, nameof(times), false);

        requestTimes = times;
    }

    public OpcDeleteNodeHistoryAtTime(int nodeId, params DateTime[] times) : this(nodeId, (IEnumerable<DateTime>)times) { }

    public OpcDeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, DateTime time) : this(nodeId, namespaceIndex, new DateTime[] { time }) { }
    public OpcDeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, IEnumerable<DateTime> times) : base(nodeId, namespaceIndex) {
        ArgumentGuard.ThrowIfNullDeep(times, nameof(times), false);

        requestTimes = times;
    }

    public OpcDeleteNodeHistoryAtTime(string nodeId, int namespaceIndex, params DateTime[] times) : this(nodeId, namespaceIndex, (IEnumerable<DateTime>)times) { }

    public OpcDeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, DateTime time) : this(nodeId, namespaceIndex, new DateTime[] { time }) { }
    public OpcDeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, IEnumerable<DateTime> times) : base(nodeId, namespaceIndex) {
        ArgumentGuard.ThrowIfNullDeep(times, nameof(times), false);

        requestTimes = times;
    }

    public OpcDeleteNodeHistoryAtTime(int nodeId, int namespaceIndex, params DateTime[] times) : this(nodeId, namespaceIndex, (IEnumerable<DateTime>)times) { }

    /// <summary>
    /// A null NodeId yields a null resolved id in the details rather than an exception here.
    /// </summary>
    internal override OpcUpdateNodeHistoryDetails CreateUpdateDetails(OpcClient client) => new OpcDeleteNodeHistoryAtTimeDetails(NodeId?.Resolve(client), requestTimes);
}

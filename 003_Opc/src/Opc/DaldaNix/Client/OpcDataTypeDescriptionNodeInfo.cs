namespace Opc.DaldaNix.Client;

using Info = OpcNodeInfo;

/// <summary>
/// Represents information about a 'DataTypeDescriptionType' node.
/// The Client can use DataDescriptions to interpret such OPC UA defined Variables containing
/// structures it does not know.
/// </summary>
/// <seealso cref="Opc.DaldaNix.Client.OpcVariableNodeInfo" />
public class OpcDataTypeDescriptionNodeInfo : OpcVariableNodeInfo {

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool hasValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string value;

    internal OpcDataTypeDescriptionNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
        : base(context, description) {
        // Do nothing.
    }

    internal OpcDataTypeDescriptionNodeInfo(Info source, OpcReferenceDescription description)
        : base(source, description) {
        // Do nothing.
    }

    /// <summary>
    /// Gets the VariableValue of the node.
    /// The value contains the definition of the structure in the notation used by the
    /// server.
    /// </summary>
    public string Value {
        get {
            ResolveValue();
            return value;
        }
    }

    /// <summary>
    /// Fills the values of many description nodes with one Read call; the client of the first node
    /// is used for all.
    /// </summary>
    internal static void LoadValues(OpcDataTypeDescriptionNodeInfo[] nodes) {
        // Returning early on an empty array keeps nodes[0] from throwing.
        if (nodes.Length == 0) {
            return;
        }

        // All values are resolved in one 'Read' service call.
        var readNodes = new OpcReadNode[nodes.Length];

        for (var i = 0; i < nodes.Length; i++) {
            readNodes[i] = new OpcReadNode(nodes[i].NodeId);
        }

        var client = nodes[0].Context.Client;
        var values = client.ReadNodes(readNodes).ToArray();

        // Results are matched to nodes by position, so values[i] must belong to nodes[i].
        for (var i = 0; i < nodes.Length; i++) {
            var node = nodes[i];
            var value = values[i];
            // A bad status leaves hasValue false, so a later Value access retries with a single
            // read.
            if (value.Status.IsGood) {
                node.value = value.As<string>();
                node.hasValue = true;
            }
        }
    }

    /// <summary>
    /// Lazy single-node read; a failed read is not cached and Value returns null until a read
    /// succeeds.
    /// </summary>
    private void ResolveValue() {
        if (hasValue) {
            return;
        }

        var value = Context.Client.ReadNode(NodeId);
        if (value.Status.IsGood) {
            this.value = value.As<string>();
            hasValue = true;
        }
    }

}

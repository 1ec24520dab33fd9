namespace Opc.DaldaNix.Client;

using Info = OpcNodeInfo;

/// <summary>
/// Describes a Datatype.
/// </summary>
public class OpcDataTypeNodeInfo : OpcTypeNodeInfo {

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private OpcDataTypeEncodingNodeInfo[] encodings;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private OpcNodeId[] encodingIds;

    internal OpcDataTypeNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
        : base(context, description) {
        // Do nothing.
    }

    internal OpcDataTypeNodeInfo(Info source, OpcReferenceDescription description)
        : base(source, description) {
        // Do nothing.
    }

    /// <summary>
    /// Gets the encodings ids for the data types.
    /// </summary>
    /// <returns>The encodings IDs of the data types.</returns>
    public OpcNodeId[] GetEncodingIds() {
        // If the encodings have already been browsed, their ids are used.
        if (encodings != null) {
            // Browsed encodings take precedence over the node cache lookup.
            return encodings.Select(n => n.NodeId).ToArray();
        }

        // Otherwise the encodings are looked up in the node cache of the session.
        if (encodingIds == null) {
            // Forward HasEncoding references from the session node cache, including subtypes of
            // the reference.
            var nodes = Context.Client.GetSession().NodeCache.Find(
                NodeId.ToExpandedNodeId(),
                Opc.Ua.ReferenceTypeIds.HasEncoding,
                false,
                true);

            // Entries with a null node id are dropped before conversion.
            encodingIds = nodes.Select(n => (node: n, id: n.NodeId))
                .Where(n => n.id is not null)
                .Select(n => (OpcNodeId)n.id)
                .ToArray();
        }

        // A copy keeps the cached id array unchanged by callers.
        return encodingIds.ToArray();
    }

    /// <summary>
    /// Resolves the encodings linked to the type node by the 'HasEncoding' reference.
    /// </summary>
    /// <returns>The available encodings.</returns>
    public OpcDataTypeEncodingNodeInfo[] GetEncodings() {
        // Browsed once and cached; after this, GetEncodingIds uses these nodes instead of the
        // cache lookup.
        if (encodings == null) {
            encodings = Children(OpcReferenceType.HasEncoding)
                .OfType<OpcDataTypeEncodingNodeInfo>()
                .ToArray();
        }

        return encodings.ToArray();
    }

}

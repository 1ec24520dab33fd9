namespace Opc.DaldaNix.Client;

using Info = OpcNodeInfo;

/// <summary>
/// Represents information about a 'DataTypeDictionaryType' node.
/// </summary>
/// <seealso cref="Opc.DaldaNix.Client.OpcVariableNodeInfo" />
public class OpcDataTypeDictionaryNodeInfo : OpcVariableNodeInfo {

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private OpcDataTypeDescriptionNodeInfo[] descriptions;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool hasNamespaceUri;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string namespaceUri;

    internal OpcDataTypeDictionaryNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
        : base(context, description) {
        // Do nothing.
    }

    internal OpcDataTypeDictionaryNodeInfo(Info source, OpcReferenceDescription description)
        : base(source, description) {
        // Do nothing.
    }

    /// <summary>
    /// Gets the namespace URI described by the dictionary.
    /// </summary>
    /// <value>
    /// The namespace URI described by the dictionary, or <c>null</c> if it could not be resolved.
    /// </value>
    public string NamespaceUri {
        get {
            ResolveRead();
            return namespaceUri;
        }
    }

    /// <summary>
    /// Resolves the descriptions linked to the dictionary node by the 'HasComponent' reference.
    /// </summary>
    /// <returns>The available descriptions.</returns>
    public OpcDataTypeDescriptionNodeInfo[] GetDescriptions() {
        // The children are browsed and their values batch-loaded once; later calls reuse the
        // cached array.
        if (descriptions == null) {
            descriptions = Children(OpcReferenceType.HasComponent)
                .OfType<OpcDataTypeDescriptionNodeInfo>()
                .ToArray();

            OpcDataTypeDescriptionNodeInfo.LoadValues(descriptions);
        }

        // A copy is returned so callers cannot change the cached array.
        return descriptions.ToArray();
    }

    /// <summary>
    /// Resolves the NamespaceUri property of many dictionaries with one Find and one Read call.
    /// </summary>
    internal static void LoadNamespaceUris(OpcDataTypeDictionaryNodeInfo[] nodes) {
        if (nodes.Length == 0) {
            return;
        }

        #region Find('NamespaceUri')

        var client = nodes[0].Context.Client;

        var typeFormsRoots = new (OpcNodeId rootId, OpcRelativePath path)[nodes.Length];
        var typeFormsPath = new OpcRelativePath(
            new OpcRelativePathElement("NamespaceUri", OpcReferenceType.HasProperty));

        for (var i = 0; i < nodes.Length; i++) {
            typeFormsRoots[i] = (nodes[i].NodeId, typeFormsPath);
        }

        var nodeIds = client.FindMany(typeFormsRoots);
        // When no property is found at all, only the first dictionary gets a fallback from its own
        // name; the others stay unresolved and fall back to ResolveRead.
        if (nodeIds.Length == 0) {
            // Without any 'NamespaceUri' property the name of the first dictionary is used.
            var node = nodes[0];
            node.namespaceUri = node.Name.Value;
            node.hasNamespaceUri = true;
            return;
        }

        // Without one found id per dictionary the ids cannot be matched by index; each dictionary
        // then resolves its own on first access.
        if (nodeIds.Length != nodes.Length) {
            return;
        }

        #endregion

        #region ReadNodes()

        var readNodes = new OpcReadNode[nodeIds.Length];

        for (var i = 0; i < nodeIds.Length; i++) {
            readNodes[i] = new OpcReadNode(nodeIds[i]);
        }

        var values = client.ReadNodes(readNodes).ToArray();

        // Found ids are matched to dictionaries by index; each dictionary has exactly one found id
        // here.
        for (var i = 0; i < nodeIds.Length; i++) {
            var node = nodes[i];
            var value = values[i];
            if (value.Status.IsGood) {
                node.namespaceUri = value.As<string>();
                node.hasNamespaceUri = true;
            }
        }

        #endregion

    }

    /// <summary>
    /// Per-node fallback; a missing property or a bad read leaves NamespaceUri null and the lookup
    /// is repeated on the next access.
    /// </summary>
    private void ResolveRead() {
        if (hasNamespaceUri) {
            return;
        }

        var client = Context.Client;

        var typeFormsPath = new OpcRelativePath(
            new OpcRelativePathElement("NamespaceUri", OpcReferenceType.HasProperty));

        var nodeId = client.Find(NodeId, typeFormsPath);
        if (nodeId != null) {
            var value = client.ReadNode(nodeId);
            if (value.Status.IsGood) {
                namespaceUri = value.As<string>();
                hasNamespaceUri = true;
            }
        }
    }

}

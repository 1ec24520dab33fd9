namespace Opc.DaldaNix.Client;

using Info = OpcNodeInfo;

/// <summary>
/// Represents information about a 'DataTypeSystemType' node.
/// </summary>
/// <seealso cref="Opc.DaldaNix.Client.OpcObjectNodeInfo" />
public class OpcDataTypeSystemNodeInfo : OpcObjectNodeInfo {

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private OpcDataTypeDictionaryNodeInfo[] dictionaries;

    internal OpcDataTypeSystemNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
        : base(context, description) {
        // Do nothing.
    }

    internal OpcDataTypeSystemNodeInfo(Info source, OpcReferenceDescription description)
        : base(source, description) {
        // Do nothing.
    }

    /// <summary>
    /// Returns the available dictionaries for the current node.
    /// </summary>
    /// <returns>The available dictionaries.</returns>
    public OpcDataTypeDictionaryNodeInfo[] GetDictionaries() {
        // Dictionaries are browsed once and their namespace URIs loaded in a batch at the same
        // time.
        if (dictionaries == null) {
            dictionaries = Children(OpcReferenceType.HasComponent)
                .OfType<OpcDataTypeDictionaryNodeInfo>()
                .ToArray();

            OpcDataTypeDictionaryNodeInfo.LoadNamespaceUris(dictionaries);
        }

        // Returns a copy of the cached array.
        return dictionaries.ToArray();
    }
}

namespace Opc.DaldaNix.Client;

using Info = OpcNodeInfo;

/// <summary>
/// Represents information about a 'DataTypeEncodingType' node.
/// </summary>
/// <seealso cref="Opc.DaldaNix.Client.OpcObjectNodeInfo" />
public class OpcDataTypeEncodingNodeInfo : OpcObjectNodeInfo {

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private OpcDataTypeDescriptionNodeInfo[] descriptions;

    internal OpcDataTypeEncodingNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription description)
        : base(context, description) {
        // Do nothing.
    }

    internal OpcDataTypeEncodingNodeInfo(Info source, OpcReferenceDescription description)
        : base(source, description) {
        // Do nothing.
    }

    /// <summary>
    /// Resolves the descriptions linked to the encoding node by the 'HasDescription' reference.
    /// </summary>
    /// <returns>The available descriptions.</returns>
    public OpcDataTypeDescriptionNodeInfo[] GetDescriptions() {
        // Browsed once over HasDescription and cached; unlike the dictionary variant the values
        // are not batch-loaded here.
        if (descriptions == null) {
            descriptions = Children(OpcReferenceType.HasDescription)
                .OfType<OpcDataTypeDescriptionNodeInfo>()
                .ToArray();
        }

        // Returns a copy of the cached array.
        return descriptions.ToArray();
    }
}

using Opc.DaldaNix;

/// <summary>
/// Converts the browse names of the OPC UA stack to names of the SDK.
/// </summary>
internal static class BrowseNameConverter
{
    public static OpcName ToOpcName(this Opc.Ua.QualifiedName name) => name == null ? null : (OpcName)name;

    public static OpcName a(Opc.Ua.QualifiedName name) => ToOpcName(name);
}

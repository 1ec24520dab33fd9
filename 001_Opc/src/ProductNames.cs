/// <summary>
/// Fixed namespace strings; RootNamespace serves as ResourceLocator's fallback location.
/// </summary>
internal static class ProductNames {
    public static string ClientNamespace() {
        return "Opc.DaldaNix.Client.LabView";
    }

    public static string RootNamespace() {
        return "Opc.DaldaNix";
    }
}

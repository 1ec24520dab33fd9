/// <summary>
/// Returns fixed name strings for the client and its namespace.
/// </summary>
internal static class ProductNames
{
    public static string GetClientName()
    {
        return "Opc.DaldaNix.Client";
    }

    public static string GetNamespaceName()
    {
        return "Opc.DaldaNix";
    }
}

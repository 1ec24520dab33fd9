namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the browse names of the standard properties of multi-state value discrete items
    /// (by the OPC UA specification).
    /// </summary>
    internal static class OpcQualifiedNames
    {
        internal const string EnumValues = "EnumValues";
        internal const string ValueAsText = "ValueAsText";
    }
}

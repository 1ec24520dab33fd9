namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the identifiers of the standard OPC UA data types that the data classes name
    /// (OPC UA Part 6, NodeIds.csv).
    /// </summary>
    internal static class OpcDataTypeId
    {
        /// <summary>
        /// The identifier of the Structure data type.
        /// </summary>
        public const uint Structure = 22;
    }
}

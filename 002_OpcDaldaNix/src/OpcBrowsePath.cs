namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the browse paths of nodes.
    /// </summary>
    internal static class OpcBrowsePath
    {
        /// <summary>
        /// Provides the browse names of the standard properties of data items (by the OPC UA specification).
        /// </summary>
        internal static class Reserved
        {
            internal const string Definition = "Definition";
            internal const string EngineeringUnits = "EngineeringUnits";
            internal const string EngineeringUnitsRange = "EURange";
            internal const string InstrumentRange = "InstrumentRange";
            internal const string ValuePrecision = "ValuePrecision";
        }
    }
}

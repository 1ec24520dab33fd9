namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the severities of events (1 to 1000 by the OPC UA specification).
    /// </summary>
    public enum OpcEventSeverity : ushort
    {
        /// <summary>
        /// A low severity (the upper bound of the low range 1 to 200).
        /// </summary>
        Low = 200
    }
}

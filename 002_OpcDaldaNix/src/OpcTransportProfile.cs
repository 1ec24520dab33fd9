namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different kinds of OPC UA
    /// transport profiles defined by the OPC UA specification.
    /// </summary>
    public enum OpcTransportProfile
    {
        /// <summary>
        /// The transport profile uses the binary HTTPS protocol as specified in Part 4
        /// and Annex A.
        /// </summary>
        HttpsBinary = 0,

        /// <summary>
        /// The transport profile uses the UA TCP binary protocol as specified in Part 6.
        /// </summary>
        UaTcp = 1,
    }
}

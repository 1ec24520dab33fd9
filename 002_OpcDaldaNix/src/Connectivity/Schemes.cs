namespace Opc.DaldaNix.Connectivity
{
    /// <summary>
    /// The URI schemes of the addresses the SDK makes.
    /// </summary>
    internal static class Schemes
    {
        /// <summary>
        /// The scheme of the address an OPC Classic wrapper server listens on (OPC UA TCP).
        /// </summary>
        public const string OpcWrapper = "opc.tcp";
    }
}

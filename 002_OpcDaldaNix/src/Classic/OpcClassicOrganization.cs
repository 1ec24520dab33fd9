namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Defines constants that indicate the organization of the name space for an
    /// OPC (Classic) server.
    /// </summary>
    public enum OpcClassicOrganization
    {
        /// <summary>
        /// No name space is available.
        /// </summary>
        Query,

        /// <summary>
        /// The name space is "flat" (no branches).
        /// </summary>
        Flat,

        /// <summary>
        /// The name space is hierarchical (with branches).
        /// </summary>
        Hierarchical
    }
}

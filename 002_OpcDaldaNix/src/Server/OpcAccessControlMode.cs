namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Controls how permission values are assigned to new origins.
    /// </summary>
    public enum OpcAccessControlMode
    {
        /// <summary>
        /// Resets the permission values to <see langword="false"/>.
        /// </summary>
        Explicit,

        /// <summary>
        /// Resets the permission values to <see langword="true"/>.
        /// </summary>
        Blacklist,

        /// <summary>
        /// Resets the permission values to <see langword="false"/>.
        /// </summary>
        Whitelist
    }
}

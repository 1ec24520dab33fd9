namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the kinds of certificate store paths.
    /// </summary>
    public enum OpcCertificateStorePathType
    {
        /// <summary>
        /// The path names a directory store.
        /// </summary>
        Directory = 0,
        /// <summary>
        /// The path names a store of the system.
        /// </summary>
        System = 1,
        /// <summary>
        /// The path names a file.
        /// </summary>
        File = 2
    }
}

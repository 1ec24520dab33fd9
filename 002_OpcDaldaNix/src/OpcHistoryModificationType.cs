namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the different supported types of history value modifications,
    /// such as updates, deletions and insertions.
    /// </summary>
    public enum OpcHistoryModificationType
    {
        /// <summary>
        /// Create, Replace and Update hold the values 1 to 3, and Delete is 4, so these members are
        /// plain values and not bit flags.
        /// </summary>
        Create = 0x1,

        Replace = 0x2,

        Update = 0x3,

        Delete = 0x4
    }
}

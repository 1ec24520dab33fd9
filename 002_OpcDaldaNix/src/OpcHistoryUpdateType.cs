namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the type of update to be made for a history value or a range
    /// of history values.
    /// </summary>
    public enum OpcHistoryUpdateType
    {
        /// <summary>
        /// The members hold the same values as OpcHistoryModificationType, so a cast between the
        /// two keeps its meaning.
        /// </summary>
        Create = 0x1,

        Replace = 0x2,

        Update = 0x3,

        Delete = 0x4,
    }
}

namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different kinds of time
    /// stamps used by a session or subscription.
    /// </summary>
    public enum OpcTimestampSource
    {
        /// <summary>
        /// Timestamps specifies the value of the appropriate timestamp attribute
        /// to be returned.
        /// </summary>
        Value = 0,

        /// <summary>
        /// Timestamps specifies the earliest possible time of <see cref=
        /// "DateTime.MinValue"/> to be returned.
        /// </summary>
        MinValue = 1,

        /// <summary>
        /// Timestamps specifies the current time in UTC format to be returned.
        /// </summary>
        UtcNow = 2,

        /// <summary>
        /// Timestamps specifies the current time in local time format to be returned.
        /// </summary>
        Now = 3,

        /// <summary>
        /// Timestamps specifies the latest possible time of <see cref="DateTime.MaxValue"/>
        /// to be returned.
        /// </summary>
        MaxValue = 4
    }
}

using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different types of NonExclusive limit
    /// alarm states.
    /// </summary>
    [Flags]
    public enum OpcLimitAlarmStates
    {
        /// <summary>
        /// Limit alarm is not active.
        /// </summary>
        Inactive = 0x0,

        /// <summary>
        /// High high limitalarm is active.
        /// </summary>
        HighHigh = 0x1,

        /// <summary>
        /// High limit alarm is active.
        /// </summary>
        High = 0x2,

        /// <summary>
        /// Low limit alarm is active.
        /// </summary>
        Low = 0x4,

        /// <summary>
        /// Low low limit alarm is active.
        /// </summary>
        LowLow = 0x8,

        /// <summary>
        /// All variants of a limit alarm are active.
        /// </summary>
        All = HighHigh | High | Low | LowLow,
    }
}

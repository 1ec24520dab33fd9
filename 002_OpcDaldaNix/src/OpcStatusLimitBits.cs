using System;


namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different status limits
    /// reported from an OPC UA state operation.
    /// </summary>
    [Flags]
    public enum OpcStatusLimitBits
    {
        /// <summary>
        /// No limit is a applied.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// A low limit is a applied.
        /// </summary>
        Low = 0x100,

        /// <summary>
        /// A high limited is a applied.
        /// </summary>
        High = 0x200,

        /// <summary>
        /// Constant
        /// </summary>
        Constant = Low | High
    };
}

using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies how values are assigned to the enumeration fields.
    /// </summary>
    [Flags]
    public enum OpcEnumMemberOrigins
    {
        /// <summary>
        /// Values are assigned sequentially beginning with zero.
        /// </summary>
        Sequential = 0x0000,

        /// <summary>
        /// Values are explicitly assigned to the enumeration fields.
        /// </summary>
        Explicit = 0x0001
    }
}

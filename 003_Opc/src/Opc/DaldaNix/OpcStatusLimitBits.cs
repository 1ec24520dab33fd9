/*
 * Limit flags in bits 8 and 9. Constant (0x300) equals Low | High.
 */
using System;

namespace Opc.DaldaNix
{
    [Flags]
    public enum OpcStatusLimitBits
    {
        None = 0,
        Low = 0x100,
        High = 0x200,
        Constant = 0x300,
    }
}

/*
 * Scope flags. Unknown is zero, meaning no scope bit is set.
 */
using System;

namespace Opc.DaldaNix
{
    [Flags]
    public enum OpcTypeSystemScopes
    {
        Unknown = 0x0,
        Object = 0x1,
        Variable = 0x2,
        Data = 0x4,
    }
}

/*
 * Internal byte flags that mark a node id as fixed, placeholder, or both (0x03).
 */
using System;

namespace Opc.DaldaNix
{
    [Flags]
    internal enum OpcNodeIdAttributes : Byte
    {
        None = 0x00,
        Fixed = 0x01,
        Placeholder = 0x02
    }
}

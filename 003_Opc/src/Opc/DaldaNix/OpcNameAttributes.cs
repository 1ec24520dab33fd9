/*
 * Internal byte flags that mark a name as fixed, placeholder, or both.
 */
using System;

namespace Opc.DaldaNix
{
    [Flags]
    enum OpcNameAttributes : Byte
    {
        None = 0x00,
        Fixed = 0x01,
        Placeholder = 0x02
    }
}

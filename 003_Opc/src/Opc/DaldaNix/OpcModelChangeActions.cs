/*
 * Byte-sized flags for kinds of model change; 0x05 means NodeAdded plus ReferenceAdded.
 */
using System;

namespace Opc.DaldaNix
{
    [Flags]
    public enum OpcModelChangeActions : Byte
    {
        None = 0x00,

        NodeAdded = 0x01,

        NodeDeleted = 0x02,

        ReferenceAdded = 0x04,

        ReferenceDeleted = 0x08,

        DataTypeChanged = 0x10
    }
}

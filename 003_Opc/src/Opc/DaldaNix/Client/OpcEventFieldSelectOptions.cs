/*
 * Bit flags for selecting event fields, where zero means no option.
 */
using Opc.Ua;
using System;

namespace Opc.DaldaNix.Client
{
    [Flags]
    public enum OpcEventFieldSelectOptions
    {
        None = 0x0000,

        UseExplicitEventTypeIds = 0x0001
    }
}

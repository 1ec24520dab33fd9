/*
 * Status flags whose two low bits form a data source field.
 */
using System;

namespace Opc.DaldaNix
{
    [Flags]
    public enum OpcStatusAggregateBits
    {
        /// <summary>
        /// Raw is zero, so it holds when value &amp; DataSourceMask (3) equals 0. Partial,
        /// ExtraData and MultipleValues are independent bits above that field.
        /// </summary>
        Raw = 0,
        Calculated = 1,
        Interpolated = 2,
        DataSourceMask = Calculated | Interpolated,
        Partial = 4,
        ExtraData = 8,
        MultipleValues = 16,
    }
}

/*
 * A union contract with a read-write 32-bit unsigned switch value.
 */
using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    public interface IOpcUnion
    {
        #region Properties
        [CLSCompliant(false)]
        UInt32 SwitchValue { get; set; }
        #endregion
    }
}

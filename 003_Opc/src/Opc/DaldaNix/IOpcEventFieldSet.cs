/*
 * A contract that exposes a set of fields as a UA VariantCollection.
 */
using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    public interface IOpcEventFieldSet
    {
        #region Properties
        [CLSCompliant(false)]
        VariantCollection Fields { get; }
        #endregion
    }
}

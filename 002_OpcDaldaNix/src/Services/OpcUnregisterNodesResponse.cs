/*
 * Gives unregister responses an empty result sequence, so the inherited GetErrors never yields an
 * exception.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public class OpcUnregisterNodesResponse : OpcServiceResponse
    {
        #region IOpcResponse Methods

        public override IEnumerable<OpcResult> GetResults()
        {
            // Ends the iterator at once, so callers get zero results rather than null.
            yield break;
        }

        #endregion
    }
}

/*
 * Turns each status in Results into an OpcResult tagged with ServiceId.AddReferences, lazily and
 * in the same order as Results.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public class OpcAddReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (OpcStatus current in this.Results)
            {
                yield return new OpcResult(current.Code, new ServiceId?(ServiceId.AddReferences));
            }
            yield break;
        }
    }
}

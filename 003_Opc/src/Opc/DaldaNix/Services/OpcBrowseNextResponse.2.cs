/*
 * Turns each BrowseNext result into an OpcResult carrying its StatusCode and ServiceId.BrowseNext,
 * lazily and in the order of Results.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public class OpcBrowseNextResponse : OpcServiceResponse<Opc.Ua.BrowseResultCollection>
    {
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (Opc.Ua.BrowseResult current in base.Results)
            {
                yield return new OpcResult(current.StatusCode, new ServiceId?(ServiceId.BrowseNext));
            }
            yield break;
        }
    }
}

/*
 * Turns each Browse result into an OpcResult carrying its StatusCode and ServiceId.Browse, lazily
 * and in the order of Results.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public class OpcBrowseResponse : OpcServiceResponse<Opc.Ua.BrowseResultCollection>
    {
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (Opc.Ua.BrowseResult current in base.Results)
            {
                yield return new OpcResult(current.StatusCode, new ServiceId?(ServiceId.Browse));
            }
            yield break;
        }
    }
}

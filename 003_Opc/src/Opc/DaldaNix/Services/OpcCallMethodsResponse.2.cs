/*
 * Produces one OpcResult tagged with ServiceId.CallMethods for each call result, lazily and in the
 * order of Results.
 */
using System;
using System.Collections.Generic;
using Opc.DaldaNix;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public class OpcCallMethodsResponse : OpcServiceResponse<Opc.Ua.CallMethodResultCollection>
    {
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (Opc.Ua.CallMethodResult current in base.Results)
            {
                var serviceResult = current.CallResult;

                // A non-null CallResult takes precedence. Only when it is null does the result
                // fall back to the per-call StatusCode.
                if (serviceResult != null)
                {
                    yield return new OpcResult(serviceResult, new ServiceId?(ServiceId.CallMethods));
                }
                else
                {
                    yield return new OpcResult(current.StatusCode, new ServiceId?(ServiceId.CallMethods));
                }
            }
            yield break;
        }
    }
}

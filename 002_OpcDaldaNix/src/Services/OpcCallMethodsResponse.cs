/*
 * Turns each method-call entry of a Call service response into an OpcResult, preferring the
 * entry's CallResult over its bare status code when one is present.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response that contains the result of the method call.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcCallMethodsResponse : OpcServiceResponse<CallMethodResultCollection>
    {
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (var result in this.Results)
            {
                // Without a CallResult, the plain status code is used, so each entry still yields
                // exactly one OpcResult.
                if (result.CallResult != null)
                    yield return new OpcResult(result.CallResult, ServiceKind.Call);
                else
                    yield return new OpcResult(result.StatusCode, ServiceKind.Call);
            }
        }
    }
}

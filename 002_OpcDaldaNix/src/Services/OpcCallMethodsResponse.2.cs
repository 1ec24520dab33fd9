using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Provides and encapsulates the service response containing additional information
    /// of an <see cref="OpcClient.CallMethods(OpcCallMethodRequest[])"/> operation.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcCallMethodsResponse : OpcServiceResponse<CallMethodResultCollection>
    {
        /// <summary>
        /// Returns an enumeration of custom result status codes
        /// returned by an <see cref="OpcClient.CallMethods(OpcCallMethodRequest[])"/> operation.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no results available.
        /// </returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per method call, in the order of the requests.
            foreach (CallMethodResult result in this.Results)
            {
                var code = result.CallResult;
                // When no call result is present, the plain status code of the call is used, so
                // every entry yields a result even without further detail.
                if (code == null)
                {
                    yield return new OpcResult((ServiceResult)result.StatusCode, OperationKind.CallMethods);
                }
                else
                {
                    // A present call result is preferred because it can carry more than the bare
                    // status code.
                    yield return new OpcResult(code, OperationKind.CallMethods);
                }
            }
        }
    }
}

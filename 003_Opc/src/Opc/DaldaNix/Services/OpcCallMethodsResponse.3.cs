using System;
using System.Collections;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Describes a response to a service request to call a collection of methods on a server;
    /// provides a collection of call result objects (<see cref="OpcResult"/>; assignable) used 
    /// to access result data and/or error information for each individual server-side operation.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcCallMethodsResponse : OpcServiceResponse<CallMethodResultCollection>
    {
        #region Public Methods

        /// <summary>
        /// Returns an enumeration of the results of the individual operations.
        /// </summary>
        /// <returns>
        /// An enumeration that can be used to iterate through the results.
        /// </returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (var result in this.Results)
            {
                var callResult = result.CallResult;
                // When no call result is present, the result falls back to the plain status code
                // so every operation still yields an entry.
                if (callResult == null)
                {
                    yield return new OpcResult((ServiceResult)result.StatusCode, 
                        OpcServiceId.Call);
                    continue;
                }
                
                // A present call result is passed whole, so its output data travels with the
                // status.
                yield return new OpcResult(callResult, 
                    OpcServiceId.Call);
            }
        }
        #endregion
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Describes a response to a service request to continue an previous browsing operation;
    /// provides a collection of browse result objects (<see cref="OpcResult"/>; assignable) 
    /// which can be used to access result (or error) information for each individual browse 
    /// operation.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcBrowseNextResponse : OpcServiceResponse<BrowseResultCollection>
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
            // Only the status code of each browse result is surfaced here; the result order
            // matches the order of the continuation points sent.
            foreach (var result in this.Results)
            {
                yield return new OpcResult((ServiceResult)result.StatusCode, 
                    OpcServiceId.BrowseNext);
            }
        }
        #endregion
    }
}

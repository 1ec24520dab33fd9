using System;
using System.Collections;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Describes a response to a service request to add one or more references to nodes; provides
    /// a collection of create result objects (<see cref="OpcResult"/>; enumerable) used to 
    /// access result (or error) information for each individual server-side operation.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcAddReferencesResponse : OpcServiceResponse<OpcStatusCollection>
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
            // Results are produced lazily in the server's order, one per requested reference, so
            // position maps back to the request.
            foreach (var status in this.Results)
            {
                yield return new OpcResult(status.Code, 
                    OpcServiceId.AddReferences);
            }
        }
        #endregion
    }
}

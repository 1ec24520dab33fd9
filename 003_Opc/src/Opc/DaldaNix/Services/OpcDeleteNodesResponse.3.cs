using System;
using System.Collections;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Describes a response to a service request to delete one or more nodes; provides a collection 
    /// of delete result objects (<see cref="OpcResult"/>; used to access result 
    /// data and/or error information for each indivual service operation.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcDeleteNodesResponse : OpcServiceResponse<OpcStatusCollection>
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
            // One result per deleted node, in request order, built lazily from each status code.
            foreach (var status in this.Results)
            {
                yield return new OpcResult(status.Code, 
                    OpcServiceId.DeleteNodes);
            }
        }
        #endregion
    }
}

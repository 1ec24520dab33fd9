using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Describes a response to a service request to delete one or more references from nodes; 
    /// provides a collection of delete result objects (<see cref="OpcResult"/>; 
    /// enumerable) used to access result (or error) information for each individual server-side 
    /// operation.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcDeleteReferencesResponse : OpcServiceResponse<OpcStatusCollection>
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
            // One result per reference deletion, in request order, built lazily from each status
            // code.
            foreach (var status in this.Results)
            {
                yield return new OpcResult(status.Code, 
                    OpcServiceId.DeleteReferences);
            }
        }
        #endregion
    }
}

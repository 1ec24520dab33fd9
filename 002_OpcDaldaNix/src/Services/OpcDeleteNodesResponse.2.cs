using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Provides and encapsulates the service response containing a list of status codes
    /// that represents the results of an <see cref="OpcClient.DeleteNodes"/> operation.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcDeleteNodesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        /// <summary>
        /// Returns an enumeration of custom result status codes
        /// returned by an <see cref="OpcClient.DeleteNodes"/> operation.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no results available.
        /// </returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per node in the delete request, matching its order.
            foreach (OpcStatus result in base.Results)
            {
                // Only the code is passed on, tagged as DeleteNodes so it reads the same as
                // results of other operations.
                yield return new OpcResult(result.Code, OperationKind.DeleteNodes);
            }
        }
    }
}

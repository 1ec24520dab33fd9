using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Provides and encapsulates the service response containing a list of status codes
    /// that represents the results of an <see cref="OpcClient.AddReferences"/> operation.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcAddReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        /// <summary>
        /// Returns an enumeration of custom result status codes
        /// returned by an <see cref="OpcClient.AddReferences"/> operation.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no results available.
        /// </returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result is produced per status in the response, in the same order, so result
            // index matches the request index.
            if (base.Results == null)
                yield break;

            foreach (OpcStatus result in base.Results)
            {
                // Only the status code is carried over, tagged with the AddReferences operation so
                // callers can tell results of different services apart.
                yield return new OpcResult(result.Code, OperationKind.AddReferences);
            }
        }
    }
}

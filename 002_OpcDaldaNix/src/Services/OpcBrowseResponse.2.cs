using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Provides and encapsulates the service response containing additional information
    /// of an <see cref="OpcClient.Browse"/> operation.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcBrowseResponse : OpcServiceResponse<BrowseResultCollection>
    {
        /// <summary>
        /// Returns an enumeration of custom result status codes
        /// returned by an <see cref="OpcClient.Browse"/> operation.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no results available.
        /// </returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per node browsed, in request order; only each result's status is kept,
            // not the references found.
            foreach (BrowseResult result in this.Results)
            {
                // The StatusCode converts to a ServiceResult so it can be tagged with the Browse
                // operation.
                yield return new OpcResult((ServiceResult)result.StatusCode, OperationKind.Browse);
            }
        }
    }
}

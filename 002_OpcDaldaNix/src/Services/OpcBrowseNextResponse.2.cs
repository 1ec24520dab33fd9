using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Provides and encapsulates the service response containing additional information
    /// of an <see cref="OpcClient.BrowseNext"/> operation.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcBrowseNextResponse : OpcServiceResponse<BrowseResultCollection>
    {
        /// <summary>
        /// Returns an enumeration of custom result status codes
        /// returned by an <see cref="OpcClient.BrowseNext"/> operation.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerable{T}"/> that acts as a data source for a query or
        /// an empty one if there are no results available.
        /// </returns>
        public override IEnumerable<OpcResult> GetResults()
        {
            // Results keep the order of the continuation points sent, one per browse result; the
            // references themselves are not included.
            foreach (BrowseResult result in this.Results)
            {
                // The StatusCode is converted to a ServiceResult, dropping any reference data and
                // keeping just the outcome.
                yield return new OpcResult((ServiceResult)result.StatusCode, OperationKind.BrowseNext);
            }
        }
    }
}

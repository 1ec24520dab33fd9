using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// The response for the <see cref="OpcDeleteReferencesRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcDeleteReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        #region Public Override Methods

        /// <summary>
        /// Returns a collection of result objects that represents the 
        /// the operation result for each instance that is being deleted.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per status, in order, so each result lines up with the reference at the
            // same index in the request.
            foreach (OpcStatus status in this.Results)
            {
                // Only the status code is kept; the service kind marks the result as a
                // delete-references outcome.
                yield return new OpcResult(status.Code, ServiceKind.DeleteReferences);
            }
        }

        #endregion
    }
}

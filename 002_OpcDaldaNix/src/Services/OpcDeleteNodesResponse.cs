using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// The response for the <see cref="OpcDeleteNodesRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcDeleteNodesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        #region Public Override Methods

        /// <summary>
        /// Returns a collection of result objects that represents the 
        /// the operation result for each instance that is being deleted.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per status, in the same order, so the index of a result matches the node
            // at that index in the request.
            foreach (OpcStatus status in this.Results)
            {
                // Only the status code is carried over; the service kind tags the result as coming
                // from a delete-nodes call.
                yield return new OpcResult(status.Code, ServiceKind.DeleteNodes);
            }
        }

        #endregion
    }
}

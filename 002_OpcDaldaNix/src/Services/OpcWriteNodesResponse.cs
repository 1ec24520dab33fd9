using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// The response for the <see cref="OpcWriteNodesRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcWriteNodesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        #region Public Override Methods

        /// <summary>
        /// Returns a collection of result objects that represents the 
        /// the operation result of each instance that was written.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per status, in order, so each result lines up with the write at the same
            // index in the request.
            if (this.Results == null)
                yield break;

            foreach (OpcStatus status in this.Results)
            {
                // Only the status code is kept; the service kind tags the result as a write-nodes
                // outcome.
                yield return new OpcResult(status.Code, ServiceKind.WriteNodes);
            }
        }

        #endregion
    }
}

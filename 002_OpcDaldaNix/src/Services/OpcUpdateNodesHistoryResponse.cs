using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// The response for the <see cref="OpcUpdateNodesHistoryRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcUpdateNodesHistoryResponse : OpcServiceResponse<HistoryUpdateResultCollection>
    {
        #region Public Override Methods

        /// <summary>
        /// Returns a collection of result objects that represents the 
        /// the operation result of each instance that was updated.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per history update entry, in order, matching the update details sent in
            // the request.
            foreach (HistoryUpdateResult result in this.Results)
            {
                // The status code is cast to a service result because the constructor used here
                // takes that type.
                yield return new OpcResult((ServiceResult)result.StatusCode, ServiceKind.UpdateNodesHistory);
            }
        }

        #endregion
    }
}

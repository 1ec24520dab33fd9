using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// The response for the <see cref="OpcReadNodesHistoryRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcReadNodesHistoryResponse : OpcServiceResponse<HistoryReadResultCollection>
    {
        #region Public Override Methods

        /// <summary>
        /// Returns a collection of result objects that represents the 
        /// the operation result of each instance that was read.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // One result per history entry, in order; any history data in the entry is not part of
            // the result.
            foreach (HistoryReadResult result in this.Results)
            {
                // The status code is cast to a service result because the constructor used here
                // takes that type, not the raw code.
                yield return new OpcResult((ServiceResult)result.StatusCode, ServiceKind.ReadNodesHistory);
            }
        }

        #endregion
    }
}

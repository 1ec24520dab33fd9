/*
 * Maps a history-update reply onto generic results. It produces one OpcResult per entry in
 * Results, in order, each tagged as an UpdateNodesHistory operation.
 */
using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a <see cref="OpcUpdateNodesHistoryRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcUpdateNodesHistoryResponse : OpcServiceResponse<HistoryUpdateResultCollection>
    {
        #region Public Methods

        /// <inheritdoc/>
        public override IEnumerable<OpcResult> GetResults()
        {
            // The entry's StatusCode is cast to ServiceResult to build the result, and the entry's
            // other data is ignored. Enumeration is deferred, and an empty collection yields
            // nothing.
            foreach (var nodeResult in this.Results)
                yield return new OpcResult((ServiceResult)nodeResult.StatusCode, OperationKind.UpdateNodesHistory);
        }

        #endregion
    }
}

/*
 * Maps a history-read reply onto generic results. It produces one OpcResult per entry in Results,
 * in order, each tagged as a ReadNodesHistory operation.
 */
using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a <see cref="OpcReadNodesHistoryRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcReadNodesHistoryResponse : OpcServiceResponse<HistoryReadResultCollection>
    {
        #region Public Methods

        /// <inheritdoc/>
        public override IEnumerable<OpcResult> GetResults()
        {
            // Only the entry's StatusCode is carried over, cast to ServiceResult; the history data
            // in the entry is not part of the yielded result. Nothing runs until the caller
            // enumerates.
            foreach (var nodeResult in this.Results)
                yield return new OpcResult((ServiceResult)nodeResult.StatusCode, OperationKind.ReadNodesHistory);
        }

        #endregion
    }
}

/*
 * Maps a read reply onto generic results. Each value in Results yields one OpcResult built from
 * that value's status code and tagged as ReadNodes.
 */
using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a <see cref="OpcReadNodesRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcReadNodesResponse : OpcServiceResponse<OpcValueCollection>
    {
        #region Public Methods

        /// <inheritdoc/>
        public override IEnumerable<OpcResult> GetResults()
        {
            // Only Status.Code reaches the result; the read value itself is not looked at. As an
            // iterator, this reads Results lazily.
            foreach (var nodeValue in this.Results)
                yield return new OpcResult(nodeValue.Status.Code, OperationKind.ReadNodes);
        }

        #endregion
    }
}

/*
 * Turns a write reply into generic results. Each status entry in Results becomes one OpcResult, in
 * order, tagged as a WriteNodes operation.
 */
using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a <see cref="OpcWriteNodesRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcWriteNodesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        #region Public Methods

        /// <inheritdoc/>
        public override IEnumerable<OpcResult> GetResults()
        {
            // This is lazy, so Results is read only when the caller enumerates. One result is
            // yielded per status entry, so the result count equals the entry count.
            foreach (var reference in this.Results)
                yield return new OpcResult(reference.Code, OperationKind.WriteNodes);
        }

        #endregion
    }
}

/*
 * Turns a delete-references reply into generic results. Each status entry in Results becomes one
 * OpcResult, in the same order, tagged as a DeleteReferences operation.
 */
using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a <see cref="OpcDeleteReferencesRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcDeleteReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        #region Public Methods

        /// <inheritdoc/>
        public override IEnumerable<OpcResult> GetResults()
        {
            // This is an iterator, so Results is read only when the caller enumerates. An empty
            // collection yields no results.
            foreach (var reference in this.Results)
                yield return new OpcResult(reference.Code, OperationKind.DeleteReferences);
        }

        #endregion
    }
}

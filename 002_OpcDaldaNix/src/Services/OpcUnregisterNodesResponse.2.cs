using Opc.Ua;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response to a <see cref="OpcUnregisterNodesRequest"/>.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcUnregisterNodesResponse : OpcServiceResponse
    {
        #region Public Methods

        /// <inheritdoc/>
        public override IEnumerable<OpcResult> GetResults()
        {
            // The unregister response carries no per-node results, so it never reports a failure
            // through EnumerateExceptions.
            yield break;
        }

        #endregion
    }
}

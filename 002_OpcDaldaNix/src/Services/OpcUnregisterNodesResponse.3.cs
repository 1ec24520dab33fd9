namespace Opc.DaldaNix.Services {

    using System;
    using System.Collections.Generic;
    using Opc.Ua;

    /// <summary>Represents the response for unregistered nodes.</summary>
    [CLSCompliant(false)]
    public class OpcUnregisterNodesResponse : OpcServiceResponse {

        /// <summary>Returns the results of the operation.</summary>
        /// <returns>A sequence that can be used to iterate through the results.</returns>
        public override IEnumerable<OpcResult> GetResults() {
            // Unregistering yields no per-node results here, so GetFailures never reports a
            // failure for this response.
            yield break;
        }

    }

}

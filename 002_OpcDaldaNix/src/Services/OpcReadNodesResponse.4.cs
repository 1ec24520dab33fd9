namespace Opc.DaldaNix.Services {

    using System;
    using System.Collections.Generic;

    /// <summary>Represents the response for reading the value of nodes.</summary>
    [CLSCompliant(false)]
    public class OpcReadNodesResponse : OpcServiceResponse<OpcValueCollection> {

        /// <summary>Returns the results of the operation.</summary>
        /// <returns>A sequence that can be used to iterate through the results.</returns>
        public override IEnumerable<OpcResult> GetResults() {
            // Each value read contributes only its status, so a value that came back carries no
            // data in this sequence and is reported by status alone.
            foreach (var item in this.Results) {
                yield return new OpcResult(item.Status.Code, ServiceKind.ReadNodes);
            }
        }

    }

}

namespace Opc.DaldaNix.Services {

    using System;
    using System.Collections.Generic;
    using Opc.Ua;

    /// <summary>Represents the response for writing attribute values of nodes.</summary>
    [CLSCompliant(false)]
    public class OpcWriteNodesResponse : OpcServiceResponse<OpcStatusCollection> {

        /// <summary>Returns the results of the operation.</summary>
        /// <returns>A sequence that can be used to iterate through the results.</returns>
        public override IEnumerable<OpcResult> GetResults() {
            // One result per written attribute, in request order, so the position of a failure
            // shows which write it belongs to.
            foreach (var item in this.Results) {
                yield return new OpcResult(item.Code, ServiceKind.WriteNodes);
            }
        }
    }
}

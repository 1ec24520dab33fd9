namespace Opc.DaldaNix.Services {

    using System;
    using System.Collections.Generic;
    using Opc.Ua;

    /// <summary>Represents the response for reading the historical values of nodes.</summary>
    [CLSCompliant(false)]
    public class OpcReadNodesHistoryResponse : OpcServiceResponse<HistoryReadResultCollection> {

        /// <summary>Returns the results of the operation.</summary>
        /// <returns>A sequence that can be used to iterate through the results.</returns>
        public override IEnumerable<OpcResult> GetResults() {
            // Each history read result yields only its status code; the historical data it carries
            // is not exposed through this sequence.
            foreach (var item in this.Results) {
                // The cast turns the status code into a ServiceResult so that OpcResult receives
                // the same kind of value as the other responses.
                yield return new OpcResult((ServiceResult)item.StatusCode, ServiceKind.ReadNodesHistory);
            }
        }

    }

}

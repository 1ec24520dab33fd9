namespace Opc.DaldaNix.Services {

    using System;
    using System.Collections.Generic;
    using Opc.Ua;

    /// <summary>Represents the response for updating the historical values of nodes.</summary>
    [CLSCompliant(false)]
    public class OpcUpdateNodesHistoryResponse : OpcServiceResponse<HistoryUpdateResultCollection> {

        /// <summary>Returns the results of the operation.</summary>
        /// <returns>A sequence that can be used to iterate through the results.</returns>
        public override IEnumerable<OpcResult> GetResults() {
            // Each update result yields only its overall status; any per-value outcomes inside it
            // are not included here.
            foreach (var item in this.Results) {
                yield return new OpcResult((ServiceResult)item.StatusCode, ServiceKind.UpdateNodesHistory);
            }
        }

    }

}

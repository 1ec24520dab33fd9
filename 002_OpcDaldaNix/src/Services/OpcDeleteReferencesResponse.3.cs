namespace Opc.DaldaNix.Services {

    using System;
    using System.Collections.Generic;
    using Opc.Ua;

    /// <summary>Represents the response for deleting references between nodes.</summary>
    [CLSCompliant(false)]
    public class OpcDeleteReferencesResponse : OpcServiceResponse<OpcStatusCollection> {

        /// <summary>Returns the results of the operation.</summary>
        /// <returns>A sequence that can be used to iterate through the results.</returns>
        public override IEnumerable<OpcResult> GetResults() {
            // One result per status, in the order the server returned them, so the index matches
            // the requested reference. The results are built lazily on each enumeration.
            foreach (var item in this.Results) {
                yield return new OpcResult(item.Code, ServiceKind.DeleteReferences);
            }
        }

    }

}

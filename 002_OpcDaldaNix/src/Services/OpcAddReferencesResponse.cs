using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response that contains the status summary of the references to add.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcAddReferencesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        /// <summary>
        /// Yields one result per status, in the same order as the references requested, each tagged
        /// as an AddReferences result.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (var status in this.Results)
            {
                yield return new OpcResult(status.Code, ServiceKind.AddReferences);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response that contains the node references for all browsed nodes.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcBrowseNextResponse : OpcServiceResponse<BrowseResultCollection>
    {
        /// <summary>
        /// Yields one result per browse result, in request order, using only its status code and
        /// not its references.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (var result in this.Results)
            {
                yield return new OpcResult(result.StatusCode, ServiceKind.BrowseNext);
            }
        }
    }
}

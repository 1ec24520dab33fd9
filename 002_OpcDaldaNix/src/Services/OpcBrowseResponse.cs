using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the response that contains the node references for all browsed nodes.
    /// </summary>
    [CLSCompliant(false)]
    public partial class OpcBrowseResponse : OpcServiceResponse<BrowseResultCollection>
    {
        /// <summary>
        /// Each browse result becomes one Browse-tagged result; the returned references are not
        /// carried over.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            foreach (var result in this.Results)
            {
                yield return new OpcResult(result.StatusCode, ServiceKind.Browse);
            }
        }
    }
}

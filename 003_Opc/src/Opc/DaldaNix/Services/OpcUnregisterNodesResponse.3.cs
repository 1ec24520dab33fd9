namespace Opc.DaldaNix.Services
{
    using System.Collections.Generic;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents the response of the service which unregisters nodes.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcUnregisterNodesResponse
        : OpcServiceResponse
    {
        /// <summary>
        /// Unregistering reports no per-item status here, so the response always yields no results
        /// and no exceptions.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            yield break;
        }
    }
}

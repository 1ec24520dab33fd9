namespace Opc.DaldaNix.Services
{
    using System.Collections.Generic;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents the response of the service which writes nodes.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcWriteNodesResponse : OpcServiceResponse<OpcStatusCollection>
    {
        /// <summary>
        /// Yields one result per written item, in request order, scoped as a write.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // An empty collection yields no results.
            foreach (OpcStatus result in Results)
                yield return new OpcResult(result.Code, ServiceKind.Write);
        }
    }
}

namespace Opc.DaldaNix.Services
{
    using System.Collections.Generic;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents the response of the service which reads nodes.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcReadNodesResponse : OpcServiceResponse<OpcValueCollection>
    {
        /// <summary>
        /// Yields one result per read value, in order, taking the status carried by each value.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // An empty collection yields no results.
            foreach (OpcValue opcValue in Results)
                yield return new OpcResult(opcValue.Status.Code, ServiceKind.Read);
        }
    }
}

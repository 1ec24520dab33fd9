namespace Opc.DaldaNix.Services
{
    using System.Collections.Generic;
    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents the response of the service which reads the history of nodes.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcReadNodesHistoryResponse : OpcServiceResponse<HistoryReadResultCollection>
    {
        /// <summary>
        /// Yields one result per history entry, in response order, each scoped as a history read so
        /// callers can tell its origin.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // The stack status code is cast to a service result before wrapping.
            foreach (HistoryReadResult historyReadResult in Results)
                yield return new OpcResult((ServiceResult)historyReadResult.StatusCode, ServiceKind.ReadNodesHistory);
        }
    }
}

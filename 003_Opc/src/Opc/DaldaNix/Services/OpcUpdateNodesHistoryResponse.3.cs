namespace Opc.DaldaNix.Services
{
    using System.Collections.Generic;
    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    /// Represents the response of the service which updates the history of nodes.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcUpdateNodesHistoryResponse : OpcServiceResponse<HistoryUpdateResultCollection>
    {
        /// <summary>
        /// Yields one result per history update entry, in response order, scoped as a history update rather
        /// than history read.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            // The stack status code is cast to a service result before wrapping.
            foreach (HistoryUpdateResult historyUpdateResult in Results)
                yield return new OpcResult((ServiceResult)historyUpdateResult.StatusCode, ServiceKind.UpdateNodesHistory);
        }
    }
}

/*
 * Applies history update details, passed as a sequence or a params array, and returns the statuses
 * in a dictionary keyed by node id.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcUpdateNodesHistoryService :
        IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>
    {
        IDictionary<OpcNodeId, OpcStatusCollection>
        UpdateNodesHistory(
            IEnumerable<OpcUpdateNodeHistoryDetails> details);

        IDictionary<OpcNodeId, OpcStatusCollection>
        UpdateNodesHistory(
            params OpcUpdateNodeHistoryDetails[] details);
    }
}

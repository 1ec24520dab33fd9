/*
 * Contract for updating node history. Results are keyed by node id, and each node maps to its own
 * status collection.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcUpdateNodesHistoryService :
        IOpcService<OpcUpdateNodesHistoryResponse, OpcUpdateNodesHistoryRequest>
    {
        IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(IEnumerable<OpcUpdateNodeHistoryDetails> details);

        IDictionary<OpcNodeId, OpcStatusCollection> UpdateNodesHistory(params OpcUpdateNodeHistoryDetails[] details);
    }
}

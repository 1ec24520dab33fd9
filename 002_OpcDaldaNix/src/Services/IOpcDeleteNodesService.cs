/*
 * Deletes nodes from command objects, passed as a sequence or a params array, and returns a status
 * collection.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcDeleteNodesService :
        IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>
    {
        OpcStatusCollection DeleteNodes(
            IEnumerable<OpcDeleteNode> commands);

        OpcStatusCollection DeleteNodes(
            params OpcDeleteNode[] commands);
    }
}

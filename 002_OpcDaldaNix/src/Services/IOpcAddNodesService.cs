/*
 * Adds nodes from command objects, passed as a sequence or a params array, and returns the add
 * results. The inherited Invoke accepts a full request instead.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcAddNodesService :
        IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>
    {
        OpcAddNodeResultCollection AddNodes(
            IEnumerable<OpcAddNode> commands);

        OpcAddNodeResultCollection AddNodes(
            params OpcAddNode[] commands);
    }
}

/*
 * Registers nodes from commands, passed as a sequence or a params array, and returns the resulting
 * node ids as a collection.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcRegisterNodesService :
        IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>
    {
        OpcNodeIdCollection RegisterNodes(
            IEnumerable<OpcRegisterNode> commands);

        OpcNodeIdCollection RegisterNodes(
            params OpcRegisterNode[] commands);
    }
}

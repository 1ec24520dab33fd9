/*
 * Unregisters nodes from commands passed as a sequence or a params array. Neither overload returns
 * a result.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcUnregisterNodesService :
        IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>
    {
        void UnregisterNodes(
            IEnumerable<OpcUnregisterNode> commands);

        void UnregisterNodes(
            params OpcUnregisterNode[] commands);
    }
}

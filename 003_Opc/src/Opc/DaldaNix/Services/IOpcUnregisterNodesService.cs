/*
 * Contract for unregistering nodes. Both overloads return void, so this interface reports no
 * per-node outcome.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcUnregisterNodesService :
        IOpcService<OpcUnregisterNodesResponse, OpcUnregisterNodesRequest>
    {
        void UnregisterNodes(IEnumerable<OpcUnregisterNode> commands);

        void UnregisterNodes(params OpcUnregisterNode[] commands);
    }
}

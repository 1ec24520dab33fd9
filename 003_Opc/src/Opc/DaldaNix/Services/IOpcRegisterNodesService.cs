/*
 * Contract for registering nodes. Both overloads take commands and return a collection of node
 * ids.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcRegisterNodesService :
        IOpcService<OpcRegisterNodesResponse, OpcRegisterNodesRequest>
    {
        OpcNodeIdCollection RegisterNodes(IEnumerable<OpcRegisterNode> commands);

        OpcNodeIdCollection RegisterNodes(params OpcRegisterNode[] commands);
    }
}

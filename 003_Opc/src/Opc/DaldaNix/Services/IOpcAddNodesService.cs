/*
 * Contract for adding nodes. Both overloads take the same commands, as a sequence or as a params
 * array, and return a result collection.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcAddNodesService :
        IOpcService<OpcAddNodesResponse, OpcAddNodesRequest>
    {
        OpcAddNodeResultCollection AddNodes(IEnumerable<OpcAddNode> commands);

        OpcAddNodeResultCollection AddNodes(params OpcAddNode[] commands);
    }
}

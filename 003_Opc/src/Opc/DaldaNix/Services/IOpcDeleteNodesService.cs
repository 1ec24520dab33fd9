/*
 * Contract for deleting nodes. Both overloads take commands and return status values.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcDeleteNodesService :
        IOpcService<OpcDeleteNodesResponse, OpcDeleteNodesRequest>
    {
        OpcStatusCollection DeleteNodes(IEnumerable<OpcDeleteNode> commands);

        OpcStatusCollection DeleteNodes(params OpcDeleteNode[] commands);
    }
}

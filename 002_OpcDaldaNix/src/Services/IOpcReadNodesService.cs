/*
 * Reads node values from read commands and returns a sequence of OpcValue. MaxNodesPerRead is
 * settable; UsedMaxNodesPerRead is read-only.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcReadNodesService :
        IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>
    {
        uint? MaxNodesPerRead { get; set; }

        uint? UsedMaxNodesPerRead { get; }

        IEnumerable<OpcValue> ReadNodes(
            IEnumerable<OpcReadNode> commands);

        IEnumerable<OpcValue> ReadNodes(
            params OpcReadNode[] commands);
    }
}

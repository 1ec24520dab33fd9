/*
 * Writes node values from write commands and returns a status collection. Two nullable settings,
 * MaxNodesPerWrite and TimestampSource, each have a read-only "Used" counterpart.
 */
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcWriteNodesService :
        IOpcService<OpcWriteNodesResponse, OpcWriteNodesRequest>
    {
        uint? MaxNodesPerWrite { get; set; }

        OpcTimestampSource? TimestampSource { get; set; }

        uint? UsedMaxNodesPerWrite { get; }

        OpcTimestampSource? UsedTimestampSource { get; }

        OpcStatusCollection WriteNodes(
            IEnumerable<OpcWriteNode> commands);

        OpcStatusCollection WriteNodes(
            params OpcWriteNode[] commands);
    }
}

/*
 * Contract for reading node values into OpcValue sequences, with a nullable per-read limit.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcReadNodesService :
        IOpcService<OpcReadNodesResponse, OpcReadNodesRequest>
    {
        uint? MaxNodesPerRead { get; set; }

        /// <summary>
        /// Read-only, and kept apart from the settable MaxNodesPerRead.
        /// </summary>
        uint? UsedMaxNodesPerRead { get; }

        IEnumerable<OpcValue> ReadNodes(IEnumerable<OpcReadNode> commands);

        IEnumerable<OpcValue> ReadNodes(params OpcReadNode[] commands);
    }
}

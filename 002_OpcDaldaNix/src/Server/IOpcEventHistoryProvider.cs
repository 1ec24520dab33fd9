using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Defines an OPC UA event historizing manager.
    /// </summary>
    public interface IOpcEventHistoryProvider
    {
        OpcObjectNode Node
        { get; }

        /// <summary>
        /// startTime, endTime and maxCount are nullable, so each may be omitted.
        /// </summary>
        IEnumerable<OpcEvent> ReadEventHistory(OpcContext context, OpcEventFilter filter,
            DateTime? startTime, DateTime? endTime, Boolean timeFlowsBackward, UInt32? maxCount);
    }
}

using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Defines a service that reads the historizing event history of OPC UA objects.
    /// </summary>
    [CLSCompliant(false)]
    public interface IOpcReadEventsHistoryService
        : IOpcService<OpcReadEventsHistoryResponse, OpcReadEventsHistoryRequest>
    {
        /// <summary>
        /// Indicates the timestamps are returned with the data.
        /// </summary>
        OpcTimestampsToReturn? TimestampsToReturn { get; set; }

        /// <summary>
        /// Synchronously reads the historizing event history counting operation.
        /// </summary>
        HistoryReadResultCollection ReadEventsHistory(OpcReadEventHistoryDetails details, IEnumerable<HistoryReadValueId> nodesToRead);
        /// <summary>
        /// Synchronously reads the historizing event history counting operation.
        /// </summary>
        HistoryReadResultCollection ReadEventsHistory(OpcReadEventHistoryDetails details, params HistoryReadValueId[] nodesToRead);
    }
}

/*
 * Reads node history for OPC UA stack HistoryReadValueId items under one set of history details
 * and returns the stack's HistoryReadResultCollection. TimestampsToReturn is a nullable, settable
 * option on the service. ReadNodesHistory and ReadNodesHistoryModified have identical parameter
 * lists.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [System.CLSCompliant(false)]
    public interface IOpcReadNodesHistoryService :
        IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>
    {
        OpcTimestampsToReturn? TimestampsToReturn { get; set; }

        /// <summary>
        /// Takes OPC UA stack HistoryReadValueId items directly, not DaldaNix command types.
        /// </summary>
        Ua.HistoryReadResultCollection
        ReadNodesHistory(
            OpcReadHistoryDetails details,
            IEnumerable<Ua.HistoryReadValueId> nodesToRead);

        Ua.HistoryReadResultCollection
        ReadNodesHistory(
            OpcReadHistoryDetails details,
            params Ua.HistoryReadValueId[] nodesToRead);

        /// <summary>
        /// This needs its own name because its parameters match ReadNodesHistory exactly, so it
        /// could not be declared as an overload.
        /// </summary>
        Ua.HistoryReadResultCollection
        ReadNodesHistoryModified(
            OpcReadHistoryDetails details,
            IEnumerable<Ua.HistoryReadValueId> nodesToRead);

        Ua.HistoryReadResultCollection
        ReadNodesHistoryModified(
            OpcReadHistoryDetails details,
            params Ua.HistoryReadValueId[] nodesToRead);
    }
}

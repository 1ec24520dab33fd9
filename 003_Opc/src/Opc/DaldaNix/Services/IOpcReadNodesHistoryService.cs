/*
 * Contract for reading node history with shared details and a list of Opc.Ua HistoryReadValueId
 * entries.
 */
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcReadNodesHistoryService :
        IOpcService<OpcReadNodesHistoryResponse, OpcReadNodesHistoryRequest>
    {
        /// <summary>
        /// Nullable, so null can be told apart from an explicit timestamp choice.
        /// </summary>
        OpcTimestampsToReturn? TimestampsToReturn { get; set; }

        Opc.Ua.HistoryReadResultCollection ReadNodesHistory(OpcReadHistoryDetails details, IEnumerable<Opc.Ua.HistoryReadValueId> nodesToRead);

        Opc.Ua.HistoryReadResultCollection ReadNodesHistory(OpcReadHistoryDetails details, params Opc.Ua.HistoryReadValueId[] nodesToRead);

        /// <summary>
        /// A separate method family for modified history. It takes the same arguments as
        /// ReadNodesHistory and returns the same result type.
        /// </summary>
        Opc.Ua.HistoryReadResultCollection ReadNodesHistoryModified(OpcReadHistoryDetails details, IEnumerable<Opc.Ua.HistoryReadValueId> nodesToRead);

        Opc.Ua.HistoryReadResultCollection ReadNodesHistoryModified(OpcReadHistoryDetails details, params Opc.Ua.HistoryReadValueId[] nodesToRead);
    }
}

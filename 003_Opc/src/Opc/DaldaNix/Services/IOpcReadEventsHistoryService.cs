/*
 * Service contract for reading event history: a caller passes read details and the nodes to read,
 * and gets back a HistoryReadResultCollection.
 */
using Opc.Ua;
using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the history service for reading events.
    /// </summary>
    [CLSCompliant(false)]
    public interface IOpcReadEventsHistoryService : IOpcService<OpcReadEventsHistoryResponse, OpcReadEventsHistoryRequest>
    {
        #region Properties

        OpcTimestampsToReturn? TimestampsToReturn { get; set; }
        #endregion

        #region Methods
        HistoryReadResultCollection ReadEventsHistory(OpcReadEventHistoryDetails details, IEnumerable<HistoryReadValueId> nodesToRead);

        /// <summary>
        /// This params overload lets a caller pass the nodes inline instead of as a sequence.
        /// </summary>
        HistoryReadResultCollection ReadEventsHistory(OpcReadEventHistoryDetails details, params HistoryReadValueId[] nodesToRead);
        #endregion
    }
}

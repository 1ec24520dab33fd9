using System;
using System.Collections.Generic;

using Opc.Ua;

using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    public partial class OpcClient
    {
        #region Private Methods

        /// <summary>
        /// Reads the history of the nodes specified with the details specified (one value per node) and
        /// returns the newest timestamp of the values read (the source timestamp, else the server
        /// timestamp), or the oldest one with <paramref name="earliest"/>, or <see cref="DateTime.MinValue"/>
        /// when no value is read.
        /// </summary>
        private DateTime ReadNodesHistoryLatestValue(OpcReadHistoryDetails details, List<HistoryReadValueId> nodesToRead, bool earliest = false)
        {
            var latest = DateTime.MinValue;
            var results = ((IOpcReadNodesHistoryService)this).ReadNodesHistory(details, nodesToRead);

            if (results == null)
                return latest;

            foreach (var result in results)
            {
                if (result == null || StatusCode.IsBad(result.StatusCode))
                    continue;

                // HistoryModifiedData derives from HistoryData, so both kinds of history are read here.
                var data = ExtensionObject.ToEncodeable(result.HistoryData) as HistoryData;
                if (data?.DataValues == null)
                    continue;

                foreach (var value in data.DataValues)
                {
                    var timestamp = value.SourceTimestamp != DateTime.MinValue ? value.SourceTimestamp : value.ServerTimestamp;
                    if (earliest ? latest == DateTime.MinValue || timestamp < latest : timestamp > latest)
                        latest = timestamp;
                }
            }

            return latest;
        }

        #endregion
    }
}

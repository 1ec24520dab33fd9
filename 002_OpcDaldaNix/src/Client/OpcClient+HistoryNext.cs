/*
 * Turns the history data in one history read result into wrapper values marked as coming from the
 * server, either plain or paired with modification info. Both methods are lazy iterators, so the
 * body is decoded only when enumeration starts.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix.Client
{

    partial class OpcClient
    {

        static IEnumerable<OpcHistoryValue> History(HistoryReadResult result)
        {
            // HistoryData
            //      dataValues { ... }				< DataValueCollection

            var historyData = ExtensionObject.ToEncodeable(result.HistoryData) as HistoryData;
            // The as cast gives null when the body is not plain HistoryData, so such a result
            // yields an empty sequence.
            if (historyData != null)
            {
                var dataValues = historyData.DataValues;
                foreach (var value in dataValues)
                {
                    yield return new OpcHistoryValue(value, HistoryValueOptions.FromServer);
                }
            }
        }

        static IEnumerable<OpcModifiedHistoryValue> ModifiedHistory(HistoryReadResult result)
        {
            // HistoryData
            //      dataValues { ... }				< DataValueCollection
            //      modificationInfos { ... }		< ModificationInfoCollection

            var historyData = ExtensionObject.ToEncodeable(result.HistoryData) as HistoryModifiedData;
            if (historyData != null)
            {
                var dataValues = historyData.DataValues;
                var modificationInfos = historyData.ModificationInfos;

                // Each data value is paired with the modification info at the same index, and the
                // count of data values sets how many items are yielded.
                for (var i = 0; i < dataValues.Count; i++)
                {
                    yield return new OpcModifiedHistoryValue(
                        dataValues[i],
                        modificationInfos[i],
                        HistoryValueOptions.FromServer);
                }
            }
        }

    }

}

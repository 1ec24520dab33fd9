/*
 * Decodes a history read result's payload as HistoryData and lazily wraps each data value in an
 * OpcHistoryValue tagged as a read-history result.
 */
using System.Collections.Generic;
namespace Opc.DaldaNix.Client;
public partial class OpcClient {
    public IEnumerable<OpcHistoryValue> GetHistoryValues(Opc.Ua.HistoryReadResult historyRead) {
        var historyDataCollection = Opc.Ua.ExtensionObject.ToEncodeable(historyRead.HistoryData) as Opc.Ua.HistoryData;
        // Any other payload type, such as modified history data, gives an empty sequence instead
        // of an error.
        if (historyDataCollection != null) {
            foreach(var opcResult in historyDataCollection.DataValues) yield return new OpcHistoryValue(opcResult, ServiceType.ReadNodesHistory);
        }
    }
}

/*
 * Decodes a history read result's payload as HistoryModifiedData and lazily pairs each data value
 * with its modification info in an OpcModifiedHistoryValue.
 */
using System.Collections.Generic;
namespace Opc.DaldaNix.Client;
public partial class OpcClient {
    public IEnumerable<OpcModifiedHistoryValue> GetModifiedHistoryValues(Opc.Ua.HistoryReadResult historyRead) {
        var historyDataCollection = Opc.Ua.ExtensionObject.ToEncodeable(historyRead.HistoryData) as Opc.Ua.HistoryModifiedData;
        if (historyDataCollection != null) {
            var dataValues = historyDataCollection.DataValues;
            var modificationInfos = historyDataCollection.ModificationInfos;
            // Pairing is by index, so ModificationInfos must hold at least as many entries as
            // DataValues; for example, three values need infos at indexes 0 to 2.
            for(int i = 0; i < dataValues.Count; i++) yield return new OpcModifiedHistoryValue(dataValues[i], modificationInfos[i], ServiceType.ReadNodesHistory);
        }
    }
}

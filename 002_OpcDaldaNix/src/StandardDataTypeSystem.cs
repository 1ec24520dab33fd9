/*
 * Lazily lists the data type dictionaries for a client: those Q yields, then two named via ese,
 * then one built from fixed type pairs.
 */
using System.Collections.Generic;
using Opc.Ua;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class StandardDataTypeSystem : OpcDataTypeSystem
{
    private IEnumerable<OpcDataTypeDictionary> EnumerateDictionaries(OpcClient client)
    {
        foreach(var dictionary in Q(client))
        {
            yield return dictionary;
        }

        yield return ese(@"DataTypes (0)");
        yield return ese(@"UnreadableDictionaryName");

        // Each tuple holds two node ids and a name. Both entries shown use BaseDataType first,
        // with Structure or Number second.
        yield return OpcDataTypeDictionary.Q(this, new (OpcNodeId, OpcNodeId, OpcName)[]
        {
            (DataTypeIds.BaseDataType, DataTypeIds.Structure, @"ApplicationInstanceCertificate"),
            (DataTypeIds.BaseDataType, DataTypeIds.Number, @"OnewayFuncCallStatistics"),
        });
    }
}

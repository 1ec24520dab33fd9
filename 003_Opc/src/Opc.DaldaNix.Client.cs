using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix;
using Opc.DaldaNix.Client;

internal sealed partial class CustomDataTypeSystem : OpcDataTypeSystem {
    /// <summary>
    /// Yields this.Q over the given dictionaries first, then the CustomDictionaryBuilder result,
    /// then a derived dictionary for each candidate from bgz.GetDictionaries not excluded below.
    /// </summary>
    private IEnumerable<OpcDataTypeDictionary> EnumerateDictionaries(IEnumerable<OpcDataTypeDictionary> dictionaries) {
        foreach (var dictionary in this.Q(dictionaries))
            yield return dictionary;

        yield return CustomDictionaryBuilder.Q(this);

        foreach (var candidate in this.bgz.GetDictionaries()) {
            var filter = new DictionaryFilter();
            filter.bhi = candidate;

            // A candidate is skipped when any given dictionary matches it through filter.Q, or
            // when OpcDataTypeSystem.Q is true for its node id.
            if (dictionaries.Where(filter.Q).FirstOrDefault() != null
                    || OpcDataTypeSystem.Q(filter.bhi.NodeId)) {
                continue;
            }

            yield return DerivedDictionaryBuilder.Q(filter.bhi, this);
        }
    }

    /// <summary>
    /// Reads DataTypeDefinition for every node in bhb in one ReadNodes call, after V runs.
    /// </summary>
    private IEnumerable<(OpcNodeId, OpcName, object)> EnumerateNodeValues() {
        this.V();

        // With bhb empty, no read is sent and the sequence is empty.
        if (this.bhb.Count == 0)
            yield break;

        var readNodes = new List<OpcReadNode>();

        foreach (OpcNodeInfo node in this.bhb)
            readNodes.Add(new OpcReadNode(node.NodeId, OpcAttribute.DataTypeDefinition));

        OpcClient client = this.bgz.Context.Client;
        var values = client.ReadNodes(readNodes).ToArray();

        // Each result pairs with the bhb entry at its index, the order readNodes was built in.
        for (int index = 0; index < values.Length; index++) {
            OpcNodeInfo node = this.bhb[index];
            OpcNodeId nodeId = node.NodeId;
            OpcName name = node.Name;
            object value = values[index].Value;

            // Nodes whose read value is null are left out.
            if (value != null)
                yield return (nodeId, name, value);
        }
    }
}

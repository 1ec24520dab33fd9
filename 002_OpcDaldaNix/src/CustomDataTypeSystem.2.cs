/*
 * Lazily yields the dictionaries found among the known ones, then creates a dictionary for each
 * source node that is neither known nor a default dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix;

internal sealed partial class CustomDataTypeSystem : OpcDataTypeSystem
{
    #region Methods

    private IEnumerable<OpcDataTypeDictionary> EnumerateDictionaries(IEnumerable<OpcDataTypeDictionary> knownDictionaries)
    {
        foreach (var dictionary in this.FindDictionaries(knownDictionaries)) {
            yield return dictionary;
        }

        var additionalNodes = this.dictionarySource.GetDictionaries();
        foreach (var nodeInfo in additionalNodes) {
            // Matching is by NodeId equality, which keeps an already known dictionary from being
            // created a second time.
            var dictionary = knownDictionaries.FirstOrDefault(d => d.NodeId.Equals(nodeInfo.NodeId));
            if (dictionary != null || OpcDataTypeSystem.IsDefaultDictionary(nodeInfo.NodeId)) {
                continue;
            }

            yield return DictionaryFactory.Create(nodeInfo, this);
        }
    }
    #endregion
}

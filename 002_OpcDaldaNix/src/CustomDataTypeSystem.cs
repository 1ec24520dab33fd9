/*
 * Builds the type system's dictionary list lazily. The known dictionaries come first. Then one new
 * dictionary is created for each node reported by the client whose NodeId matches neither a
 * passed-in dictionary nor a known dictionary id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.DaldaNix;

internal sealed partial class CustomDataTypeSystem : OpcDataTypeSystem
{
    #region Methods
    /// <summary>
    /// Retrieves the data type dictionaries.
    /// </summary>
    private IEnumerable<OpcDataTypeDictionary> LoadDictionaries(IEnumerable<OpcDataTypeDictionary> dictionaries)
    {
        foreach (var knownDictionary in this.LoadKnownDictionaries(dictionaries))
        {
            yield return knownDictionary;
        }

        // The client is only asked for dictionary nodes after the caller has enumerated past all
        // known dictionaries.
        var dictionaryNodes = this.client.GetDictionaries();

        for (Int32 i = 0; i < dictionaryNodes.Length; i++)
        {
            var dictionaryNode = dictionaryNodes[i];
            // Matching by NodeId keeps a node already covered by the passed-in collection from
            // being created a second time.
            var dictionary = dictionaries.FirstOrDefault(x => x.NodeId == dictionaryNode.NodeId);
            if (dictionary == null && !IsKnownDictionaryNodeId(dictionaryNode.NodeId))
            {
                yield return DataTypeFactory.CreateDictionary(dictionaryNode, this);
            }
        }
    }
    #endregion
}

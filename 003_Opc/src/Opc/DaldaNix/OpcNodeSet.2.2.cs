/*
 * Extends two nested node-set types with lazy iterators that first pass through whatever their
 * base classes produce and then add items built from the node set's own schema and dictionary
 * source. The dictionary keeps type descriptions whose fields suit its encoding. The type system
 * adds matching exported dictionaries and then wraps every plain dictionary. Nothing runs until a
 * caller enumerates the result.
 */
using System.Collections.Generic;
using System.Linq;
using Opc.Ua.Export;
using Opc.DaldaNix;

namespace Opc.DaldaNix
{
    partial class OpcNodeSet
    {
        private sealed partial class DataTypeDictionary : OpcDataTypeDictionary
        {
            protected override IEnumerable<OpcDataTypeInfo> RetrieveDictionaryTypes(OpcDataTypeDictionary dictionary)
            {
                foreach (var inheritedType in base.RetrieveDictionaryTypes(dictionary))
                {
                    yield return inheritedType;
                }

                // The encoding is read once, so every lambda in the filter compares against the
                // same value.
                var encoding = this.EncodingType;

                foreach (var dataTypeDescription in this.schema.GetTypeDescriptions())
                {
                    var fieldCollection = dataTypeDescription.GetFields();

                    // A description is kept when it has no fields, when any field is encoded in
                    // this dictionary's encoding, or when every field is a definition field;
                    // descriptions that fail all three produce nothing.
                    if (fieldCollection.Count == 0 ||
                        fieldCollection.Any(x => x.IsEncodedAs(encoding)) ||
                        fieldCollection.All(x => x is Opc.Ua.Export.DataTypeDefinitionField))
                    {
                        yield return new DataTypeInfo(this, dataTypeDescription);
                        continue;
                    }
                }
            }
        }

        private sealed partial class DataTypeSystem : OpcDataTypeSystem
        {
            protected override IEnumerable<OpcDataTypeDictionary> RetrieveDictionaries(IDictionary<OpcNodeId, OpcDataTypeDictionary> knownDictionaries)
            {
                var localDictionaries = base.RetrieveDictionaries(knownDictionaries);

                foreach (var nodeSetDictionary in localDictionaries)
                {
                    yield return nodeSetDictionary;
                }

                // The node id in foundation format is the key that exported dictionaries are
                // matched against.
                var namespaceUri = this.NodeId.ToString(OpcNodeIdFormat.Foundation);
                var exportedInfos = this.dictionarySource.GetExportedDictionaries();

                foreach (var exportedInfo in exportedInfos)
                {
                    // The match is an exact string comparison, so exported dictionaries that
                    // belong to other namespaces are skipped.
                    if (exportedInfo.DictionaryId() != namespaceUri)
                    {
                        continue;
                    }

                    yield return ExportedDataTypeDictionary.Create(this, exportedInfo);

                    continue;
                }

                // Source dictionaries are added without filtering, after all of the matching
                // exported ones.
                var dictionaries = this.dictionarySource.GetDictionaries();

                foreach (var dictionary in dictionaries)
                {
                    yield return DataTypeDictionary.Create(this, dictionary);
                }
            }
        }
    }
}

/*
 * Builds the list of data type dictionaries for a node set, in two stages: first every dictionary
 * from GetBaseDictionaries, then dictionaries found among the node set's own items. While scanning
 * the items it also fills the shared dataTypes, encodings and descriptions maps of this type
 * system. It matches items with criteria tuples passed to OpcNodeSet.HasReferences, each pairing a
 * reference type id, a flag and the target ids, all resolved through the node set. Being an
 * iterator, it runs nothing and fills no map until the caller enumerates it, and it only finishes
 * filling them once enumeration reaches the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Export;

namespace Opc.DaldaNix
{
    public partial class OpcNodeSet
    {
        private sealed partial class NodeSetDataTypeSystem : OpcDataTypeSystem
        {
            internal IEnumerable<OpcDataTypeDictionary> GetDictionaries(IEnumerable<OpcDataTypeDictionary> knownDictionaries)
            {
                foreach (var dictionary in this.GetBaseDictionaries(knownDictionaries))
                {
                    yield return dictionary;
                }

                var predicateReferenceTypeId = this.nodeSet.ResolveNodeId(ReferenceTypeIds.HasComponent.ToString());
                // The type system's own NodeId is formatted in Foundation form before resolving,
                // so the HasComponent criterion targets this system's node in the node set's own
                // terms.
                var referenceTypeId = this.nodeSet.ResolveNodeId(this.NodeId.ToString(OpcNodeIdFormat.Foundation));
                (string, bool, string[]) isComponentOfDictionary = (predicateReferenceTypeId, false, new string[] { referenceTypeId });

                var referenceTypeId1 = this.nodeSet.ResolveNodeId(ReferenceTypeIds.HasTypeDefinition.ToString());

                var variableTypeId = this.nodeSet.ResolveNodeId(VariableTypeIds.DataTypeDictionaryType.ToString());
                (string, bool, string[]) isDictionary = (referenceTypeId1, true, new string[] { variableTypeId });

                var objectTypeId = this.nodeSet.ResolveNodeId(ObjectTypeIds.DataTypeEncodingType.ToString());
                (string, bool, string[]) isBinaryDictionary = (referenceTypeId1, true, new string[] { objectTypeId });

                var variableTypeId1 = this.nodeSet.ResolveNodeId(VariableTypeIds.DataTypeDescriptionType.ToString());
                (string, bool, string[]) isXmlDictionary = (referenceTypeId1, true, new string[] { variableTypeId1 });

                var container = this.nodeSet.Node;

                // Items are visited in document order, and dictionaries are yielded as they are
                // met. So the maps hold only the items scanned so far when each dictionary is
                // created.
                foreach (var item in container.Items)
                {
                    if (item is UADataType dataType)
                    {
                        this.dataTypes.Add(dataType.NodeId, dataType);
                    }
                    else if (item is UAObject node)
                    {
                        if (OpcNodeSet.HasReferences(node, new[] { isBinaryDictionary }))
                        {
                            this.encodings.Add(node.NodeId, node);
                        }
                    }
                    else if (item is UAVariable variable && variable.Value != null)
                    {
                        if (OpcNodeSet.HasReferences(variable, new[] { isXmlDictionary }))
                        {
                            this.descriptions.Add(variable.NodeId, variable);
                        }
                        else if (OpcNodeSet.HasReferences(variable, new[] { isDictionary, isComponentOfDictionary }))
                        {
                            // knownDictionaries is enumerated again for every candidate variable,
                            // so a lazily computed sequence is re-evaluated each time.
                            if (knownDictionaries.All(x => !x.NodeId.Equals(variable.NodeId))) // do not add dictionary twice
                            {
                                yield return DataTypeDictionaryFactory.Create(variable, this);
                            }
                        }
                    }
                }
            }
        }
    }
}

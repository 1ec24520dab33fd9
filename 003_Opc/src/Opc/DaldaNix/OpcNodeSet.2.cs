/*
 * Builds lazily enumerated views over a loaded node set: the child instances of a parent, the
 * fields of a data type, the data types of a dictionary, the dictionaries of a data type system,
 * and the non-data types of a type system. Each type-level enumerator yields its base results
 * first, then items drawn from the node set or its type index. Because every method is an
 * iterator, filtering and object creation happen only while the caller enumerates, so a partial
 * enumeration creates only the items it reaches.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Opc.Ua;
    using Opc.Ua.Export;

    /// <summary>
    /// Represents a set of OPC UA nodes.
    /// </summary>
    [DebuggerDisplay("Name = {Name}, Namespaces = {Namespaces.Count}")]
    public partial class OpcNodeSet
    {
        internal IEnumerable<IOpcNodeInfo> CreateChildren(IOpcNodeInfo parent)
        {
            // The parent's id content is turned into a string so it can be compared ordinally, and
            // therefore case-sensitively, with each instance's ParentNodeId text.
            var nodeId = ContainerExtensions.GetContent(parent.Id).ToString();

            for (int i = 0; i < this.nodeSet.Items.Length; i++)
            {
                var node = this.nodeSet.Items[i] as UAInstance;
                if (node != null && string.Equals(node.ParentNodeId, nodeId, StringComparison.Ordinal))
                {
                    var instance = this.CreateNodeInfo(node, parent);
                    // Instances for which CreateNodeInfo returns null are skipped rather than
                    // yielded.
                    if (instance != null)
                    {
                        yield return instance;
                    }
                }
            }
        }

        private sealed partial class DataTypeInfo : OpcDataTypeInfo, IOpcContainer<Opc.Ua.DataTypeDefinition>, IOpcContainer
        {
            /// <summary>
            /// Fields come out in a fixed order: first those from GetBaseFields, then the base
            /// type's fields rebound to this type through WithReflectedType, then the fields of
            /// this type's own definition. Null fields are dropped at each stage.
            /// </summary>
            internal IEnumerable<OpcDataFieldInfo> EnumerateFields()
            {
                foreach (var baseField in this.GetBaseFields())
                {
                    yield return baseField;
                }

                var baseType = this.BaseType;
                if (baseType != null)
                {
                    foreach (var field in baseType.GetFields())
                    {
                        if (field != null)
                        {
                            yield return field.WithReflectedType(this);
                        }
                    }
                }

                // A null field list from the definition adds nothing, which leaves only the
                // inherited fields.
                IEnumerable<IDataTypeField> fields = this.typeDefinition.GetDefinition().GetFields();
                if (fields != null)
                {
                    foreach (IDataTypeField current in fields)
                    {
                        if (current != null)
                        {
                            yield return this.CreateField(current);
                        }
                    }
                }
            }
        }

        private sealed partial class NodeSetDataTypeDictionary : OpcDataTypeDictionary
        {
            internal IEnumerable<OpcDataTypeInfo> EnumerateTypes(OpcContext context)
            {
                var filter = new EncodingTypeFilter();

                foreach (var knownType in this.EnumerateBaseTypes(context))
                {
                    yield return knownType;
                }

                // The encoding type is set on the filter only after the base types have been
                // yielded, but before any schema data type is tested against it.
                filter.encodingType = this.EncodingType;

                foreach (NodeSetTypeIndex.DataTypeEntry dataType in this.schemaDefinition.GetDataTypes())
                {
                    var list = dataType.GetEncodingObjects();
                    // A data type is kept if it has no encoding objects, if any encoding object
                    // matches this dictionary's encoding type, or if every encoding object passes
                    // HasNoEncoding. For example, a type with two encodings of which one matches
                    // is yielded.
                    if ((list.Count == 0)
                        || list.Any(filter.Matches)
                        || list.All(DictionaryFilterDelegates.Instance.HasNoEncoding))
                    {
                        yield return new DataTypeInfo(this, dataType);
                    }
                }
            }
        }

        private sealed partial class NodeSetDataTypeSystem : OpcDataTypeSystem
        {
            internal IEnumerable<OpcDataTypeDictionary> EnumerateDictionaries(OpcContext context)
            {
                foreach (var knownDictionary in this.EnumerateBaseDictionaries(context))
                {
                    yield return knownDictionary;
                }

                // The system's node id is formatted once in Foundation format. Only type
                // dictionaries whose component id string equals it are wrapped as binary
                // dictionaries.
                var nodeId = this.NodeId.ToString(OpcNodeIdFormat.Foundation);
                foreach (NodeSetTypeIndex.TypeDictionaryEntry entry in this.dataTypeSource.GetTypeDictionaries())
                {
                    if (entry.GetComponentId() == nodeId)
                    {
                        yield return BinaryTypeDictionary.Create(this, entry);
                    }
                }

                // Every namespace group gets its own dictionary, without filtering, after the
                // binary dictionaries.
                foreach (NodeSetTypeIndex.NamespaceGroup dictionary in this.dataTypeSource.GetNamespaces())
                {
                    yield return NodeSetDataTypeDictionary.Create(this, dictionary);
                }
            }
        }

        private sealed partial class NodeSetTypeSystem : OpcNodeTypeSystem
        {
            internal IEnumerable<OpcNodeTypeInfo> EnumerateTypes(OpcContext context)
            {
                foreach (var knownType in this.EnumerateBaseTypes(context))
                {
                    yield return knownType;
                }

                // When the owner's node set has no items, only the base types are produced.
                var items = this.owner.nodeSet.Items;
                if (items != null)
                {
                    UANode node;
                    var i = 0;
                    while (i < items.Length)
                    {
                        node = items[i];
                        if (node != null)
                        {
                            UAType uaType = node as UAType;
                            // Data types are left out here, so only other UAType nodes become type
                            // infos.
                            if ((uaType != null) && !(uaType is UADataType))
                            {
                                yield return this.CreateTypeInfo(uaType);
                            }
                        }
                        i++;
                    }
                }
            }
        }
    }
}

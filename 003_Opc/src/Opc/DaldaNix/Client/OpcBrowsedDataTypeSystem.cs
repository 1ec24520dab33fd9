/*
 * Lazily browses the server's data type tree below BaseDataType and builds lookup tables for every
 * type outside the default namespace: its encodings, its description nodes, its supertype and its
 * browse name. It then reads the DataTypeDefinition attribute of all those types in one batch.
 * Each query method first calls QueryTypesOnDemand, so the first query fills all tables and later
 * queries reuse them. Types reached through a described encoding are served by description id,
 * while the rest are exposed as defined or undefined type data. Dictionary lookups try the base
 * cache first and, until caching completes, browse the type system node's dictionaries and cache
 * what they create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    ///   Represents a data type system provided by a server application and retrieved by
    ///   a client via OPC UA browsing services.
    /// </summary>
    /// <remarks>
    ///   <para>
    ///     The OPC UA specification define the data type system as a predefined data type
    ///     schema hierarchy and its related type description languages to describe complex
    ///     data types.
    ///   </para>
    /// </remarks>
    internal class OpcBrowsedDataTypeSystem : OpcDataTypeSystem
    {
        /// <summary>
        /// Maps a browse name to every browsed type id carrying it; one name can list several ids,
        /// e.g. "Point" declared in two namespaces gives a list of two ids.
        /// </summary>
        private readonly Dictionary<String, List<OpcNodeId>> declaredTypes;
        /// <summary>
        /// Holds, per type id, its browse name and the non-null value read from its
        /// DataTypeDefinition attribute; types whose read returned null get no entry.
        /// </summary>
        private readonly Dictionary<OpcNodeId, (String name, Object definition)> definedTypes;
        /// <summary>
        /// Maps a description node id, reached through an encoding's HasDescription reference, to
        /// the type owning that encoding; the first type recorded for a description keeps it.
        /// </summary>
        private readonly Dictionary<OpcNodeId, OpcNodeId> describedTypes;
        private readonly OpcDataTypeSystemNodeInfo node;
        /// <summary>
        /// Maps each id reached as a HasSubtype child to the first parent it was found under,
        /// including children in the default namespace.
        /// </summary>
        private readonly Dictionary<OpcNodeId, OpcNodeId> supertypes;
        /// <summary>
        /// Maps each recorded type id to its encoding node ids; QueryTypesOnDemand treats an empty
        /// map as not yet browsed.
        /// </summary>
        private readonly Dictionary<OpcNodeId, List<OpcNodeId>> types;
        /// <summary>
        /// Non-default-namespace type nodes in visit order; QueryTypeDefinitions pairs read results
        /// with nodes by this order.
        /// </summary>
        private readonly List<OpcNodeInfo> typeNodes;
        /// <summary>
        /// Ids of types with at least one encoding that has a description; these are excluded from
        /// the defined and undefined type data.
        /// </summary>
        private readonly List<OpcNodeId> typeNodesWithDescription;

        /// <summary>
        /// The base receives the node's id and name, or null for both when node is null, plus the
        /// type system OpcDataTypeSystem.Of picks for the encoding type; all tables start empty.
        /// </summary>
        public OpcBrowsedDataTypeSystem(OpcDataTypeSystemNodeInfo node, OpcEncodingType encodingType)
            : base(node?.NodeId, node?.Name, encodingType, OpcDataTypeSystem.Of(encodingType))
        {
            this.node = node;

            this.declaredTypes = new Dictionary<String, List<OpcNodeId>>();
            this.describedTypes = new Dictionary<OpcNodeId, OpcNodeId>();
            this.definedTypes = new Dictionary<OpcNodeId, (String name, Object definition)>();
            this.supertypes = new Dictionary<OpcNodeId, OpcNodeId>();
            this.types = new Dictionary<OpcNodeId, List<OpcNodeId>>();
            this.typeNodes = new List<OpcNodeInfo>();
            this.typeNodesWithDescription = new List<OpcNodeId>();
        }

        /// <summary>
        /// Returns the parent recorded during the browse, or null when the id was never reached as
        /// a HasSubtype child, e.g. BaseDataType itself.
        /// </summary>
        internal override OpcNodeId GetSupertypeId(OpcNodeId typeId)
        {
            QueryTypesOnDemand();
            return supertypes.TryGetValue(typeId, out var supertypeId)
                ? supertypeId
                : null;
        }

        /// <summary>
        /// Yields each type that has a read definition but no described encoding, since
        /// TryGetDescribedTypeData covers those; names are qualified in the type's own namespace
        /// and encodings come back as new arrays, empty when none were recorded.
        /// </summary>
        internal IEnumerable<(OpcNodeId typeId, OpcName name, Object definition, OpcNodeId[] encodingIds)> GetDefinedTypeData()
        {
            QueryTypesOnDemand();
            foreach (var (typeId, (typeName, typeDefinition)) in definedTypes)
            {
                if (typeNodesWithDescription.Contains(typeId))
                {
                    continue;
                }

                var name = GetTypeName(typeId, typeName);

                if (types.TryGetValue(typeId, out var encodingIds))
                {
                    yield return (typeId, name, typeDefinition, encodingIds.ToArray());
                }
                else
                {
                    yield return (typeId, name, typeDefinition, Array.Empty<OpcNodeId>());
                }
            }
        }

        /// <summary>
        /// Yields browsed types that have neither a definition nor a described encoding, paired
        /// with their recorded supertype; a type without a supertype entry is skipped.
        /// </summary>
        internal IEnumerable<(OpcNodeId typeId, OpcName name, OpcNodeId superTypeId)> GetUndefinedTypeData()
        {
            QueryTypesOnDemand();
            foreach (var typeNode in typeNodes)
            {
                var typeId = typeNode.NodeId;

                if (definedTypes.ContainsKey(typeId) ||
                    typeNodesWithDescription.Contains(typeId) ||
                    supertypes.TryGetValue(typeId, out var supertypeId) == false)
                {
                    continue;
                }

                var name = GetTypeName(typeId, typeNode.Name.Value);
                yield return (typeId, name, supertypeId);
            }
        }

        /// <summary>
        /// Looks up all types sharing a browse name, compared case-sensitively by the dictionary's
        /// default string comparer, and pairs each id with a copy of its encodings or an empty
        /// array; an unknown name returns false with null data.
        /// </summary>
        internal Boolean TryGetDeclaredTypeData(String typeName, out (OpcNodeId typeId, OpcNodeId[] encodingIds)[] typeData)
        {
            typeData = null;

            QueryTypesOnDemand();
            if (declaredTypes.TryGetValue(typeName, out var declaredTypeIds))
            {
                // Both branches advance the index, so the array is fully filled in the order the
                // ids were recorded.
                var itemsIndex = 0;
                var items = new (OpcNodeId typeId, OpcNodeId[] encodingIds)[declaredTypeIds.Count];
                foreach (var declaredTypeId in declaredTypeIds)
                {
                    if (types.TryGetValue(declaredTypeId, out var encodingIds))
                    {
                        items[itemsIndex] = (typeId: declaredTypeId, encodingIds: encodingIds.ToArray());
                        itemsIndex++;
                    }
                    else
                    {
                        items[itemsIndex] = (typeId: declaredTypeId, encodingIds: Array.Empty<OpcNodeId>());
                        itemsIndex++;
                    }
                }

                if (items.Length > 0)
                {
                    typeData = items;
                }
            }

            return typeData != null;
        }

        /// <summary>
        /// Resolves a description node id to the type owning the describing encoding and returns
        /// all of that type's encodings, not only the one holding the description.
        /// </summary>
        internal Boolean TryGetDescribedTypeData(OpcNodeId typeDescriptionId, out (OpcNodeId typeId, OpcNodeId[] encodingIds) typeData)
        {
            typeData = default;

            QueryTypesOnDemand();
            if (describedTypes.TryGetValue(typeDescriptionId, out var typeId))
            {
                if (types.TryGetValue(typeId, out var encodingIds))
                {
                    typeData = (typeId, encodingIds.ToArray());
                }
                else
                {
                    typeData = (typeId, Array.Empty<OpcNodeId>());
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the definition read for the type together with its encodings; false means the
        /// read gave null or the id was never browsed.
        /// </summary>
        internal Boolean TryGetDefinedTypeData(OpcNodeId typeId, out (Object definition, OpcNodeId[] encodingIds) typeData)
        {
            typeData = default;

            QueryTypesOnDemand();
            if (definedTypes.TryGetValue(typeId, out var definedType))
            {
                var (_, typeDefinition) = definedType;
                if (types.TryGetValue(typeId, out var encodingIds))
                {
                    typeData = (typeDefinition, encodingIds.ToArray());
                }
                else
                {
                    typeData = (typeDefinition, Array.Empty<OpcNodeId>());
                }

                return true;
            }

            return false;
        }

        #region OpcDataTypeSystem Members

        /// <summary>
        /// Browsing takes the first dictionary whose browse name equals the text ordinally or whose
        /// namespace URI equals it ignoring case; the new dictionary is added to the cache so later
        /// calls hit the base lookup.
        /// </summary>
        protected override OpcDataTypeDictionary GetDictionaryCore(String dictionaryNameOrNamespace)
        {
            OpcDataTypeDictionary dictionary = null;
            if (HasCachedDictionaries)
            {
                dictionary = base.GetDictionaryCore(dictionaryNameOrNamespace);
            }

            if (dictionary == null && HasCachingCompleted == false)
            {
                OpcDataTypeDictionaryNodeInfo dictionaryNode = GetDictionaryNode(dictionaryNameOrNamespace);
                if (dictionaryNode != null)
                {
                    dictionary = OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this);
                    AddDictionary(dictionary);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Follows the same cache-then-browse order as the string overload, matching dictionaries
        /// by browse name equality.
        /// </summary>
        protected override OpcDataTypeDictionary GetDictionaryCore(OpcName dictionaryName)
        {
            OpcDataTypeDictionary dictionary = null;
            if (HasCachedDictionaries)
            {
                dictionary = base.GetDictionaryCore(dictionaryName);
            }

            if (dictionary == null && HasCachingCompleted == false)
            {
                OpcDataTypeDictionaryNodeInfo dictionaryNode = GetDictionaryNode(node => node.Name == dictionaryName);
                if (dictionaryNode != null)
                {
                    dictionary = OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this);
                    AddDictionary(dictionary);
                }
            }

            return dictionary;
        }

        protected override OpcDataTypeDictionary GetDictionaryCore(OpcNamespace dictionaryNamespace)
        {
            OpcDataTypeDictionary dictionary = null;
            if (HasCachedDictionaries)
            {
                dictionary = base.GetDictionaryCore(dictionaryNamespace);
            }

            if (dictionary == null && HasCachingCompleted == false)
            {
                // The namespace value goes through the string matcher, so a dictionary whose
                // browse name equals that value also matches.
                OpcDataTypeDictionaryNodeInfo dictionaryNode = GetDictionaryNode(dictionaryNamespace.Value);
                if (dictionaryNode != null)
                {
                    dictionary = OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this);
                    AddDictionary(dictionary);
                }
            }

            return dictionary;
        }

        protected override OpcDataTypeDictionary GetDictionaryCore(OpcNodeId dictionaryNodeId)
        {
            OpcDataTypeDictionary dictionary = null;
            if (HasCachedDictionaries)
            {
                dictionary = base.GetDictionaryCore(dictionaryNodeId);
            }

            if (dictionary == null && HasCachingCompleted == false)
            {
                // Matches on node id equality; otherwise the same cache-then-browse order as the
                // other overloads.
                OpcDataTypeDictionaryNodeInfo dictionaryNode = GetDictionaryNode(node => node.NodeId == dictionaryNodeId);
                if (dictionaryNode != null)
                {
                    dictionary = OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this);
                    AddDictionary(dictionary);
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Yields the base results, then browsed dictionaries not already known, then one
        /// dictionary built from this type system's browsed definitions; as an iterator, each stage
        /// runs only when enumeration reaches it.
        /// </summary>
        protected internal override IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries)
        {
            foreach (OpcDataTypeDictionary dictionary in base.RetrieveDictionariesCore(knownDictionaries))
            {
                yield return dictionary;
            }

            foreach (OpcDataTypeDictionary dictionary in CreateDictionaries(knownDictionaries))
            {
                yield return dictionary;
            }

            yield return OpcBrowsedDataTypeDefinitions.Create(this);
        }

        #endregion OpcDataTypeSystem Members

        #region Main types

        /// <summary>
        /// A failed browse of the dictionary list yields an empty list, while a failed creation
        /// only drops that one dictionary. A dictionary counts as known when a known entry has the
        /// same name and node id, and foundation dictionaries are always skipped.
        /// </summary>
        private List<OpcDataTypeDictionary> CreateDictionaries(IList<OpcDataTypeDictionary> knownDictionaries)
        {
            List<OpcDataTypeDictionary> createdDictionaries = new List<OpcDataTypeDictionary>();

            OpcDataTypeDictionaryNodeInfo[] dictionaryNodes = Array.Empty<OpcDataTypeDictionaryNodeInfo>();
            try
            {
                dictionaryNodes = node.GetDictionaries();
            }
            catch (Exception ex)
            {
                Utils.Trace(ex, "The data type dictionaries of the type system '{0}' could not be browsed and are left out.", node.NodeId);
                return createdDictionaries;
            }

            foreach (OpcDataTypeDictionaryNodeInfo dictionaryNode in dictionaryNodes)
            {
                var isAlreadyKnown = knownDictionaries.Where(knownDictionary => knownDictionary.Name == dictionaryNode.Name && knownDictionary.NodeId == dictionaryNode.NodeId)
                                                       .FirstOrDefault() != null;

                if (isAlreadyKnown == false &&
                    OpcDataTypeSystem.IsFoundationDictionary(dictionaryNode.NodeId) == false)
                {
                    try
                    {
                        createdDictionaries.Add(OpcBrowsedDataTypeDictionary.Create(dictionaryNode, this));
                    }
                    catch (Exception ex)
                    {
                        Utils.Trace(ex, "The data type dictionary '{0}' ({1}) could not be loaded and is left out.", dictionaryNode.Name?.Value, dictionaryNode.NodeId);
                    }
                }
            }

            return createdDictionaries;
        }

        /// <summary>
        /// Registers the type under its id and under its browse name and returns its encoding list
        /// for AddDataTypeMetadataNodes to fill; the visited set in QueryTypes keeps an id from
        /// being listed twice under its name.
        /// </summary>
        private List<OpcNodeId> AddDataTypeNode(OpcNodeInfo typeNode)
        {
            var typeId = typeNode.NodeId;

            if (!types.TryGetValue(typeId, out var encodingIds))
            {
                encodingIds = new List<OpcNodeId>(2);
                types.Add(typeId, encodingIds);
            }

            var typeName = typeNode.Name.Value;

            if (!declaredTypes.TryGetValue(typeName, out var declaredTypeIds))
            {
                declaredTypeIds = new List<OpcNodeId>(2);
                declaredTypes.Add(typeName, declaredTypeIds);
            }

            declaredTypeIds.Add(typeId);

            return encodingIds;
        }

        /// <summary>
        /// Records each new encoding of the type and maps every description of that encoding back
        /// to the type; encodings already in the list are skipped along with their descriptions.
        /// </summary>
        private void AddDataTypeMetadataNodes(OpcNodeInfo typeNode, List<OpcNodeId> encodingIds)
        {
            var typeId = typeNode.NodeId;

            foreach (OpcNodeInfo encodingNode in typeNode.Children(OpcReferenceType.HasEncoding))
            {
                if (encodingIds.Contains(encodingNode.NodeId) == false)
                {
                    encodingIds.Add(encodingNode.NodeId);

                    var hasDescription = false;
                    foreach (OpcNodeInfo descriptionNode in encodingNode.Children(OpcReferenceType.HasDescription))
                    {
                        hasDescription = true;
                        var descriptionId = descriptionNode.NodeId;

                        if (describedTypes.ContainsKey(descriptionId) == false)
                        {
                            describedTypes.Add(descriptionId, typeId);
                        }
                    }

                    // A type is flagged once per new encoding that has a description, so two
                    // described encodings add its id twice.
                    if (hasDescription)
                    {
                        typeNodesWithDescription.Add(typeId);
                    }
                }
            }
        }

        /// <summary>
        /// Qualifies the plain browse name with the namespace the client resolves for the type id,
        /// so equal names in different namespaces yield different OpcName values.
        /// </summary>
        private OpcName GetTypeName(OpcNodeId typeId, String typeName)
        {
            OpcClient client = node.Context.Client;

            var typeNamespace = typeId.Resolve(client).Namespace;
            OpcName name = typeNamespace.GetName(typeName);

            return name;
        }

        /// <summary>
        /// Browses the type system node's dictionaries on every call and returns the first one the
        /// evaluator accepts, or null.
        /// </summary>
        private OpcDataTypeDictionaryNodeInfo GetDictionaryNode(Func<OpcDataTypeDictionaryNodeInfo, Boolean> evaluator)
        {
            OpcDataTypeDictionaryNodeInfo[] dictionaryNodes = node.GetDictionaries();
            foreach (OpcDataTypeDictionaryNodeInfo dictionaryNode in dictionaryNodes)
            {
                if (evaluator.Invoke(dictionaryNode))
                {
                    return dictionaryNode;
                }
            }

            return null;
        }

        private OpcDataTypeDictionaryNodeInfo GetDictionaryNode(String dictionaryNameOrNamespace)
        {
            return GetDictionaryNode(node =>
            {
                var isMatch = String.Equals(node.Name.Value, dictionaryNameOrNamespace, StringComparison.Ordinal);
                if (isMatch == false)
                {
                    isMatch = String.Equals(node.NamespaceUri, dictionaryNameOrNamespace, StringComparison.OrdinalIgnoreCase);
                }

                return isMatch;
            });
        }

        /// <summary>
        /// Reads the DataTypeDefinition attribute of all collected type nodes in one batched
        /// request and sends no request when none were collected.
        /// </summary>
        private void QueryTypeDefinitions()
        {
            if (typeNodes.Count == 0)
            {
                return;
            }

            List<OpcReadNode> readNodes = new List<OpcReadNode>(typeNodes.Count);
            foreach (OpcNodeInfo typeNode in typeNodes)
            {
                readNodes.Add(new OpcReadNode(typeNode.NodeId, OpcAttribute.DataTypeDefinition));
            }

            // Result i is paired with typeNodes[i], which relies on ReadNodes returning values in
            // request order.
            OpcValue[] definitionValues = ((IOpcReadNodesService)node.Context.Client).ReadNodes(readNodes).ToArray();
            for (var i = 0; i < definitionValues.Length; i++)
            {
                OpcNodeInfo typeNode = typeNodes[i];
                OpcNodeId typeId = typeNode.NodeId;
                String typeName = typeNode.Name.Value;
                Object typeDefinition = definitionValues[i].Value;

                // A null value means the server gave no definition, so the type stays out of
                // definedTypes and can appear in the undefined type data.
                if (typeDefinition != null)
                {
                    definedTypes.Add(typeId, (typeName, typeDefinition));
                }
            }
        }

        private void QueryTypes()
        {
            // A single browse from BaseDataType over whole generations, following subtype,
            // encoding and description references and asking for reference type ids and browse
            // names.
            OpcBrowseNode browseNode = new OpcBrowseNode(DataTypeIds.BaseDataType, OpcBrowseNodeDegree.Generation,
                OpcReferenceType.HasSubtype,
                OpcReferenceType.HasEncoding,
                OpcReferenceType.HasDescription)
            {
                Options = OpcBrowseOptions.IncludeReferenceTypeId |
                          OpcBrowseOptions.IncludeBrowseName
            };

            OpcNodeInfo browsedNode = node.Context.Client.BrowseNode(browseNode);
            if (browsedNode != null)
            {
                QueryTypes(browsedNode, new HashSet<OpcNodeId>());
            }

            // Must run after the walk because it reads the typeNodes list the walk fills.
            QueryTypeDefinitions();
        }

        /// <summary>
        /// Depth-first walk where the visited set stops repeated or cyclic visits.
        /// Default-namespace types are not recorded, but their children are still walked, so custom
        /// subtypes under standard types are found.
        /// </summary>
        private void QueryTypes(OpcNodeInfo typeNode, HashSet<OpcNodeId> visitedTypeIds)
        {
            if (visitedTypeIds.Add(typeNode.NodeId) == false)
            {
                return;
            }

            if (typeNode.NodeId.Namespace.IsDefault == false)
            {
                var encodingIds = AddDataTypeNode(typeNode);
                AddDataTypeMetadataNodes(typeNode, encodingIds);
                typeNodes.Add(typeNode);
            }

            foreach (OpcNodeInfo childnode in typeNode.Children(OpcReferenceType.HasSubtype))
            {
                // Keeps the first parent seen when a type is reached under more than one parent.
                if (supertypes.TryGetValue(childnode.NodeId, out _) == false)
                {
                    supertypes.Add(childnode.NodeId, typeNode.NodeId);
                }

                QueryTypes(childnode, visitedTypeIds);
            }
        }

        /// <summary>
        /// The browse runs whenever types is empty, so a server with no types outside the default
        /// namespace is browsed again on each query.
        /// </summary>
        private void QueryTypesOnDemand()
        {
            if (types.Count == 0)
            {
                QueryTypes();
            }
        }

        #endregion Main types
    }
}

/*
 * Loads a data type dictionary node's binary schema from the server and matches each described
 * type against the browsed type system. Create reads the node's value and deserializes it. It
 * falls back to an empty dictionary when the value is not readable, deserialization throws, or the
 * result is null. GetTypeCore collects type ids and encodings from the description node matched by
 * name and from the type system's declared and defined data. Description names and their encoding
 * ids are fetched lazily by browsing and reading the dictionary node's children, then cached in
 * two maps shared by the lookup methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix.Client
{
    internal class OpcBrowsedDataTypeDictionary : OpcUaDataTypeDictionary
    {
        #region Fields

        /// <summary>
        /// Description node id to the ids of its HasDescription parents (encoding nodes); filled by
        /// QueryDescriptions and used to narrow described encodings.
        /// </summary>
        private readonly Dictionary<OpcNodeId, List<OpcNodeId>> descriptionEncodings;
        /// <summary>
        /// Normalized description text to description node id; when two descriptions share a name,
        /// the first one read is kept.
        /// </summary>
        private readonly Dictionary<string, OpcNodeId> descriptions;
        private readonly OpcDataTypeDictionaryNodeInfo node;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Only Create calls this, and only with successfully deserialized, non-null content.
        /// </summary>
        private OpcBrowsedDataTypeDictionary(TypeDictionary content, OpcDataTypeDictionaryNodeInfo node, OpcBrowsedDataTypeSystem typeSystem)
            : base(content, typeSystem, node?.NodeId, node?.Name)
        {
            this.node = node;
            this.descriptionEncodings = new Dictionary<OpcNodeId, List<OpcNodeId>>();
            this.descriptions = new Dictionary<string, OpcNodeId>();
        }

        #endregion Constructors

        #region Methods

        public static OpcDataTypeDictionary Create(OpcDataTypeDictionaryNodeInfo node, OpcBrowsedDataTypeSystem typeSystem)
        {
            OpcDataTypeDictionary typeDictionary = null;

            var typeSystemData = ReadDictionaryData(node);

            // A null result means the node reported BadNotReadable, so the dictionary is created
            // empty rather than failing.
            if (typeSystemData == null)
            {
                return OpcDataTypeDictionary.CreateEmpty(typeSystem, node.NodeId, node.Name);
            }

            using (var reader = new MemoryStream(typeSystemData))
            {
                TypeDictionary typeSystemContent = null;

                // Any exception from Deserialize is swallowed and turned into an empty dictionary;
                // setting typeDictionary here makes the following check skip.
                try
                {
                    typeSystemContent = Deserialize(node.Context.Client.SystemContext, reader);
                }
                catch
                {
                    typeDictionary = OpcDataTypeDictionary.CreateEmpty(typeSystem, node.NodeId, node.Name);
                }

                if (typeDictionary == null)
                {
                    typeDictionary = typeSystemContent == null
                        ? OpcDataTypeDictionary.CreateEmpty(typeSystem, node.NodeId, node.Name)
                        : new OpcBrowsedDataTypeDictionary(typeSystemContent, node, typeSystem);
                }
            }

            return typeDictionary;
        }

        private static string NormalizeDescriptionName(string descriptionName)
        {
            const string xsElementNameFormat = "//xs:element[@name='";
            const StringComparison oic = StringComparison.OrdinalIgnoreCase;

            if (descriptionName.StartsWith(xsElementNameFormat, oic))
            {
                descriptionName = descriptionName.Substring(20, descriptionName.Length - 22);
            }

            return descriptionName;
        }

        private static byte[] ReadDictionaryData(OpcDataTypeDictionaryNodeInfo node)
        {
            var client = node.Context.Client;

            try
            {
                using (var valueStream = new OpcNodeStream(node))
                using (var valueReader = new MemoryStream())
                {
                    // The transport quota MaxByteStringLength is passed as CopyTo's second
                    // argument.
                    var maxByteStringLength = client.Configuration.TransportQuotas.MaxByteStringLength;

                    valueStream.CopyTo(valueReader, maxByteStringLength);
                    return valueReader.ToArray();
                }
            }
            catch (OpcException ex) when (ex.Code == OpcStatusCode.BadNotReadable)
            {
            }

            return null;
        }

        /// <summary>
        /// Falls back to the base implementation only when neither the description nor the declared
        /// data produced any type id or encoding. typeIds may hold repeats: if the description
        /// gives A and the declared data gives A and B, the list becomes A, A, B, A, B after
        /// GetDefinedTypeData, and Distinct reduces it to A, B. Which info class is returned
        /// depends on whether any type id had a definition.
        /// </summary>
        protected override OpcDataTypeInfo GetTypeCore(TypeDescription item)
        {
            var typeIds = new List<OpcNodeId>();
            var encodings = new List<OpcEncoding>();

            GetDescribedTypeData(item, typeIds, encodings);
            GetDeclaredTypeData(item, typeIds, encodings);

            if (typeIds.Count == 0 && encodings.Count == 0)
            {
                return base.GetTypeCore(item);
            }

            var definitions = new List<object>();
            GetDefinedTypeData(item, typeIds, encodings, definitions);
            // Distinct is deferred, but both lists are complete by now; they are materialized
            // later in OpcBrowsedDataTypeInfo's constructor.
            var distinctTypeIds = typeIds.Distinct();
            var distinctEncodings = encodings.Distinct();

            if (definitions.Count == 0)
            {
                return new OpcBrowsedDataTypeInfo(item, this, distinctTypeIds, item.Name, distinctEncodings);
            }

            var distinctDefinitions = definitions.Distinct();

            return new OpcBrowsedDataTypeDefinitionInfo(item, this, distinctTypeIds, item.Name, distinctEncodings, distinctDefinitions);
        }

        /// <summary>
        /// Declared data is keyed by the description's name; each entry pairs a type id (Item1)
        /// with its encoding ids (Item2).
        /// </summary>
        private void GetDeclaredTypeData(TypeDescription item, List<OpcNodeId> typeIds, List<OpcEncoding> encodings)
        {
            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;

            if (typeSystem.TryGetDeclaredTypeData(item.Name, out var declaredTypeData))
            {
                typeIds.AddRange(declaredTypeData.Select(b => b.Item1));

                // Try to recover extra encoding ids defined at the class level as those may not have been visible from the description level.
                var encodingIds = declaredTypeData.SelectMany(b => b.Item2).Except(encodings.Select(encoding => encoding.Id));
                encodings.AddRange(GetEncodings(encodingIds));
            }
        }

        /// <summary>
        /// Returns the type's definition (Item1) or null. Encoding ids already present in encodings
        /// are filtered out by Id before new ones are appended.
        /// </summary>
        private object GetDefinedTypeData(OpcNodeId typeId, List<OpcEncoding> encodings)
        {
            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;

            if (typeSystem.TryGetDefinedTypeData(typeId, out var definedTypeData))
            {
                // Try to recover extra encoding ids defined at the class level as those may not have been visible from the description level.
                var encodingIds = definedTypeData.Item2.Except(encodings.Select(encoding => encoding.Id));
                encodings.AddRange(GetEncodings(encodingIds));

                return definedTypeData.Item1;
            }

            return null;
        }

        /// <summary>
        /// Adds the declared ids again, then looks up definitions for every distinct id collected
        /// so far, including the one from the description. Only encodings is modified inside the
        /// loop, so iterating typeIds.Distinct() stays valid. Null definitions are skipped.
        /// </summary>
        private void GetDefinedTypeData(TypeDescription item, List<OpcNodeId> typeIds, List<OpcEncoding> encodings, List<object> definitions)
        {
            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;

            if (typeSystem.TryGetDeclaredTypeData(item.Name, out var declaredTypeData))
            {
                typeIds.AddRange(declaredTypeData.Select(id => id.Item1));

                foreach (var typeId in typeIds.Distinct())
                {
                    var definition = GetDefinedTypeData(typeId, encodings);
                    
                    if (definition != null)
                    {
                        definitions.Add(definition);
                    }
                }
            }
        }

        /// <summary>
        /// Contributes data only when the description name resolves to a node id and the type
        /// system has described data for that id.
        /// </summary>
        private void GetDescribedTypeData(TypeDescription item, List<OpcNodeId> typeIds, List<OpcEncoding> encodings)
        {
            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;

            if (this.TryGetDescriptionId(item.Name, out var descriptionId) && typeSystem.TryGetDescribedTypeData(descriptionId, out var describedTypeData))
            {
                typeIds.Add(describedTypeData.Item1);

                IEnumerable<OpcNodeId> describedEncodingIds = describedTypeData.Item2;

                // If the description's HasDescription parents are known, only described encoding
                // ids that also appear among them are kept.
                if (this.TryGetEncodingIds(descriptionId, out var selectedEncodingIds))
                {
                    describedEncodingIds = describedEncodingIds.Intersect(selectedEncodingIds);
                }

                encodings.AddRange(GetEncodings(describedEncodingIds));
            }
        }

        private IEnumerable<OpcEncoding> GetEncodings(IEnumerable<OpcNodeId> encodingIds)
        {
            var encodingNamespace = this.Namespace;
            var encodingType = this.EncodingType;

            return encodingIds.Select(encodingId =>
            {
                return new OpcEncoding(encodingId, encodingNamespace, encodingType);
            });
        }

        /// <summary>
        /// Browses the dictionary node over HasComponent and HasDescription, including reference
        /// type ids. If the browse returns null, both caches stay empty, and the next lookup tries
        /// again.
        /// </summary>
        private void QueryDescriptions()
        {
            var nodeId = this.node.NodeId;

            // The description directly descends from its respective dictionary.
            var referenceTypes = new[] { OpcReferenceType.HasComponent, OpcReferenceType.HasDescription };
            var browseNode = new OpcBrowseNode(nodeId, OpcBrowseNodeDegree.Sibling, referenceTypes) { Options = OpcBrowseOptions.IncludeReferenceTypeId };

            var dictionaryNode = this.node.Context.Client.BrowseNode(browseNode);

            if (dictionaryNode != null)
            {
                this.QueryDescriptions(dictionaryNode);
            }
        }

        /// <summary>
        /// First records each HasComponent child's encoding ids, then reads every description value
        /// in one ReadNodes call. Results are matched to requests by index, so the order of
        /// readNodes must match the order of the values returned. Values without a Good status are
        /// skipped and get no name entry.
        /// </summary>
        private void QueryDescriptions(OpcNodeInfo dictionaryNode)
        {
            var descriptionNodes = dictionaryNode.Children(OpcReferenceType.HasComponent);
            var readNodes = new List<OpcReadNode>();

            foreach (var descriptionNode in descriptionNodes)
            {
                var descriptionNodeId = descriptionNode.NodeId;

                readNodes.Add(new OpcReadNode(descriptionNodeId));

                // A description reached more than once keeps a single list, and its encoding ids
                // accumulate in it.
                if (!this.descriptionEncodings.TryGetValue(descriptionNodeId, out var ids))
                {
                    ids = new List<OpcNodeId>(1);
                    this.descriptionEncodings.Add(descriptionNodeId, ids);
                }

                var encodingNodes = descriptionNode.Parents(OpcReferenceType.HasDescription);
                ids.AddRange(encodingNodes.Select(node => node.NodeId));
            }
            
            if (readNodes.Count != 0)
            {
                var descriptionValues = this.node.Context.Client.ReadNodes(readNodes).ToArray();

                for (int i = 0; i < readNodes.Count; i++)
                {
                    var descriptionId = readNodes[i].NodeId;
                    var descriptionValue = descriptionValues[i];

                    if (descriptionValue.Status.IsGood)
                    {
                        var descriptionName = NormalizeDescriptionName(descriptionValue.As<string>());

                        if (!this.descriptions.ContainsKey(descriptionName))
                        {
                            this.descriptions.Add(descriptionName, descriptionId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cache is only considered loaded once it holds at least one name; while it is empty,
        /// every call browses and reads again.
        /// </summary>
        private bool TryGetDescriptionId(string descriptionName, out OpcNodeId descriptionId)
        {
            if (this.descriptions.Count == 0)
            {
                QueryDescriptions();
            }

            return this.descriptions.TryGetValue(descriptionName, out descriptionId);
        }

        /// <summary>
        /// Returns a copy of the cached list, so callers cannot change the cache.
        /// </summary>
        private bool TryGetEncodingIds(OpcNodeId descriptionId, out OpcNodeId[] encodingIds)
        {
            encodingIds = null;

            if (this.descriptionEncodings.Count == 0)
            {
                QueryDescriptions();
            }

            if (this.descriptionEncodings.TryGetValue(descriptionId, out var foundIds))
            {
                encodingIds = foundIds.ToArray();
                return true;
            }

            return false;
        }

        #endregion Methods
    }
}

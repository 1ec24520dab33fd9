/*
 * Builds a type dictionary from a dictionary variable node whose value holds a serialized binary
 * schema, and resolves each type description in it to type ids and encodings. Resolution merges
 * two sources from the server type system. One is data found through the description nodes below
 * the dictionary node, matched by name; the other is data declared for the type name. Description
 * names and their encoding ids are read from the node graph lazily on first lookup and cached in
 * two maps. When neither source yields anything, the base class resolves the type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Opc.Ua;
using Opc.Ua.Schema.Binary;
using Opc.Ua.Server;

namespace Opc.DaldaNix.Server
{
    internal class OpcServerDataTypeDictionary : OpcUaDataTypeDictionary
    {
        /// <summary>
        /// Encoding node ids per description node, filled by QueryDescriptions.
        /// </summary>
        private readonly NodeIdDictionary<List<OpcNodeId>> descriptionEncodings;
        /// <summary>
        /// Maps a normalized description name to its description node id; the first node seen for a
        /// name wins.
        /// </summary>
        private readonly Dictionary<String, NodeId> descriptions;
        private readonly BaseDataVariableState node;

        private OpcServerDataTypeDictionary(TypeDictionary content, BaseDataVariableState node, OpcServerDataTypeSystem typeSystem) : base(content, typeSystem, node?.NodeId, node?.BrowseName)
        {
            this.node = node;
            this.descriptionEncodings = new NodeIdDictionary<List<OpcNodeId>>();
            this.descriptions = new Dictionary<String, NodeId>();
        }

        /// <summary>
        /// A non-byte value, a throwing deserialization or a null result each fall back to an empty
        /// named dictionary; only a parsed schema yields this class.
        /// </summary>
        public static OpcDataTypeDictionary Create(BaseDataVariableState node, OpcServerDataTypeSystem typeSystem)
        {
            OpcDataTypeDictionary typeDictionary = null;

            if (node.Value is Byte[] buffer) {
                using (var stream = new MemoryStream(buffer)) {
                    TypeDictionary dictionary = null;
                    try {
                        dictionary = OpcUaDataTypeDictionary.Deserialize(typeSystem.Context, stream);
                    } catch {
                        typeDictionary = OpcDataTypeDictionary.CreateNamed(typeSystem, node.NodeId, node.BrowseName);
                    }

                    if (typeDictionary == null) {
                        if (dictionary == null) {
                            typeDictionary = OpcDataTypeDictionary.CreateNamed(typeSystem, node.NodeId, node.BrowseName);
                        } else {
                            typeDictionary = new OpcServerDataTypeDictionary(dictionary, node, typeSystem);
                        }
                    }
                }
            } else {
                typeDictionary = OpcDataTypeDictionary.CreateNamed(typeSystem, node.NodeId, node.BrowseName);
            }

            return typeDictionary;
        }

        private static String NormalizeDescriptionName(String descriptionName)
        {
            if (descriptionName == null) return null;

            // Strips the 20-character XPath prefix and the last two characters, so
            // //xs:element[@name='Foo'] becomes Foo. The prefix check ignores case, and other
            // names pass through unchanged.
            if (descriptionName.StartsWith("//xs:element[@name='", StringComparison.OrdinalIgnoreCase)) {
                descriptionName = descriptionName.Substring(20, descriptionName.Length - 22);
            }

            return descriptionName;
        }

        /// <summary>
        /// Described data is gathered first so that its type id precedes declared ones;
        /// OpcServerDataTypeInfo takes the first type id as its primary one.
        /// </summary>
        protected override OpcDataTypeInfo GetTypeCore(TypeDescription item)
        {
            var typeIds = new List<OpcNodeId>();
            var encodings = new List<OpcEncoding>();

            this.GetDescribedTypeData(item, typeIds, encodings);
            this.GetDeclaredTypeData(item, typeIds, encodings);

            if (typeIds.Count == 0 && encodings.Count == 0) return base.GetTypeCore(item);

            var uniqueTypeIds = typeIds.Distinct();
            var uniqueEncodings = encodings.Distinct();
            var typeDictionary = new OpcServerDataTypeInfo(item, this, uniqueTypeIds, item.Name, uniqueEncodings);
            return typeDictionary;
        }

        /// <summary>
        /// Adds every declared type id but only those declared encodings whose id is not yet in the
        /// list, so described encodings take precedence over declared duplicates.
        /// </summary>
        private void GetDeclaredTypeData(TypeDescription item, List<OpcNodeId> typeIds, List<OpcEncoding> encodings)
        {
            var typeSystem = (OpcServerDataTypeSystem)this.TypeSystem;

            if (typeSystem.TryGetDeclaredTypeData(item.Name, out (OpcNodeId typeId, (OpcEncodingType? encodingType, OpcNodeId encodingId)[] encodings)[] declarationData)) {
                typeIds.AddRange(declarationData.Select(_ => _.typeId));

                var encodingIds = encodings.Select(encoding => encoding.Id);
                var declarationEncodings = declarationData.SelectMany(_ => _.encodings).Where(encoding => !encodingIds.Contains(encoding.encodingId));
                encodings.AddRange(this.GetEncodings(declarationEncodings));
            }
        }

        /// <summary>
        /// Needs a description node whose normalized name equals the type name. If that description
        /// has recorded encoding ids, only described encodings with those ids are kept, and an
        /// empty record drops them all.
        /// </summary>
        private void GetDescribedTypeData(TypeDescription item, List<OpcNodeId> typeIds, List<OpcEncoding> encodings)
        {
            IEnumerable<(OpcEncodingType? encodingType, OpcNodeId encodingId)> descriptionEncodings;
            OpcServerDataTypeSystem typeSystem = (OpcServerDataTypeSystem)this.TypeSystem;

            if (this.TryGetDescriptionId(item.Name, out var descriptionId)) {
                if (typeSystem.TryGetDescribedTypeData(descriptionId, out (OpcNodeId typeId, (OpcEncodingType? encodingType, OpcNodeId encodingId)[] encodings) describeData)) {
                    typeIds.Add(describeData.typeId);

                    descriptionEncodings = describeData.encodings.AsEnumerable();
                    if (this.TryGetEncodingIds(descriptionId, out var descriptionEncodingIds)) {
                        descriptionEncodings = descriptionEncodings.Where(_ => descriptionEncodingIds.Contains(_.encodingId));
                    }

                    encodings.AddRange(this.GetEncodings(descriptionEncodings));
                }
            }
        }

        /// <summary>
        /// An encoding without its own type takes the dictionary's encoding type, and all use the
        /// dictionary's namespace. The sequence is lazy and is built when the caller's AddRange
        /// enumerates it.
        /// </summary>
        private IEnumerable<OpcEncoding> GetEncodings(IEnumerable<(OpcEncodingType? encodingType, OpcNodeId encodingId)> encodings)
        {
            var encodingNamespace = this.Namespace;
            var encodingType = this.EncodingType;

            return encodings.Select(encoding => new OpcEncoding(encoding.encodingId, encodingNamespace, encoding.encodingType ?? encodingType));
        }

        /// <summary>
        /// Walks the description nodes below the dictionary node and records each description's
        /// encoding node ids and name; a description id seen again gets its encodings appended to
        /// the same list.
        /// </summary>
        private void QueryDescriptions()
        {
            var typeSystem = (OpcServerDataTypeSystem)this.TypeSystem;
            var descriptionNodes = typeSystem.GetDescriptionNodes(this.node);
            foreach (var descriptionNode in descriptionNodes) {
                var descriptionId = descriptionNode.NodeId;
                if (!this.descriptionEncodings.TryGetValue(descriptionId, out var encodingIds)) {
                    encodingIds = new List<OpcNodeId>(1);
                    this.descriptionEncodings.Add(descriptionId, encodingIds);
                }

                var encodingNodes = typeSystem.GetEncodingNodes(descriptionNode);
                encodingIds.AddRange(encodingNodes.Select(node => (OpcNodeId)node.NodeId));

                var descriptionName = descriptionNode.Value as String;
                descriptionName = NormalizeDescriptionName(descriptionName);
                if (!this.descriptions.ContainsKey(descriptionName)) {
                    this.descriptions.Add(descriptionName, descriptionId);
                }
            }
        }

        /// <summary>
        /// An empty map triggers a query, so the first lookup pays for reading the node graph.
        /// </summary>
        private Boolean TryGetDescriptionId(String descriptionName, out NodeId descriptionId)
        {
            if (this.descriptions.Count == 0) {
                this.QueryDescriptions();
            }

            return this.descriptions.TryGetValue(descriptionName, out descriptionId);
        }

        /// <summary>
        /// Returns a new array rather than the cached list, so callers cannot alter the cache.
        /// </summary>
        private Boolean TryGetEncodingIds(NodeId descriptionId, out OpcNodeId[] encodingIds)
        {
            encodingIds = default;

            if (this.descriptionEncodings.Count == 0) {
                this.QueryDescriptions();
            }

            if (this.descriptionEncodings.TryGetValue(descriptionId, out var encodings)) {
                encodingIds = encodings.ToArray();
                return true;
            }

            return false;
        }
    }
}

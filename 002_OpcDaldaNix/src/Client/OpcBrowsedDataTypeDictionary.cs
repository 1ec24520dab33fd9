/*
 * Wraps a binary type dictionary read from a server node and enriches each type description with
 * node ids, encodings and definitions from the browsed type system. Create reads the node's bytes
 * and deserializes them, falling back to an empty named dictionary when the node is not readable
 * or the content does not parse. GetTypeCore merges three sources: the description node whose
 * value names the type, declared data keyed by type name, and defined data keyed by each collected
 * type id. The description tables are filled lazily by one browse and one batch read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Opc.Ua;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix.Client
{
    internal class OpcBrowsedDataTypeDictionary : OpcUaDataTypeDictionary
    {

        // FIELDS

        private readonly Dictionary<OpcNodeId, List<OpcNodeId>> descriptionEncodings;
        /// <summary>
        /// Maps a normalized description name to its description node id; when a name repeats, the
        /// first node read is kept.
        /// </summary>
        private readonly Dictionary<string, OpcNodeId> descriptions;
        /// <summary>
        /// Dictionary node the content came from; its id starts the description browse and its
        /// context supplies the client.
        /// </summary>
        private readonly OpcDataTypeDictionaryNodeInfo node;


        // CONSTRUCTORS

        private OpcBrowsedDataTypeDictionary(TypeDictionary content, OpcDataTypeDictionaryNodeInfo node, OpcBrowsedDataTypeSystem typeSystem)
            : base(content, typeSystem, node?.NodeId, node?.Name)
        {
            this.node = node;
            this.descriptionEncodings = new Dictionary<OpcNodeId, List<OpcNodeId>>();
            this.descriptions = new Dictionary<string, OpcNodeId>();
        }


        // METHODS

        public static OpcDataTypeDictionary Create(OpcDataTypeDictionaryNodeInfo node, OpcBrowsedDataTypeSystem typeSystem)
        {
            OpcDataTypeDictionary typeDictionary = null;

            var dictionaryData = ReadDictionaryData(node);
            // Null means the server reported the node as not readable; other read errors propagate
            // out of Create.
            if (dictionaryData == null)
            {
                // The dictionary could not be read at all.
                typeDictionary = OpcDataTypeDictionary.CreateNamed(typeSystem, node.NodeId, node.Name);
            }
            else
            {
                using (var contentStream = new MemoryStream(dictionaryData))
                {
                    TypeDictionary content = null;
                    try
                    {
                        // Any deserialization error is swallowed, and the result is a named
                        // dictionary without content.
                        content = Deserialize(node.Context.Client.SystemContext, contentStream);
                    }
                    catch
                    {
                        typeDictionary = OpcDataTypeDictionary.CreateNamed(typeSystem, node.NodeId, node.Name);
                    }

                    // Still null here means deserialization did not throw, so the content alone
                    // decides which dictionary is built.
                    if (typeDictionary == null)
                    {
                        if (content == null)
                        {
                            typeDictionary = OpcDataTypeDictionary.CreateNamed(typeSystem, node.NodeId, node.Name);
                        }
                        else
                        {
                            // If the dictionary could be read, create a dictionary.
                            typeDictionary = new OpcBrowsedDataTypeDictionary(content, node, typeSystem);
                        }
                    }
                }
            }

            return typeDictionary;
        }

        private static string NormalizeDescriptionName(string descriptionName)
        {
            // An XML description is an XPath such as "//xs:element[@name='Point']"; its 20-character
            // prefix and the trailing "']" are stripped to give "Point".
            if (descriptionName.StartsWith("//xs:element[@name='", StringComparison.OrdinalIgnoreCase))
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
                using (var dictionaryStream = new OpcNodeStream(node))
                {
                    var maxByteStringLength = client.Configuration.TransportQuotas.MaxByteStringLength;
                    using (var resultStream = new MemoryStream())
                    {
                        // In some cases, like accessing huge data type descriptions or irregular types, we need
                        // to pass the max byte string size to the copy routine.
                        dictionaryStream.CopyTo(resultStream, maxByteStringLength);
                        return resultStream.ToArray();
                    }
                }
            }
            catch (OpcException ex) when (ex.Code == OpcStatusCode.BadNotReadable)
            {
                // Return null to explicitly signalize that the dictionary could not be read at all.
                return null;
            }
        }

        /// <summary>
        /// The list order matters: described data is collected first so the later Except calls can
        /// skip encodings already taken from the description.
        /// </summary>
        protected override OpcDataTypeInfo GetTypeCore(TypeDescription item)
        {
            var typeIds = new List<OpcNodeId>();
            var encodings = new List<OpcEncoding>();

            this.GetDescribedTypeData(item, typeIds, encodings);
            this.GetDeclaredTypeData(item, typeIds, encodings);
            // With neither a matching description node nor declared data, the type is resolved by
            // the base class alone.
            if (typeIds.Count == 0 && encodings.Count == 0)
            {
                return base.GetTypeCore(item);
            }

            var definitions = new List<Object>();
            this.GetDefinedTypeData(item, typeIds, encodings, definitions);
            // Example: description Point resolves to type T, declared data also lists T, and
            // GetDefinedTypeData adds T again, so typeIds is [T, T, T] and Distinct leaves [T].
            var distinctTypeIds = typeIds.Distinct();
            var distinctEncodings = encodings.Distinct();
            // Without a definition the info carries only ids and encodings; otherwise the distinct
            // definitions are attached as well.
            if (definitions.Count == 0)
            {
                return new OpcBrowsedDataTypeInfo(item, this, distinctTypeIds, (OpcName)item.Name, distinctEncodings);
            }
            var distinctContents = definitions.Distinct();
            return new OpcBrowsedDataTypeDefinitionInfo(item, this, distinctTypeIds, (OpcName)item.Name, distinctEncodings, distinctContents);
        }

        /// <summary>
        /// Except on encoding ids drops encodings already collected from the description, and as a
        /// set operation also drops repeats within the declared data.
        /// </summary>
        private void GetDeclaredTypeData(TypeDescription item, List<OpcNodeId> typeIds, List<OpcEncoding> encodings)
        {
            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;
            if (typeSystem.TryGetDeclaredTypeData(item.Name, out (OpcNodeId TypeId, OpcNodeId[] EncodingIds)[] data))
            {
                typeIds.AddRange(data.Select(pair => pair.TypeId));
                var encodingIds = data.SelectMany(pair => pair.EncodingIds).Except(encodings.Select(encoding => encoding.Id));
                encodings.AddRange(this.GetEncodings(encodingIds));
            }
        }

        /// <summary>
        /// Returns the definition object for one type id, or null, appending only encodings not yet
        /// in the list.
        /// </summary>
        private object GetDefinedTypeData(OpcNodeId typeId, List<OpcEncoding> encodings)
        {
            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;
            if (typeSystem.TryGetDefinedTypeData(typeId, out (object Definition, OpcNodeId[] EncodingIds) data))
            {
                var encodingIds = data.EncodingIds.Except(encodings.Select(encoding => encoding.Id));
                encodings.AddRange(this.GetEncodings(encodingIds));
                return data.Definition;
            }

            return null;
        }

        /// <summary>
        /// Looks up the declared data again to add its type ids, then checks every distinct id
        /// collected so far, including the one from the description node, for a definition.
        /// </summary>
        private void GetDefinedTypeData(TypeDescription item, List<OpcNodeId> typeIds, List<OpcEncoding> encodings, List<Object> definitions)
        {
            if (((OpcBrowsedDataTypeSystem)this.TypeSystem).TryGetDeclaredTypeData(item.Name, out (OpcNodeId TypeId, OpcNodeId[] EncodingIds)[] data))
            {
                typeIds.AddRange(data.Select(pair => pair.TypeId));

                foreach (var typeId in typeIds.Distinct())
                {
                    var definition = this.GetDefinedTypeData(typeId, encodings);
                    if (definition != null)
                    {
                        definitions.Add(definition);
                    }
                }
            }
        }

        /// <summary>
        /// When HasDescription links were recorded for the description, only encodings that point
        /// at it are kept; otherwise the type system's encoding ids are used unchanged.
        /// </summary>
        private void GetDescribedTypeData(TypeDescription item, List<OpcNodeId> typeIds, List<OpcEncoding> encodings)
        {
            var typeSystem = (OpcBrowsedDataTypeSystem)this.TypeSystem;
            if (this.TryGetDescriptionId(item.Name, out var descriptionId) &&
                typeSystem.TryGetDescribedTypeData(descriptionId, out var data))
            {
                typeIds.Add(data.Id);

                var encodingIds = data.EncodingId.AsEnumerable();
                if (this.TryGetEncodingIds(descriptionId, out var descriptionEncodingIds))
                {
                    encodingIds = encodingIds.Intersect(descriptionEncodingIds);
                }
                encodings.AddRange(this.GetEncodings(encodingIds));
            }
        }

        private IEnumerable<OpcEncoding> GetEncodings(IEnumerable<OpcNodeId> encodingIds)
        {
            var encodingNamespace = this.Namespace;
            var encodingType = this.EncodingType;
            return encodingIds.Select(encodingId => new OpcEncoding(encodingId, encodingNamespace, encodingType));
        }

        private void QueryDescriptions()
        {
            var startNodeId = this.node.NodeId;
            var references = new[] { OpcReferenceType.HasComponent, OpcReferenceType.HasDescription };
            // The browse follows HasComponent and HasDescription references; the overload below
            // reads description nodes as HasComponent children and encoding nodes as their
            // HasDescription parents.
            var browseNode = new OpcBrowseNode(startNodeId, OpcBrowseNodeDegree.Sibling, references)
            {
                Options = OpcBrowseOptions.IncludeReferenceTypeId,
            };

            var descriptionNode = this.node.Context.Client.BrowseNode(browseNode);
            if (descriptionNode != null)
            {
                this.QueryDescriptions(descriptionNode);
            }
        }

        private void QueryDescriptions(OpcNodeInfo dictionaryNode)
        {
            var descriptionNodes = dictionaryNode.Children(OpcReferenceType.HasComponent);

            var readNodes = new List<OpcReadNode>();
            foreach (var descriptionNode in descriptionNodes)
            {
                var descriptionId = descriptionNode.NodeId;
                readNodes.Add(new OpcReadNode(descriptionId));

                // An encoding list is recorded for every description node, even one whose value
                // later fails to read.
                if (!this.descriptionEncodings.TryGetValue(descriptionId, out var descriptionEncodings))
                {
                    descriptionEncodings = new List<OpcNodeId>(1);
                    this.descriptionEncodings.Add(descriptionId, descriptionEncodings);
                }

                var encodingNodes = descriptionNode.Parents(OpcReferenceType.HasDescription);
                descriptionEncodings.AddRange(encodingNodes.Select(node => node.NodeId));
            }

            if (readNodes.Count > 0)
            {
                // Values are paired with read nodes by index, so the results are taken to be in
                // request order.
                var readValues = this.node.Context.Client.ReadNodes(readNodes).ToArray();
                for (var index = 0; index < readNodes.Count; index++)
                {
                    var nodeId = readNodes[index].NodeId;
                    var value = readValues[index];
                    if (value.Status.IsGood)
                    {
                        // The value is read as a string and normalized so it matches
                        // TypeDescription names.
                        var descriptionName = NormalizeDescriptionName(value.As<string>());
                        if (!this.descriptions.ContainsKey(descriptionName))
                        {
                            this.descriptions.Add(descriptionName, nodeId);
                        }
                    }
                }
            }
        }

        private bool TryGetDescriptionId(string descriptionName, out OpcNodeId descriptionId)
        {
            // Lazy initialization of descriptions
            if (this.descriptions.Count == 0)
            {
                // Emptiness is the only marker, so if nothing was found the browse and read run
                // again on later lookups.
                this.QueryDescriptions();
            }

            return this.descriptions.TryGetValue(descriptionName, out descriptionId);
        }

        private bool TryGetEncodingIds(OpcNodeId descriptionId, out OpcNodeId[] encodingIds)
        {
            encodingIds = null;

            // Lazy initialization of descriptions
            if (this.descriptionEncodings.Count == 0)
            {
                // Shares QueryDescriptions with TryGetDescriptionId, so a fill by either one
                // serves both tables.
                this.QueryDescriptions();
            }

            if (this.descriptionEncodings.TryGetValue(descriptionId, out var descriptionEncodings))
            {
                // A copy is returned, so callers cannot change the stored list.
                encodingIds = descriptionEncodings.ToArray();
                return true;
            }

            return false;
        }
    }
}

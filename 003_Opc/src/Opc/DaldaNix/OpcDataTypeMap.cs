/*
 * Builds a linked in-memory view of the OPC UA data-type metadata in a node set: data types, their
 * encodings, data type descriptions, binary type dictionaries, string properties that carry
 * dictionary namespace URIs, and the type systems the dictionaries belong to. Load creates the map
 * and runs its steps in a fixed order. ClassifyNodes files each node under its node id in the
 * first matching table. ConstructRelations and the Complete steps turn the stored reference ids
 * into object links. DefineNamespaces and DefineSystems then derive the groupings that callers
 * read through the three Get methods. The nested Slim classes read ids from references in their Of
 * factories and are linked to each other afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Export;
using static System.StringComparison;
using BinaryTypeDictionary = Opc.Ua.Schema.Binary.TypeDictionary;
using TypeDescription      = Opc.Ua.Schema.Binary.TypeDescription;
using OpaqueType           = Opc.Ua.Schema.Binary.OpaqueType;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Holds the map for one node set; the tables are filled only by Load, and instances are only
    /// created there because the constructor is private.
    /// </summary>
    internal class OpcDataTypeMap
    {
        #region Constructors

        /// <summary>
        /// Source of the nodes, aliases, namespace URIs and definitions; nested Of factories also
        /// read it through the map.
        /// </summary>
        private readonly OpcNodeSet nodeSet;

        /// <summary>
        /// Tables keyed by node id string as it appears in the node set, so lookups by reference
        /// target ids match only when both use the same textual form.
        /// </summary>
        private readonly Dictionary<String, DataTypeSlim>           dataTypes;
        private readonly Dictionary<String, DataTypeEncodingSlim>   dataTypeEncodings;
        private readonly Dictionary<String, DataTypeDescriptionSlim> dataTypeDescriptions;
        private readonly Dictionary<String, DataTypeDictionarySlim> dataTypeDictionaries;
        private readonly Dictionary<String, DataTypeSystemSlim>     dataTypeSystems;

        /// <summary>
        /// Maps a property variable's node id to its string value; CompleteNamespaces looks up
        /// dictionary namespace URIs here.
        /// </summary>
        private readonly Dictionary<String, String>    dataTypeDictionaryNamespaces;
        /// <summary>
        /// Groups data types by namespace index; filled by DefineNamespaces only for types with a
        /// definition and no dictionary coverage.
        /// </summary>
        private readonly Dictionary<UInt32, OpcDataTypeMap.DataTypeNamespaceSlim> dataTypeNamespaces;

        private OpcDataTypeMap(OpcNodeSet nodeSet)
        {
            this.nodeSet = nodeSet;

            this.dataTypes        = new Dictionary<String, DataTypeSlim>();
            this.dataTypeEncodings = new Dictionary<String, DataTypeEncodingSlim>();
            this.dataTypeDescriptions = new Dictionary<String, DataTypeDescriptionSlim>();
            this.dataTypeDictionaries = new Dictionary<String, DataTypeDictionarySlim>();
            this.dataTypeSystems      = new Dictionary<String, DataTypeSystemSlim>();

            this.dataTypeDictionaryNamespaces = new Dictionary<String, String>();
            this.dataTypeNamespaces           = new Dictionary<UInt32, OpcDataTypeMap.DataTypeNamespaceSlim>();
        }

        #endregion

        #region Aliases

        /// <summary>
        /// Each alias/id pair below gives the alias the node set uses for a standard node and its
        /// plain node id text, so reference checks can accept either spelling.
        /// </summary>
        public String DataTypeEncodingTypeAlias => this.nodeSet.GetAlias(ObjectTypeIds.DataTypeEncodingType);

        public String DataTypeEncodingTypeId => ObjectTypeIds.DataTypeEncodingType.ToString();

        public String DataTypeDescriptionTypeAlias => this.nodeSet.GetAlias(VariableTypeIds.DataTypeDescriptionType);

        public String DataTypeDescriptionTypeId => VariableTypeIds.DataTypeDescriptionType.ToString();

        public String DataTypeDictionaryTypeAlias => this.nodeSet.GetAlias(VariableTypeIds.DataTypeDictionaryType);

        public String DataTypeDictionaryTypeId => VariableTypeIds.DataTypeDictionaryType.ToString();

        public String PropertyTypeAlias => this.nodeSet.GetAlias(VariableTypeIds.PropertyType);

        public String PropertyTypeId => VariableTypeIds.PropertyType.ToString();

        public String HasComponentAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasComponent);

        public String HasDescriptionAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasDescription);

        public String HasEncodingAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasEncoding);

        public String HasPropertyAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasProperty);

        public String HasSubtypeAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasSubtype);

        public String HasTypeDefinitionAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasTypeDefinition);

        #endregion

        #region Predefined Types

        /// <summary>
        /// Criteria tuples passed to OpcNodeSet.HasReferences: a HasTypeDefinition reference,
        /// flagged inverse, whose target is either the alias or the id of the given standard type.
        /// </summary>
        public (String ReferenceTypeId, Boolean IsInverse, String[] TargetIds) HasTypeDefinitionDataTypeEncoding =>
            (this.HasTypeDefinitionAlias, true, new[] { this.DataTypeEncodingTypeAlias, this.DataTypeEncodingTypeId });

        public (String ReferenceTypeId, Boolean IsInverse, String[] TargetIds) HasTypeDefinitionDataTypeDescription =>
            (this.HasTypeDefinitionAlias, true, new[] { this.DataTypeDescriptionTypeAlias, this.DataTypeDescriptionTypeId });

        public (String ReferenceTypeId, Boolean IsInverse, String[] TargetIds) HasTypeDefinitionDataTypeDictionary =>
            (this.HasTypeDefinitionAlias, true, new[] { this.DataTypeDictionaryTypeAlias, this.DataTypeDictionaryTypeId });

        public (String ReferenceTypeId, Boolean IsInverse, String[] TargetIds) HasTypeDefinitionProperty =>
            (this.HasTypeDefinitionAlias, true, new[] { this.PropertyTypeAlias, this.PropertyTypeId });

        #endregion

        #region Methods

        /// <summary>
        /// The order of steps matters: ConstructRelations must fill Encodings before
        /// CompleteDictionaries picks types without encodings, and CompleteDictionaries must set
        /// HasTypeDictionary before DefineNamespaces reads it.
        /// </summary>
        public static OpcDataTypeMap Load(OpcNodeSet nodeSet)
        {
            OpcDataTypeMap result = new OpcDataTypeMap(nodeSet);
            result.ClassifyNodes();
            result.ConstructRelations();
            result.CompleteDictionaries();
            result.CompleteNamespaces();

            result.DefineNamespaces();
            result.DefineSystems();

            return result;
        }

        /// <summary>
        /// Returns the live value collection of the table, not a snapshot.
        /// </summary>
        public IEnumerable<DataTypeDictionarySlim> GetDataTypeDictionaries()
        {
            return this.dataTypeDictionaries.Values;
        }

        public IEnumerable<DataTypeNamespaceSlim> GetDataTypeNamespaces()
        {
            return this.dataTypeNamespaces.Values;
        }

        public IEnumerable<DataTypeSystemSlim> GetDataTypeSystems()
        {
            return this.dataTypeSystems.Values;
        }

        /// <summary>
        /// Each node lands in at most one table: the first matching test wins, which is why
        /// dictionaries are tested before descriptions, since both are variables told apart only by
        /// type definition. Dictionary.Add throws if two nodes share a node id.
        /// </summary>
        private void ClassifyNodes()
        {
            foreach (UANode node in this.nodeSet.GetNodeItems())
            {
                if (this.TryGetDataType(node, out DataTypeSlim dataType))
                {
                    this.dataTypes.Add(node.NodeId, dataType);
                    continue;
                }

                if (this.TryGetDataTypeEncoding(node, out DataTypeEncodingSlim dataTypeEncoding))
                {
                    this.dataTypeEncodings.Add(node.NodeId, dataTypeEncoding);
                    continue;
                }

                if (this.TryGetDataTypeDictionary(node, out DataTypeDictionarySlim dataTypeDictionary))
                {
                    this.dataTypeDictionaries.Add(node.NodeId, dataTypeDictionary);
                    continue;
                }

                if (this.TryGetDataTypeDescription(node, out DataTypeDescriptionSlim dataTypeDescription))
                {
                    this.dataTypeDescriptions.Add(node.NodeId, dataTypeDescription);
                    continue;
                }

                // Last test: any string-valued variable typed as a property is kept, not only
                // namespace URI properties; the later lookup by id picks the relevant ones.
                if (this.TryGetDataTypeDictionaryNamespace(node, out String dataTypeDictionaryNamespace))
                {
                    this.dataTypeDictionaryNamespaces.Add(node.NodeId, dataTypeDictionaryNamespace);
                    continue;
                }
            }
        }

        /// <summary>
        /// Attaches data types that have no linked encodings to every dictionary whose binary
        /// schema declares an OpaqueType of the same name. Example: a type with TypeName "Foo" and
        /// no encodings, matched by OpaqueType "Foo" in two dictionaries, is added to both Opaques
        /// lists and marked as having a dictionary.
        /// </summary>
        private void CompleteDictionaries()
        {
            DataTypeSlim[] dataTypes = this.dataTypes.Values.Where(dataType => dataType.Encodings.Count == 0).ToArray();
            // Nothing to match when every type already has at least one encoding.
            if (dataTypes.Length == 0)
            {
                return;
            }

            foreach (DataTypeDictionarySlim dictionary in this.dataTypeDictionaries.Values)
            {
                // Data is never null from DataTypeDictionarySlim.Of, which substitutes an empty
                // dictionary, but its Items array can still be null.
                TypeDescription[]? descriptions = dictionary.Data?.Items;
                if (descriptions != null)
                {
                    foreach (OpaqueType opaque in descriptions.OfType<OpaqueType>())
                    {
                        for (Int32 index = 0; index < dataTypes.Length; index++)
                        {
                            DataTypeSlim dataType = dataTypes[index];
                            if (dataType.TypeName == opaque.Name)
                            {
                                dictionary.Opaques.Add(dataType);
                                // Forces the cached flag so DefineNamespaces later skips this type
                                // even though it has no encodings.
                                dataType.HasTypeDictionary = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves each dictionary's namespace property id to the URI string collected by
        /// ClassifyNodes; dictionaries without a matching property keep a null NamespaceUri.
        /// </summary>
        private void CompleteNamespaces()
        {
            foreach (DataTypeDictionarySlim dataTypeDictionary in this.dataTypeDictionaries.Values)
            {
                String dictionaryNamespaceUriId = dataTypeDictionary.NamespaceUriId;
                if (dictionaryNamespaceUriId != null && this.dataTypeDictionaryNamespaces.TryGetValue(dictionaryNamespaceUriId, out String NS))
                {
                    dataTypeDictionary.NamespaceUri = NS;
                    continue;
                }
            }
        }

        /// <summary>
        /// Links objects in both directions: encoding to type and back, encoding to description and
        /// back, description to dictionary and back. Ids that point at nodes not classified into
        /// the right table are left unlinked.
        /// </summary>
        private void ConstructRelations()
        {
            foreach (DataTypeEncodingSlim encoding in this.dataTypeEncodings.Values)
            {
                String typeId = encoding.TypeId;
                if (typeId != null && this.dataTypes.TryGetValue(typeId, out DataTypeSlim dataType))
                {
                    encoding.Type = dataType;
                    // A type collects one entry per encoding that names it, so a type with binary
                    // and XML encodings ends up with two.
                    dataType.Encodings.Add(encoding);
                }

                String descriptionId = encoding.DescriptionId;
                if (descriptionId != null && this.dataTypeDescriptions.TryGetValue(descriptionId, out DataTypeDescriptionSlim description))
                {
                    encoding.Description = description;
                    // If several encodings name the same description, the last one processed is
                    // kept here, and the dictionary receives the description once per such
                    // encoding.
                    description.Encoding = encoding;

                    String dictionaryId = description.DictionaryId;
                    if (dictionaryId != null && this.dataTypeDictionaries.TryGetValue(dictionaryId, out DataTypeDictionarySlim dictionary))
                    {
                        description.Dictionary = dictionary;
                        dictionary.Descriptions.Add(description);
                    }
                }
            }
        }

        /// <summary>
        /// Collects types that have a structured definition but are not covered by a type
        /// dictionary, grouped by namespace index. Example: two such types in namespace index 2
        /// produce one namespace entry for index 2 holding both types.
        /// </summary>
        private void DefineNamespaces()
        {
            foreach (DataTypeSlim dataType in this.dataTypes.Values)
            {
                Boolean typeDefined = dataType.TypeDefinition != null;
                // Reading this may compute and cache the flag from the links built by
                // ConstructRelations.
                Boolean typeContained = dataType.HasTypeDictionary;

                if (typeDefined && !typeContained)
                {
                    UInt32 nsi = dataType.NamespaceIndex;
                    String uri = this.nodeSet.GetNamespaceUri(nsi);

                    if (this.dataTypeNamespaces.TryGetValue(nsi, out DataTypeNamespaceSlim? ns))
                    {
                        ns.Types.Add(dataType);
                        continue;
                    }

                    // First type seen for an index creates the group, with the URI looked up once
                    // from the node set.
                    this.dataTypeNamespaces.Add(nsi, new DataTypeNamespaceSlim(uri, nsi, dataType));
                    continue;
                }
            }
        }

        /// <summary>
        /// Turns the distinct, non-empty SystemId values of all dictionaries into type systems; ids
        /// that are not the standard binary or XML type system ids yield null and are skipped.
        /// </summary>
        private void DefineSystems()
        {
            var pairs =
                (from dictionary in this.dataTypeDictionaries.Values
                 select new { dictionary, dictSystemId = dictionary.SystemId } into pair
                 where !String.IsNullOrEmpty(pair.dictSystemId)
                 select pair.dictSystemId).Distinct();

            foreach (String id in pairs)
            {
                DataTypeSystemSlim? system = DataTypeSystemSlim.Of(id);
                if (system != null)
                {
                    // Keyed by the id text read from the node set, while the defaults below are
                    // keyed by NodeId.ToString().
                    this.dataTypeSystems.Add(id, system);
                }
            }

            // With no recognised system at all, both the binary and the XML type system are added
            // so callers always get at least these two.
            if (this.dataTypeSystems.Count == 0)
            {
                DataTypeSystemSlim system = new DataTypeSystemSlim(OpcEncodingType.Binary);
                this.dataTypeSystems.Add(system.NodeId.ToString(), system);

                DataTypeSystemSlim systemXml = new DataTypeSystemSlim(OpcEncodingType.Xml);
                this.dataTypeSystems.Add(systemXml.NodeId.ToString(), systemXml);
            }
        }

        /// <summary>
        /// DataTypeSlim.Of always returns an object, so every UADataType node is classified as a
        /// data type.
        /// </summary>
        private Boolean TryGetDataType(UANode node, out DataTypeSlim? dataType)
        {
            dataType = null;
            if (node is UADataType nodeType)
            {
                dataType = DataTypeSlim.Of(this, nodeType);
            }
            return dataType != null;
        }

        /// <summary>
        /// A description is a variable whose type definition is the standard
        /// DataTypeDescriptionType, given by alias or id.
        /// </summary>
        private Boolean TryGetDataTypeDescription(UANode node, out DataTypeDescriptionSlim? dataTypeDescription)
        {
            dataTypeDescription = null;
            if (node is UAVariable nodeVariable && OpcNodeSet.HasReferences(node, this.HasTypeDefinitionDataTypeDescription))
            {
                dataTypeDescription = DataTypeDescriptionSlim.Of(this, nodeVariable);
            }
            return dataTypeDescription != null;
        }

        /// <summary>
        /// A dictionary is a variable whose type definition is the standard DataTypeDictionaryType,
        /// given by alias or id.
        /// </summary>
        private Boolean TryGetDataTypeDictionary(UANode node, out DataTypeDictionarySlim? dataTypeDictionary)
        {
            dataTypeDictionary = null;
            if (node is UAVariable nodeVariable && OpcNodeSet.HasReferences(node, this.HasTypeDefinitionDataTypeDictionary))
            {
                dataTypeDictionary = DataTypeDictionarySlim.Of(this, nodeVariable);
            }
            return dataTypeDictionary != null;
        }

        /// <summary>
        /// Accepts a variable whose value element is named String and whose type definition is
        /// PropertyType; the stored value is the element text, and an empty text still counts as
        /// found because it is not null.
        /// </summary>
        private Boolean TryGetDataTypeDictionaryNamespace(UANode node, out String dataTypeDictionaryNamespace)
        {
            dataTypeDictionaryNamespace = null;
            if (node is UAVariable nodeVariable)
            {
                XmlElement nodeValue = nodeVariable.Value;
                if (nodeValue != null &&
                    nodeValue.LocalName == "String" &&
                    OpcNodeSet.HasReferences(node, this.HasTypeDefinitionProperty))
                {
                    dataTypeDictionaryNamespace = nodeValue.InnerText;
                }
            }
            return dataTypeDictionaryNamespace != null;
        }

        /// <summary>
        /// An encoding is an object whose type definition is the standard DataTypeEncodingType,
        /// given by alias or id.
        /// </summary>
        private Boolean TryGetDataTypeEncoding(UANode node, out DataTypeEncodingSlim? dataTypeEncoding)
        {
            dataTypeEncoding = null;
            if (node is UAObject nodeObject && OpcNodeSet.HasReferences(node, this.HasTypeDefinitionDataTypeEncoding))
            {
                dataTypeEncoding = DataTypeEncodingSlim.Of(this, nodeObject);
            }
            return dataTypeEncoding != null;
        }

        #endregion

        #region Type: DataTypeDescription

        /// <summary>
        /// Describes one description variable: the id of the dictionary that holds it, the encoding
        /// that points to it and the type name it describes.
        /// </summary>
        public class DataTypeDescriptionSlim
        {
            public DataTypeDescriptionSlim(String dictionaryId, String id, String typeName, String encodingId)
            {
                this.DictionaryId = dictionaryId;
                this.Id = id;
                this.TypeName = typeName;
                this.EncodingId = encodingId;
            }

            public DataTypeDictionarySlim? Dictionary { get; set; }

            public String DictionaryId { get; }

            public DataTypeEncodingSlim? Encoding { get; set; }

            public String EncodingId { get; }

            public String Id { get; }

            public String TypeName { get; }

            /// <summary>
            /// Only the first target of each reference query is kept; a missing or null result
            /// leaves DictionaryId or EncodingId null, so ConstructRelations cannot link it.
            /// </summary>
            public static DataTypeDescriptionSlim Of(OpcDataTypeMap map, UAVariable node)
            {
                String[] dictionaryIds   = OpcNodeSet.GetReferenceTargets(node, map.HasComponentAlias, false);
                String[] encodingIds     = OpcNodeSet.GetReferenceTargets(node, map.HasDescriptionAlias, false);

                return new DataTypeDescriptionSlim(
                    dictionaryIds?.FirstOrDefault(),
                    node.NodeId,
                    GetTypeName(node),
                    encodingIds?.FirstOrDefault());
            }

            /// <summary>
            /// Starts from the name part of the browse name; a String value replaces it, even when
            /// that value is empty.
            /// </summary>
            private static String GetTypeName(UAVariable node)
            {
                var result = QualifiedName.Parse(node.BrowseName).Name;

                var nodeValue = node.Value;
                if (nodeValue != null &&
                    nodeValue.LocalName == "String")
                {
                    result = nodeValue.InnerText;

                    if (!String.IsNullOrEmpty(result))
                    {
                        var idenfifierPrefix = "//xs:element[@name='";
                        var idenfifierPostifx = "']";

                        // Strips an XPath element selector down to the element name. Example:
                        // "//xs:element[@name='Point']" has length 27; the prefix is 20 characters
                        // and the postfix 2, so Substring(20, 5) yields "Point". The postfix
                        // itself is not checked, only assumed.
                        if (result.StartsWith(idenfifierPrefix, OrdinalIgnoreCase))
                        {
                            result = result.Substring(idenfifierPrefix.Length, result.Length - (idenfifierPrefix.Length + idenfifierPostifx.Length));
                        }
                    }
                }

                return result;
            }
        }

        #endregion

        #region Type: DataTypeDictionary

        /// <summary>
        /// Describes one type dictionary variable with its decoded binary schema; Descriptions and
        /// Opaques start empty and are filled by ConstructRelations and CompleteDictionaries.
        /// </summary>
        public class DataTypeDictionarySlim
        {
            public DataTypeDictionarySlim(
                String          systemId,
                String          id,
                OpcName   name,
                String          namespaceUriId,
                BinaryTypeDictionary data,
                params String[] descriptionIds)
            {
                this.SystemId      = systemId;
                this.Id            = id;
                this.Name          = name;
                this.NamespaceUriId   = namespaceUriId;
                this.Data          = data;
                this.DescriptionIds = descriptionIds;
                // Capacity only; the list is filled later from encodings whose descriptions name
                // this dictionary, not from DescriptionIds.
                this.Descriptions   = new List<DataTypeDescriptionSlim>(descriptionIds.Length);
                this.Opaques        = new List<DataTypeSlim>();
            }

            /// <summary>
            /// Set from Of to a deserialized schema or, when that fails, to an empty
            /// BinaryTypeDictionary.
            /// </summary>
            public BinaryTypeDictionary? Data { get; }

            public List<DataTypeDescriptionSlim> Descriptions { get; }

            public String[] DescriptionIds { get; }

            public String Id { get; }

            public OpcName Name { get; }

            /// <summary>
            /// Null until CompleteNamespaces finds the property named by NamespaceUriId.
            /// </summary>
            public String? NamespaceUri { get; set; }

            public String NamespaceUriId { get; }

            public List<DataTypeSlim> Opaques { get; }

            public String SystemId { get; }

            /// <summary>
            /// SystemId comes from the HasComponent query with the flag false, description ids from
            /// the same reference type with the flag true, and the namespace property id from
            /// HasProperty; only first targets are kept for SystemId and namespace.
            /// </summary>
            public static DataTypeDictionarySlim Of(OpcDataTypeMap map, UAVariable node)
            {
                String[] systemIds     = OpcNodeSet.GetReferenceTargets(node, map.HasComponentAlias, false);
                String[] descriptionIds = OpcNodeSet.GetReferenceTargets(node, map.HasComponentAlias, true);
                String[] namespaceIds  = OpcNodeSet.GetReferenceTargets(node, map.HasPropertyAlias, true);

                BinaryTypeDictionary data = GetData(node) ?? new BinaryTypeDictionary();

                return new DataTypeDictionarySlim(
                    systemIds?.FirstOrDefault(),
                    node.NodeId,
                    (OpcName)node.BrowseName,
                    namespaceIds?.FirstOrDefault(),
                    data,
                    descriptionIds);
            }

            /// <summary>
            /// Reads a ByteString value as base64, then deserializes it as a binary type
            /// dictionary. Only deserialization errors are caught and give null; invalid base64
            /// text makes Convert.FromBase64String throw out of this method.
            /// </summary>
            private static BinaryTypeDictionary? GetData(UAVariable node)
            {
                BinaryTypeDictionary? result = null;

                var nodeValue = node.Value;
                if (nodeValue != null &&
                    nodeValue.LocalName == "ByteString")
                {
                    var nodeTextValue = nodeValue.InnerText;
                    if (!String.IsNullOrEmpty(nodeTextValue))
                    {
                        Byte[] data = Convert.FromBase64String(nodeTextValue);
                        if (data != null)
                        {
                            using (MemoryStream memory = new MemoryStream(data))
                            {
                                try
                                {
                                    result = OpcUaDataTypeDictionary.Deserialize(memory);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                return result;
            }
        }

        #endregion

        #region Type: DataTypeEncoding

        /// <summary>
        /// Describes one encoding object: its own id, the data type it encodes, the description it
        /// points at and the recognised encoding kind.
        /// </summary>
        public class DataTypeEncodingSlim
        {
            public DataTypeEncodingSlim(
                String id,
                String typeId,
                String descriptionId,
                OpcEncodingType? encodingType)
            {
                this.Id = id;
                this.TypeId = typeId;
                this.DescriptionId = descriptionId;
                this.EncodingType = encodingType;
            }

            public DataTypeDescriptionSlim? Description { get; set; }

            public String DescriptionId { get; }

            /// <summary>
            /// Null when OpcEncoding.GetType does not recognise the identifier; HasTypeDictionary
            /// ignores such encodings.
            /// </summary>
            public OpcEncodingType? EncodingType { get; }

            public String Id { get; }

            public DataTypeSlim? Type { get; set; }

            public String TypeId { get; }

            /// <summary>
            /// TypeId comes from the HasEncoding query with the flag false and DescriptionId from
            /// HasDescription with the flag true; the first target of each is kept.
            /// </summary>
            public static DataTypeEncodingSlim Of(OpcDataTypeMap map, UAObject node)
            {
                String[] typeIds        = OpcNodeSet.GetReferenceTargets(node, map.HasEncodingAlias, false);
                String[] descriptionIds = OpcNodeSet.GetReferenceTargets(node, map.HasDescriptionAlias, true);

                return new DataTypeEncodingSlim(
                    node.NodeId,
                    typeIds?.FirstOrDefault(),
                    descriptionIds?.FirstOrDefault(),
                    GetEncodingType(node));
            }

            /// <summary>
            /// Picks the first non-empty name among symbolic name, browse name and first display
            /// name, in that order, and lets OpcEncoding.GetType map it to an encoding kind.
            /// </summary>
            private static OpcEncodingType? GetEncodingType(UAObject node)
            {
                var identifier = node.SymbolicName;
                if (String.IsNullOrEmpty(identifier))
                {
                    identifier = QualifiedName.Parse(node.BrowseName).Name;
                    if (String.IsNullOrEmpty(identifier))
                    {
                        identifier = node.DisplayName?.FirstOrDefault()?.Value;
                    }
                }
                return OpcEncoding.GetType(identifier);
            }
        }

        #endregion

        #region Type: DataTypeNamespace

        /// <summary>
        /// One namespace with the data types that need definitions of their own; the index is
        /// narrowed to Int32 for OpcNamespace.Create.
        /// </summary>
        public class DataTypeNamespaceSlim
        {
            public DataTypeNamespaceSlim(String uri, UInt32 index, params DataTypeSlim[] types)
            {
                this.Namespace = OpcNamespace.Create(uri, (Int32)index);
                this.Types = new List<DataTypeSlim>(types);
            }

            public OpcNamespace Namespace { get; }

            public List<DataTypeSlim> Types { get; }
        }

        #endregion

        #region Type: DataType

        /// <summary>
        /// Describes one data type node: its ids, names, namespace index, optional structured
        /// definition and linked encodings.
        /// </summary>
        public class DataTypeSlim
        {
            /// <summary>
            /// Null means not yet decided; a value is either cached by the getter or forced by the
            /// setter.
            /// </summary>
            private Boolean? hasTypeDictionary;

            public DataTypeSlim(
                String          baseTypeId,
                String          typeId,
                OpcName   name,
                UInt32          namespaceIndex,
                String          typeName,
                UADataTypeDefinition? typeDefinition,
                params String[] encodingIds)
            {
                this.BaseTypeId      = baseTypeId;
                this.TypeId          = typeId;
                this.Name            = name;
                this.NamespaceIndex   = namespaceIndex;
                this.TypeName        = typeName;
                this.TypeDefinition  = typeDefinition;
                this.EncodingIds     = encodingIds;
                this.Encodings       = new List<DataTypeEncodingSlim>(encodingIds.Length);
            }

            public String BaseTypeId { get; }

            public List<DataTypeEncodingSlim> Encodings { get; }

            public String[] EncodingIds { get; }

            /// <summary>
            /// Without a stored value, a type with no linked encodings reports false without
            /// caching it, whatever its EncodingIds. Otherwise the result is cached: true when
            /// every encoding with a recognised kind has a description. Example: a binary encoding
            /// with a description plus an XML encoding without one gives false; encodings whose
            /// kinds are all unrecognised give true, since All over an empty set is true.
            /// </summary>
            public Boolean HasTypeDictionary
            {
                get
                {
                    if (this.hasTypeDictionary == null)
                    {
                        List<DataTypeEncodingSlim> encodings = this.Encodings;
                        DataTypeEncodingSlim[] encodingsDefinitions = encodings
                            .Where(encoding => encoding.EncodingType != null)
                            .ToArray();

                        if (encodings.Count == 0 && this.EncodingIds.Length == 0)
                        {
                            return false;
                        }
                        if (encodings.Count == 0 && this.EncodingIds.Length != 0)
                        {
                            return false;
                        }
                        this.hasTypeDictionary = encodingsDefinitions.All(encoding => encoding.Description != null);
                    }
                    return this.hasTypeDictionary.GetValueOrDefault();
                }
                set
                {
                    this.hasTypeDictionary = value;
                }
            }

            public OpcName Name { get; }

            public UInt32 NamespaceIndex { get; }

            public UADataTypeDefinition? TypeDefinition { get; }

            public String TypeId { get; }

            public String TypeName { get; }

            /// <summary>
            /// The type name starts as the browse name; with a definition it becomes the
            /// definition's symbolic name or, when that is blank, the definition's name. The
            /// namespace index is parsed from the node id, not taken from the browse name.
            /// </summary>
            public static DataTypeSlim Of(OpcDataTypeMap map, UADataType node)
            {
                QualifiedName nodeName = QualifiedName.Parse(node.BrowseName);
                UInt16        nodeNSI  = NodeId.Parse(node.NodeId).NamespaceIndex;
                String?        typeName = nodeName.Name;

                UADataTypeDefinition? def = GetDefinition(map, node);
                if (def != null)
                {
                    typeName = def.SymbolicName;
                    if (String.IsNullOrWhiteSpace(typeName))
                    {
                        typeName = def.Name.Name;
                    }
                }

                // Base type comes from HasSubtype with the flag false, encoding ids from
                // HasEncoding with the flag true; only the first base type id is kept.
                String[] baseTypeIds = OpcNodeSet.GetReferenceTargets(node, map.HasSubtypeAlias, false);
                String[] encodingIds = OpcNodeSet.GetReferenceTargets(node, map.HasEncodingAlias, true);

                return new DataTypeSlim(
                    baseTypeIds?.FirstOrDefault(),
                    node.NodeId,
                    (OpcName)nodeName,
                    nodeNSI,
                    typeName,
                    def,
                    encodingIds);
            }

            /// <summary>
            /// Asks the node set for the definition of this data type node, reaching its private
            /// field from the nested class.
            /// </summary>
            private static UADataTypeDefinition? GetDefinition(OpcDataTypeMap map, UADataType node)
            {
                return map.nodeSet.GetDefinition(node);
            }
        }

        #endregion

        #region Type: DataTypeSystem

        /// <summary>
        /// A type system entry; the constructor fills name, node id and fallback only for binary
        /// and XML, and leaves them unset for any other encoding kind.
        /// </summary>
        public class DataTypeSystemSlim
        {
            public DataTypeSystemSlim(OpcEncodingType encodingType)
            {
                this.EncodingType = encodingType;
                if (encodingType == OpcEncodingType.Binary)
                {
                    this.Name = (OpcName)"OPC Binary";
                    this.NodeId = (OpcNodeId)ObjectIds.OPCBinarySchema_TypeSystem;
                    this.FallbackTypeSystem = OpcDataTypeSystem.Binary;
                }
                else if (encodingType == OpcEncodingType.Xml)
                {
                    this.Name = (OpcName)"XML Schema";
                    this.NodeId = (OpcNodeId)ObjectIds.XmlSchema_TypeSystem;
                    this.FallbackTypeSystem = OpcDataTypeSystem.Xml;
                }
            }

            public OpcEncodingType EncodingType { get; }

            public OpcDataTypeSystem FallbackTypeSystem { get; }

            public OpcName Name { get; }

            public OpcNodeId NodeId { get; }

            /// <summary>
            /// Returns a system only when the id parses and equals one of the two standard type
            /// system node ids; unparsable or other ids give null.
            /// </summary>
            public static DataTypeSystemSlim? Of(String id)
            {
                if (OpcNodeId.TryParse(id, out OpcNodeId nodeId))
                {
                    if (nodeId == (OpcNodeId)ObjectIds.OPCBinarySchema_TypeSystem)
                    {
                        return new DataTypeSystemSlim(OpcEncodingType.Binary);
                    }

                    if (nodeId == (OpcNodeId)ObjectIds.XmlSchema_TypeSystem)
                    {
                        return new DataTypeSystemSlim(OpcEncodingType.Xml);
                    }
                }

                return null;
            }
        }

        #endregion
    }
}

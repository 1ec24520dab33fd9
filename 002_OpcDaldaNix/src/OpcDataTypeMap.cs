/*
 * Builds an index of a node set's data types and links each type to its encodings, type
 * descriptions, type dictionaries, namespaces and type systems. Load calls the private
 * constructor, sorts every node into keyed tables, and then runs linking and completion passes in
 * a fixed order, because later passes read links that earlier ones set. The nested slim classes
 * hold node ids read from references, and those passes fill in their object links. Callers read
 * the results through the three Get methods after Load returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Export;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    // A structure that contains all of the data type definitions for the node set.
    internal class OpcDataTypeMap
    {
        /// <summary>
        /// The source node set, which supplies the nodes, aliases, namespace URIs and data type
        /// definitions read during Load.
        /// </summary>
        private readonly OpcNodeSet nodeSet;
        /// <summary>
        /// Keyed by the NodeId string as written in the node set. The encoding, description and
        /// dictionary tables use the same keying, so ids taken from references can be looked up in
        /// them directly.
        /// </summary>
        private readonly Dictionary<string, DataTypeSlim> dataTypes;
        private readonly Dictionary<string, DataTypeEncodingSlim> dataTypeEncodings;
        private readonly Dictionary<string, DataTypeDescriptionSlim> dataTypeDescriptions;
        private readonly Dictionary<string, DataTypeDictionarySlim> dataTypeDictionaries;
        private readonly Dictionary<string, DataTypeSystemSlim> dataTypeSystems;
        /// <summary>
        /// Maps the NodeId of a String-valued property variable to its text. CompleteNamespaces
        /// resolves a dictionary's NamespaceUriId through this table.
        /// </summary>
        private readonly Dictionary<string, string> dataTypeDictionaryNamespaces;
        /// <summary>
        /// Keyed by namespace index and filled only by DefineNamespaces.
        /// </summary>
        private readonly Dictionary<uint, DataTypeNamespaceSlim> dataTypeNamespaces;

        private OpcDataTypeMap(OpcNodeSet nodeSet)
        {
            this.nodeSet = nodeSet;

            this.dataTypes = new Dictionary<string, DataTypeSlim>();
            this.dataTypeEncodings = new Dictionary<string, DataTypeEncodingSlim>();
            this.dataTypeDescriptions = new Dictionary<string, DataTypeDescriptionSlim>();
            this.dataTypeDictionaries = new Dictionary<string, DataTypeDictionarySlim>();
            this.dataTypeSystems = new Dictionary<string, DataTypeSystemSlim>();
            this.dataTypeDictionaryNamespaces = new Dictionary<string, string>();
            this.dataTypeNamespaces = new Dictionary<uint, DataTypeNamespaceSlim>();
        }

        /// <summary>
        /// Looks up the alias for DataTypeEncodingType on each access. The Id property beside it
        /// gives the plain node id text of the same type.
        /// </summary>
        public string DataTypeEncodingTypeAlias => this.nodeSet.GetAlias(ObjectTypeIds.DataTypeEncodingType);

        public string DataTypeEncodingTypeId => ObjectTypeIds.DataTypeEncodingType.ToString();

        public string DataTypeDescriptionTypeAlias => this.nodeSet.GetAlias(VariableTypeIds.DataTypeDescriptionType);

        public string DataTypeDescriptionTypeId => VariableTypeIds.DataTypeDescriptionType.ToString();

        public string DataTypeDictionaryTypeAlias => this.nodeSet.GetAlias(VariableTypeIds.DataTypeDictionaryType);

        public string DataTypeDictionaryTypeId => VariableTypeIds.DataTypeDictionaryType.ToString();

        public string PropertyTypeAlias => this.nodeSet.GetAlias(VariableTypeIds.PropertyType);

        public string PropertyTypeId => VariableTypeIds.PropertyType.ToString();

        public string HasComponentAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasComponent);

        public string HasDescriptionAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasDescription);

        public string HasEncodingAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasEncoding);

        public string HasPropertyAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasProperty);
        
        public string HasSubtypeAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasSubtype);

        public string HasTypeDefinitionAlias => this.nodeSet.GetAlias(ReferenceTypeIds.HasTypeDefinition);

        /// <summary>
        /// Pairs HasTypeDefinition with a target written either as the alias or as the plain node
        /// id text. The TryGet methods pass these tuples to OpcNodeSet.HasReferences to recognise
        /// what kind of node they are looking at.
        /// </summary>
        public (string Type, bool IsInverse, string[] TargetIds) HasTypeDefinitionDataTypeEncoding
        {
            get { return (this.HasTypeDefinitionAlias, true, new[] { this.DataTypeEncodingTypeAlias, this.DataTypeEncodingTypeId }); }
        }

        public (string Type, bool IsInverse, string[] TargetIds) HasTypeDefinitionDataTypeDescription
        {
            get { return (this.HasTypeDefinitionAlias, true, new[] { this.DataTypeDescriptionTypeAlias, this.DataTypeDescriptionTypeId }); }
        }

        public (string Type, bool IsInverse, string[] TargetIds) HasTypeDefinitionDataTypeDictionary
        {
            get { return (this.HasTypeDefinitionAlias, true, new[] { this.DataTypeDictionaryTypeAlias, this.DataTypeDictionaryTypeId }); }
        }

        public (string Type, bool IsInverse, string[] TargetIds) HasTypeDefinitionProperty
        {
            get { return (this.HasTypeDefinitionAlias, true, new[] { this.PropertyTypeAlias, this.PropertyTypeId }); }
        }

        /// <summary>
        /// The order matters. ConstructRelations needs every table from ClassifyNodes.
        /// CompleteDictionaries picks types whose Encodings list is still empty after linking.
        /// DefineNamespaces reads HasTypeDictionary, which depends on the linked encodings and
        /// descriptions and on the flag CompleteDictionaries sets. Swapping steps changes which
        /// types land in namespaces.
        /// </summary>
        public static OpcDataTypeMap Load(OpcNodeSet nodeSet)
        {
            OpcDataTypeMap dataTypeMap = new OpcDataTypeMap(nodeSet);

            dataTypeMap.ClassifyNodes();
            dataTypeMap.ConstructRelations();
            dataTypeMap.CompleteDictionaries();
            dataTypeMap.CompleteNamespaces();
            dataTypeMap.DefineNamespaces();
            dataTypeMap.DefineSystems();

            return dataTypeMap;
        }

        /// <summary>
        /// Returns a live view of the table's values, not a copy; the same holds for the two Get
        /// methods below.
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

        // Classify the nodes according to their type.
        private void ClassifyNodes()
        {
            // The checks run in a fixed order and the first match wins, so a node enters at most
            // one table. DataTypeSlim.Of and DataTypeEncodingSlim.Of never return null, so every
            // UADataType lands in dataTypes and every matching UAObject lands in
            // dataTypeEncodings. A variable typed as a dictionary is taken before the description
            // check runs.
            foreach (UANode node in this.nodeSet.GetNodeItems())
            {
                if (this.TryGetDataType(node, out DataTypeSlim dataType))
                {
                    // Dictionary.Add throws when two nodes share a NodeId string, so a duplicated
                    // node id aborts Load.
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

                // This check runs last, so a String-valued property variable counts as a namespace
                // URI only when it was not already taken as a dictionary or description.
                if (this.TryGetDataTypeDictionaryNamespace(node, out string dataTypeDictionaryNamespace))
                {
                    this.dataTypeDictionaryNamespaces.Add(node.NodeId, dataTypeDictionaryNamespace);
                    continue;
                }
            }
        }

        // Complete the content of the dictionaries.
        private void CompleteDictionaries()
        {
            // Find data types without encodings.
            DataTypeSlim[] dataTypesWithoutFields = this.dataTypes.Values.Where(dataType => dataType.Encodings.Count == 0).ToArray();

            // Complete dictionaries only for opaque types.
            if (dataTypesWithoutFields.Length > 0)
            {
                // The candidates are only the types that have no linked encoding after
                // ConstructRelations. Each dictionary whose parsed content holds a TypeDescription
                // array is scanned for OpaqueType entries.
                foreach (DataTypeDictionarySlim dictionary in this.dataTypeDictionaries.Values)
                {
                    // Data is never null when it comes from DataTypeDictionarySlim.Of, but an
                    // empty TypeDictionary fails this pattern unless its Items is a
                    // TypeDescription array.
                    if (dictionary.Data?.Items is TypeDescription[] types)
                    {
                        // Associate the data types with any data type descriptions.
                        foreach (OpaqueType dataTypeDescription in types.OfType<OpaqueType>())
                        {
                            for (int k = 0; k < dataTypesWithoutFields.Length; k++)
                            {
                                DataTypeSlim dataType = dataTypesWithoutFields[k];

                                // Names compare by ordinal, case-sensitive equality. A type that
                                // matches in two dictionaries is added to both. The flag set here
                                // makes DefineNamespaces skip the type.
                                if (dataType.TypeName == dataTypeDescription.Name)
                                {
                                    dictionary.Opaques.Add(dataType);
                                    dataType.HasTypeDictionary = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Complete the content of the directionaries by setting the namespace that it belongs to.
        private void CompleteNamespaces()
        {
            // NamespaceUriId is the dictionary's HasProperty target. When it names no recorded
            // property variable, NamespaceUri stays null.
            foreach (DataTypeDictionarySlim dictionary in this.dataTypeDictionaries.Values)
            {
                // The null check is needed because Dictionary.TryGetValue throws on a null key.
                if (dictionary.NamespaceUriId != null && this.dataTypeDictionaryNamespaces.TryGetValue(dictionary.NamespaceUriId, out string namespaceUri))
                {
                    dictionary.NamespaceUri = namespaceUri;
                }
            }
        }

        // Construct the relations between the different types.
        private void ConstructRelations()
        {
            //   DataTypeEncoding
            //    |
            //    +-> DataType
            //    |
            //    +-> DataTypeDescription
            //    |
            //    +-> DataTypeDictionary
            foreach (DataTypeEncodingSlim encoding in this.dataTypeEncodings.Values)
            {
                // TypeId comes from the encoding's HasEncoding reference. The null checks avoid
                // TryGetValue throwing on a null key, and an id that is not found simply leaves
                // that link unset.
                if (encoding.TypeId != null && this.dataTypes.TryGetValue(encoding.TypeId, out DataTypeSlim type))
                {
                    encoding.Type = type;
                    type.Encodings.Add(encoding);
                }

                // A dictionary is reached only through a description that some encoding points to.
                // Descriptions with no encoding never join a dictionary's Descriptions list.
                if (encoding.DescriptionId != null && this.dataTypeDescriptions.TryGetValue(encoding.DescriptionId, out DataTypeDescriptionSlim description))
                {
                    encoding.Description = description;
                    description.Encoding = encoding;

                    if (description.DictionaryId != null && this.dataTypeDictionaries.TryGetValue(description.DictionaryId, out DataTypeDictionarySlim dictionary))
                    {
                        description.Dictionary = dictionary;
                        dictionary.Descriptions.Add(description);
                    }
                }
            }
        }

        // Define the namespaces for each type.
        private void DefineNamespaces()
        {
            // The local variable refers to the same dictionary object as the field, so the adds
            // below fill the field.
            Dictionary<uint, DataTypeNamespaceSlim> dataTypeNamespaces = this.dataTypeNamespaces;

            foreach (DataTypeSlim dataType in this.dataTypes.Values)
            {
                bool hasTypeDefinition = dataType.TypeDefinition != null;
                bool hasTypeDictionary = dataType.HasTypeDictionary;

                // A structure with a definition whose typed encodings all have linked descriptions
                // is skipped. The same structure with no encodings at all has HasTypeDictionary
                // false and is kept, unless CompleteDictionaries marked it.
                if (!hasTypeDefinition || hasTypeDictionary)
                {
                    // Ignore data types without definitions and data types described by a dictionary.
                    continue;
                }

                // This index comes from the NodeId parsed in DataTypeSlim.Of, not from the browse
                // name.
                uint namespaceIndex = dataType.NamespaceIndex;

                // Find or create the namespace slim.
                if (dataTypeNamespaces.TryGetValue(namespaceIndex, out DataTypeNamespaceSlim dataTypeNamespace))
                {
                    dataTypeNamespace.Types.Add(dataType);
                }
                else
                {
                    // The first type in a namespace creates the entry and goes into the
                    // constructor as its first member, so it is not added twice. For example,
                    // types in ns=2, ns=2 and ns=3 give two entries, holding two types and one
                    // type.
                    string namespaceUri = this.nodeSet.GetNamespaceUri(namespaceIndex);
                    dataTypeNamespaces.Add(namespaceIndex, new DataTypeNamespaceSlim(namespaceUri, namespaceIndex, dataType));
                }
            }
        }

        private void DefineSystems()
        {
            // Collects the distinct, non-empty SystemId strings of all dictionaries. Distinct
            // keeps the later Add from failing on a repeated key.
            IEnumerable<string> dataTypeDictionarySystemIds = this.dataTypeDictionaries.Values
                .Select(dictionary => new { Dictionary = dictionary, SystemId = dictionary.SystemId })
                .Where(ar => !String.IsNullOrEmpty(ar.SystemId))
                .Select(ar => ar.SystemId)
                .Distinct()
                .ToArray();

            // Enumerate available type systems.
            foreach (string systemId in dataTypeDictionarySystemIds)
            {
                // Returns null for ids that do not parse or that name neither the binary nor the
                // XML type system object, and such ids are dropped.
                DataTypeSystemSlim dataTypeSystem = DataTypeSystemSlim.Of(systemId);

                if (dataTypeSystem != null)
                {
                    this.dataTypeSystems.Add(systemId, dataTypeSystem);
                }
            }

            // Create default type systems if none are available.
            if (this.dataTypeSystems.Count == 0)
            {
                // When no dictionary names a known system, both the binary and the XML systems are
                // added. They are keyed by their NodeId text rather than by a dictionary's
                // SystemId string.
                DataTypeSystemSlim systemOpcBinary = new DataTypeSystemSlim(OpcEncodingType.Binary);
                this.dataTypeSystems.Add(systemOpcBinary.NodeId.ToString(), systemOpcBinary);

                DataTypeSystemSlim systemXml = new DataTypeSystemSlim(OpcEncodingType.Xml);
                this.dataTypeSystems.Add(systemXml.NodeId.ToString(), systemXml);
            }
        }


        // Returns the slim data type for the specified node.
        private bool TryGetDataType(UANode node, out DataTypeSlim dataType)
        {
            // Any UADataType is accepted, because DataTypeSlim.Of always returns an instance.
            dataType = null;

            if (node is UADataType dataTypeNode)
            {
                dataType = DataTypeSlim.Of(this, dataTypeNode);
            }

            return dataType != null;
        }

        // Returns the slim data type description for the specified node.
        private bool TryGetDataTypeDescription(UANode node, out DataTypeDescriptionSlim dataTypeDescription)
        {
            dataTypeDescription = null;

            // Only variables that carry the description type-definition reference qualify; any
            // other node yields false.
            if (node is UAVariable variable && OpcNodeSet.HasReferences(node, this.HasTypeDefinitionDataTypeDescription))
            {
                dataTypeDescription = DataTypeDescriptionSlim.Of(this, variable);
            }

            return dataTypeDescription != null;
        }

        // Returns the slim data type dictionary for the specified node.
        private bool TryGetDataTypeDictionary(UANode node, out DataTypeDictionarySlim dataTypeDictionary)
        {
            dataTypeDictionary = null;

            if (node is UAVariable variable && OpcNodeSet.HasReferences(node, this.HasTypeDefinitionDataTypeDictionary))
            {
                dataTypeDictionary = DataTypeDictionarySlim.Of(this, variable);
            }

            return dataTypeDictionary != null;
        }

        // Returns the slim data type dictionary namespace for the specified node.
        private bool TryGetDataTypeDictionaryNamespace(UANode node, out string dataTypeDictionaryNamespace)
        {
            /***
             *  Example:
             *  
             *      <UAVariable DataType="String" NodeId="i=111" BrowseName="0:NamespaceUri" ParentNodeId="i=108">
             *        <DisplayName>NamespaceUri</DisplayName>
             *        <References>
             *          <Reference IsForward="false" ReferenceType="HasProperty">i=108</Reference>
             *          <Reference ReferenceType="HasTypeDefinition">i=68</Reference>
             *        </References>
             *        <Value>
             *          <uax:String>http://opcfoundation.org/UA/2008/02/Types.xsd</uax:String>
             *        </Value>
             *      </UAVariable>
            */

            dataTypeDictionaryNamespace = null;

            if (node is UAVariable variable)
            {
                XmlElement variableValue = variable.Value;

                // nameof(String) evaluates to "String", so the value must be a String element as
                // in the example above, and the node must be typed as a property. InnerText is
                // never null, so an empty value still matches and records an empty URI.
                if (variableValue != null && variableValue.LocalName == nameof(String) && OpcNodeSet.HasReferences(node, this.HasTypeDefinitionProperty))
                {
                    dataTypeDictionaryNamespace = variableValue.InnerText;
                }
            }

            return dataTypeDictionaryNamespace != null;
        }

        // Returns the slim data type encoding for the specified node.
        private bool TryGetDataTypeEncoding(UANode node, out DataTypeEncodingSlim dataTypeEncoding)
        {
            dataTypeEncoding = null;

            // Only objects typed as DataTypeEncodingType qualify, and for those Of always returns
            // an instance.
            if (node is UAObject obj && OpcNodeSet.HasReferences(node, this.HasTypeDefinitionDataTypeEncoding))
            {
                dataTypeEncoding = DataTypeEncodingSlim.Of(this, obj);
            }

            return dataTypeEncoding != null;
        }


        // A slim data type description.
        public class DataTypeDescriptionSlim
        {
            /// <summary>
            /// The ids come from references. Dictionary and Encoding start null, and
            /// ConstructRelations sets them.
            /// </summary>
            public DataTypeDescriptionSlim(string dictionaryId, string id, string typeName, string encodingId)
            {
                this.DictionaryId = dictionaryId;
                this.Id = id;
                this.TypeName = typeName;
                this.EncodingId = encodingId;
            }


            public DataTypeDictionarySlim Dictionary { get; set; }

            public string DictionaryId { get; }

            public DataTypeEncodingSlim Encoding { get; set; }

            public string EncodingId { get; }

            public string Id { get; }

            public string TypeName { get; }


            public static DataTypeDescriptionSlim Of(OpcDataTypeMap map, UAVariable node)
            {
                // Takes the first HasComponent target, read with the flag false, as the dictionary
                // and the first HasDescription target as the encoding. When there is none, the id
                // is null and ConstructRelations skips that link.
                string[] dictionaryIds = OpcNodeSet.GetReferenceTargets(node, map.HasComponentAlias, false);
                string[] encodingIds = OpcNodeSet.GetReferenceTargets(node, map.HasDescriptionAlias, false);

                string typeName = GetTypeName(node);
                return new DataTypeDescriptionSlim(dictionaryIds.FirstOrDefault(), node.NodeId, typeName, encodingIds.FirstOrDefault());
            }

            private static string GetTypeName(UAVariable node)
            {
                // QualifiedName.Parse splits off a namespace-index prefix, so "2:MyType" yields
                // "MyType".
                string typeName = QualifiedName.Parse(node.BrowseName).Name;

                XmlElement variableValue = node.Value;
                // When the value is a String element, its text replaces the browse name, even when
                // the text is empty.
                if (variableValue != null && variableValue.LocalName == nameof(String))
                {
                    // Always use the name of the value to support namespaces.
                    typeName = variableValue.InnerText;

                    // The type name for namespace types ends with its index, which is unnecessary for the symbolic name; remove it.
                    // Example: <String>http://opcfoundation.org/UA/DI/Namespace1/</String>
                    if (!String.IsNullOrEmpty(typeName))
                    {
                        const string uriPrefix = "http://";
                        const string uriSuffix = "/";
                        if (typeName.StartsWith(uriPrefix, StringComparison.OrdinalIgnoreCase))
                        {
                            typeName = typeName.Substring(uriPrefix.Length, typeName.Length - (uriPrefix.Length + uriSuffix.Length));
                        }
                    }
                }

                return typeName;
            }
        }

        // A slim data type dictionary.
        public class DataTypeDictionarySlim
        {
            /// <summary>
            /// Descriptions is sized from descriptionIds but starts empty, and ConstructRelations
            /// fills it. Opaques is filled only by CompleteDictionaries.
            /// </summary>
            public DataTypeDictionarySlim(
                string systemId,
                string id,
                OpcName name,
                string namespaceUriId,
                TypeDictionary data,
                params string[] descriptionIds)
            {
                this.SystemId = systemId;
                this.Id = id;
                this.Name = name;
                this.NamespaceUriId = namespaceUriId;
                this.Data = data;
                this.DescriptionIds = descriptionIds;

                this.Descriptions = new List<DataTypeDescriptionSlim>(descriptionIds.Length);
                this.Opaques = new List<DataTypeSlim>();
            }


            public TypeDictionary Data { get; }

            public List<DataTypeDescriptionSlim> Descriptions { get; }

            public string[] DescriptionIds { get; }

            public string Id { get; }

            public OpcName Name { get; }

            /// <summary>
            /// Set only by CompleteNamespaces. It stays null before then, or when the property id
            /// is not found.
            /// </summary>
            public string NamespaceUri { get; set; }

            public string NamespaceUriId { get; }

            public List<DataTypeSlim> Opaques { get; }

            public string SystemId { get; }


            public static DataTypeDictionarySlim Of(OpcDataTypeMap map, UAVariable node)
            {
                // The first HasComponent target read with the flag false becomes SystemId, and all
                // HasComponent targets read with the flag true become DescriptionIds. The first
                // HasProperty target becomes NamespaceUriId.
                string[] systemIds = OpcNodeSet.GetReferenceTargets(node, map.HasComponentAlias, false);
                string[] dictionaryIds = OpcNodeSet.GetReferenceTargets(node, map.HasComponentAlias, true);
                string[] namespaceUriIds = OpcNodeSet.GetReferenceTargets(node, map.HasPropertyAlias, true);

                // Data is never null after this line, because a missing or unreadable value falls
                // back to an empty TypeDictionary.
                TypeDictionary data = GetData(node) ?? new TypeDictionary();

                return new DataTypeDictionarySlim(
                    systemIds.FirstOrDefault(), node.NodeId, (OpcName)node.BrowseName, namespaceUriIds.FirstOrDefault(), data, dictionaryIds);
            }

            private static TypeDictionary GetData(UAVariable node)
            {
                TypeDictionary data = null;

                XmlElement variableValue = node.Value;
                // The value must be a ByteString element whose text is base-64. The text is
                // decoded and handed to OpcUaDataTypeDictionary.Deserialize.
                if (variableValue != null && variableValue.LocalName == "ByteString")
                {
                    string json = variableValue.InnerText;

                    if (!String.IsNullOrEmpty(json))
                    {
                        // Invalid base-64 text throws a FormatException here, outside the try, and
                        // the exception escapes Load. Only deserialization failures below are
                        // swallowed, and they leave data null.
                        byte[] buffer = Convert.FromBase64String(json);

                        if (buffer != null)
                        {
                            using (MemoryStream stream = new MemoryStream(buffer))
                            {
                                try
                                {
                                    data = OpcUaDataTypeDictionary.Deserialize(stream);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }

                return data;
            }
        }

        // A slim data type encoding.
        public class DataTypeEncodingSlim
        {
            /// <summary>
            /// EncodingType is nullable because the name lookup may fail. HasTypeDictionary ignores
            /// encodings whose type is null.
            /// </summary>
            public DataTypeEncodingSlim(string id, string typeId, string descriptionId, OpcEncodingType? encodingType)
            {
                this.Id = id;
                this.TypeId = typeId;
                this.DescriptionId = descriptionId;
                this.EncodingType = encodingType;
            }


            public DataTypeDescriptionSlim Description { get; set; }

            public string DescriptionId { get; }

            public OpcEncodingType? EncodingType { get; }

            public string Id { get; }

            public DataTypeSlim Type { get; set; }

            public string TypeId { get; }


            public static DataTypeEncodingSlim Of(OpcDataTypeMap map, UAObject node)
            {
                // The first HasEncoding target read with the flag false is the data type, and the
                // first HasDescription target read with the flag true is the description.
                // DataTypeSlim.Of reads HasEncoding with the flag true from the data type's side.
                string[] typeIds = OpcNodeSet.GetReferenceTargets(node, map.HasEncodingAlias, false);
                string[] descriptionIds = OpcNodeSet.GetReferenceTargets(node, map.HasDescriptionAlias, true);

                return new DataTypeEncodingSlim(node.NodeId, typeIds.FirstOrDefault(), descriptionIds.FirstOrDefault(), GetEncodingType(node));
            }

            private static OpcEncodingType? GetEncodingType(UAObject node)
            {
                // The name comes from SymbolicName, else from the browse name's name part, else
                // from the first display name text. For example, an empty SymbolicName and a
                // BrowseName of "0:Default Binary" give "Default Binary". The name can be null
                // when all three are empty.
                string encodingTypeName = node.SymbolicName;

                if (String.IsNullOrEmpty(encodingTypeName))
                {
                    encodingTypeName = QualifiedName.Parse(node.BrowseName).Name;

                    if (String.IsNullOrEmpty(encodingTypeName))
                    {
                        Opc.Ua.Export.LocalizedText displayName = node.DisplayName?.FirstOrDefault();
                        encodingTypeName = displayName?.Value;
                    }
                }

                // The name, possibly null, goes to OpcEncoding.GetType, and its nullable result
                // becomes EncodingType.
                return OpcEncoding.GetType(encodingTypeName);
            }
        }

        // A slim data type namespace.
        public class DataTypeNamespaceSlim
        {
            /// <summary>
            /// The index is cast to int for OpcNamespace.Create. The params types are copied into a
            /// new list, which DefineNamespaces then appends to.
            /// </summary>
            public DataTypeNamespaceSlim(string uri, uint index, params DataTypeSlim[] types)
            {
                this.Namespace = OpcNamespace.Create(uri, (int)index);
                this.Types = new List<DataTypeSlim>(types);
            }


            public OpcNamespace Namespace { get; }

            public List<DataTypeSlim> Types { get; }
        }

        // A slim data type.
        public class DataTypeSlim
        {
            /// <summary>
            /// Null means not yet computed. Once it is set, either by the getter or through the
            /// setter, the value is kept.
            /// </summary>
            private bool? hasTypeDictionary;


            public DataTypeSlim(
                string baseTypeId,
                string typeId,
                OpcName name,
                uint namespaceIndex,
                string typeName,
                UADataTypeDefinition typeDefinition,
                params string[] encodingIds)
            {
                this.BaseTypeId = baseTypeId;
                this.TypeId = typeId;
                this.Name = name;
                this.NamespaceIndex = namespaceIndex;
                this.TypeName = typeName;
                this.TypeDefinition = typeDefinition;
                this.EncodingIds = encodingIds;

                this.Encodings = new List<DataTypeEncodingSlim>(encodingIds.Length);
            }


            public string BaseTypeId { get; }

            public List<DataTypeEncodingSlim> Encodings { get; }

            public string[] EncodingIds { get; }

            public bool HasTypeDictionary
            {
                get
                {
                    // Neither early return below caches its result, so a type read before
                    // ConstructRelations links its encodings is recomputed later.
                    if (this.hasTypeDictionary == null)
                    {
                        List<DataTypeEncodingSlim> encodings = this.Encodings;
                        string[] encodingIds = this.EncodingIds;

                        // Primitive types or types without a dictionary do not define any encodings.
                        if (encodings.Count == 0 && encodingIds.Length == 0)
                        {
                            return false;
                        }

                        // Types whose encodings could not be resolved are not defined in a dictionary.
                        if (encodings.Count == 0 && encodingIds.Length != 0)
                        {
                            return false;
                        }

                        // Encodings with a null EncodingType are ignored, and every remaining one
                        // must have a linked description. For example, Binary and XML encodings
                        // where only Binary has a description give false. When every encoding has
                        // a null type, All on the empty sequence yields true.
                        this.hasTypeDictionary = encodings
                            .Where(encoding => encoding.EncodingType != null)
                            .All(encoding => encoding.Description != null);
                    }

                    return this.hasTypeDictionary.GetValueOrDefault();
                }
                // CompleteDictionaries uses the setter to mark opaque types found in a dictionary,
                // and this overrides any computed value.
                set => this.hasTypeDictionary = value;
            }

            public OpcName Name { get; }

            public uint NamespaceIndex { get; }

            public UADataTypeDefinition TypeDefinition { get; }

            public string TypeId { get; }

            public string TypeName { get; }


            public static DataTypeSlim Of(OpcDataTypeMap map, UADataType node)
            {
                // For example, NodeId "ns=2;i=3001" gives namespace index 2, which is widened from
                // ushort to uint for the constructor.
                QualifiedName qname = QualifiedName.Parse(node.BrowseName);

                NodeId nid = NodeId.Parse(node.NodeId);
                ushort namespaceIndex = nid.NamespaceIndex;

                string typeName = qname.Name;
                // The definition's SymbolicName wins over the browse name. When that is blank, the
                // definition's own Name.Name is used.
                UADataTypeDefinition definition = GetDefinition(map, node);
                if (definition != null)
                {
                    typeName = definition.SymbolicName;

                    if (String.IsNullOrWhiteSpace(typeName))
                    {
                        typeName = definition.Name.Name;
                    }
                }

                // The first HasSubtype target read with the flag false becomes the base type. All
                // HasEncoding targets read with the flag true become EncodingIds, which
                // HasTypeDictionary checks alongside the linked Encodings.
                string[] baseTypeIds = OpcNodeSet.GetReferenceTargets(node, map.HasSubtypeAlias, false);
                string[] encodingIds = OpcNodeSet.GetReferenceTargets(node, map.HasEncodingAlias, true);

                return new DataTypeSlim(baseTypeIds.FirstOrDefault(), node.NodeId, (OpcName)qname, namespaceIndex, typeName, definition, encodingIds);
            }

            private static UADataTypeDefinition GetDefinition(OpcDataTypeMap map, UADataType node)
            {
                // Reads the node set through the map's private field, which the nested class can
                // access.
                return map.nodeSet.GetDefinition(node);
            }
        }

        // A slim data type system.
        public class DataTypeSystemSlim
        {
            public DataTypeSystemSlim(OpcEncodingType encodingType)
            {
                this.EncodingType = encodingType;

                // Only Binary and Xml are handled. Any other encoding type leaves Name, NodeId and
                // FallbackTypeSystem at their default values.
                switch (encodingType)
                {
                    case OpcEncodingType.Binary:
                    {
                        this.Name = OpcBrowseNames.OPCBinarySchema_TypeSystem;
                        this.NodeId = (OpcNodeId)ObjectIds.OPCBinarySchema_TypeSystem;
                        this.FallbackTypeSystem = OpcDataTypeSystem.Binary;
                        break;
                    }
                    case OpcEncodingType.Xml:
                    {
                        this.Name = OpcBrowseNames.XmlSchema_TypeSystem;
                        this.NodeId = (OpcNodeId)ObjectIds.XmlSchema_TypeSystem;
                        this.FallbackTypeSystem = OpcDataTypeSystem.Xml;
                        break;
                    }
                }
            }


            public OpcEncodingType EncodingType { get; }

            public OpcDataTypeSystem FallbackTypeSystem { get; }

            public OpcName Name { get; }

            public OpcNodeId NodeId { get; }


            /// <summary>
            /// Parses the id and compares it with the binary and XML type system object ids.
            /// Unparsable ids and any other ids yield null, which DefineSystems drops.
            /// </summary>
            public static DataTypeSystemSlim Of(string id)
            {
                var nodeId = default(OpcNodeId);
                // TryParse overwrites the default value through its out parameter, and the result
                // is compared only when parsing succeeds.
                if(OpcNodeId.TryParse(id, out nodeId))
                {
                    if (nodeId == (OpcNodeId)ObjectIds.OPCBinarySchema_TypeSystem)
                    {
                        return new DataTypeSystemSlim(OpcEncodingType.Binary);
                    }
                    else if (nodeId == (OpcNodeId)ObjectIds.XmlSchema_TypeSystem)
                    {
                        return new DataTypeSystemSlim(OpcEncodingType.Xml);
                    }
                }

                return null;
            }
        }
    }
}

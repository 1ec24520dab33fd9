/*
 * Builds an in-memory model of the data type metadata in an OpcNodeSet: data types, their encoding
 * objects, the description variables those encodings point to, the type dictionaries holding them,
 * and the type systems the dictionaries name. Create runs fixed passes over shared maps keyed by
 * node id. CollectNodes sorts each exported node into one category, LinkEncodings and
 * LinkOpaqueTypes wire the categories together, and AssignDescriptionTexts copies property text
 * onto dictionaries. GroupByNamespace then gathers data types that still lack full descriptions,
 * and CollectTypeSystems records the type systems in use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Export;
using Opc.DaldaNix;
using DataTypeDefinition = Opc.Ua.DataTypeDefinition;
using TypeDictionary = Opc.Ua.Schema.Binary.TypeDictionary;

/// <summary>
/// Instances come only from Create, because the constructor is private; the Get accessors expose
/// the maps the passes filled.
/// </summary>
internal sealed class NodeSetModelBuilder
{
    /// <summary>
    /// Model of one variable matched by DescriptionFilter; the ids read from references are fixed
    /// at construction, while the dictionary and encoding links start null and are set only by
    /// LinkEncodings.
    /// </summary>
    public sealed class DescriptionVariable
    {
        private TypeDictionaryNode dictionary;

        private readonly string dictionaryNodeId;

        private EncodingObject encodingObject;

        private readonly string description;

        private readonly string nodeId;

        private readonly string name;

        public DescriptionVariable(string dictionaryNodeId, string nodeId, string name, string description)
        {
            this.dictionaryNodeId = dictionaryNodeId;
            this.nodeId = nodeId;
            this.name = name;
            this.description = description;
        }

        public TypeDictionaryNode GetDictionary()
        {
            return dictionary;
        }

        public void SetDictionary(TypeDictionaryNode dictionary)
        {
            this.dictionary = dictionary;
        }

        public string GetDictionaryNodeId()
        {
            return dictionaryNodeId;
        }

        public EncodingObject GetEncodingObject()
        {
            return encodingObject;
        }

        public void SetEncodingObject(EncodingObject encodingObject)
        {
            this.encodingObject = encodingObject;
        }

        public string GetDescription()
        {
            return description;
        }

        public string GetNodeId()
        {
            return nodeId;
        }

        public string GetName()
        {
            return name;
        }

        public static DescriptionVariable Create(NodeSetModelBuilder builder, UAVariable variable)
        {
            // The dictionary id comes from HasComponent and the description id from
            // HasDescription, both read with the flag false; FirstElementOrDefault reduces each
            // array to a single id.
            string[] dictionaryNodeIds = OpcNodeSet.GetReferenceValues(variable, builder.HasComponentNodeId(), false);
            string[] descriptionNodeIds = OpcNodeSet.GetReferenceValues(variable, builder.HasDescriptionNodeId(), false);
            return new DescriptionVariable(ArrayHelpers.FirstElementOrDefault(dictionaryNodeIds), variable.NodeId, ReadName(variable), ArrayHelpers.FirstElementOrDefault(descriptionNodeIds));
        }

        private static string ReadName(UAVariable variable)
        {
            // The name part of the browse name is the result unless the value element's local name
            // matches the name looked up from ResourceStringCache.
            string text = QualifiedName.Parse(variable.BrowseName).Name;
            XmlElement value = variable.Value;
            if (value != null && value.LocalName == ResourceStringCache.Lookup(415235200))
            {
                // An empty inner text still replaces the browse name, so the method then returns
                // that empty text.
                text = value.InnerText;
                if (!string.IsNullOrEmpty(text))
                {
                    string openTag = "<Namespace>";
                    string closeTag = "</Namespace>";
                    if (text.StartsWith(openTag, StringComparison.OrdinalIgnoreCase))
                    {
                        // Cuts the open tag off the front and a closing-tag length off the end
                        // without checking what the end holds; for "<Namespace>Abc</Namespace>"
                        // (26 chars) this is Substring(11, 26 - 23) = "Abc".
                        text = text.Substring(openTag.Length, text.Length - (openTag.Length + closeTag.Length));
                    }
                }
            }

            return text;
        }
    }

    /// <summary>
    /// Model of one variable matched by DictionaryFilter, together with its decoded type
    /// dictionary; LinkEncodings fills the variables list, LinkOpaqueTypes fills the data type list
    /// and AssignDescriptionTexts sets the description text.
    /// </summary>
    public sealed class TypeDictionaryNode
    {
        private readonly TypeDictionary typeDictionary;

        private readonly List<DescriptionVariable> variables;

        private readonly string[] componentNodeIds;

        private readonly string nodeId;

        private readonly OpcName browseName;

        private string descriptionText;

        private readonly string descriptionNodeId;

        private readonly List<DataTypeNode> dataTypes;

        private readonly string typeSystemNodeId;

        public TypeDictionaryNode(string typeSystemNodeId, string nodeId, OpcName browseName, string descriptionNodeId, TypeDictionary typeDictionary, params string[] componentNodeIds)
        {
            this.typeSystemNodeId = typeSystemNodeId;
            this.nodeId = nodeId;
            this.browseName = browseName;
            this.descriptionNodeId = descriptionNodeId;
            this.typeDictionary = typeDictionary;
            this.componentNodeIds = componentNodeIds;
            variables = new List<DescriptionVariable>(componentNodeIds.Length);
            dataTypes = new List<DataTypeNode>();
        }

        public TypeDictionary GetTypeDictionary()
        {
            return typeDictionary;
        }

        public List<DescriptionVariable> GetVariables()
        {
            return variables;
        }

        public string[] GetComponentNodeIds()
        {
            return componentNodeIds;
        }

        public string GetNodeId()
        {
            return nodeId;
        }

        public OpcName GetBrowseName()
        {
            return browseName;
        }

        public string GetDescriptionText()
        {
            return descriptionText;
        }

        public void SetDescriptionText(string descriptionText)
        {
            this.descriptionText = descriptionText;
        }

        public string GetDescriptionNodeId()
        {
            return descriptionNodeId;
        }

        public List<DataTypeNode> GetDataTypes()
        {
            return dataTypes;
        }

        public string GetTypeSystemNodeId()
        {
            return typeSystemNodeId;
        }

        public static TypeDictionaryNode Create(NodeSetModelBuilder builder, UAVariable variable)
        {
            string[] typeSystemNodeIds = OpcNodeSet.GetReferenceValues(variable, builder.HasComponentNodeId(), false);
            // The type system id and the component ids both come from HasComponent and differ only
            // in the flag; the description id comes from HasProperty.
            string[] componentNodeIds = OpcNodeSet.GetReferenceValues(variable, builder.HasComponentNodeId(), true);
            string[] descriptionNodeIds = OpcNodeSet.GetReferenceValues(variable, builder.HasPropertyNodeId(), true);
            TypeDictionary typeDictionary = ReadTypeDictionary(variable);
            // A missing value, a value that is not a ByteString or a failed deserialization gives
            // null, so an empty TypeDictionary is used and later passes never see a null
            // dictionary from here.
            if (typeDictionary == null)
            {
                typeDictionary = new TypeDictionary();
            }

            return new TypeDictionaryNode(ArrayHelpers.FirstElementOrDefault(typeSystemNodeIds), variable.NodeId, (OpcName)variable.BrowseName, ArrayHelpers.FirstElementOrDefault(descriptionNodeIds), typeDictionary, componentNodeIds);
        }

        private static TypeDictionary ReadTypeDictionary(UAVariable variable)
        {
            TypeDictionary result = null;
            XmlElement value = variable.Value;
            // Only a ByteString value is decoded: its inner text is read as base64, and the bytes
            // are parsed by OpcUaDataTypeDictionary.Deserialize.
            if (value != null && value.LocalName == "ByteString")
            {
                string innerText = value.InnerText;
                if (!string.IsNullOrEmpty(innerText))
                {
                    // Malformed base64 makes Convert.FromBase64String throw, and since this call
                    // is outside the try, that exception reaches the caller of Create.
                    byte[] array = Convert.FromBase64String(innerText);
                    if (array != null)
                    {
                        MemoryStream memoryStream = new MemoryStream(array);
                        try
                        {
                            // Any exception from deserialization is discarded and result stays
                            // null; the finally disposes the stream either way.
                            result = OpcUaDataTypeDictionary.Deserialize(memoryStream);
                        }
                        catch
                        {
                        }
                        finally
                        {
                            ((IDisposable)memoryStream)?.Dispose();
                        }
                    }
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Model of one object matched by EncodingFilter; its data type and description ids are read
    /// once, and LinkEncodings sets the matching links when those ids resolve.
    /// </summary>
    public sealed class EncodingObject
    {
        private DescriptionVariable description;

        private readonly string descriptionNodeId;

        private readonly OpcEncodingType? encodingType;

        private readonly string nodeId;

        private DataTypeNode dataType;

        private readonly string dataTypeNodeId;

        public EncodingObject(string nodeId, string dataTypeNodeId, string descriptionNodeId, OpcEncodingType? encodingType)
        {
            this.nodeId = nodeId;
            this.dataTypeNodeId = dataTypeNodeId;
            this.descriptionNodeId = descriptionNodeId;
            this.encodingType = encodingType;
        }

        public DescriptionVariable GetDescription()
        {
            return description;
        }

        public void SetDescription(DescriptionVariable description)
        {
            this.description = description;
        }

        public string GetDescriptionNodeId()
        {
            return descriptionNodeId;
        }

        public OpcEncodingType? GetEncodingType()
        {
            return encodingType;
        }

        public string GetNodeId()
        {
            return nodeId;
        }

        public DataTypeNode GetDataType()
        {
            return dataType;
        }

        public void SetDataType(DataTypeNode dataType)
        {
            this.dataType = dataType;
        }

        public string GetDataTypeNodeId()
        {
            return dataTypeNodeId;
        }

        public static EncodingObject Create(NodeSetModelBuilder builder, UAObject node)
        {
            // The data type id comes from HasEncoding with the flag false, and the description id
            // from HasDescription with the flag true.
            string[] dataTypeNodeIds = OpcNodeSet.GetReferenceValues(node, builder.HasEncodingNodeId(), false);
            string[] descriptionNodeIds = OpcNodeSet.GetReferenceValues(node, builder.HasDescriptionNodeId(), true);
            return new EncodingObject(node.NodeId, ArrayHelpers.FirstElementOrDefault(dataTypeNodeIds), ArrayHelpers.FirstElementOrDefault(descriptionNodeIds), ReadEncodingType(node));
        }

        private static OpcEncodingType? ReadEncodingType(UAObject node)
        {
            // Takes the first non-empty of SymbolicName, the browse name's name part and the first
            // display name's text; if OpcEncoding.GetType maps it to no value,
            // AreAllEncodingsResolved ignores this encoding.
            string typeName = node.SymbolicName;
            if (string.IsNullOrEmpty(typeName))
            {
                typeName = QualifiedName.Parse(node.BrowseName).Name;
                if (string.IsNullOrEmpty(typeName))
                {
                    typeName = ArrayHelpers.FirstElementOrDefault(node.DisplayName)?.Value;
                }
            }

            return OpcEncoding.GetType(typeName);
        }
    }

    /// <summary>
    /// Data types of one namespace index that GroupByNamespace found with a definition but without
    /// all encodings resolved.
    /// </summary>
    public sealed class NamespaceGroup
    {
        private readonly OpcNamespace @namespace;

        private readonly List<DataTypeNode> dataTypes;

        public NamespaceGroup(string uri, uint index, params DataTypeNode[] dataTypes)
        {
            // The index comes from a NodeId's ushort namespace index, so the cast to int cannot
            // overflow.
            @namespace = OpcNamespace.Create(uri, (int)index);
            // The params array is copied into a new list, and later Adds from GroupByNamespace go
            // into this list.
            this.dataTypes = new List<DataTypeNode>(dataTypes);
        }

        public OpcNamespace GetNamespace()
        {
            return @namespace;
        }

        public List<DataTypeNode> GetDataTypes()
        {
            return dataTypes;
        }
    }

    /// <summary>
    /// Model of one UADataType node; LinkEncodings adds each encoding whose data type id resolves
    /// to this node to the encodings list.
    /// </summary>
    public sealed class DataTypeNode
    {
        /// <summary>
        /// Null means not decided; once LinkOpaqueTypes sets it, AreAllEncodingsResolved returns it
        /// without computing anything.
        /// </summary>
        private bool? allEncodingsResolved;

        private readonly string supertypeNodeId;

        private readonly List<EncodingObject> encodings;

        private readonly string[] encodingNodeIds;

        private readonly OpcName browseName;

        private readonly uint namespaceIndex;

        private readonly DataTypeDefinition definition;

        private readonly string nodeId;

        private readonly string name;

        public DataTypeNode(string supertypeNodeId, string nodeId, OpcName browseName, uint namespaceIndex, string name, DataTypeDefinition definition, params string[] encodingNodeIds)
        {
            this.supertypeNodeId = supertypeNodeId;
            this.nodeId = nodeId;
            this.browseName = browseName;
            this.namespaceIndex = namespaceIndex;
            this.name = name;
            this.definition = definition;
            this.encodingNodeIds = encodingNodeIds;
            encodings = new List<EncodingObject>(encodingNodeIds.Length);
        }

        public string GetSupertypeNodeId()
        {
            return supertypeNodeId;
        }

        public List<EncodingObject> GetEncodings()
        {
            return encodings;
        }

        public string[] GetEncodingNodeIds()
        {
            return encodingNodeIds;
        }

        public bool AreAllEncodingsResolved()
        {
            if (!allEncodingsResolved.HasValue)
            {
                List<EncodingObject> linkedEncodings = GetEncodings();
                string[] encodingIds = GetEncodingNodeIds();
                // A type with neither linked encodings nor encoding ids counts as unresolved.
                if (linkedEncodings.Count == 0 && encodingIds.Length == 0)
                {
                    return false;
                }

                // Encodings with no recognised type are skipped, and each remaining one needs a
                // description; a Binary encoding with one and an Xml encoding without gives false.
                // If ids exist but none was linked, the filtered set is empty and All returns
                // true. The computed value is not stored, so every call recomputes it.
                return linkedEncodings.Where(encoding => encoding.GetEncodingType().HasValue).All(encoding => encoding.GetDescription() != null);
            }

            return allEncodingsResolved.GetValueOrDefault();
        }

        public void SetAllEncodingsResolved(bool value)
        {
            allEncodingsResolved = value;
        }

        public bool IsEnumeration()
        {
            return GetDefinition() is EnumDefinition;
        }

        public OpcName GetBrowseName()
        {
            return browseName;
        }

        public uint GetNamespaceIndex()
        {
            return namespaceIndex;
        }

        public DataTypeDefinition GetDefinition()
        {
            return definition;
        }

        public string GetNodeId()
        {
            return nodeId;
        }

        public string GetName()
        {
            return name;
        }

        public static DataTypeNode Create(NodeSetModelBuilder builder, UADataType node)
        {
            QualifiedName qualifiedName = QualifiedName.Parse(node.BrowseName);
            // The namespace index is taken from the parsed node id, not from the browse name's
            // qualifier.
            ushort namespaceIndex = NodeId.Parse(node.NodeId).NamespaceIndex;
            string text = qualifiedName.Name;
            // With an imported definition, the name is its SymbolicName or, if that is blank, its
            // Name's name part; only without a definition does the browse name remain.
            // LinkOpaqueTypes matches opaque types against this name.
            DataTypeDefinition dataTypeDefinition = ImportDefinition(builder, node);
            if (dataTypeDefinition != null)
            {
                text = dataTypeDefinition.SymbolicName;
                if (string.IsNullOrWhiteSpace(text))
                {
                    text = dataTypeDefinition.Name.Name;
                }
            }

            // The supertype id comes from HasSubtype with the flag false, and the encoding ids
            // from HasEncoding with the flag true.
            string[] supertypeNodeIds = OpcNodeSet.GetReferenceValues(node, builder.HasSubtypeNodeId(), false);
            string[] encodingNodeIds = OpcNodeSet.GetReferenceValues(node, builder.HasEncodingNodeId(), true);
            return new DataTypeNode(ArrayHelpers.FirstElementOrDefault(supertypeNodeIds), node.NodeId, (OpcName)qualifiedName, namespaceIndex, text, dataTypeDefinition, encodingNodeIds);
        }

        private static DataTypeDefinition ImportDefinition(NodeSetModelBuilder builder, UADataType node)
        {
            return builder.nodeSet.ImportDataTypeDefinition(node);
        }
    }

    /// <summary>
    /// Name, node id and OpcDataTypeSystem value for the Binary or XML type system, chosen by
    /// encoding type.
    /// </summary>
    public sealed class TypeSystemInfo
    {
        private readonly OpcEncodingType encodingType;

        private readonly OpcDataTypeSystem typeSystem;

        private readonly OpcName name;

        private readonly OpcNodeId nodeId;

        public TypeSystemInfo(OpcEncodingType encodingType)
        {
            this.encodingType = encodingType;
            // Only Binary and Xml set the fields; any other encoding type leaves name, nodeId and
            // typeSystem at their default values.
            if (encodingType != OpcEncodingType.Binary)
            {
                if (encodingType == OpcEncodingType.Xml)
                {
                    name = (OpcName)ResourceStringCache.Lookup(414779239);
                    nodeId = (OpcNodeId)ObjectIds.XmlSchema_TypeSystem;
                    typeSystem = OpcDataTypeSystem.Xml;
                }
            }
            else
            {
                name = (OpcName)ResourceStringCache.Lookup(414779254);
                nodeId = (OpcNodeId)ObjectIds.OPCBinarySchema_TypeSystem;
                typeSystem = OpcDataTypeSystem.Binary;
            }
        }

        public OpcEncodingType GetEncodingType()
        {
            return encodingType;
        }

        public OpcDataTypeSystem GetTypeSystem()
        {
            return typeSystem;
        }

        public OpcName GetName()
        {
            return name;
        }

        public OpcNodeId GetNodeId()
        {
            return nodeId;
        }

        /// <summary>
        /// Returns an instance only when the text parses as a node id equal to the OPC binary
        /// schema or the XML schema type system id; unparsable text and other ids give null.
        /// </summary>
        public static TypeSystemInfo Parse(string text)
        {
            if (OpcNodeId.TryParse(text, out var parsedNodeId))
            {
                if (parsedNodeId == (OpcNodeId)ObjectIds.OPCBinarySchema_TypeSystem)
                {
                    return new TypeSystemInfo(OpcEncodingType.Binary);
                }

                if (parsedNodeId == (OpcNodeId)ObjectIds.XmlSchema_TypeSystem)
                {
                    return new TypeSystemInfo(OpcEncodingType.Xml);
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Source node set; it also supplies the node id strings used by the filters and the namespace
    /// URIs used in grouping.
    /// </summary>
    private readonly OpcNodeSet nodeSet;

    /// <summary>
    /// The per-category maps are keyed by each node's NodeId string and filled by CollectNodes; Add
    /// throws on a repeated id within one map.
    /// </summary>
    private readonly Dictionary<string, DataTypeNode> dataTypes;

    private readonly Dictionary<string, EncodingObject> encodings;

    private readonly Dictionary<string, DescriptionVariable> descriptions;

    private readonly Dictionary<string, TypeDictionaryNode> dictionaries;

    /// <summary>
    /// Keyed by type system node id text and filled by CollectTypeSystems.
    /// </summary>
    private readonly Dictionary<string, TypeSystemInfo> typeSystems;

    /// <summary>
    /// Text values of property variables, looked up by AssignDescriptionTexts through each
    /// dictionary's description id.
    /// </summary>
    private readonly Dictionary<string, string> descriptionTexts;

    /// <summary>
    /// Keyed by namespace index and filled by GroupByNamespace.
    /// </summary>
    private readonly Dictionary<uint, NamespaceGroup> namespaces;

    private NodeSetModelBuilder(OpcNodeSet nodeSet)
    {
        this.nodeSet = nodeSet;
        dataTypes = new Dictionary<string, DataTypeNode>();
        encodings = new Dictionary<string, EncodingObject>();
        descriptions = new Dictionary<string, DescriptionVariable>();
        dictionaries = new Dictionary<string, TypeDictionaryNode>();
        typeSystems = new Dictionary<string, TypeSystemInfo>();
        descriptionTexts = new Dictionary<string, string>();
        namespaces = new Dictionary<uint, NamespaceGroup>();
    }

    /// <summary>
    /// The NodeId methods ask the node set for its string form of a standard id, and the Name
    /// methods return the NodeId's own ToString text; the filters below offer both forms.
    /// </summary>
    public string DataTypeEncodingTypeNodeId()
    {
        return nodeSet.GetNodeIdString(ObjectTypeIds.DataTypeEncodingType);
    }

    public string DataTypeEncodingTypeName()
    {
        return ObjectTypeIds.DataTypeEncodingType.ToString();
    }

    public string DataTypeDescriptionTypeNodeId()
    {
        return nodeSet.GetNodeIdString(VariableTypeIds.DataTypeDescriptionType);
    }

    public string DataTypeDescriptionTypeName()
    {
        return VariableTypeIds.DataTypeDescriptionType.ToString();
    }

    public string DataTypeDictionaryTypeNodeId()
    {
        return nodeSet.GetNodeIdString(VariableTypeIds.DataTypeDictionaryType);
    }

    public string DataTypeDictionaryTypeName()
    {
        return VariableTypeIds.DataTypeDictionaryType.ToString();
    }

    public string PropertyTypeNodeId()
    {
        return nodeSet.GetNodeIdString(VariableTypeIds.PropertyType);
    }

    public string PropertyTypeName()
    {
        return VariableTypeIds.PropertyType.ToString();
    }

    public string HasComponentNodeId()
    {
        return nodeSet.GetNodeIdString(ReferenceTypeIds.HasComponent);
    }

    public string HasDescriptionNodeId()
    {
        return nodeSet.GetNodeIdString(ReferenceTypeIds.HasDescription);
    }

    public string HasEncodingNodeId()
    {
        return nodeSet.GetNodeIdString(ReferenceTypeIds.HasEncoding);
    }

    public string HasPropertyNodeId()
    {
        return nodeSet.GetNodeIdString(ReferenceTypeIds.HasProperty);
    }

    public string HasSubtypeNodeId()
    {
        return nodeSet.GetNodeIdString(ReferenceTypeIds.HasSubtype);
    }

    public string HasTypeDefinitionNodeId()
    {
        return nodeSet.GetNodeIdString(ReferenceTypeIds.HasTypeDefinition);
    }

    /// <summary>
    /// Each filter pairs the HasTypeDefinition reference id and a flag of true with both forms of
    /// one type definition id, for HasMatchingReferences to test a node against; every access
    /// builds a new tuple and array.
    /// </summary>
    public (string, bool, string[]) EncodingFilter => (HasTypeDefinitionNodeId(), true, new string[2] { DataTypeEncodingTypeNodeId(), DataTypeEncodingTypeName() });

    public (string, bool, string[]) DescriptionFilter => (HasTypeDefinitionNodeId(), true, new string[2] { DataTypeDescriptionTypeNodeId(), DataTypeDescriptionTypeName() });

    public (string, bool, string[]) DictionaryFilter => (HasTypeDefinitionNodeId(), true, new string[2] { DataTypeDictionaryTypeNodeId(), DataTypeDictionaryTypeName() });

    public (string, bool, string[]) PropertyFilter => (HasTypeDefinitionNodeId(), true, new string[2] { PropertyTypeNodeId(), PropertyTypeName() });

    public static NodeSetModelBuilder Create(OpcNodeSet nodeSet)
    {
        // LinkOpaqueTypes looks only at types that LinkEncodings left without encodings, and
        // GroupByNamespace reads the resolution state that both of them set.
        NodeSetModelBuilder builder = new NodeSetModelBuilder(nodeSet);
        builder.CollectNodes();
        builder.LinkEncodings();
        builder.LinkOpaqueTypes();
        builder.AssignDescriptionTexts();
        builder.GroupByNamespace();
        builder.CollectTypeSystems();
        return builder;
    }

    public IEnumerable<TypeDictionaryNode> GetDictionaries()
    {
        return dictionaries.Values;
    }

    public IEnumerable<NamespaceGroup> GetNamespaces()
    {
        return namespaces.Values;
    }

    public IEnumerable<TypeSystemInfo> GetTypeSystems()
    {
        return typeSystems.Values;
    }

    private void CollectNodes()
    {
        foreach (UANode node in nodeSet.GetExportedNodes())
        {
            // Categories are tried in a fixed order and continue stops at the first match, so a
            // variable matching both the dictionary and the description filter is kept only as a
            // dictionary. Description text is checked only for variables in neither category.
            if (TryCreate(node, out DataTypeNode dataType))
            {
                dataTypes.Add(node.NodeId, dataType);
                continue;
            }

            if (TryCreate(node, out EncodingObject encoding))
            {
                encodings.Add(node.NodeId, encoding);
                continue;
            }

            if (TryCreate(node, out TypeDictionaryNode dictionary))
            {
                dictionaries.Add(node.NodeId, dictionary);
                continue;
            }

            if (TryCreate(node, out DescriptionVariable description))
            {
                descriptions.Add(node.NodeId, description);
                continue;
            }

            if (TryGetDescriptionText(node, out string descriptionText))
            {
                descriptionTexts.Add(node.NodeId, descriptionText);
            }
        }
    }

    private void LinkOpaqueTypes()
    {
        int index = 0;
        // Taken once, after LinkEncodings has run, so it holds the types that no collected
        // encoding object refers to.
        DataTypeNode[] typesWithoutEncodings = (from dataType in dataTypes.Values
                                where dataType.GetEncodings().Count == 0
                                select dataType).ToArray();
        if (typesWithoutEncodings.Length == 0)
        {
            return;
        }

        foreach (TypeDictionaryNode dictionary in dictionaries.Values)
        {
            Opc.Ua.Schema.Binary.TypeDescription[] items = dictionary.GetTypeDictionary()?.Items;
            if (items == null)
            {
                continue;
            }

            foreach (Opc.Ua.Schema.Binary.OpaqueType opaqueType in items.OfType<Opc.Ua.Schema.Binary.OpaqueType>())
            {
                for (index = 0; index < typesWithoutEncodings.Length; index++)
                {
                    DataTypeNode dataTypeNode = typesWithoutEncodings[index];
                    // Names are compared with ordinal string equality; a type named as an opaque
                    // type in several dictionaries is added to each, and marking it resolved keeps
                    // it out of GroupByNamespace.
                    if (dataTypeNode.GetName() == opaqueType.Name)
                    {
                        dictionary.GetDataTypes().Add(dataTypeNode);
                        dataTypeNode.SetAllEncodingsResolved(true);
                    }
                }
            }
        }
    }

    private void AssignDescriptionTexts()
    {
        foreach (TypeDictionaryNode dictionary in dictionaries.Values)
        {
            string descriptionNodeId = dictionary.GetDescriptionNodeId();
            // A dictionary whose description id is null, or names no collected property text,
            // keeps a null description text.
            if (descriptionNodeId != null && descriptionTexts.TryGetValue(descriptionNodeId, out var descriptionText))
            {
                dictionary.SetDescriptionText(descriptionText);
            }
        }
    }

    private void LinkEncodings()
    {
        foreach (EncodingObject encoding in encodings.Values)
        {
            string dataTypeNodeId = encoding.GetDataTypeNodeId();
            // The link goes both ways: the encoding gets its data type and the data type's list
            // gets the encoding; a null or unknown id leaves the encoding without a data type.
            if (dataTypeNodeId != null && dataTypes.TryGetValue(dataTypeNodeId, out var dataType))
            {
                encoding.SetDataType(dataType);
                dataType.GetEncodings().Add(encoding);
            }

            string descriptionNodeId = encoding.GetDescriptionNodeId();
            // The description link does not depend on the data type link, so an encoding can gain
            // a description even when its data type id did not resolve.
            if (descriptionNodeId != null && descriptions.TryGetValue(descriptionNodeId, out var description))
            {
                encoding.SetDescription(description);
                description.SetEncodingObject(encoding);
                // A description variable reaches its dictionary's variables list only through an
                // encoding that points to it; a description shared by two encodings is added once
                // per encoding, and its encoding link holds the later one.
                string dictionaryNodeId = description.GetDictionaryNodeId();
                if (dictionaryNodeId != null && dictionaries.TryGetValue(dictionaryNodeId, out var dictionary))
                {
                    description.SetDictionary(dictionary);
                    dictionary.GetVariables().Add(description);
                }
            }
        }
    }

    private void GroupByNamespace()
    {
        Dictionary<uint, NamespaceGroup> dictionary = namespaces;
        foreach (DataTypeNode dataType in dataTypes.Values)
        {
            bool hasDefinition = dataType.GetDefinition() != null;
            bool allEncodingsResolved = dataType.AreAllEncodingsResolved();
            // Only types with an imported definition that AreAllEncodingsResolved rejects are
            // grouped: a structure whose Binary encoding has no description lands in its
            // namespace's group, while a type marked by LinkOpaqueTypes does not.
            if (hasDefinition && !allEncodingsResolved)
            {
                uint namespaceIndex = dataType.GetNamespaceIndex();
                string namespaceUri = nodeSet.GetNamespaceUri(namespaceIndex);
                // The first type seen for an index creates the group with that namespace's URI,
                // and later types are appended to it.
                if (dictionary.TryGetValue(namespaceIndex, out var group))
                {
                    group.GetDataTypes().Add(dataType);
                }
                else
                {
                    dictionary.Add(namespaceIndex, new NamespaceGroup(namespaceUri, namespaceIndex, dataType));
                }
            }
        }
    }

    private void CollectTypeSystems()
    {
        // Collects the distinct non-empty type system ids named by dictionaries; ids that Parse
        // does not recognise are dropped.
        foreach (string typeSystemNodeId in (from dictionary in dictionaries.Values
                                 select new Pair<TypeDictionaryNode, string>(dictionary, dictionary.GetTypeSystemNodeId()) into pair
                                 where !string.IsNullOrEmpty(pair.Second())
                                 select pair.Second()).Distinct())
        {
            TypeSystemInfo typeSystem = TypeSystemInfo.Parse(typeSystemNodeId);
            if (typeSystem != null)
            {
                typeSystems.Add(typeSystemNodeId, typeSystem);
            }
        }

        // When no dictionary names a recognised type system, both Binary and XML are registered,
        // keyed by their node ids' ToString text.
        if (typeSystems.Count == 0)
        {
            TypeSystemInfo binaryTypeSystem = new TypeSystemInfo(OpcEncodingType.Binary);
            typeSystems.Add(binaryTypeSystem.GetNodeId().ToString(), binaryTypeSystem);
            TypeSystemInfo xmlTypeSystem = new TypeSystemInfo(OpcEncodingType.Xml);
            typeSystems.Add(xmlTypeSystem.GetNodeId().ToString(), xmlTypeSystem);
        }
    }

    private bool TryCreate(UANode node, out DataTypeNode result)
    {
        result = null;
        // Every UADataType is accepted, because DataTypeNode.Create does not return null.
        if (node is UADataType dataType)
        {
            result = DataTypeNode.Create(this, dataType);
        }

        return result != null;
    }

    private bool TryCreate(UANode node, out DescriptionVariable result)
    {
        result = null;
        // A variable qualifies only when HasMatchingReferences finds a reference matching
        // DescriptionFilter; the dictionary and encoding checks below follow the same pattern with
        // their own filters.
        if (node is UAVariable variable && OpcNodeSet.HasMatchingReferences(node, new[] { DescriptionFilter }))
        {
            result = DescriptionVariable.Create(this, variable);
        }

        return result != null;
    }

    private bool TryCreate(UANode node, out TypeDictionaryNode result)
    {
        result = null;
        if (node is UAVariable variable && OpcNodeSet.HasMatchingReferences(node, new[] { DictionaryFilter }))
        {
            result = TypeDictionaryNode.Create(this, variable);
        }

        return result != null;
    }

    private bool TryGetDescriptionText(UANode node, out string result)
    {
        result = null;
        if (node is UAVariable variable)
        {
            XmlElement value = variable.Value;
            // Requires the same value element name that ReadName checks, plus a match on
            // PropertyFilter; the raw inner text is kept without the namespace tag stripping that
            // ReadName applies.
            if (value != null && value.LocalName == ResourceStringCache.Lookup(415235200) && OpcNodeSet.HasMatchingReferences(node, new[] { PropertyFilter }))
            {
                result = value.InnerText;
            }
        }

        return result != null;
    }

    private bool TryCreate(UANode node, out EncodingObject result)
    {
        result = null;
        if (node is UAObject uaObject && OpcNodeSet.HasMatchingReferences(node, new[] { EncodingFilter }))
        {
            result = EncodingObject.Create(this, uaObject);
        }

        return result != null;
    }
}

/*
 * Indexes the data-type metadata of an exported OPC UA node set so the data types, their
 * encodings, description variables and binary type dictionaries can be read as linked groups.
 * Create scans the exported nodes once, sorting each node into one of five lookup tables keyed by
 * node id, then runs passes that cross-link those tables, match leftover data types to opaque
 * types in the dictionaries, attach schema URIs to dictionaries and group data types by namespace
 * index. The passes share the private dictionaries and must run in the order Create uses, since
 * each later pass reads links or flags set by an earlier one. Callers read the result through
 * GetTypeDictionaries, GetNamespaces and GetEncodingTypes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Opc.Ua;
using Opc.Ua.Export;
using Opc.DaldaNix;

internal sealed class NodeSetTypeIndex
{
    private readonly OpcNodeSet nodeSet;
    /// <summary>
    /// Data types keyed by node id; filled in ExtractNodes and read by every later pass.
    /// </summary>
    private readonly Dictionary<string, DataTypeEntry> dataTypeMap;
    /// <summary>
    /// Encoding objects keyed by node id; despite the name, this holds every object typed as
    /// DataTypeEncodingType.
    /// </summary>
    private readonly Dictionary<string, EncodingEntry> structureTypeMap;
    /// <summary>
    /// Description variables keyed by node id, looked up by an encoding's description id in
    /// LinkEncodings.
    /// </summary>
    private readonly Dictionary<string, VariableEntry> dataTypeDesriptors;
    /// <summary>
    /// Type dictionary variables keyed by node id; variables reach these through their component
    /// id.
    /// </summary>
    private readonly Dictionary<string, TypeDictionaryEntry> dataTypeDictionaries;
    /// <summary>
    /// Type systems keyed by the component id string, or by the standard system node id when the
    /// fallback pair is added.
    /// </summary>
    private readonly Dictionary<string, TypeSystemInfo> encodingTypeMap;
    /// <summary>
    /// Property node id to the string value of that property, used by BuildUriMap to name
    /// dictionaries.
    /// </summary>
    private readonly Dictionary<string, string> namespaceUriMap;
    /// <summary>
    /// Namespace index to the group of data types defined in that namespace.
    /// </summary>
    private readonly Dictionary<UInt32, NamespaceGroup> namespaceMap;

    private NodeSetTypeIndex(OpcNodeSet nodeSet)
    {
        this.nodeSet = nodeSet;
        this.dataTypeMap = new Dictionary<String, DataTypeEntry>();
        this.structureTypeMap = new Dictionary<String, EncodingEntry>();
        this.dataTypeDesriptors = new Dictionary<String, VariableEntry>();
        this.dataTypeDictionaries = new Dictionary<String, TypeDictionaryEntry>();
        this.encodingTypeMap = new Dictionary<String, TypeSystemInfo>();
        this.namespaceUriMap = new Dictionary<String, String>();
        this.namespaceMap = new Dictionary<UInt32, NamespaceGroup>();
    }

    public String DataTypeEncodingTypeId()
    { return this.nodeSet.GetNodeIdString(ObjectTypeIds.DataTypeEncodingType); }
    public String DataTypeEncodingTypeName()
    { return ObjectTypeIds.DataTypeEncodingType.ToString(); }
    public String DataTypeDescriptionTypeId()
    { return this.nodeSet.GetNodeIdString(VariableTypeIds.DataTypeDescriptionType); }
    public String DataTypeDescriptionTypeName()
    { return VariableTypeIds.DataTypeDescriptionType.ToString(); }
    public String DataTypeDictionaryTypeId()
    { return this.nodeSet.GetNodeIdString(VariableTypeIds.DataTypeDictionaryType); }
    public String DataTypeDictionaryTypeName()
    { return VariableTypeIds.DataTypeDictionaryType.ToString(); }
    public String PropertyTypeId()
    { return this.nodeSet.GetNodeIdString(VariableTypeIds.PropertyType); }
    public String PropertyTypeName()
    { return VariableTypeIds.PropertyType.ToString(); }
    public String HasComponentId()
    { return this.nodeSet.GetNodeIdString(ReferenceTypeIds.HasComponent); }
    public String HasDescriptionId()
    { return this.nodeSet.GetNodeIdString(ReferenceTypeIds.HasDescription); }
    public String HasEncodingId()
    { return this.nodeSet.GetNodeIdString(ReferenceTypeIds.HasEncoding); }
    public String HasPropertyId()
    { return this.nodeSet.GetNodeIdString(ReferenceTypeIds.HasProperty); }
    public String HasSubtypeId()
    { return this.nodeSet.GetNodeIdString(ReferenceTypeIds.HasSubtype); }
    public String HasTypeDefinitionId()
    { return this.nodeSet.GetNodeIdString(ReferenceTypeIds.HasTypeDefinition); }

    /// <summary>
    /// Reference patterns passed to OpcNodeSet.HasMatchingReferences to classify a node by its type
    /// definition; each carries both the node-set id string and the ToString form of the same
    /// standard type.
    /// </summary>
    public (String RefType, Boolean IsInverse, String[] SourceNodeIds) EncodingReference
    {
        get
        { return (this.HasTypeDefinitionId(), true, new[] { this.DataTypeEncodingTypeId(), this.DataTypeEncodingTypeName() }); }
    }
    public (String RefType, Boolean IsInverse, String[] SourceNodeIds) DescriptionReference
    {
        get
        { return (this.HasTypeDefinitionId(), true, new[] { this.DataTypeDescriptionTypeId(), this.DataTypeDescriptionTypeName() }); }
    }
    public (String RefType, Boolean IsInverse, String[] SourceNodeIds) DictionaryReference
    {
        get
        { return (this.HasTypeDefinitionId(), true, new[] { this.DataTypeDictionaryTypeId(), this.DataTypeDictionaryTypeName() }); }
    }
    public (String RefType, Boolean IsInverse, String[] SourceNodeIds) PropertyReference
    {
        get
        { return (this.HasTypeDefinitionId(), true, new[] { this.PropertyTypeId(), this.PropertyTypeName() }); }
    }

    /// <summary>
    /// The call order is required: LinkEncodings needs the tables from ExtractNodes,
    /// CollectStructureTypeEncodings relies on the links to find data types with no encoding,
    /// BuildNamespaceMap reads the fully-encoded flag set there, and BuildUriMap reads the property
    /// strings gathered in ExtractNodes.
    /// </summary>
    public static NodeSetTypeIndex Create(OpcNodeSet nodeSet)
    {
        NodeSetTypeIndex assets = new NodeSetTypeIndex(nodeSet);
        assets.ExtractNodes();
        assets.LinkEncodings();
        assets.CollectStructureTypeEncodings();
        assets.BuildUriMap();
        assets.BuildNamespaceMap();
        assets.BuildResourceMap();
        return assets;
    }

    /// <summary>
    /// These return live views of the internal dictionaries, not copies.
    /// </summary>
    public IEnumerable<TypeDictionaryEntry> GetTypeDictionaries()
    {
        return this.dataTypeDictionaries.Values;
    }
    public IEnumerable<NamespaceGroup> GetNamespaces()
    {
        return this.namespaceMap.Values;
    }
    public IEnumerable<TypeSystemInfo> GetEncodingTypes()
    {
        return this.encodingTypeMap.Values;
    }

    /// <summary>
    /// Each node lands in at most one table: the checks run in a fixed order and the first match
    /// wins. A variable typed as a dictionary is therefore never also tested as a description or a
    /// property.
    /// </summary>
    private void ExtractNodes()
    {
        foreach (UANode nodeInfo in this.nodeSet.GetExportedNodes())
        {
            DataTypeEntry dataType;
            if (this.TryGetDataType(nodeInfo, out dataType))
            {
                // Dictionary.Add throws ArgumentException if two exported nodes share a node id.
                this.dataTypeMap.Add(nodeInfo.NodeId, dataType);
                continue;
            }

            EncodingEntry encoding;
            if (this.TryGetEncoding(nodeInfo, out encoding))
            {
                this.structureTypeMap.Add(nodeInfo.NodeId, encoding);
                continue;
            }

            TypeDictionaryEntry typeDictionary;
            if (this.TryGetTypeDictionary(nodeInfo, out typeDictionary))
            {
                this.dataTypeDictionaries.Add(nodeInfo.NodeId, typeDictionary);
                continue;
            }

            VariableEntry dataTypeVariable;
            if (this.TryGetDataTypeVariable(nodeInfo, out dataTypeVariable))
            {
                this.dataTypeDesriptors.Add(nodeInfo.NodeId, dataTypeVariable);
                continue;
            }

            // Tested last, so only property variables not already taken as dictionaries or
            // descriptions are recorded here.
            String namespaceUri;
            if (this.TryGetNamespaceUri(nodeInfo, out namespaceUri))
            {
                this.namespaceUriMap.Add(nodeInfo.NodeId, namespaceUri);
                continue;
            }
        }
    }
    /// <summary>
    /// Builds two-way links: each encoding to the data type named by its encoding id, and to the
    /// description variable named by its description id; that variable is then linked to the
    /// dictionary whose node id equals the variable's component id. Ids that are null or absent
    /// from the tables simply leave the link unset.
    /// </summary>
    private void LinkEncodings()
    {
        foreach (EncodingEntry encoding in this.structureTypeMap.Values)
        {
            String encodingId = encoding.GetEncodingId();
            DataTypeEntry dataType;
            if (encodingId != null && this.dataTypeMap.TryGetValue(encodingId, out dataType))
            {
                encoding.SetDataType(dataType);
                // Appends to the data type's list, so a type with binary and XML encodings
                // collects both here.
                dataType.GetEncodingObjects().Add(encoding);
            }

            String descriptionId = encoding.GetDescriptionId();
            VariableEntry variable;
            if (descriptionId != null && this.dataTypeDesriptors.TryGetValue(descriptionId, out variable))
            {
                encoding.SetVariable(variable);
                // Nested because a dictionary is only reachable through a description variable
                // that an encoding points to.
                variable.SetEncodingObject(encoding);

                String componentId = variable.GetComponentId();
                TypeDictionaryEntry typeDictionary;
                if (componentId != null && this.dataTypeDictionaries.TryGetValue(componentId, out typeDictionary))
                {
                    variable.SetTypeDictionary(typeDictionary);
                    typeDictionary.GetLinkedVariables().Add(variable);
                }
            }
        }
    }
    /// <summary>
    /// Handles data types with no linked encoding by matching their symbolic name against the names
    /// of OpaqueType entries in every parsed dictionary. For example, a type whose symbolic name is
    /// "Foo" and a dictionary containing an opaque type named "Foo" gets attached to that
    /// dictionary and flagged fully encoded. Such types are later left out of the namespace groups.
    /// </summary>
    private void CollectStructureTypeEncodings()
    {
        DataTypeEntry[] dataTypes = this.dataTypeMap.Values.Where(p => p.GetEncodingObjects().Count == 0).ToArray();
        // Nothing left unmatched, so the dictionary scan is skipped.
        if (dataTypes.Length == 0) { return; }

        foreach (TypeDictionaryEntry typeDictionary in this.dataTypeDictionaries.Values)
        {
            Opc.Ua.Schema.Binary.TypeDescription[] typeDescriptions = typeDictionary.GetDictionary()?.Items;
            // A dictionary whose Items is null has no type descriptions to match; the ?. guards
            // against a null dictionary too.
            if (typeDescriptions == null) { continue; }

            foreach (Opc.Ua.Schema.Binary.OpaqueType opaqueType in typeDescriptions.OfType<Opc.Ua.Schema.Binary.OpaqueType>())
            {
                for (Int32 i = 0; i < dataTypes.Length; i++)
                {
                    DataTypeEntry dataType = dataTypes[i];
                    // Name comparison is ordinal and case-sensitive through the != operator.
                    if (dataType.GetSymbolicName() != opaqueType.Name) { continue; }

                    typeDictionary.GetAttachedDataTypes().Add(dataType);
                    // The explicit flag overrides the computed result in IsFullyEncoded from now
                    // on.
                    dataType.SetFullyEncoded(true);
                }
            }
        }
    }
    /// <summary>
    /// Names each dictionary with the string value of its property node, typically read as the
    /// schema namespace URI. Dictionaries without a property id, or whose property was not recorded
    /// by TryGetNamespaceUri, keep a null name.
    /// </summary>
    private void BuildUriMap()
    {
        foreach (TypeDictionaryEntry typeDictionary in this.dataTypeDictionaries.Values)
        {
            String id = typeDictionary.GetPropertyId();
            if (id == null) { continue; }

            String dataTypeSchemaUri;
            if (!this.namespaceUriMap.TryGetValue(id, out dataTypeSchemaUri)) { continue; };

            typeDictionary.SetDictionaryName(dataTypeSchemaUri);
        }
    }
    /// <summary>
    /// Groups data types that have a definition and are not fully encoded by their namespace index,
    /// creating a group on the first type seen for an index and appending later ones.
    /// </summary>
    private void BuildNamespaceMap()
    {
        Dictionary<UInt32, NamespaceGroup> namespaceResourceMap = this.namespaceMap;
        foreach (DataTypeEntry dataType in this.dataTypeMap.Values)
        {
            Boolean hasDefinition = dataType.GetDefinition() != null;
            Boolean isFullyEncoded = dataType.IsFullyEncoded();
            // Types without a definition, and those already covered by encodings or an opaque
            // dictionary entry, are left out of every group.
            if (hasDefinition && !isFullyEncoded)
            {
                UInt32 dataTypeNamespaceIndex = dataType.GetNamespaceIndex();
                String dataTypeNamespaceUri = this.nodeSet.GetNamespaceUri(dataTypeNamespaceIndex);

                NamespaceGroup namespaceResource;
                if (namespaceResourceMap.TryGetValue(dataTypeNamespaceIndex, out namespaceResource))
                {
                    namespaceResource.GetDataTypes().Add(dataType);
                    continue;
                }

                // The first data type goes in through the constructor's params array, so the group
                // never starts empty.
                NamespaceGroup namespaceResourceItem = new NamespaceGroup(dataTypeNamespaceUri, dataTypeNamespaceIndex, dataType);
                namespaceResourceMap.Add(dataTypeNamespaceIndex, namespaceResourceItem);
            }
        }
    }
    /// <summary>
    /// Collects the distinct, non-empty component ids of all dictionaries and keeps those that
    /// parse as the OPC Binary or XML Schema type system node ids. Duplicates are removed before
    /// Add, so Add cannot see the same key twice.
    /// </summary>
    private void BuildResourceMap()
    {
        foreach (String systemId in this.dataTypeDictionaries.Values
            .Select(p => new { Dictionary = p, SystemId = p.GetComponentId() })
            .Where(p => !String.IsNullOrEmpty(p.SystemId))
            .Select(p => p.SystemId)
            .Distinct())
        {
            TypeSystemInfo typeSystem = TypeSystemInfo.Parse(systemId);
            if (typeSystem == null) { continue; }

            this.encodingTypeMap.Add(systemId, typeSystem);
        }
        // With no recognised type system in any dictionary, both the Binary and XML systems are
        // registered so that consumers always get at least one.
        if (this.encodingTypeMap.Count == 0)
        {
            var bin = new TypeSystemInfo(OpcEncodingType.Binary);
            this.encodingTypeMap.Add(bin.GetTypeSystemNodeId().ToString(), bin);

            var xml = new TypeSystemInfo(OpcEncodingType.Xml);
            this.encodingTypeMap.Add(xml.GetTypeSystemNodeId().ToString(), xml);
        }
    }
    /// <summary>
    /// A non-DataType node fails the cast and returns false; a DataType node succeeds whenever
    /// Create returns an entry.
    /// </summary>
    private Boolean TryGetDataType(UANode nodeInfo, out DataTypeEntry dataType)
    {
        dataType = null;
        UADataType uaDataType = nodeInfo as UADataType;
        if (uaDataType != null)
        { dataType = DataTypeEntry.Create(this, uaDataType); }
        return dataType != null;
    }
    /// <summary>
    /// Only variables that reference DataTypeDescriptionType through HasTypeDefinition count as
    /// descriptions.
    /// </summary>
    private Boolean TryGetDataTypeVariable(UANode nodeInfo, out VariableEntry dataTypeVariable)
    {
        dataTypeVariable = null;
        UAVariable uaVariable = nodeInfo as UAVariable;
        if (uaVariable != null && OpcNodeSet.HasMatchingReferences(nodeInfo, new[] { this.DescriptionReference }))
        { dataTypeVariable = VariableEntry.Create(this, uaVariable); }
        return dataTypeVariable != null;
    }
    private Boolean TryGetTypeDictionary(UANode nodeInfo, out TypeDictionaryEntry typeDictionary)
    {
        typeDictionary = null;
        UAVariable uaVariable = nodeInfo as UAVariable;
        if (uaVariable != null && OpcNodeSet.HasMatchingReferences(nodeInfo, new[] { this.DictionaryReference }))
        { typeDictionary = TypeDictionaryEntry.Create(this, uaVariable); }
        return typeDictionary != null;
    }
    /// <summary>
    /// Accepts any property-typed variable whose value element is named "String" and returns its
    /// inner text; an empty text still counts as a match because only null is rejected.
    /// </summary>
    private Boolean TryGetNamespaceUri(UANode nodeInfo, out string namespaceUri)
    {
        namespaceUri = null;
        UAVariable uaVariable = nodeInfo as UAVariable;
        if (uaVariable != null)
        {
            XmlElement value = uaVariable.Value;
            // The local name check is ordinal, so a "string" element is not accepted.
            if (value != null && string.Equals(value.LocalName, "String", StringComparison.Ordinal) && OpcNodeSet.HasMatchingReferences(nodeInfo, new[] { this.PropertyReference }))
            { namespaceUri = value.InnerText; }
        }
        return namespaceUri != null;
    }
    private Boolean TryGetEncoding(UANode nodeInfo, out EncodingEntry encoding)
    {
        encoding = null;
        UAObject uaObject = nodeInfo as UAObject;
        if (uaObject != null && OpcNodeSet.HasMatchingReferences(nodeInfo, new[] { this.EncodingReference }))
        { encoding = EncodingEntry.Create(this, uaObject); }
        return encoding != null;
    }

    /// <summary>
    /// Wraps a data type description variable: its component id leads to the owning dictionary, and
    /// its name is the element name inside that dictionary. The dictionary and encoding links start
    /// null and are set only by LinkEncodings.
    /// </summary>
    public sealed class VariableEntry
    {
        private TypeDictionaryEntry typeDictionary;
        private readonly String componentId;
        private EncodingEntry encodingObject;
        private readonly String descriptionId;
        private readonly String nodeId;
        private readonly String name;

        public VariableEntry(String componentId, String nodeId, String name, String descriptionId)
        {
            this.componentId = componentId;
            this.nodeId = nodeId;
            this.name = name;
            this.descriptionId = descriptionId;
        }

        public TypeDictionaryEntry GetTypeDictionary()
        { return this.typeDictionary; }
        public void SetTypeDictionary(TypeDictionaryEntry value)
        { this.typeDictionary = value; }
        public String GetComponentId()
        { return this.componentId; }
        public EncodingEntry GetEncodingObject()
        { return this.encodingObject; }
        public void SetEncodingObject(EncodingEntry value)
        { this.encodingObject = value; }
        public String GetDescriptionId()
        { return this.descriptionId; }
        public String GetNodeId()
        { return this.nodeId; }
        public String GetName()
        { return this.name; }

        /// <summary>
        /// Both lookups pass false as the flag; the value kept for each is the one chosen by
        /// EncodingSelector.SelectFirst from the returned array.
        /// </summary>
        public static VariableEntry Create(NodeSetTypeIndex assets, UAVariable nodeInfo)
        {
            String[] componentIds = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasComponentId(), false);
            String[] descriptionIds = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasDescriptionId(), false);
            return new VariableEntry(EncodingSelector.SelectFirst<String>(componentIds), nodeInfo.NodeId, ResolveName(nodeInfo), EncodingSelector.SelectFirst<String>(descriptionIds));
        }

        private static String ResolveName(UAVariable nodeInfo)
        {
            String name = QualifiedName.Parse(nodeInfo.BrowseName).Name;
            XmlElement xmlElement = nodeInfo.Value;
            if (xmlElement != null && String.Equals(xmlElement.LocalName, "String", StringComparison.Ordinal))
            {
                name = xmlElement.InnerText;
                if (!String.IsNullOrEmpty(name))
                {
                    String prefix = "//xs:element[@name='";
                    String suffix = "']";
                    // The prefix check ignores case, and the suffix is removed by length alone
                    // without being compared.
                    if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    { name = name.Substring(prefix.Length, name.Length - (prefix.Length + suffix.Length)); }
                }
            }
            return name;
        }
    }
    /// <summary>
    /// Wraps a dictionary variable with its parsed binary schema, the description variables linked
    /// to it, data types matched by opaque name, and the schema URI set by BuildUriMap. The node
    /// id, browse name, component id, property id and parsed schema are fixed at construction.
    /// </summary>
    public sealed class TypeDictionaryEntry
    {
        private readonly Opc.Ua.Schema.Binary.TypeDictionary dictionary;
        private readonly List<VariableEntry> descriptions;
        private readonly String[] dictionaryIds;
        private readonly String dictionaryId;
        private readonly OpcName name;
        private String namespaceUri;
        private readonly String propertyId;
        private readonly List<DataTypeEntry> structureTypeEncodings;
        private readonly String componentId;

        public TypeDictionaryEntry(String componentId, String dictionaryId, OpcName name, String propertyId, Opc.Ua.Schema.Binary.TypeDictionary dictionary, params String[] dictionaryIds)
        {
            this.componentId = componentId;
            this.dictionaryId = dictionaryId;
            this.name = name;
            this.propertyId = propertyId;
            this.dictionary = dictionary;
            this.dictionaryIds = dictionaryIds;
            // Sized from the component references of the node, which are usually the description
            // variables linked later.
            this.descriptions = new List<VariableEntry>(dictionaryIds.Length);
            this.structureTypeEncodings = new List<DataTypeEntry>();
        }

        public Opc.Ua.Schema.Binary.TypeDictionary GetDictionary()
        { return this.dictionary; }
        public List<VariableEntry> GetLinkedVariables()
        { return this.descriptions; }
        public String[] GetEncodingIds()
        { return this.dictionaryIds; }
        public String GetNodeId()
        { return this.dictionaryId; }
        public OpcName GetBrowseName()
        { return this.name; }
        public String GetDictionaryName()
        { return this.namespaceUri; }
        public void SetDictionaryName(String value)
        { this.namespaceUri = value; }
        public String GetPropertyId()
        { return this.propertyId; }
        public List<DataTypeEntry> GetAttachedDataTypes()
        { return this.structureTypeEncodings; }
        public String GetComponentId()
        { return this.componentId; }

        /// <summary>
        /// componentIds and encodingIds both use HasComponent and differ only in the Boolean flag;
        /// the first becomes the type system id, the second the list of encoding ids.
        /// </summary>
        public static TypeDictionaryEntry Create(NodeSetTypeIndex assets, UAVariable nodeInfo)
        {
            String[] componentIds = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasComponentId(), false);
            String[] encodingIds = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasComponentId(), true);
            String[] propertyIds = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasPropertyId(), true);

            Opc.Ua.Schema.Binary.TypeDictionary dictionary = GetDataTypeDictionary(nodeInfo);
            // A missing or unreadable schema is replaced by an empty TypeDictionary, so
            // GetDictionary does not return null for entries built here.
            if (dictionary == null)
                dictionary = new Opc.Ua.Schema.Binary.TypeDictionary();
            return new TypeDictionaryEntry(EncodingSelector.SelectFirst<String>(componentIds), nodeInfo.NodeId, (OpcName)nodeInfo.BrowseName, EncodingSelector.SelectFirst<String>(propertyIds), dictionary, encodingIds);
        }

        /// <summary>
        /// Reads the schema only from a ByteString value: the base64 text is decoded and
        /// deserialized as a binary type dictionary. Any exception from deserialization is
        /// swallowed, and null is returned for other value kinds or empty text.
        /// </summary>
        private static Opc.Ua.Schema.Binary.TypeDictionary GetDataTypeDictionary(UAVariable nodeInfo)
        {
            Opc.Ua.Schema.Binary.TypeDictionary dataTypeDictionary = null;
            XmlElement xmlElement = nodeInfo.Value;
            if (xmlElement != null && String.Equals(xmlElement.LocalName, "ByteString", StringComparison.Ordinal))
            {
                String dictionaryStream = xmlElement.InnerText;
                if (!String.IsNullOrEmpty(dictionaryStream))
                {
                    Byte[] dictionaryBytes = Convert.FromBase64String(dictionaryStream);
                    if (dictionaryBytes != null)
                    {
                        using (MemoryStream dictionaryMemory = new MemoryStream(dictionaryBytes))
                        {
                            try { dataTypeDictionary = OpcUaDataTypeDictionary.Deserialize(dictionaryMemory); }
                            catch { }
                        }
                    }
                }
            }
            return dataTypeDictionary;
        }
    }
    /// <summary>
    /// Wraps a DataTypeEncodingType object: its encoding id names the data type it encodes, its
    /// description id names the description variable, and its encoding type is resolved from its
    /// name. The data type and variable links are set later by LinkEncodings.
    /// </summary>
    public sealed class EncodingEntry
    {
        private VariableEntry variable;
        private readonly String descriptionId;
        private readonly OpcEncodingType? encodingType;
        private readonly String nodeId;
        private DataTypeEntry dataType;
        private readonly String encodingId;

        public EncodingEntry(String nodeId, String encodingId, String descriptionId, OpcEncodingType? encodingType)
        {
            this.nodeId = nodeId;
            this.encodingId = encodingId;
            this.descriptionId = descriptionId;
            this.encodingType = encodingType;
        }

        public VariableEntry GetVariable()
        { return this.variable; }
        public void SetVariable(VariableEntry value)
        { this.variable = value; }
        public String GetDescriptionId()
        { return this.descriptionId; }
        public OpcEncodingType? GetEncodingType()
        { return this.encodingType; }
        public String GetNodeId()
        { return this.nodeId; }
        public DataTypeEntry GetDataType()
        { return this.dataType; }
        public void SetDataType(DataTypeEntry value)
        { this.dataType = value; }
        public String GetEncodingId()
        { return this.encodingId; }

        public static EncodingEntry Create(NodeSetTypeIndex assets, UAObject nodeInfo)
        {
            String[] encodingIds = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasEncodingId(), false);
            // Note the flags: the encoding id lookup passes false and the description id lookup
            // passes true.
            String[] descriptionIds = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasDescriptionId(), true);
            return new EncodingEntry(nodeInfo.NodeId, EncodingSelector.SelectFirst<String>(encodingIds), EncodingSelector.SelectFirst<String>(descriptionIds), ResolveEncodingType(nodeInfo));
        }

        /// <summary>
        /// Tries the symbolic name, then the name part of the browse name, then the first display
        /// name text, and maps the first non-empty one through OpcEncoding.GetType. The result is
        /// nullable; IsFullyEncoded ignores encodings whose type is null.
        /// </summary>
        private static OpcEncodingType? ResolveEncodingType(UAObject nodeInfo)
        {
            String symbolicName = nodeInfo.SymbolicName;
            if (String.IsNullOrEmpty(symbolicName))
            {
                symbolicName = QualifiedName.Parse(nodeInfo.BrowseName).Name;
                if (String.IsNullOrEmpty(symbolicName))
                { symbolicName = EncodingSelector.SelectFirst<Opc.Ua.Export.LocalizedText>(nodeInfo.DisplayName)?.Value; }
            }
            return OpcEncoding.GetType(symbolicName);
        }
    }
    /// <summary>
    /// Pairs a namespace, built from its URI and index, with the data types that belong to it.
    /// </summary>
    public sealed class NamespaceGroup
    {
        private readonly OpcNamespace _ns;
        private readonly List<DataTypeEntry> _structTypes;

        public NamespaceGroup(String ns, UInt32 index, params DataTypeEntry[] structTypes)
        {
            // The index is cast from UInt32 to Int32; values above Int32.MaxValue would wrap to
            // negative in an unchecked context.
            this._ns = OpcNamespace.Create(ns, (Int32)index);
            this._structTypes = new List<DataTypeEntry>(structTypes);
        }

        public OpcNamespace GetOpcNamespace()
        { return this._ns; }
        public List<DataTypeEntry> GetDataTypes()
        { return this._structTypes; }
    }
    /// <summary>
    /// Wraps a DataType node with its parsed definition, namespace index, the ids of its encodings,
    /// the encoding objects linked to it and a name used to match opaque types in binary
    /// dictionaries.
    /// </summary>
    public sealed class DataTypeEntry
    {
        /// <summary>
        /// Null until SetFullyEncoded is called; while null, IsFullyEncoded computes the answer
        /// each time without storing it.
        /// </summary>
        private Boolean? isFullyEncoded;
        private readonly String superTypeId;
        private readonly List<EncodingEntry> encodingObjects;
        private readonly String[] encodingTypeIds;
        private readonly OpcName name;
        private readonly UInt32 nsix;
        private readonly Opc.Ua.DataTypeDefinition definition;
        private readonly String id;
        private readonly String binaryName;

        public DataTypeEntry(String superTypeId, String id, OpcName fullname, UInt32 nsix, String binaryName, Opc.Ua.DataTypeDefinition definition, params String[] idvec)
        {
            this.superTypeId = superTypeId;
            this.id = id;
            this.name = fullname;
            this.nsix = nsix;
            this.binaryName = binaryName;
            this.definition = definition;
            this.encodingTypeIds = idvec;
            this.encodingObjects = new List<EncodingEntry>(idvec.Length);
        }

        public String GetSuperTypeId()
        { return this.superTypeId; }
        public List<EncodingEntry> GetEncodingObjects()
        { return this.encodingObjects; }
        public String[] GetEncodingIds()
        { return this.encodingTypeIds; }
        /// <summary>
        /// Once set, the stored flag is returned. Otherwise, a type with neither linked encodings
        /// nor encoding ids is not fully encoded, and any other type is fully encoded when every
        /// linked encoding of known type has a description variable. Encodings of unknown type are
        /// skipped, so a type with encoding ids but no linked encodings yields true from All on an
        /// empty sequence.
        /// </summary>
        public Boolean IsFullyEncoded()
        {
            if (!this.isFullyEncoded.HasValue)
            {
                List<EncodingEntry> encodings = this.GetEncodingObjects();
                String[] encodingIds = this.GetEncodingIds();

                if (encodings.Count == 0 && encodingIds.Length == 0)
                    return false;

                return encodings.Where(p => p.GetEncodingType().HasValue).All(p => p.GetVariable() != null);
            }
            return this.isFullyEncoded.GetValueOrDefault();
        }
        public void SetFullyEncoded(Boolean value)
        { this.isFullyEncoded = value; }
        public Boolean IsEnumeration()
        { return this.GetDefinition() is Opc.Ua.EnumDefinition; }
        public OpcName GetBrowseName()
        { return this.name; }
        public uint GetNamespaceIndex()
        { return this.nsix; }
        public Opc.Ua.DataTypeDefinition GetDefinition()
        { return this.definition; }
        public String GetNodeId()
        { return this.id; }
        public String GetSymbolicName()
        { return this.binaryName; }

        /// <summary>
        /// The stored symbolic name comes from the definition's SymbolicName, falling back to the
        /// definition's Name and then to the browse name when there is no definition. The namespace
        /// index is parsed from the node id, not from the browse name.
        /// </summary>
        public static DataTypeEntry Create(NodeSetTypeIndex assets, UADataType nodeInfo)
        {
            QualifiedName qualifiedName = QualifiedName.Parse(nodeInfo.BrowseName);
            UInt16 namespaceIndex = NodeId.Parse(nodeInfo.NodeId).NamespaceIndex;

            String structTypeId = qualifiedName.Name;
            Opc.Ua.DataTypeDefinition dataTypeDefinition = ImportDefinition(assets, nodeInfo);
            if (dataTypeDefinition != null)
            {
                structTypeId = dataTypeDefinition.SymbolicName;
                if (String.IsNullOrWhiteSpace(structTypeId))
                { structTypeId = dataTypeDefinition.Name.Name; }
            }
            String[] superTypeKeys = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasSubtypeId(), false);
            // The super type comes from HasSubtype with flag false, the encoding ids from
            // HasEncoding with flag true.
            String[] encodingTypeKeys = OpcNodeSet.GetReferenceValues(nodeInfo, assets.HasEncodingId(), true);
            return new DataTypeEntry(EncodingSelector.SelectFirst<String>(superTypeKeys), nodeInfo.NodeId, (OpcName)qualifiedName, namespaceIndex, structTypeId, dataTypeDefinition, encodingTypeKeys);
        }

        private static Opc.Ua.DataTypeDefinition ImportDefinition(NodeSetTypeIndex assets, UADataType nodeInfo)
        {
            return assets.nodeSet.ImportDataTypeDefinition(nodeInfo);
        }
    }
    /// <summary>
    /// Describes one of the two standard type systems, OPC Binary or XML Schema, with its display
    /// name, node id and data type system. Any other encoding type leaves those three fields at
    /// their defaults.
    /// </summary>
    public sealed class TypeSystemInfo
    {
        private readonly OpcEncodingType encodingType;
        private readonly OpcDataTypeSystem dataTypeSystem;
        private readonly OpcName displayName;
        private readonly OpcNodeId typeSystemNodeId;

        public TypeSystemInfo(OpcEncodingType encodingType)
        {
            this.encodingType = encodingType;
            if (encodingType == OpcEncodingType.Binary)
            {
                this.displayName = (OpcName)"OPC Binary";
                this.typeSystemNodeId = (OpcNodeId)ObjectIds.OPCBinarySchema_TypeSystem;
                this.dataTypeSystem = OpcDataTypeSystem.Binary;
                return;
            }
            if (encodingType == OpcEncodingType.Xml)
            {
                this.displayName = (OpcName)"XML Schema";
                this.typeSystemNodeId = (OpcNodeId)ObjectIds.XmlSchema_TypeSystem;
                this.dataTypeSystem = OpcDataTypeSystem.Xml;
            }
        }

        public OpcEncodingType GetEncodingType()
        { return this.encodingType; }
        public OpcDataTypeSystem GetDataTypeSystem()
        { return this.dataTypeSystem; }
        public OpcName GetDisplayName()
        { return this.displayName; }
        public OpcNodeId GetTypeSystemNodeId()
        { return this.typeSystemNodeId; }

        /// <summary>
        /// Returns null when the text is not a node id or is any node id other than the two
        /// standard type systems, and BuildResourceMap skips those values.
        /// </summary>
        public static TypeSystemInfo Parse(String value)
        {
            OpcNodeId nodeId;
            if (OpcNodeId.TryParse(value, out nodeId))
            {
                if (nodeId == (OpcNodeId)ObjectIds.OPCBinarySchema_TypeSystem)
                    return new TypeSystemInfo(OpcEncodingType.Binary);
                if (nodeId == (OpcNodeId)ObjectIds.XmlSchema_TypeSystem)
                    return new TypeSystemInfo(OpcEncodingType.Xml);
            }
            return null;
        }
    }
}

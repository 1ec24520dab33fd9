// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Opc.Ua.Export
{
    /// <summary>A NodeSet2 document (OPC UA Part 6, Annex F).</summary>
    [XmlType(AnonymousType = true, Namespace = Ns)]
    [XmlRoot(Namespace = Ns, IsNullable = false)]
    public partial class UANodeSet
    {
        internal const string Ns = "http://opcfoundation.org/UA/2011/03/UANodeSet.xsd";

        [XmlArrayItem("Uri", IsNullable = false)]
        public string[] NamespaceUris { get; set; }

        [XmlArrayItem("Uri", IsNullable = false)]
        public string[] ServerUris { get; set; }

        [XmlArrayItem("Model", IsNullable = false)]
        public ModelTableEntry[] Models { get; set; }

        [XmlArrayItem("Alias", IsNullable = false)]
        public NodeIdAlias[] Aliases { get; set; }

        /// <summary>
        /// The document's Extensions elements have no property here, and neither do the Extensions
        /// of a node, because UANode has none either. XmlSerializer therefore skips them when
        /// reading and never writes them. The NodeSet schema and the stack's own UANodeSet and
        /// UANode keep these elements.
        /// </summary>
        [XmlElement("UAObject", typeof(UAObject))]
        [XmlElement("UAVariable", typeof(UAVariable))]
        [XmlElement("UAMethod", typeof(UAMethod))]
        [XmlElement("UAView", typeof(UAView))]
        [XmlElement("UAObjectType", typeof(UAObjectType))]
        [XmlElement("UAVariableType", typeof(UAVariableType))]
        [XmlElement("UADataType", typeof(UADataType))]
        [XmlElement("UAReferenceType", typeof(UAReferenceType))]
        public UANode[] Items { get; set; }

        [XmlAttribute]
        public DateTime LastModified { get; set; }

        [XmlIgnore]
        public bool LastModifiedSpecified { get; set; }

        /// <summary>Reads a node set from a stream.</summary>
        public static UANodeSet Read(Stream istrm)
        {
            using (var reader = XmlReader.Create(istrm, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
            {
                return (UANodeSet)new XmlSerializer(typeof(UANodeSet)).Deserialize(reader);
            }
        }

        /// <summary>Writes the node set to a stream, which stays open.</summary>
        public void Write(Stream istrm)
        {
            var settings = new XmlWriterSettings { Encoding = new System.Text.UTF8Encoding(false), Indent = true, CloseOutput = false };
            using (var writer = XmlWriter.Create(istrm, settings))
            {
                var namespaces = new XmlSerializerNamespaces();
                namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                namespaces.Add("xsd", "http://www.w3.org/2001/XMLSchema");
                namespaces.Add("uax", "http://opcfoundation.org/UA/2008/02/Types.xsd");
                namespaces.Add(string.Empty, Ns);
                new XmlSerializer(typeof(UANodeSet)).Serialize(writer, this, namespaces);
            }
        }
    }

    /// <summary>What an export of nodes leaves out.</summary>
    [Flags]
    public enum UANodeSetExportOptions
    {
        Default = 0,
        OmitDescription = 1,
        OmitSymbolicName = 2,
        OmitParentNodeId = 4,
        OmitParentReference = 8,
        OmitDefaultValues = 16,
        OmitHasDescription = 32,
        OmitHasEncoding = 64,
        OmitHasSubtype = 128
    }

    /// <summary>An entry of the model table.</summary>
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class ModelTableEntry
    {
        [XmlArrayItem(IsNullable = false)]
        public RolePermission[] RolePermissions { get; set; }

        [XmlElement("RequiredModel")]
        public ModelTableEntry[] RequiredModel { get; set; }

        [XmlAttribute]
        public string ModelUri { get; set; }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlAttribute]
        public DateTime PublicationDate { get; set; }

        [XmlIgnore]
        public bool PublicationDateSpecified { get; set; }
    }

    /// <summary>A role and the permissions it has on a node.</summary>
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class RolePermission
    {
        [XmlAttribute]
        [DefaultValue(typeof(uint), "0")]
        public uint Permissions { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>An alias for a node id.</summary>
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class NodeIdAlias
    {
        [XmlAttribute]
        public string Alias { get; set; }

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>A localized text of the node set.</summary>
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class LocalizedText
    {
        [XmlAttribute]
        [DefaultValue("")]
        public string Locale { get; set; } = "";

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>A reference of a node.</summary>
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class Reference
    {
        [XmlAttribute]
        public string ReferenceType { get; set; }

        [XmlAttribute]
        [DefaultValue(true)]
        public bool IsForward { get; set; } = true;

        [XmlText]
        public string Value { get; set; }
    }

    /// <summary>The attributes every node has.</summary>
    [XmlInclude(typeof(UAType))]
    [XmlInclude(typeof(UAInstance))]
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UANode
    {
        [XmlElement("DisplayName")]
        public LocalizedText[] DisplayName { get; set; }

        [XmlElement("Description")]
        public LocalizedText[] Description { get; set; }

        [XmlElement("Category")]
        public string[] Category { get; set; }

        public string Documentation { get; set; }

        [XmlArrayItem(IsNullable = false)]
        public Reference[] References { get; set; }

        [XmlArrayItem(IsNullable = false)]
        public RolePermission[] RolePermissions { get; set; }

        [XmlAttribute]
        public string NodeId { get; set; }

        [XmlAttribute]
        public string BrowseName { get; set; }

        [XmlAttribute]
        [DefaultValue(typeof(uint), "0")]
        public uint WriteMask { get; set; }

        [XmlAttribute]
        [DefaultValue(typeof(uint), "0")]
        public uint UserWriteMask { get; set; }

        [XmlAttribute]
        [DefaultValue(typeof(ushort), "0")]
        public ushort AccessRestrictions { get; set; }

        [XmlAttribute]
        public string SymbolicName { get; set; }
    }

    /// <summary>The common part of type nodes.</summary>
    [XmlInclude(typeof(UAObjectType))]
    [XmlInclude(typeof(UAVariableType))]
    [XmlInclude(typeof(UADataType))]
    [XmlInclude(typeof(UAReferenceType))]
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAType : UANode
    {
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsAbstract { get; set; }
    }

    /// <summary>The common part of instance nodes.</summary>
    [XmlInclude(typeof(UAObject))]
    [XmlInclude(typeof(UAVariable))]
    [XmlInclude(typeof(UAMethod))]
    [XmlInclude(typeof(UAView))]
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAInstance : UANode
    {
        [XmlAttribute]
        public string ParentNodeId { get; set; }
    }

    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAObject : UAInstance
    {
        [XmlAttribute]
        [DefaultValue(typeof(byte), "0")]
        public byte EventNotifier { get; set; }
    }

    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAVariable : UAInstance
    {
        /// <summary>The value in the XML encoding of OPC UA Part 6.</summary>
        public XmlElement Value { get; set; }

        [XmlAttribute]
        [DefaultValue("i=24")]
        public string DataType { get; set; } = "i=24";

        [XmlAttribute]
        [DefaultValue(-1)]
        public int ValueRank { get; set; } = -1;

        [XmlAttribute]
        [DefaultValue("")]
        public string ArrayDimensions { get; set; } = "";

        [XmlAttribute]
        [DefaultValue(typeof(uint), "1")]
        public uint AccessLevel { get; set; } = 1;

        [XmlAttribute]
        [DefaultValue(typeof(uint), "1")]
        public uint UserAccessLevel { get; set; } = 1;

        [XmlAttribute]
        [DefaultValue(0D)]
        public double MinimumSamplingInterval { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Historizing { get; set; }
    }

    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAMethod : UAInstance
    {
        [XmlAttribute]
        [DefaultValue(true)]
        public bool Executable { get; set; } = true;

        [XmlAttribute]
        [DefaultValue(true)]
        public bool UserExecutable { get; set; } = true;

        [XmlAttribute]
        public string MethodDeclarationId { get; set; }
    }

    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAView : UAInstance
    {
        [XmlAttribute]
        [DefaultValue(false)]
        public bool ContainsNoLoops { get; set; }

        [XmlAttribute]
        [DefaultValue(typeof(byte), "0")]
        public byte EventNotifier { get; set; }
    }

    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAObjectType : UAType
    {
    }

    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAVariableType : UAType
    {
        public XmlElement Value { get; set; }

        [XmlAttribute]
        [DefaultValue("i=24")]
        public string DataType { get; set; } = "i=24";

        [XmlAttribute]
        [DefaultValue(-1)]
        public int ValueRank { get; set; } = -1;

        [XmlAttribute]
        [DefaultValue("")]
        public string ArrayDimensions { get; set; } = "";
    }

    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UAReferenceType : UAType
    {
        [XmlElement("InverseName")]
        public LocalizedText[] InverseName { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool Symmetric { get; set; }
    }

    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class UADataType : UAType
    {
        /// <summary>
        /// Only Definition is mapped here. The stack's UADataType also has a Purpose attribute,
        /// which this stub drops when reading and never writes.
        /// </summary>
        public DataTypeDefinition Definition { get; set; }
    }

    /// <summary>The fields of a structure or enumeration data type.</summary>
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class DataTypeDefinition
    {
        [XmlElement("Field")]
        public DataTypeField[] Field { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string SymbolicName { get; set; }

        [XmlAttribute]
        public string BaseType { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsUnion { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsOptionSet { get; set; }
    }

    /// <summary>A field of a data type definition.</summary>
    [XmlType(Namespace = UANodeSet.Ns)]
    public partial class DataTypeField
    {
        [XmlElement("DisplayName")]
        public LocalizedText[] DisplayName { get; set; }

        [XmlElement("Description")]
        public LocalizedText[] Description { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string SymbolicName { get; set; }

        [XmlAttribute]
        [DefaultValue("i=24")]
        public string DataType { get; set; } = "i=24";

        [XmlAttribute]
        [DefaultValue(-1)]
        public int ValueRank { get; set; } = -1;

        [XmlAttribute]
        [DefaultValue("")]
        public string ArrayDimensions { get; set; } = "";

        [XmlAttribute]
        [DefaultValue(typeof(uint), "0")]
        public uint MaxStringLength { get; set; }

        [XmlAttribute]
        [DefaultValue(-1)]
        public int Value { get; set; } = -1;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsOptional { get; set; }
    }
}

// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Opc.Ua.Schema.Binary
{
    /// <summary>The byte orders of the binary schema (OPC UA Part 3, Annex C).</summary>
    [XmlType(Namespace = TypeDictionary.Ns)]
    public enum ByteOrder
    {
        BigEndian,
        LittleEndian
    }

    /// <summary>The comparisons a switch field makes.</summary>
    [XmlType(Namespace = TypeDictionary.Ns)]
    public enum SwitchOperand
    {
        Equals,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual,
        NotEqual
    }

    /// <summary>A documentation element: its text lines.</summary>
    [XmlType(Namespace = TypeDictionary.Ns)]
    public partial class Documentation
    {
        [XmlText]
        public string[] Text { get; set; }

        public static explicit operator Documentation(string text) => text == null ? null : new Documentation { Text = new[] { text } };
    }

    /// <summary>A binary schema: the type descriptions of one namespace.</summary>
    [XmlType(Namespace = Ns)]
    [XmlRoot(Namespace = Ns, IsNullable = false)]
    public partial class TypeDictionary
    {
        internal const string Ns = "http://opcfoundation.org/BinarySchema/";

        public Documentation Documentation { get; set; }

        [XmlElement("Import")]
        public ImportDirective[] Import { get; set; }

        [XmlElement("EnumeratedType", typeof(EnumeratedType))]
        [XmlElement("OpaqueType", typeof(OpaqueType))]
        [XmlElement("StructuredType", typeof(StructuredType))]
        public TypeDescription[] Items { get; set; }

        [XmlAttribute]
        public string TargetNamespace { get; set; }

        [XmlAttribute]
        public ByteOrder DefaultByteOrder { get; set; }

        [XmlIgnore]
        public bool DefaultByteOrderSpecified { get; set; }
    }

    /// <summary>The common part of the type descriptions.</summary>
    [XmlInclude(typeof(StructuredType))]
    [XmlInclude(typeof(OpaqueType))]
    [XmlInclude(typeof(EnumeratedType))]
    [XmlType(Namespace = TypeDictionary.Ns)]
    public partial class TypeDescription
    {
        public Documentation Documentation { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public ByteOrder DefaultByteOrder { get; set; }

        [XmlIgnore]
        public bool DefaultByteOrderSpecified { get; set; }

        /// <summary>The qualified name the type is known by; not part of the schema.</summary>
        [XmlIgnore]
        public XmlQualifiedName QName { get; set; }
    }

    /// <summary>A type of a fixed length, opaque to the schema.</summary>
    [XmlInclude(typeof(EnumeratedType))]
    [XmlType(Namespace = TypeDictionary.Ns)]
    public partial class OpaqueType : TypeDescription
    {
        [XmlAttribute]
        public int LengthInBits { get; set; }

        [XmlIgnore]
        public bool LengthInBitsSpecified { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool ByteOrderSignificant { get; set; }
    }

    /// <summary>An enumeration and its values.</summary>
    [XmlType(Namespace = TypeDictionary.Ns)]
    public partial class EnumeratedType : OpaqueType
    {
        [XmlElement("EnumeratedValue")]
        public EnumeratedValue[] EnumeratedValue { get; set; }
    }

    /// <summary>One value of an enumeration.</summary>
    [XmlType(Namespace = TypeDictionary.Ns)]
    public partial class EnumeratedValue
    {
        public Documentation Documentation { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public int Value { get; set; }

        [XmlIgnore]
        public bool ValueSpecified { get; set; }
    }

    /// <summary>A field of a structured type.</summary>
    [XmlType(Namespace = TypeDictionary.Ns)]
    public partial class FieldType
    {
        public Documentation Documentation { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public XmlQualifiedName TypeName { get; set; }

        [XmlAttribute]
        public uint Length { get; set; }

        [XmlIgnore]
        public bool LengthSpecified { get; set; }

        [XmlAttribute]
        public string LengthField { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsLengthInBytes { get; set; }

        [XmlAttribute]
        public string SwitchField { get; set; }

        [XmlAttribute]
        public uint SwitchValue { get; set; }

        [XmlIgnore]
        public bool SwitchValueSpecified { get; set; }

        [XmlAttribute]
        public SwitchOperand SwitchOperand { get; set; }

        [XmlIgnore]
        public bool SwitchOperandSpecified { get; set; }

        [XmlAttribute(DataType = "hexBinary")]
        public byte[] Terminator { get; set; }

        [XmlAttribute]
        public XmlQualifiedName SourceType { get; set; }

        /// <summary>Attributes of other namespaces, as text.</summary>
        [XmlIgnore]
        public string[] AnyAttr { get; set; }
    }
}

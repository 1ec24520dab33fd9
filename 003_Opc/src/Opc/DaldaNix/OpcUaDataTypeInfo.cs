/*
 * Describes a data type backed by an OPC UA binary-schema TypeDescription and answers the base
 * OpcDataTypeInfo queries from it. The kind of description (structured, enumerated or opaque)
 * drives IsStruct, IsEnum and IsOpaque. GetFieldsCore turns its fields or enumerated values into
 * field infos through the GetFieldCore overloads, resolving field types through the dictionary's
 * type system. Where the description is silent about base type, byte order, size or attributes,
 * properties fall back to predefined types or to the base class. Static helpers map schema type
 * names to CLR types, and Wrap adapts foreign type infos.
 */
namespace Opc.DaldaNix
{
  using Opc.Ua.Schema.Binary;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using System.Xml;

  /// <summary>
  /// Provides an OPC UA type description.
  /// </summary>
  /// <preliminary/>
  internal partial class OpcUaDataTypeInfo : OpcDataTypeInfo, IOpcContainer<TypeDescription>
  {
    /// <summary>
    /// Every schema-backed answer is read from this description, which is set once in the
    /// constructor.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TypeDescription content;

    public OpcUaDataTypeInfo(TypeDescription content, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name)
      : base(typeDictionary, typeId, name)
    {
      Validation.CheckArgument(content, nameof(content));

      this.content = content;

      // A QName with an empty local name is rebuilt from content.Name in the same namespace; a
      // null QName leaves XmlName as the base set it.
      var xmlName = this.content.QName;
      if (xmlName != null)
      {
        if (string.IsNullOrEmpty(xmlName.Name))
        {
          xmlName = new XmlQualifiedName(content.Name, xmlName.Namespace);
        }

        this.XmlName = xmlName;
      }
    }

    #region Base Properties

    public override OpcDataTypeInfo BaseType
    {
      get
      {
        // A struct's declared base is resolved by the type system, but a base whose underlying
        // type is ExtensionObject is skipped. Lookup then falls to the predefined type with this
        // TypeId, giving null if the type system is not an OpcUaDataTypeSystem.
        if (this.content is StructuredType structuredType)
        {
          var baseType = structuredType.BaseType;
          if (baseType != null)
          {
            var baseTypeInfo = this.TypeDictionary.TypeSystem.GetType(baseType);
            if (baseTypeInfo != null && baseTypeInfo.UnderlyingType != typeof(Opc.Ua.ExtensionObject))
              return baseTypeInfo;
          }
        }

        var typeSystem = this.TypeDictionary.TypeSystem as OpcUaDataTypeSystem;
        return typeSystem?.GetPredefinedType(this.TypeId)?.BaseType;
      }
    }

    public override OpcByteOrder? ByteOrder
    {
      get
      {
        if (this.content.DefaultByteOrderSpecified)
          return (OpcByteOrder)this.content.DefaultByteOrder;

        return base.ByteOrder;
      }
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    TypeDescription IOpcContainer<TypeDescription>.Content => this.content;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    object IOpcContainer.Content => this.content;

    public override string[] CustomAttributes
    {
      get
      {
        XmlAttribute[] attributes = null;
        if (this.content is StructuredType structuredType)
          attributes = structuredType.AnyAttr;

        if (attributes == null)
          return base.CustomAttributes;
        // An attribute named x with value 1 becomes the string 'x' = 1.
        return attributes.Select(attribute => "'" + attribute.Name + "' = " + attribute.Value).ToArray();
      }
    }

    public override OpcDataTypeDeclarations Declarations => OpcDataTypeDeclarations.Description;

    public override string Documentation => this.content.Documentation.GetText();

    public override bool IsEnum => this.content is EnumeratedType;

    public override bool IsOpaque => this.content is OpaqueType;

    public override bool IsPrimitive => OpcUaDataTypeInfo.IsPrimitiveType(this.Name.Value);

    public override bool IsStruct => this.content is StructuredType;

    public override bool IsUnion
    {
      get
      {
        // Recursion walks up the base chain. The chain ends true only at a type with no base, in
        // the default namespace, with numeric id 12756.
        var baseType = this.BaseType;
        if (baseType == null)
        {
          if (this.TypeId.Namespace.IsDefault)
          {
            var typeIdValue = this.TypeId.Value;
            if (typeIdValue is uint typeIdUInt && typeIdUInt == 12756)
              return true;
          }
        }

        if (baseType == null)
          return false;
        return baseType.IsUnion;
      }
    }

    public sealed override long? Size
    {
      get
      {
        var sizeInBits = this.SizeInBits;
        if (!sizeInBits.HasValue)
          return null;

        // Bits are rounded up to whole bytes: 12 bits gives ceiling(1.5) = 2, and 16 bits gives 2.
        return (int)Math.Ceiling(sizeInBits.Value / 8.0d);
      }
    }

    public sealed override long? SizeInBits
    {
      get
      {
        // Only an opaque type with a specified bit length answers directly.
        if (this.content is OpaqueType opaqueType && opaqueType.LengthInBitsSpecified)
          return opaqueType.LengthInBits;

        return base.SizeInBits;
      }
    }

    #endregion Base Properties

    #region Internal Properties

    internal override bool IsPublished => true;

    #endregion Internal Properties

    #region Public Methods

    public static Type GetUnderlyingType(string typeName)
    {
      // Whether the name is primitive decides whether the primitive map is tried before the
      // framework map.
      return OpcUaDataTypeInfo.GetUnderlyingType(typeName, OpcUaDataTypeInfo.IsPrimitiveType(typeName));
    }

    public static Type GetUnderlyingType(string typeName, bool isPrimitiveType)
    {
      Type result = null;
      if (!string.IsNullOrEmpty(typeName))
      {
        // For example, Int32 resolves as a primitive, while CharArray is not primitive and maps to
        // string through GetFrameworkType.
        if (isPrimitiveType)
        {
          result = OpcUaDataTypeInfo.GetPrimitiveType(typeName);
        }
        if (result == null)
        {
          result = OpcUaDataTypeInfo.GetFrameworkType(typeName);
        }
      }
      return result;
    }

    public static bool IsPrimitiveType(string name)
    {
      // The match uses string.Equals, so it is ordinal and case-sensitive.
      return OpcUaDataTypeInfo.PrimitiveTypeNames.Contains(name);
    }

    public static OpcUaDataTypeInfo Wrap(OpcUaDataTypeDictionary typeDictionary, OpcDataTypeInfo type)
    {
      // A type that is already an OpcUaDataTypeInfo is returned unchanged rather than wrapped
      // again.
      return type as OpcUaDataTypeInfo
          ?? new WrappedTypeInfo(typeDictionary, type);
    }

    #endregion Public Methods

    #region Protected Methods

    protected virtual OpcDataFieldInfo GetFieldCore(FieldType field)
    {
      // Despite the name, this holds the type system, which resolves both the source type and the
      // field type.
      var declaringType = this.TypeDictionary.TypeSystem;
      OpcDataTypeInfo sourceType = this;

      // If the SourceType name does not resolve, the field is treated as declared on this type.
      if (field.SourceType != null)
      {
        var fieldSourceType = declaringType.GetType(field.SourceType);
        if (fieldSourceType != null)
          sourceType = fieldSourceType;
      }

      OpcDataTypeInfo fieldType = null;

      var fieldTypeName = field.TypeName;
      if (fieldTypeName != null)
      {
        var fieldTypeDictionary = this.TypeDictionary;
        var fieldTypeNamespace = fieldTypeName.Namespace;

        fieldType = declaringType.GetType(fieldTypeName);
        // An unresolved type name becomes an unknown-type placeholder in the dictionary for its
        // namespace, or in the empty dictionary when there is no namespace or no dictionary for
        // it.
        if (fieldType == null)
        {
          if (!string.IsNullOrEmpty(fieldTypeNamespace))
            fieldTypeDictionary = declaringType.GetDictionary(fieldTypeNamespace);
          if (fieldTypeDictionary == null)
            fieldTypeDictionary = declaringType.EmptyDictionary;

          fieldType = OpcDataTypeInfo.CreateUnknown(fieldTypeDictionary, fieldTypeName);
        }
      }

      // A field with no TypeName gets the empty dictionary's empty type.
      if (fieldType == null)
      {
        fieldType = declaringType.EmptyDictionary.EmptyType;
      }

      // A fixed length or a length field makes the field an array unless the length counts bytes;
      // for example, LengthSpecified true with IsLengthInBytes false yields fieldType[].
      var isArray = !field.IsLengthInBytes && (field.LengthSpecified || !string.IsNullOrEmpty(field.LengthField));
      if (isArray) fieldType = fieldType.MakeArrayType();

      return new OpcUaStructDataFieldInfo(field, this, sourceType, fieldType, field.Name);
    }

    protected virtual OpcDataFieldInfo GetFieldCore(EnumeratedValue value)
    {
      // Every enumerated value shares the type system's common enum field type and is declared on
      // this type.
      return new OpcUaEnumDataFieldInfo(value, this, this, OpcDataTypeSystem.EnumFieldType, value.Name);
    }

    protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
    {
      // Base-class fields come first, followed by fields from the schema description.
      foreach (var field in base.GetFieldsCore())
      {
        yield return field;
      }

      if (this.content is StructuredType structType)
      {
        var fields = structType.Field;
        if (fields != null)
        {
          for (var i = 0; i < fields.Length; i++)
          {
            var field = fields[i];
            // Null entries in the schema array are skipped instead of producing fields.
            if (field == null)
            {
              continue;
            }

            yield return this.GetFieldCore(field);
          }
        }
      }
      else if (this.content is EnumeratedType enumType)
      {
        var values = enumType.EnumeratedValue;
        if (values != null)
        {
          for (var i = 0; i < values.Length; i++)
          {
            var value = values[i];
            if (value == null)
            {
              continue;
            }

            yield return this.GetFieldCore(value);
          }
        }
      }
    }

    protected override Type GetUnderlyingType()
    {
      // The schema name mapping takes precedence, and the base lookup is used only when it yields
      // null.
      return OpcUaDataTypeInfo.GetUnderlyingType(this.Name.Value, this.IsPrimitive)
          ?? base.GetUnderlyingType();
    }

    #endregion Protected Methods

    #region Private Methods

    private static Type GetFrameworkType(string typeName)
    {
      if (typeName == "XmlElement")
        return typeof(XmlElement);
      if (typeName == "CharArray" || typeName == "WideString")
        return typeof(string);

      return null;
    }

    private static Type GetPrimitiveType(string typeName)
    {
      if (typeName == "Bit")
        return typeof(Bit);
      if (typeName == "Number")
        return typeof(Number);
      if (typeName == "Float")
        return typeof(float);
      if (typeName == "WideChar")
        return typeof(char);

      // Unmatched primitive names are looked up in System, so Int32 becomes System.Int32 and Char
      // becomes System.Char.
      return Type.GetType("System." + typeName);
    }

    #endregion Private Methods

    /// <summary>
    /// These schema names count as primitive for IsPrimitiveType and pick the GetPrimitiveType path
    /// in GetUnderlyingType.
    /// </summary>
    private static readonly string[] PrimitiveTypeNames =
    {
      "Bit",
      "Boolean",
      "SByte",
      "Byte",
      "Int16",
      "UInt16",
      "Int32",
      "UInt32",
      "Int64",
      "UInt64",
      "Float",
      "Double",
      "Number",
      "Char",
      "WideChar"
    };
  }
}

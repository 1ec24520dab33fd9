/*
 * Adapts a type description from an OPC UA binary type dictionary to the OpcDataTypeInfo model.
 * Base type, byte order, size, kind and fields are answered from the wrapped description, and the
 * base class is used where the description says nothing. Struct fields resolve their type names
 * through the type system and become array types when a length or length field is given, while
 * enum values share one enum field type. Wrap turns any other OpcDataTypeInfo into this class by
 * building an equivalent description from the source's own properties, so callers can handle both
 * kinds alike. Static helpers map type names to CLR types, trying the primitive mapping first and
 * then a few framework types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using Opc.Ua.Schema.Binary;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The read-only content set in the constructor is what every override reads; the explicit
    /// IOpcContainer members hand it out while keeping it hidden from the debugger.
    /// </summary>
    internal class OpcUaDataTypeInfo : OpcDataTypeInfo, IOpcContainer<TypeDescription>, IOpcContainer
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly TypeDescription content;

        /// <summary>
        /// XmlName is set only when the description carries a QName. An empty local name in it is
        /// replaced by the description's Name and the namespace is kept, so a QName with name "" in
        /// namespace N, on a description named Foo, becomes Foo in N.
        /// </summary>
        public OpcUaDataTypeInfo(TypeDescription content, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name)
            : base(typeDictionary, typeId, name) {
            Guard.NotNull(content, MC.Q(-2142984056), false);

            this.content = content;

            XmlQualifiedName qName = this.content.QName;

            if (qName != null) {
                if (string.IsNullOrEmpty(qName.Name))
                    qName = new XmlQualifiedName(content.Name, qName.Namespace);

                XmlName = qName;
            }
        }

        /// <summary>
        /// IsPrimitiveType matches against these entries with exact, case-sensitive string
        /// equality.
        /// </summary>
        private static readonly string[] PrimitiveTypeNames = new string[]
        {
            // built-in type names
            MC.Q(-2142814845), MC.Q(-2143137329), MC.Q(-2143137475), MC.Q(-2143137495),
            MC.Q(-2143137518), MC.Q(-2143137506), MC.Q(-2143137523), MC.Q(-2143137415),
            MC.Q(-2143137436), MC.Q(-2143137456), MC.Q(-2143137441), MC.Q(-2143137461),
            MC.Q(-2143137736), MC.Q(-2142814835), MC.Q(-2142814730)
        };

        /// <summary>
        /// A structured description's declared base type wins unless it cannot be resolved or
        /// resolves to a type whose CLR type is ExtensionObject. In those cases, and for every
        /// non-struct description, the base type of the predefined type with the same TypeId is
        /// used. That is null when the type system is not an OpcUaDataTypeSystem or has no such
        /// predefined type.
        /// </summary>
        public override OpcDataTypeInfo BaseType {
            get {
                // (1) Get type name from type description.

                if (content is StructuredType structuredType) {
                    XmlQualifiedName baseTypeName = structuredType.BaseType;

                    if (baseTypeName != null) {
                        OpcDataTypeInfo structType = TypeDictionary.TypeSystem.GetType(baseTypeName);

                        if (structType != null && structType.UnderlyingType != typeof(Opc.Ua.ExtensionObject))
                            return structType;
                    }
                }

                // (2) Get type name from predefined node set.

                return (TypeDictionary.TypeSystem as OpcUaDataTypeSystem)?.GetPredefinedType(TypeId)?.BaseType;
            }
        }

        /// <summary>
        /// The cast maps by numeric value, so it relies on the schema enum and OpcByteOrder keeping
        /// matching numbers; WrappedTypeInfo casts the other way.
        /// </summary>
        public override OpcByteOrder? ByteOrder {
            get {
                if (content.DefaultByteOrderSpecified)
                    return (OpcByteOrder)content.DefaultByteOrder;

                return base.ByteOrder;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TypeDescription IOpcContainer<TypeDescription>.Content {
            get { return content; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content {
            get { return content; }
        }

        /// <summary>
        /// Only structured descriptions contribute, and each XML attribute becomes a fixed prefix,
        /// its name, a fixed separator and its value. A null AnyAttr falls back to the base list,
        /// but an empty one yields an empty array.
        /// </summary>
        public override string[] CustomAttributes {
            get {
                var attributes =
                    content is StructuredType structuredType ? structuredType.AnyAttr : null;

                return attributes?.Select(
                    attribute => MC.Q(-2142805737) + attribute.Name + MC.Q(-2142814826) + attribute.Value).ToArray()

                    ?? base.CustomAttributes;
            }
        }

        public override OpcDataTypeDeclarations Declarations {
            get { return OpcDataTypeDeclarations.Description; }
        }

        public override string Documentation {
            get { return content.Documentation.GetText(); }
        }

        public override bool IsEnum {
            get { return content is EnumeratedType; }
        }

        public override bool IsOpaque {
            get { return content is OpaqueType; }
        }

        /// <summary>
        /// The decision rests on the type's name alone, not on the description kind, so any
        /// description whose name is in PrimitiveTypeNames counts as primitive.
        /// </summary>
        public override bool IsPrimitive {
            get { return IsPrimitiveType(Name.Value); }
        }

        public override bool IsStruct {
            get { return content is StructuredType; }
        }

        /// <summary>
        /// Recurses up the base-type chain. At the root, which has no base type, the type is a
        /// union only if its id is the numeric Union id in the default namespace, so a struct
        /// derived from Union at any depth reports true.
        /// </summary>
        public override bool IsUnion {
            get {
                var baseType = BaseType;

                if (baseType == null) {
                    var typeId = TypeId;

                    if (typeId.Namespace.IsDefault && typeId.Value is uint) {
                        uint value = (uint)typeId.Value;

                        // Union
                        if (value == Opc.Ua.DataTypes.Union)
                            return true;
                    }
                }

                return baseType?.IsUnion ?? false;
            }
        }

        /// <summary>
        /// Rounds bits up to whole bytes, e.g. 12 bits gives Ceiling(1.5) = 2 and 0 bits gives 0.
        /// </summary>
        public sealed override long? Size {
            get {
                var sizeInBits = SizeInBits;

                if (sizeInBits == null)
                    return null;

                return (int)Math.Ceiling((double)sizeInBits.Value / 8);
            }
        }

        /// <summary>
        /// Only opaque descriptions with an explicit bit length override the base size; Size above
        /// is derived from this value.
        /// </summary>
        public sealed override long? SizeInBits {
            get {
                if (content is OpaqueType opaqueType && opaqueType.LengthInBitsSpecified)
                    return opaqueType.LengthInBits;

                return base.SizeInBits;
            }
        }

        internal override bool IsPublished {
            get { return true; }
        }

        public static Type GetUnderlyingType(string typeName) {
            return GetUnderlyingType(typeName, IsPrimitiveType(typeName));
        }

        /// <summary>
        /// The primitive lookup runs only when flagged, and a null result from it still falls
        /// through to the framework mapping; a null or empty name yields null.
        /// </summary>
        public static Type GetUnderlyingType(string typeName, bool isPrimitiveType) {
            Type underlyingType = null;

            if (!string.IsNullOrEmpty(typeName)) {
                if (isPrimitiveType)
                    underlyingType = GetPrimitiveType(typeName);

                if (underlyingType == null)
                    underlyingType = GetFrameworkType(typeName);
            }

            return underlyingType;
        }

        public static bool IsPrimitiveType(string name) {
            return PrimitiveTypeNames.Contains(name);
        }

        /// <summary>
        /// Instances of this class, wrapped ones included, are returned unchanged, so wrapping
        /// twice never nests wrappers.
        /// </summary>
        public static OpcUaDataTypeInfo Wrap(OpcUaDataTypeDictionary typeDictionary, OpcDataTypeInfo type) {
            if (type is OpcUaDataTypeInfo typeNative)
                return typeNative;

            return new WrappedTypeInfo(typeDictionary, type);
        }

        /// <summary>
        /// The defining type is this type unless the field names a source type that the type system
        /// can resolve.
        /// </summary>
        protected virtual OpcDataFieldInfo GetFieldCore(FieldType field) {
            OpcDataTypeSystem typeSystem = TypeDictionary.TypeSystem;
            OpcDataTypeInfo fieldDefiningType = this;
            XmlQualifiedName fieldSource = field.SourceType;

            if (fieldSource != null) {
                var sourceType = typeSystem.GetType(fieldSource);

                if (sourceType != null)
                    fieldDefiningType = sourceType;
            }

            OpcDataTypeInfo fieldType = null;
            XmlQualifiedName fieldTypeName = field.TypeName;

            if (fieldTypeName != null) {
                OpcDataTypeDictionary typeDictionary = TypeDictionary;
                string typeNameSpace = fieldTypeName.Namespace;

                // Resolve the built-in or well-known type reference by name.
                fieldType = typeSystem.GetType(fieldTypeName);

                // An unknown name gets a placeholder type. It goes in the dictionary for the
                // name's namespace, in this type's dictionary when the namespace is empty, or in
                // the empty dictionary when no dictionary exists for the namespace.
                if (fieldType == null) {
                    if (typeNameSpace.Length != 0)
                        typeDictionary = typeSystem.GetDictionary(typeNameSpace);

                    if (typeDictionary == null)
                        typeDictionary = typeSystem.EmptyDictionary;

                    fieldType = OpcDataTypeInfo.CreateUnknownInfo(typeDictionary, fieldTypeName);
                }
            }

            // A field with no type name gets the empty type, so the field info never receives a
            // null type.
            if (fieldType == null)
                fieldType = typeSystem.EmptyDictionary.EmptyType;

            // A fixed length or a length field makes the field an array of its element type,
            // except when the length counts bytes, where the type stays scalar.
            if (!field.IsLengthInBytes &&
                (field.LengthSpecified || !string.IsNullOrEmpty(field.LengthField))) {
                fieldType = fieldType.MakeArrayType();
            }

            return new OpcUaStructDataFieldInfo(field, this, fieldDefiningType, fieldType, field.Name);
        }

        /// <summary>
        /// Each enum value is declared and defined by this type and shares
        /// OpcDataTypeSystem.EnumFieldType.
        /// </summary>
        protected virtual OpcDataFieldInfo GetFieldCore(EnumeratedValue value) {
            return new OpcUaEnumDataFieldInfo(value, this, this, OpcDataTypeSystem.EnumFieldType, value.Name);
        }

        /// <summary>
        /// Base fields come first, then description fields in declaration order, with null entries
        /// skipped. As an iterator, nothing is resolved until enumeration, and each enumeration
        /// builds new field infos.
        /// </summary>
        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore() {
            foreach (var field in base.GetFieldsCore())
                yield return field;

            if (content is StructuredType structuredType) {
                var structFields = structuredType.Field;

                if (structFields != null) {
                    for (int i = 0; i < structFields.Length; i++) {
                        var structField = structFields[i];

                        if (structField == null)
                            continue;

                        yield return GetFieldCore(structField);
                    }
                }
            }
            else if (content is EnumeratedType enumeratedType) {
                var enumFields = enumeratedType.EnumeratedValue;

                if (enumFields != null) {
                    for (int i = 0; i < enumFields.Length; i++) {
                        var enumField = enumFields[i];

                        if (enumField == null)
                            continue;

                        yield return GetFieldCore(enumField);
                    }
                }
            }
        }

        /// <summary>
        /// The name-based mapping wins; the base result is used only when it returns null.
        /// </summary>
        protected override Type GetUnderlyingType() {
            return GetUnderlyingType(Name.Value, IsPrimitive) ?? base.GetUnderlyingType();
        }

        private static Type GetFrameworkType(string typeName) {
            if (typeName == MC.Q(-2143137650))
                return typeof(XmlElement);

            if (typeName == MC.Q(-2142814745) || typeName == MC.Q(-2142814761))
                return typeof(string);

            return null;
        }

        private static Type GetPrimitiveType(string typeName) {
            if (typeName == MC.Q(-2142814845))
                return typeof(Bit);

            if (typeName == MC.Q(-2143137736))
                return typeof(Number);

            if (typeName == MC.Q(-2143137441))
                return typeof(float);

            if (typeName == MC.Q(-2142814730))
                return typeof(char);

            // Any other name is resolved by prefixing a fixed namespace string and calling
            // Type.GetType, which returns null when no such type is found.
            return Type.GetType(MC.Q(-2142983793) + typeName);
        }

        /// <summary>
        /// Synthesizes a TypeDescription from the source before the base constructor runs, keeps
        /// the source's id and name, and exposes the original object as Source.
        /// </summary>
        private class WrappedTypeInfo : OpcUaDataTypeInfo
        {
            public WrappedTypeInfo(OpcUaDataTypeDictionary typeDictionary, OpcDataTypeInfo source)
                : base(CreateContent(source), typeDictionary, source.TypeId, source.Name) {
                Source = source;
            }

            public OpcDataTypeInfo Source { get; }

            /// <summary>
            /// Opaque is tested first, then struct, else generic, so enums go through the opaque
            /// branch. Name, QName, documentation and byte order are copied afterwards for every
            /// kind, and the base constructor then derives XmlName from the copied QName.
            /// </summary>
            private static TypeDescription CreateContent(OpcDataTypeInfo source) {
                TypeDescription content = null;

                if (source.IsOpaque)
                    content = CreateOpaque(source);
                else if (source.IsStruct)
                    content = CreateStruct(source);
                else
                    content = CreateGeneric(source);

                content.Name = source.Name.Value;
                content.QName = source.XmlName;
                content.Documentation = (Opc.Ua.Schema.Binary.Documentation)source.Documentation;

                // Byte order is marked specified only when the source has one, so the wrapper's
                // ByteOrder otherwise falls back to the base.
                if (source.ByteOrder != null) {
                    content.DefaultByteOrder = (Opc.Ua.Schema.Binary.ByteOrder)source.ByteOrder.Value;
                    content.DefaultByteOrderSpecified = true;
                }

                return content;
            }

            /// <summary>
            /// Reached only through CreateOpaque, which stores the result as an OpaqueType.
            /// </summary>
            private static EnumeratedType CreateEnum(OpcDataTypeInfo source) {
                var fields = CreateEnumFields(source.GetFields());

                var content = new EnumeratedType {
                    EnumeratedValue = fields
                };

                return content;
            }

            /// <summary>
            /// Values are written only when the first field's type is int or an enum backed by int.
            /// Every field's static value is then converted with Convert.ToInt32; otherwise all
            /// values are 0 and flagged unspecified. An empty input gives an empty array.
            /// </summary>
            private static EnumeratedValue[] CreateEnumFields(OpcDataFieldInfo[] fields) {
                bool hasValue = fields.FirstOrDefault()?.FieldType?.UnderlyingType == typeof(int);

                if (!hasValue) {
                    var fieldType = fields.FirstOrDefault()?.FieldType?.UnderlyingType;

                    if (fieldType != null && fieldType.IsEnum)
                        hasValue = Enum.GetUnderlyingType(fieldType) == typeof(int);
                }

                return fields
                    .Select(field => new { Field = field, Value = hasValue ? (int?)Convert.ToInt32(field.GetValue(null)) : null })
                    .Select(value => new EnumeratedValue {
                        Name = value.Field.Name,
                        Documentation = (Opc.Ua.Schema.Binary.Documentation)value.Field.Documentation,
                        Value = value.Value ?? default,
                        ValueSpecified = value.Value != null
                    })
                    .ToArray();
            }

            private static TypeDescription CreateGeneric(OpcDataTypeInfo source) {
                var content = new TypeDescription();
                return content;
            }

            /// <summary>
            /// The bit size is narrowed to int by the cast, and ByteOrderSignificant is cleared for
            /// every opaque or enum content built here.
            /// </summary>
            private static OpaqueType CreateOpaque(OpcDataTypeInfo source) {
                OpaqueType content = null;

                if (source.IsEnum)
                    content = CreateEnum(source);
                else
                    content = new OpaqueType();

                // Set the bit size of the opaque type.

                if (source.SizeInBits != null) {
                    content.LengthInBits = (int)source.SizeInBits.Value;
                    content.LengthInBitsSpecified = true;
                }

                content.ByteOrderSignificant = false;

                return content;
            }

            /// <summary>
            /// The struct's base type refers to the source base type's XmlName and stays null when
            /// the source has no base type.
            /// </summary>
            private static StructuredType CreateStruct(OpcDataTypeInfo source) {
                var fields = CreateStructFields(source.GetFields());
                var attributes = source.CustomAttributes;

                var content = new StructuredType {
                    BaseType = source.BaseType?.XmlName,
                    Field = fields
                };

                return content;
            }

            /// <summary>
            /// A field gets a SourceType only when its declaring type differs from its reflected
            /// type, i.e. when it is inherited. A missing length is written as 0 and flagged
            /// unspecified, and a length of -1 is unspecified too. Without a switch the conditions
            /// fall back to Bit, the operand to Equals and the value to 0, while the Specified
            /// flags follow the Operator and Value flags of the conditions.
            /// </summary>
            private static FieldType[] CreateStructFields(OpcDataFieldInfo[] fields) {
                // Each stage wraps the previous anonymous object under Value, so the final
                // projection reaches the original field through six Value hops. Adding or removing
                // a stage changes how many hops every later access needs.
                var values = fields
                    .Select(field => new { Field = field, Attributes = field.CustomAttributes })
                    .Select(value => new { Value = value, DeclaringType = value.Field.DeclaringType == value.Field.ReflectedType ? null : value.Field.DeclaringType })
                    .Select(value => new { Value = value, Length = value.Value.Field.Length })
                    .Select(value => new { Value = value, Switch = value.Value.Value.Field.Switch })
                    .Select(value => new { Value = value, Conditions = value.Switch?.Conditions ?? OpcMemberSwitchConditions.Bit })
                    .Select(value => new { Value = value, ConditionOperator = value.Conditions.HasFlag(OpcMemberSwitchConditions.Operator) })
                    .Select(value => new { Value = value, ConditionValue = value.Value.Conditions.HasFlag(OpcMemberSwitchConditions.Value) })

                    .Select(value => new FieldType {
                        Name = value.Value.Value.Value.Value.Value.Value.Field.Name,
                        Documentation = (Opc.Ua.Schema.Binary.Documentation)value.Value.Value.Value.Value.Value.Value.Field.Documentation,
                        TypeName = value.Value.Value.Value.Value.Value.Value.Field.FieldType.XmlName,
                        SourceType = value.Value.Value.Value.Value.Value.DeclaringType?.XmlName,

                        LengthField = value.Value.Value.Value.Value.Value.Value.Field.LengthField?.Name,
                        Length = (uint)(value.Value.Value.Value.Value.Length?.Value ?? 0L),
                        LengthSpecified = (value.Value.Value.Value.Value.Length?.Value ?? -1L) != -1L,
                        IsLengthInBytes = false,

                        SwitchField = value.Value.Value.Value.Value.Value.Value.Field.SwitchField?.Name,
                        SwitchOperand = (SwitchOperand)(value.Value.Value.Value.Switch?.Operator ?? OpcMemberSwitchOperator.Equals),
                        SwitchOperandSpecified = value.Value.ConditionOperator,
                        SwitchValue = (uint)(value.Value.Value.Value.Switch?.Value ?? 0L),
                        SwitchValueSpecified = value.ConditionValue,

                        Terminator = null
                    })

                    .ToArray();

                return values;
            }
        }
    }
}

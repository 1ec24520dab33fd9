/*
 * Exposes an OpcDynamicDataType through the OpcDataTypeInfo model. Flags, encodings, declarations
 * and documentation are forwarded to the wrapped type, while the base type and field types are
 * resolved through the owning dictionary's type system: first by CLR type, then by XML qualified
 * name, with array rank applied again afterwards. A dynamic type that the type system does not
 * know becomes an UnknownTypeInfo placeholder, and a member typed as the wrapped type itself
 * resolves to this instance. The base type is cached after it is first resolved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using Opc.DaldaNix;


namespace Opc.DaldaNix
{
    internal class OpcDynamicDataTypeInfo : OpcDataTypeInfo
    {
        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcDynamicDataType type;

        /// <summary>
        /// Cache for BaseType; it stays null and is resolved again on the next access whenever no
        /// info is found.
        /// </summary>
        private OpcDataTypeInfo baseType;

        #endregion

        #region Constructors

        /// <summary>
        /// The base call reads the id and name through null-conditional access, so a null type
        /// reaches the check below instead of failing inside the initializer.
        /// </summary>
        public OpcDynamicDataTypeInfo(OpcDynamicDataType type, OpcDataTypeDictionary typeDictionary)
            : base(typeDictionary, type?.TypeId ?? OpcNodeId.Null, type?.Name ?? OpcName.Null)
        {
            type.ThrowIfNull(nameof(type));

            this.type = type;
        }

        #endregion

        #region Properties

        public override OpcDataTypeInfo BaseType
        {
            get
            {
                // The order of checks matters. A base that is already type info is used as is.
                // Otherwise the type system is asked, and only a dynamic base it does not know
                // becomes an unknown placeholder.
                if (baseType == null)
                {
                    var type = this.type.BaseType;

                    if (type is OpcDataTypeInfo typeInfo)
                    {
                        baseType = typeInfo;
                    }
                    else
                    {
                        baseType = GetTypeInfo(type);

                        if (!(baseType != null) &&
                            type is OpcDynamicDataType dynamicType)
                        {
                            baseType = CreateUnknown(dynamicType);
                        }
                    }
                }

                return baseType;
            }
        }

        public override OpcDataTypeDeclarations Declarations => type.Declarations;

        public override string Documentation => type.Description;

        public override OpcEncoding[] Encodings => type.Encodings;

        public override OpcEncodingMask EncodingMask =>
            type.EncodingMask ?? base.EncodingMask;

        public override bool IsArray => type.IsArray;

        public override bool IsEnum => type.IsEnum;

        public override bool IsOpaque => type.IsOpaque;

        public override bool IsPrimitive => type.IsPrimitive;

        public override bool IsStruct => type.IsStruct;

        public override bool IsUnion => type.IsUnion;

        #endregion

        #region Methods

        /// <summary>
        /// Gets the XML qualified name for the specified .NET type.
        /// </summary>
        public static XmlQualifiedName GetXmlName(Type type, OpcDataTypeDictionary typeDictionary)
        {
            return OpcDataTypeInfo.GetXmlName(type?.GetName(), typeDictionary);
        }

        internal static OpcDynamicDataTypeInfo CreateUnknown(OpcDynamicDataType type, OpcDynamicDataTypeDictionary typeDictionary)
        {
            return new UnknownTypeInfo(type, typeDictionary);
        }

        internal override OpcEnumType GetEnumType()
        {
            return type.GetEnumType();
        }

        /// <summary>
        /// Only one array level is unwrapped. For a member that is an array of the wrapped type,
        /// the element resolves to this, and MakeArrayType turns it back into an array, so a
        /// self-referencing type never gets a placeholder of itself. An element type that resolves
        /// to nothing and is not dynamic leaves the field type null. An unresolved declaring type
        /// falls back to this.
        /// </summary>
        protected virtual OpcDataFieldInfo GetFieldCore(OpcDynamicDataTypeMember member)
        {
            var declaringType = member.DeclaringType;
            var declaringTypeInfo = GetTypeInfo(declaringType) ?? this;

            var fieldType = member.FieldType;
            var isFieldTypeArray = fieldType.IsArray;

            if (isFieldTypeArray)
            {
                fieldType = fieldType.GetElementType();
            }

            var fieldTypeInfo = fieldType as OpcDataTypeInfo ?? GetTypeInfo(fieldType);

            if (fieldTypeInfo == null &&
                fieldType is OpcDynamicDataType dynamicType)
            {
                if (type == dynamicType)
                {
                    fieldTypeInfo = this;
                }
                else
                {
                    fieldTypeInfo = CreateUnknown(dynamicType);
                }
            }

            if (fieldTypeInfo != null && isFieldTypeArray)
            {
                fieldTypeInfo = fieldTypeInfo.MakeArrayType();
            }

            return new OpcDynamicDataFieldInfo(member, this, declaringTypeInfo, fieldTypeInfo, member.Name);
        }

        /// <summary>
        /// Inherited fields come first, then one field for each non-null member. The sequence is
        /// lazy, so field infos and any placeholders are built again on every enumeration.
        /// </summary>
        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            foreach (var field in base.GetFieldsCore())
            {
                yield return field;
            }

            var members = type.GetMembers();

            foreach (var member in members)
            {
                if (member != null)
                {
                    yield return GetFieldCore(member);
                }
            }
        }

        protected override Type GetUnderlyingType()
        {
            return type.UnderlyingType;
        }

        private OpcDynamicDataTypeInfo CreateUnknown(OpcDynamicDataType type)
        {
            // The cast throws InvalidCastException unless the owning dictionary is an
            // OpcDynamicDataTypeDictionary.
            var typeDictionary = (OpcDynamicDataTypeDictionary)TypeDictionary;
            return CreateUnknown(type, typeDictionary);
        }

        /// <summary>
        /// Looks up the elementary type, and on a miss its XML name, then wraps the result for
        /// arrays: rank 2 gives MakeArrayType(2), while rank 1 uses the parameterless overload. The
        /// result is null if both lookups miss.
        /// </summary>
        private OpcDataTypeInfo GetTypeInfo(Type type)
        {
            var elementType = type.GetElementaryType();
            var typeSystem = TypeDictionary.TypeSystem;

            var typeInfo = typeSystem.GetType(elementType);

            if (typeInfo == null)
            {
                var typeName = GetXmlName(elementType);
                typeInfo = typeSystem.GetType(typeName);
            }

            if (type.IsArray && typeInfo != null)
            {
                var rank = type.GetArrayRank();

                if (rank == 1)
                {
                    typeInfo = typeInfo.MakeArrayType();
                }
                else
                {
                    typeInfo = typeInfo.MakeArrayType(rank);
                }
            }

            return typeInfo;
        }

        /// <summary>
        /// Returns this for the wrapped type itself, so it is never looked up in the type system.
        /// Returns null for null or for a type with no CLR underlying type.
        /// </summary>
        private OpcDataTypeInfo GetTypeInfo(IOpcDataTypeInfo type)
        {
            if (type == null)
            {
                return null;
            }

            if (this.type == type)
            {
                return this;
            }

            if (type.UnderlyingType == null)
            {
                return null;
            }

            return GetTypeInfo(type.UnderlyingType);
        }

        /// <summary>
        /// The name's namespace comes from this type's encoding when one is set, otherwise from the
        /// type dictionary.
        /// </summary>
        private XmlQualifiedName GetXmlName(Type type)
        {
            var encodings = type.GetEncodings();
            var encoding = Encoding;

            if (encoding == null)
            {
                return GetXmlName(type, TypeDictionary);
            }
            else
            {
                return OpcDataTypeInfo.GetXmlName(type?.GetName(), encoding.Namespace);
            }
        }

        #endregion

        #region UnknownTypeInfo

        /// <summary>
        /// Placeholder for a dynamic type the type system does not know; it differs from its base
        /// class only in that IsUnknown is true.
        /// </summary>
        private class UnknownTypeInfo : OpcDynamicDataTypeInfo
        {
            public UnknownTypeInfo(OpcDynamicDataType type, OpcDynamicDataTypeDictionary typeDictionary)
                : base(type, typeDictionary)
            {
            }

            public override bool IsUnknown => true;
        }

        #endregion
    }
}

/*
 * Presents an OpcReflectedDataType as an OpcDataTypeInfo. Most properties read straight through to
 * the wrapped type, while the base type and the field types are resolved against the dictionary's
 * type system. GetTypeInfo looks a type up by its elementary type, falls back to its XML name, and
 * then applies the array rank again. When nothing is found and the type is reflected, an
 * UnknownTypeInfo stands in for it. GetXmlName qualifies a name by the namespace of an encoding
 * the type selects for the dictionary's encoding type, and otherwise by the dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataTypeInfo :
        OpcDataTypeInfo
    {
        //
        // Readonly, private fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcReflectedDataType type;

        //
        // Mutable, private fields

        private OpcDataTypeInfo baseType;

        //
        // OpcReflectedDataTypeInfo.Constructors

        public OpcReflectedDataTypeInfo(
            OpcReflectedDataType type,
            OpcDataTypeDictionary typeDictionary)
            : base(
                typeDictionary,
                type?.TypeId ?? OpcNodeId.Null,
                type?.Name ?? OpcName.Null)
        {
            // The null-conditional arguments above let the base constructor run even when type is
            // null, so type is checked here, after the base call.
            type.AssertParameter(nameof(type));

            this.type = type;
        }

        //
        // OpcReflectedDataTypeInfo.Members

        public override OpcDataTypeInfo BaseType
        {
            get
            {
                // Null means not yet resolved. If every lookup below fails, the field stays null
                // and the lookup is repeated on the next read.
                if (this.baseType == null)
                {
                    var baseTypeInfo = this.type.BaseType;
                    // A base that is already a type info is used directly, with no lookup in the
                    // type system.
                    var baseTypeInfoInfo = baseTypeInfo as OpcDataTypeInfo;

                    if (baseTypeInfoInfo != null)
                    {
                        this.baseType = baseTypeInfoInfo;
                    }
                    else
                    {
                        this.baseType = this.GetTypeInfo(baseTypeInfo);

                        if (this.baseType == null)
                        {
                            // Only a reflected base gets an unknown placeholder; any other
                            // unresolved base leaves BaseType null.
                            if (baseTypeInfo is OpcReflectedDataType baseReflectedType)
                            {
                                this.baseType = this.CreateUnknown(baseReflectedType);
                            }
                        }
                    }
                }

                return this.baseType;
            }
        }

        public override OpcDataTypeDeclarations Declarations
        {
            get => this.type.Declarations;
        }
        public override string Documentation
        {
            get => this.type.Description;
        }

        public int EncodingBits
        {
            get => this.type.EncodingBits;
        }
        public int EncodingBytes
        {
            get => this.type.EncodingBytes;
        }

        public override OpcEncoding[] Encodings
        {
            get => this.type.Encodings;
        }
        public override OpcEncodingMask EncodingMask
        {
            // The wrapped type's mask takes precedence; the base class value is used only when
            // that mask is null.
            get => this.type.EncodingMask ??
                base.EncodingMask;
        }

        public override bool IsArray
        {
            get => this.type.IsArray;
        }
        public override bool IsEnum
        {
            get => this.type.IsEnum;
        }
        public override bool IsOpaque
        {
            get => this.type.IsOpaque;
        }
        public override bool IsPrimitive
        {
            get => this.type.IsPrimitive;
        }
        public override bool IsStruct
        {
            get => this.type.IsStruct;
        }
        public override bool IsUnion
        {
            get => this.type.IsUnion;
        }

        /// <summary>
        /// A null type passes a null name on to the name-based overload.
        /// </summary>
        public static XmlQualifiedName GetXmlName(Type type, OpcDataTypeDictionary typeDictionary) =>
            GetXmlName(type?.GetName(), typeDictionary);

        /// <summary>
        /// Builds the placeholder whose IsUnknown is true, for referenced reflected types that the
        /// type system cannot resolve.
        /// </summary>
        internal static OpcReflectedDataTypeInfo CreateUnknown(
            OpcReflectedDataType type,
            OpcReflectedDataTypeDictionary typeDictionary) => new UnknownTypeInfo(type, typeDictionary);

        internal override OpcEnumType GetEnumType() =>
            this.type.GetEnumType();

        //
        // OpcReflectedDataTypeInfo.Members (Helpers)

        protected virtual OpcDataFieldInfo GetFieldCore(
            OpcReflectedDataTypeMember member)
        {
            var declaringType = member.DeclaringType;
            // Falls back to this info when the declaring type cannot be resolved, so every field
            // still gets a declaring info.
            var declaringTypeInfo = this.GetTypeInfo(declaringType) ?? this;
            var memberType = member.FieldType;
            var memberTypeInfo = this.GetTypeInfo(memberType);

            // An unresolved field type becomes an unknown placeholder only if it is reflected;
            // otherwise the field is created with a null type info.
            if (memberTypeInfo == null)
            {
                var reflectedType = memberType as OpcReflectedDataType;

                if (reflectedType != null)
                {
                    memberTypeInfo = this.CreateUnknown(reflectedType);
                }
            }

            return new OpcReflectedDataFieldInfo(
                member,
                this,
                declaringTypeInfo,
                memberTypeInfo,
                member.Name);
        }

        /// <summary>
        /// Yields the base fields first, then one field per non-null member of the wrapped type, in
        /// the order GetMembers returns them.
        /// </summary>
        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            foreach (var fieldInfo in base.GetFieldsCore())
            {
                yield return fieldInfo;
            }

            var reflectedMembers = this.type.GetMembers();

            for (var index = 0; index < reflectedMembers.Length; index++)
            {
                var reflectedMember = reflectedMembers[index];

                if (reflectedMember != null)
                {
                    yield return this.GetFieldCore(reflectedMember);
                }
            }
        }

        protected override Type GetUnderlyingType() =>
            this.type.UnderlyingType;

        private OpcReflectedDataTypeInfo CreateUnknown(OpcReflectedDataType type)
        {
            // Requires the owning dictionary to be an OpcReflectedDataTypeDictionary, because the
            // cast throws InvalidCastException for any other dictionary.
            var typeDictionary = (OpcReflectedDataTypeDictionary)this.TypeDictionary;
            return CreateUnknown(type, typeDictionary);
        }

        /// <summary>
        /// Looks up type.GetElementaryType() and, when type is an array, builds the array again
        /// over the found info. Example: rank 1 uses MakeArrayType(), and int[,] has rank 2, so it
        /// uses MakeArrayType(2).
        /// </summary>
        private OpcDataTypeInfo GetTypeInfo(Type type)
        {
            var elementaryType = type.GetElementaryType();
            var typeSystem = this.TypeDictionary.TypeSystem;
            var typeInfo = typeSystem.GetType(elementaryType);

            // Falls back to a lookup by XML name when the type system has no entry for the CLR
            // type.
            if (typeInfo == null)
            {
                var typeName = this.GetXmlName(elementaryType);
                typeInfo = typeSystem.GetType(typeName);
            }

            // An unresolved element leaves the result null, even for arrays.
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
        private OpcDataTypeInfo GetTypeInfo(IOpcDataTypeInfo type)
        {
            if (type == null)
            {
                return null;
            }
            else if (ReferenceEquals(this.type, type))
            {
                return this;
            }

            return this.GetTypeInfo(type.UnderlyingType);
        }

        private XmlQualifiedName GetXmlName(Type type)
        {
            var encoding = EncodingSelector.Select<OpcEncoding>(OpcEncoding.Of(this.TypeDictionary.EncodingType, type.GetEncodings()));

            // Without an encoding of the type's own, the name is qualified by the dictionary;
            // otherwise by the encoding's namespace.
            if (encoding == null)
            {
                return GetXmlName(type, this.TypeDictionary);
            }

            return GetXmlName(type?.GetName(), encoding.Namespace);
        }

        //
        // OpcReflectedDataTypeInfo.Nested types

        private class UnknownTypeInfo :
            OpcReflectedDataTypeInfo
        {
            /// <summary>
            /// Differs from its base only in reporting IsUnknown; all of its data still come from
            /// the wrapped reflected type.
            /// </summary>
            public UnknownTypeInfo(OpcReflectedDataType type, OpcReflectedDataTypeDictionary typeDictionary)
                : base(type, typeDictionary)
            {
            }

            /// <summary>
            /// Returns true because this class stands in for unresolved types.
            /// </summary>
            public override bool IsUnknown => true;
        }
    }
}

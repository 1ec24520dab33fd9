/*
 * Adapts a reflected data type to the OpcDataTypeInfo model of a dictionary. Most properties
 * forward to the wrapped OpcReflectedDataType, while base and field types are resolved through the
 * dictionary's type system. Resolution looks a CLR type up directly, then by its XML name, and
 * rebuilds array types around the element result. A reflected type that still resolves to nothing
 * is represented by an UnknownTypeInfo placeholder that reports IsUnknown. The base type is
 * resolved once and cached, and fields are produced lazily after those of the base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataTypeInfo : OpcDataTypeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcReflectedDataType type;

        private OpcDataTypeInfo baseType;

        /// <summary>
        /// The null-conditional arguments keep the base constructor call from dereferencing a null
        /// type before Debug.Requires checks it.
        /// </summary>
        public OpcReflectedDataTypeInfo(OpcReflectedDataType type, OpcDataTypeDictionary typeDictionary) : base(typeDictionary, type?.TypeId ?? OpcNodeId.Null, type?.Name ?? OpcName.Null)
        {
            Debug.Requires(type, nameof(type));

            this.type = type;
        }

        public override OpcDataTypeInfo BaseType
        {
            get
            {
                // Cached after the first non-null result. If nothing resolves, the lookup is
                // repeated on the next access.
                if (this.baseType == null)
                {
                    var baseType = this.type.BaseType;

                    if (baseType is OpcDataTypeInfo info)
                    {
                        this.baseType = info;
                    }
                    else
                    {
                        this.baseType = this.GetTypeInfo(baseType);

                        if (this.baseType == null && baseType is OpcReflectedDataType reflectedType)
                        {
                            this.baseType = CreateUnknown(reflectedType);
                        }
                    }
                }

                return this.baseType;
            }
        }

        public override OpcDataTypeDeclarations Declarations => this.type.Declarations;

        public override string Documentation => this.type.Description;

        public int EncodingBits => this.type.EncodingBits;

        public int EncodingBytes => this.type.EncodingBytes;

        public override OpcEncoding[] Encodings => this.type.Encodings;

        /// <summary>
        /// Falls back to the base class mask when the reflected type defines none.
        /// </summary>
        public override OpcEncodingMask EncodingMask => this.type.EncodingMask ?? base.EncodingMask;

        public override bool IsArray => this.type.IsArray;

        public override bool IsEnum => this.type.IsEnum;

        public override bool IsOpaque => this.type.IsOpaque;

        public override bool IsPrimitive => this.type.IsPrimitive;

        public override bool IsStruct => this.type.IsStruct;

        public override bool IsUnion => this.type.IsUnion;

        public static XmlQualifiedName GetXmlName(Type type, OpcDataTypeDictionary typeDictionary)
        {
            return OpcDataTypeInfo.GetXmlName(type?.GetName(), typeDictionary);
        }

        internal static OpcReflectedDataTypeInfo CreateUnknown(OpcReflectedDataType type, OpcReflectedDataTypeDictionary typeDictionary)
        {
            return new UnknownTypeInfo(type, typeDictionary);
        }

        internal override OpcEnumType GetEnumType()
        {
            return this.type.GetEnumType();
        }

        protected virtual OpcDataFieldInfo GetFieldCore(OpcReflectedDataTypeMember member)
        {
            var declaringType = member.DeclaringType;
            // A member is encoded against the info of the type that declares it. If that type
            // cannot be resolved, this type is used instead.
            var encodingType = this.GetTypeInfo(declaringType) ?? this;

            var memberFieldType = member.FieldType;
            var fieldType = this.GetTypeInfo(memberFieldType);

            if (fieldType == null && memberFieldType is OpcReflectedDataType reflectedType)
            {
                fieldType = CreateUnknown(reflectedType);
            }

            var field = new OpcReflectedDataFieldInfo(
                member,
                this,
                encodingType,
                fieldType,
                member.Name);

            return field;
        }

        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            foreach (var field in base.GetFieldsCore())
            {
                yield return field;
            }

            var members = this.type.GetMembers();

            // Null slots in the member array are skipped, so fewer fields than the array length
            // can be produced.
            for (var index = 0; index < members.Length; index++)
            {
                if (members[index] != null)
                {
                    yield return this.GetFieldCore(members[index]);
                }
            }
        }

        protected override Type GetUnderlyingType()
        {
            return this.type.UnderlyingType;
        }

        private OpcReflectedDataTypeInfo CreateUnknown(OpcReflectedDataType type)
        {
            // The cast throws InvalidCastException if this info belongs to a dictionary of another
            // kind.
            var typeDictionary = (OpcReflectedDataTypeDictionary)this.TypeDictionary;
            return CreateUnknown(type, typeDictionary);
        }

        /// <summary>
        /// For a two-dimensional array type, the info found for its elementary type is wrapped by
        /// MakeArrayType(2); rank 1 uses the parameterless overload. When neither lookup finds an
        /// info, null is returned and the array shape is dropped.
        /// </summary>
        private OpcDataTypeInfo GetTypeInfo(Type type)
        {
            var typeElementary = type.GetElementaryType();

            var typeSystem = this.TypeDictionary.TypeSystem;

            var typeInfo = typeSystem.GetType(typeElementary);

            if (typeInfo == null)
            {
                var typeName = this.GetXmlName(typeElementary);
                typeInfo = typeSystem.GetType(typeName);
            }

            if (type.IsArray && typeInfo != null)
            {
                var typeRank = type.GetArrayRank();

                if (typeRank == 1)
                {
                    typeInfo = typeInfo.MakeArrayType();
                }
                else
                {
                    typeInfo = typeInfo.MakeArrayType(typeRank);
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

            // Returning this for the wrapped type lets a type whose field or base refers back to
            // itself resolve without a type system lookup.
            if (this.type == type)
            {
                return this;
            }

            return this.GetTypeInfo(type.UnderlyingType);
        }

        /// <summary>
        /// Uses the namespace of the first encoding that matches the dictionary's encoding type.
        /// Without such an encoding, the name falls back to the dictionary-based overload.
        /// </summary>
        private XmlQualifiedName GetXmlName(Type type)
        {
            var encodings = type.GetEncodings();

            var encoding = ArrayHelpers.FirstElementOrDefault(OpcEncoding.Of(this.TypeDictionary.EncodingType, encodings));

            if (encoding == null)
            {
                return GetXmlName(type, this.TypeDictionary);
            }

            var typeName = type?.GetName();
            var typeNamespace = encoding.Namespace;

            return GetXmlName(typeName, typeNamespace);
        }

        /// <summary>
        /// Placeholder for a reflected type the type system does not know. It behaves like its
        /// parent apart from reporting IsUnknown.
        /// </summary>
        private class UnknownTypeInfo : OpcReflectedDataTypeInfo
        {
            public UnknownTypeInfo(OpcReflectedDataType type, OpcReflectedDataTypeDictionary typeDictionary) : base(type, typeDictionary)
            {
            }

            public override bool IsUnknown => true;
        }
    }
}

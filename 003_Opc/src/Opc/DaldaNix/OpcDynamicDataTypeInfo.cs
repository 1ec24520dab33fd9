/*
 * Presents an OpcDynamicDataType to the general type system as an OpcDataTypeInfo bound to a
 * dictionary, forwarding flags, encodings and documentation to the wrapped type. Base and field
 * types are resolved lazily. A referenced type that is already an OpcDataTypeInfo is used
 * directly. One with a CLR underlying type is looked up in the dictionary's type system, by type
 * and then by XML name. A dynamic type that resolves to nothing is replaced by an unknown
 * placeholder. References back to the wrapped type resolve to this instance, so self-referencing
 * structures create no new infos.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace Opc.DaldaNix
{
    internal class OpcDynamicDataTypeInfo : OpcDataTypeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcDynamicDataType type;
        /// <summary>
        /// Cache for BaseType. It stays null while no base can be resolved, so that case is
        /// recomputed on every read.
        /// </summary>
        private OpcDataTypeInfo baseType;

        public OpcDynamicDataTypeInfo(OpcDynamicDataType type, OpcDataTypeDictionary typeDictionary)
            : base(
                  typeDictionary,
                  type?.TypeId ?? OpcNodeId.Null,
                  type?.Name ?? OpcName.Null)
        {
            OpcValidate.NotNull(type, nameof(type));

            this.type = type;
        }

        public override OpcDataTypeInfo BaseType
        {
            get
            {
                // Order of attempts: use the base directly if it is already a type info; otherwise
                // resolve it through its CLR type; otherwise wrap a dynamic base as unknown. A
                // base of any other kind that cannot be resolved leaves the result null.
                if (this.baseType == null)
                {
                    IOpcDataTypeInfo baseType = this.type.BaseType;
                    if (baseType is OpcDataTypeInfo baseDataType)
                    {
                        this.baseType = baseDataType;
                    }
                    else
                    {
                        this.baseType = this.GetTypeInfo(baseType);
                        if (this.baseType == null && baseType is OpcDynamicDataType baseDynamicType)
                        {
                            this.baseType = this.CreateUnknown(baseDynamicType);
                        }
                    }
                }

                return this.baseType;
            }
        }

        public override OpcDataTypeDeclarations Declarations => this.type.Declarations;

        public override string Documentation => this.type.Description;

        public override OpcEncoding[] Encodings => this.type.Encodings;

        /// <summary>
        /// The wrapped type's mask wins; the base class's value is used only when that mask is
        /// null.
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

        /// <summary>
        /// Placeholders keep the dynamic type's id and name but report IsUnknown as true.
        /// </summary>
        internal static OpcDynamicDataTypeInfo CreateUnknown(OpcDynamicDataType type, OpcDynamicDataTypeDictionary typeDictionary)
        {
            return new UnknownTypeInfo(type, typeDictionary);
        }

        internal override OpcEnumType GetEnumType() => this.type.GetEnumType();

        /// <summary>
        /// Array field types are unwrapped, resolved as their element and then wrapped again with
        /// MakeArrayType(), so an int[] member resolves int and returns its array form. The field
        /// reports this info as its reflected type. As its declaring type it reports the info of
        /// the member's declaring type, or this one when that cannot be resolved.
        /// </summary>
        protected virtual OpcDataFieldInfo GetFieldCore(OpcDynamicDataTypeMember member)
        {
            OpcDynamicDataType declaringType = member.DeclaringType;
            OpcDataTypeInfo reflectedType = this.GetTypeInfo(declaringType) ?? this;

            IOpcDataTypeInfo fieldType = member.FieldType;
            bool fieldIsArray = fieldType.IsArray;
            if (fieldIsArray)
            {
                fieldType = fieldType.GetElementType();
            }

            OpcDataTypeInfo fieldTypeInfo =
                fieldType as OpcDataTypeInfo ??
                this.GetTypeInfo(fieldType);

            if (fieldTypeInfo == null && fieldType is OpcDynamicDataType fieldDynamicType)
            {
                // A member whose type is the wrapped type itself, as in a linked node pointing to
                // the next node, reuses this instance instead of a placeholder.
                if (this.type == fieldDynamicType)
                {
                    fieldTypeInfo = this;
                }
                else
                {
                    fieldTypeInfo = this.CreateUnknown(fieldDynamicType);
                }
            }

            if (fieldTypeInfo != null && fieldIsArray)
            {
                fieldTypeInfo = fieldTypeInfo.MakeArrayType();
            }

            return new OpcDynamicDataFieldInfo(
                member,
                this,
                reflectedType,
                fieldTypeInfo,
                member.Name);
        }

        /// <summary>
        /// Lazily yields inherited fields first and then one field per member, in member order,
        /// skipping null entries. A new field object is created on every enumeration.
        /// </summary>
        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            foreach (OpcDataFieldInfo field in base.GetFieldsCore())
            {
                yield return field;
            }

            OpcDynamicDataTypeMember[] members = this.type.GetMembers();
            foreach (OpcDynamicDataTypeMember member in members)
            {
                if (member is null)
                {
                    continue;
                }

                yield return this.GetFieldCore(member);
            }
        }

        protected override Type GetUnderlyingType() => this.type.UnderlyingType;

        /// <summary>
        /// Requires that this info was created with an OpcDynamicDataTypeDictionary; with any other
        /// dictionary the cast throws InvalidCastException.
        /// </summary>
        private OpcDynamicDataTypeInfo CreateUnknown(OpcDynamicDataType type)
        {
            var typeDictionary = (OpcDynamicDataTypeDictionary)this.TypeDictionary;
            return CreateUnknown(type, typeDictionary);
        }

        /// <summary>
        /// The lookup uses the type reduced by GetElementaryType, first by CLR type and then by XML
        /// name. For an array, the found info is wrapped with the same rank, using the rankless
        /// form for rank 1; int[,] becomes MakeArrayType(2).
        /// </summary>
        private OpcDataTypeInfo GetTypeInfo(Type type)
        {
            OpcDataTypeInfo typeInfo;

            Type elementType = type.GetElementaryType();
            OpcDataTypeSystem typeSystem = this.TypeDictionary.TypeSystem;

            typeInfo = typeSystem.GetType(elementType);

            if (typeInfo == null)
            {
                XmlQualifiedName typeXmlName = this.GetXmlName(elementType);
                typeInfo = typeSystem.GetType(typeXmlName);
            }

            if (type.IsArray && typeInfo != null)
            {
                int rank = type.GetArrayRank();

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
        /// Returns null for a missing type or one without a CLR underlying type, leaving the caller
        /// to decide whether to make a placeholder.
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

            return this.GetTypeInfo(type.UnderlyingType);
        }

        /// <summary>
        /// Uses the namespace of this type's encoding when there is one; otherwise derives the name
        /// from the dictionary.
        /// </summary>
        private XmlQualifiedName GetXmlName(Type type)
        {
            type.GetEncodings();

            OpcEncoding encoding = this.Encoding;
            if (encoding == null)
            {
                return GetXmlName(type, this.TypeDictionary);
            }

            return OpcDataTypeInfo.GetXmlName(type?.GetName(), encoding.Namespace);
        }

        /// <summary>
        /// Returned for base and field types that no lookup could resolve.
        /// </summary>
        private class UnknownTypeInfo : OpcDynamicDataTypeInfo
        {
            public UnknownTypeInfo(OpcDynamicDataType type, OpcDynamicDataTypeDictionary typeDictionary)
                : base(type, typeDictionary)
            {
            }

            /// <summary>
            /// A placeholder stands for a type the type system could not resolve, so it is unknown.
            /// </summary>
            public override bool IsUnknown => true;
        }
    }
}

/*
 * Wraps an OPC UA v104 data type definition, either a structure or an enum definition, as a type
 * entry of a type dictionary. The constructor resolves the XML name and captures the encodings.
 * The type-shape properties (struct, enum, union, primitive) are derived from the kind of
 * definition and from the base type, which is looked up through the dictionary's type system.
 * GetFieldsCore yields the base fields, then a union switch field, then this definition's own
 * fields, each built by a GetFieldCore overload. IsDecodable walks those fields, the base chain
 * and the nested definition types once, and then caches the answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Opc.DaldaNix
{
    using Opc.Ua;

    internal class OpcDataTypeDefinitionInfo : OpcDataTypeInfo, IOpcContainer<Opc.Ua.v104.DataTypeDefinition>
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly Opc.Ua.v104.DataTypeDefinition content;

        /// <summary>
        /// Cache behind IsDecodable: null until the first read, then the computed result. It is
        /// never cleared, which matches the readonly content.
        /// </summary>
        private bool? isDecodable;

        #region Constructors

        public OpcDataTypeDefinitionInfo(Opc.Ua.v104.DataTypeDefinition content, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name, IEnumerable<OpcEncoding> encodings) 
            : base(typeDictionary, typeId, name)
        {
            Assert.NotNull(content, nameof(content));

            this.content = content;

            // set the resolved XML name based on the specified node ID and name
            OpcNamespace xmlNamespace = name.Namespace;
            // A name whose namespace is not absolute borrows the namespace of the type ID, so the
            // XML name is qualified by the node's namespace instead.
            if (!xmlNamespace.IsAbsolute) xmlNamespace = typeId.Namespace;
            this.XmlName = new XmlQualifiedName(name.Value, xmlNamespace.Value);

            // ToArray takes a snapshot, so later changes to the caller's sequence do not reach
            // Encodings.
            this.Encodings = encodings.ToArray();
        }

        public OpcDataTypeDefinitionInfo(Opc.Ua.v104.DataTypeDefinition content, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name, OpcText description, IEnumerable<OpcEncoding> encodings) 
            : this(content, typeDictionary, typeId, name, encodings)
        {
            // Documentation stays null when no description is given.
            this.Documentation = description?.Value;
        }

        #endregion

        public override OpcDataTypeInfo BaseType
        {
            get
            {
                // Only structure definitions carry a base. Enums, a null BaseDataType and an
                // unresolvable ID all give null. A base that resolves to the ExtensionObject type
                // also gives null, so such structures count as having no base. That makes
                // IsPrimitive false and leaves IsUnion to its ID check.
                if (this.content is Opc.Ua.v104.StructureDefinition structureDefinition)
                {
                    // find the referenced type
                    Opc.Ua.NodeId baseDataType = structureDefinition.BaseDataType;
                    if (!Opc.Ua.NodeId.IsNull(baseDataType))
                    {
                        OpcDataTypeInfo result = this.TypeDictionary.TypeSystem.GetType(baseDataType);
                        if (result == null) return null;

                        if (result.UnderlyingType == typeof(Opc.Ua.ExtensionObject)) return null;
                        return result;
                    }
                }
                return null;
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        Opc.Ua.v104.DataTypeDefinition IOpcContainer<Opc.Ua.v104.DataTypeDefinition>.Content => this.content;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;

        public override OpcDataTypeDeclarations Declarations => OpcDataTypeDeclarations.Definition;

        public override string Documentation { get; }

        public override OpcEncoding[] Encodings { get; }

        public override OpcEncodingMask EncodingMask
        {
            get
            {
                if (this.content is Opc.Ua.v104.StructureDefinition structureDefinition)
                {
                    // Structures with optional fields switch to DefaultAuto; every other
                    // definition keeps the inherited mask.
                    if (structureDefinition.StructureType == StructureType.StructureWithOptionalFields)
                        return OpcEncodingMask.DefaultAuto;
                }
                return base.EncodingMask;
            }
        }

        public override bool IsEnum => this.content is Opc.Ua.v104.EnumDefinition;

        public override bool IsOpaque => false;

        /// <summary>
        /// A missing base type yields false.
        /// </summary>
        public override bool IsPrimitive => this.BaseType?.IsPrimitive ?? false;

        public override bool IsStruct => this.content is Opc.Ua.v104.StructureDefinition;

        public override bool IsUnion
        {
            get
            {
                OpcDataTypeInfo baseType = this.BaseType;

                // A type with no base type is a union only when its ID is in the default namespace
                // and is the UInt32 value 12756. Any other type without a base type is not a
                // union, and a type with a base type takes the answer from its base, recursively
                // up the chain.
                if (baseType == null && this.TypeId.Namespace.IsDefault)
                {
                    object value = this.TypeId.Value;
                    return value is UInt32 && (UInt32)value == 12756u;
                }

                if (baseType == null) return false;

                return baseType.IsUnion;
            }
        }

        internal bool IsDecodable
        {
            get
            {
                // Computed on first access with a fresh visited set, so each call starts its cycle
                // tracking empty.
                if (!this.isDecodable.HasValue)
                {
                    this.isDecodable = IsDecodableType(this, new HashSet<OpcDataTypeDefinitionInfo>());
                }
                return this.isDecodable.Value;
            }
        }

        internal override bool IsPublished => true;

        #region Private Methods

        /// <summary>
        /// Returns false as soon as any field in this type, its defined base chain or a nested
        /// defined field type has a value rank other than scalar or one dimension. The visited set
        /// is shared through the whole recursion, so a type reached by several paths is checked
        /// once. For example, struct A with a field of type B[], where B has a rank-2 field, gives
        /// false.
        /// </summary>
        private static bool IsDecodableType(OpcDataTypeDefinitionInfo type, HashSet<OpcDataTypeDefinitionInfo> visitedTypes)
        {
            // prevent static from referencing itself or camping on
            // complex data types that are referenced recursively 
            // within the type definition
            if (!visitedTypes.Add(type)) return true;

            // Ranks are read from the raw definition because GetFieldCore turns any rank of 1 or
            // more into an array type and so hides the original value.
            if (type.content is Opc.Ua.v104.StructureDefinition structureDefinition &&
                structureDefinition.Fields != null)
            {
                foreach (var field in structureDefinition.Fields)
                {
                    // check for unsupported value range
                    if (!IsFixedRank(field.ValueRank)) return false;
                }
            }

            // check the base type
            if (type.BaseType is OpcDataTypeDefinitionInfo definedBaseType &&
                !IsDecodableType(definedBaseType, visitedTypes)) return false;

            // GetFields also yields base and switch fields. Each field type is unwrapped through
            // array element types and then alias targets before any recursion. Only
            // definition-backed types are examined further; all other field types pass.
            foreach (OpcDataFieldInfo field in type.GetFields())
            {
                // get the array element
                OpcDataTypeInfo fieldType = field.FieldType;
                while (fieldType.IsArray) fieldType = fieldType.GetElementType();

                // get the root alias
                OpcDataTypeInfo aliasTarget;
                while ((aliasTarget = fieldType.AliasTarget) != null)
                {
                    fieldType = aliasTarget;
                }

                if (fieldType is OpcDataTypeDefinitionInfo definedFieldDataType &&
                    !IsDecodableType(definedFieldDataType, visitedTypes)) return false;
            }

            return true;
        }

        /// <summary>
        /// ValueRanks.Scalar and 1 pass; 0, 2 or any other rank fails.
        /// </summary>
        private static bool IsFixedRank(int rank)
        {
            // 1) one dimension
            // 2) scalar
            return rank == 1 || rank == ValueRanks.Scalar;
        }

        /// <summary>
        /// The field type comes from a direct lookup of DataType first. If that fails, the
        /// supertype chain is walked until a registered type is found. If none is found, an unknown
        /// type named by the node ID's string is created in the empty dictionary. A null DataType
        /// gives the empty type instead. Both the parent and the declaring type are this instance.
        /// </summary>
        protected virtual OpcDataFieldInfo GetFieldCore(Opc.Ua.v104.StructureField field, int switchValue)
        {
            OpcDataTypeInfo fieldType;

            OpcDataTypeSystem typeSystem = this.TypeDictionary.TypeSystem;
            OpcNodeId typeId;

            OpcDataTypeInfo parentType = this, type = parentType;

            // get or create the field type
            fieldType = null;
            if (field.DataType != null)
            {
                // find the type
                fieldType = typeSystem.GetType(field.DataType);

                // resolve type based on class
                typeId = typeSystem.GetSupertypeId(field.DataType);
                // The walk starts at the direct supertype of DataType, because the first GetType
                // call already tried the type itself.
                while (fieldType == null && typeId != null)
                {
                    fieldType = typeSystem.GetType(typeId);
                    typeId = typeSystem.GetSupertypeId(typeId);
                }

                if (fieldType == null)
                    fieldType = OpcDataTypeInfo.CreateUnknown(typeSystem.EmptyDictionary, field.DataType.ToString());
            }

            // find empty type
            if (fieldType == null)
                fieldType = typeSystem.EmptyDictionary.EmptyType;

            // build array
            int valueRank = field.ValueRank;
            // A rank of 1 or more wraps the type, so an Int32 field with rank 1 becomes an Int32
            // array of rank 1. Scalar and other negative ranks stay unwrapped.
            if (valueRank >= 1) fieldType = fieldType.MakeArrayType(valueRank);

            return new OpcStructDataFieldInfo(field, parentType, type, fieldType, field.Name, switchValue);
        }

        protected virtual OpcDataFieldInfo GetFieldCore(Opc.Ua.EnumField field)
        {
            // All enum fields share the type system's EnumFieldType, with this instance as both
            // parent and declaring type.
            return new OpcEnumDataFieldInfo(field, this, this, OpcDataTypeSystem.EnumFieldType, field.Name);
        }

        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            // first return derived instance fields
            foreach (OpcDataFieldInfo instanceField in base.GetFieldsCore()) yield return instanceField;

            // then return this instance fields
            if (this.content is Opc.Ua.v104.StructureDefinition structDefinition)
            {
                Opc.Ua.v104.StructureFieldCollection fields = structDefinition.Fields;
                if (fields != null)
                {
                    // IsUnion is read once here so that the switch field and all switch values
                    // agree for the whole enumeration.
                    bool isUnion = this.IsUnion;
                    if (isUnion)
                    {
                        yield return this.TypeDictionary.TypeSystem.GetSwitchValueField(this);
                    }

                    for (int fieldIndex = 0; fieldIndex < fields.Count; fieldIndex++)
                    {
                        Opc.Ua.v104.StructureField field = fields[fieldIndex];
                        // Union switch values are the field's 1-based position in the definition.
                        // They are computed before null entries are skipped, so fields [a, null,
                        // b] give a=1 and b=3. Non-union fields get -1.
                        int switchValue = isUnion ? fieldIndex + 1 : -1;
                        if (field == null) continue;

                        yield return this.GetFieldCore(field, switchValue);
                    }
                }
            }
            else if (this.content is Opc.Ua.v104.EnumDefinition enumDefinition)
            {
                Opc.Ua.EnumFieldCollection fields = enumDefinition.Fields;
                if (fields != null)
                {
                    for (int fieldIndex = 0; fieldIndex < fields.Count; fieldIndex++)
                    {
                        Opc.Ua.EnumField field = fields[fieldIndex];
                        // Null enum entries are skipped without producing a field.
                        if (field == null) continue;

                        yield return this.GetFieldCore(field);
                    }
                }
            }
        }
        #endregion
    }
}

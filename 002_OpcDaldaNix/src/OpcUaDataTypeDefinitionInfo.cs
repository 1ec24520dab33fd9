using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{

    /// <summary>
    ///   Represents the OPC UA data schema type definition.
    /// </summary>
    /// <seealso cref="OpcDataTypeInfo" />
    class OpcUaDataTypeDefinitionInfo
        : OpcDataTypeInfo, IOpcContainer<UADataTypeDefinition>
    {

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly UADataTypeDefinition content;


        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUaDataTypeDefinitionInfo" /> class.
        /// </summary>
        /// <param name="content">
        ///   The source type.
        /// </param>
        /// <param name="typeDictionary">
        ///   The type dictionary in which the type info is defined in.
        /// </param>
        /// <param name="encodings"></param>
        public OpcUaDataTypeDefinitionInfo(UADataTypeDefinition content, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name, IEnumerable<OpcEncoding> encodings)
            : base(typeDictionary, typeId, name)
        {
            // A null encodings sequence makes ToArray below throw ArgumentNullException.
            Guard.NotNull(content, nameof(content));

            this.content   = content;
            // The encodings are copied once into an array, so later changes to the passed sequence
            // are not seen.
            this.Encodings = encodings.ToArray();

            // Documentation stays null when the definition carries no description.
            this.Documentation = this.content.Description?.Text;
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUaDataTypeDefinitionInfo" /> class.
        /// </summary>
        /// <param name="content">
        ///   The source type.
        /// </param>
        /// <param name="typeDictionary">
        ///   The type dictionary in which the type info is defined in.
        /// </param>
        public OpcUaDataTypeDefinitionInfo(UADataTypeDefinition content, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name, OpcText description, IEnumerable<OpcEncoding> encodings)
            : this(content, typeDictionary, typeId, name, encodings)
        {
            // An explicit description wins only when it has a value; otherwise the text taken from
            // the definition is kept.
            this.Documentation = description?.Value ?? this.Documentation;
        }


        /// <summary>
        ///   Gets the basis type of the current type.
        /// </summary>
        /// <value>
        ///   An <see cref="OpcDataTypeInfo" /> instance that represents the basis type of the
        ///   current type; or <see langword="null" />, if the type does not have a basis type
        ///   (the type represents <see cref="System.Object" />).
        /// </value>
        /// <remarks>
        ///   <para>
        ///     For example, the basis type of the <see cref="System.Int32" /> type
        ///     is <see cref="System.ValueType" />. The basis type of the
        ///     <see cref="System.ValueType" /> type is <see cref="System.Object" />.
        ///   </para>
        /// </remarks>
        public override OpcDataTypeInfo BaseType
        {
            get {
                // The base type is looked up in the type system on every read and is not cached.
                var baseTypeName = this.content.BaseType;
                if (baseTypeName != null) {
                    var baseType = this.TypeDictionary.TypeSystem.GetType(baseTypeName);
                    if (baseType == null) return null;

                    // A base mapped to ExtensionObject is reported as no base, so IsPrimitive
                    // becomes false and IsUnion falls back to the type's own id.
                    if (baseType.UnderlyingType == typeof(ExtensionObject)) {
                        // Ignore direct types that derive from ExtensionObject.
                        return null;
                    }

                    return baseType;
                }

                return null;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        UADataTypeDefinition IOpcContainer<UADataTypeDefinition>.Content => this.content;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;


        /// <summary>
        ///   Gets the declarations of the current type.
        /// </summary>
        /// <value>
        ///   One of the <see cref="OpcDataTypeDeclarations"/> values.
        /// </value>
        public override OpcDataTypeDeclarations Declarations => OpcDataTypeDeclarations.Definition;

        /// <summary>
        ///   Gets the documentation of the current type.
        /// </summary>
        /// <value>
        ///   A string that represents the documentation of the current type.
        /// </value>
        public override String Documentation { get; }

        /// <summary>
        ///   Gets the encodings of the current type.
        /// </summary>
        /// <value>
        ///   An array of <see cref="OpcEncoding"/>.
        /// </value>
        public override OpcEncoding[] Encodings { get; }

        /// <summary>
        ///   Gets a value that indicates whether the current type is an enum.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if the type is enum; otherwise,
        ///   <see langword="false" />.
        /// </value>
        public override bool IsEnum => !this.IsStruct;

        /// <summary>
        ///   Gets a value that indicates whether the current type is opaque.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if the type is opaque; otherwise,
        ///   <see langword="false" />.
        /// </value>
        public override bool IsOpaque => false;

        /// <summary>
        ///   Gets a value that indicates whether the current type is primitive.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if the type is primitive; otherwise,
        ///   <see langword="false" />.
        /// </value>
        public override bool IsPrimitive => this.BaseType?.IsPrimitive == true;

        /// <summary>
        ///   Gets a value that indicates whether the current type is structure.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if the type is structure; otherwise,
        ///   <see langword="false" />.
        /// </value>
        public override bool IsStruct => this.content.Fields.All(@field => @field.Value == 0);

        /// <summary>
        ///   Gets a value that indicates whether the current type is union.
        /// </summary>
        /// <value>
        ///   <see langword="true" /> if the type is union; otherwise, <see langword="false" />.
        /// </value>
        public override bool IsUnion
        {
            get {
                var baseType = this.BaseType;
                // Only a type without a usable base is compared by id with the standard Union data
                // type, and only in the default namespace; any other type takes IsUnion from its
                // base.
                if (baseType == null) {
                    var typeId = this.TypeId;
                    if (typeId.Namespace.IsDefault) {
                        return typeId.Value is UInt32 id && id == DataTypes.Union;
                    }
                }

                return baseType?.IsUnion == true;
            }
        }

        internal override bool IsPublished => true;


        /// <summary>
        ///   Returns the field info for the specified field definition of this type.
        /// </summary>
        /// <param name="field">
        ///   The field definition to get the field info for.
        /// </param>
        /// <returns>
        ///   An <see cref="OpcDataFieldInfo" /> instance that describes the specified
        ///   <paramref name="field" />.
        /// </returns>
        protected virtual OpcDataFieldInfo GetFieldCore(DataTypeDefinitionField field)
        {
            // IsEnum is the negation of IsStruct, which holds when every field value is 0. Fields
            // valued 0 and 0 give a struct, while 0 and 1 give an enum. With no fields All is
            // true, so the type counts as a struct.
            if (this.IsEnum) {
                // Enum members all share the enum field type and carry only a name, with this type
                // as both declaring and reflected type.
                return new OpcDataFieldInfo(this, this, OpcDataTypeSystem.EnumFieldType, field.Name);
            }

            var typeSystem    = this.TypeDictionary.TypeSystem;
            var selfType      = this;
            var declaringType = selfType;
            OpcDataTypeInfo fieldType = null;

            var dataTypeId = field.DataType;
            if (dataTypeId != null) {
                var typeDictionary = this.TypeDictionary;
                // The type system is asked first; only ids it does not know fall back to the
                // field's own definition.
                fieldType = typeSystem.GetType(dataTypeId);
                if (fieldType == null) {
                    // It's defined locally, not in the system.
                    var definition = field.Definition;
                    if (definition != null) {
                        // A nested definition is wrapped as a new type with no encodings on each
                        // call; nothing is cached.
                        fieldType = new OpcUaDataTypeDefinitionInfo(definition, this.TypeDictionary, dataTypeId, definition.Name, Array.Empty<OpcEncoding>());
                    }
                    else {
                        // Without a definition, the field gets an unknown placeholder named by the
                        // string form of its data type id.
                        fieldType = OpcDataTypeInfo.CreateUnknownInfo(typeDictionary, (OpcNodeId)(field.Definition?.Name?.Name ?? dataTypeId.ToString()));
                    }
                }
            }

            if (fieldType == null) {
                // A field with no data type id gets the empty type.
                fieldType = typeSystem.EmptyDictionary.EmptyType;
            }

            // Any value rank other than scalar, one dimension or more alike, becomes a single
            // array type. The array is applied after the fallbacks, so even the empty type can
            // become an array.
            if (field.ValueRank != ValueRanks.Scalar) {
                fieldType = fieldType.MakeArrayType();
            }

            return new OpcDataFieldInfo(declaringType, selfType, fieldType, field.Name);
        }

        /// <summary>
        ///   Returns the fields of this type.
        /// </summary>
        /// <returns>
        ///   An <see cref="IEnumerable{T}" /> that contains the fields of this type.
        /// </returns>
        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            // Add the fields of the parent-type first.
            foreach (var field in base.GetFieldsCore()) {
                // Inherited fields come first, so declared fields always follow all base fields in
                // the combined list.
                yield return field;
            }

            // Then add the declared fields from this type.
            var fields = this.content.Fields;
            if (fields != null) {
                for (var i = 0; i < fields.Count; i++) {
                    var field = fields[i];
                    // Null entries in the field list are skipped rather than reported.
                    if (field != null) {
                        yield return this.GetFieldCore(field);
                    }
                }
            }
        }

        /// <summary>
        ///   Returns the .NET Framework type that corresponds to the type described by
        ///   the current type instance.
        /// </summary>
        /// <returns>
        ///   A type object that represents the .NET Framework equivalent of this type;
        ///   or <see langword="null" />, if no equivalent type exists.
        /// </returns>
        protected override Type GetUnderlyingType() => OpcUaDataTypeInfo.GetUnderlyingType(this.Name.Value) ?? base.GetUnderlyingType();

    }

}

/*
 * Presents a `UADataTypeDefinition` as an `OpcDataTypeInfo` by reading the definition's content.
 * It classifies the type as enum, struct or union. `BaseType` is resolved through the dictionary's
 * type system. Fields are produced on demand: `GetFieldsCore` walks the definition's field list
 * and hands each entry to `GetFieldCore`. That method resolves the field's type through the type
 * system, falling back to a nested definition, an unknown type or the empty type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal class OpcUaDataTypeDefinitionInfo : OpcDataTypeInfo, IOpcContainer<UADataTypeDefinition>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly UADataTypeDefinition content;

        public OpcUaDataTypeDefinitionInfo(UADataTypeDefinition content, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name, IEnumerable<OpcEncoding> encodings)
            : base(typeDictionary, typeId, name)
        {
            content.AssertNotNull(nameof(content));
            this.content = content;
            // The encodings are copied to an array once, here, so later changes to the passed
            // sequence are not seen.
            this.Encodings = encodings.ToArray();
            this.Documentation = this.content.Description?.Text;
        }

        public OpcUaDataTypeDefinitionInfo(UADataTypeDefinition content, OpcDataTypeDictionary typeDictionary, OpcNodeId typeId, OpcName name, OpcText description, IEnumerable<OpcEncoding> encodings)
            : this(content, typeDictionary, typeId, name, encodings)
        {
            // An explicit description wins. If it or its `Value` is null, the text taken from the
            // definition's own `Description` is kept.
            this.Documentation = description?.Value ?? this.Documentation;
        }

        public override OpcDataTypeInfo BaseType
        {
            get
            {
                var baseDataTypeName = this.content.BaseType;
                if (baseDataTypeName != null)
                {
                    var baseDataType = this.TypeDictionary.TypeSystem.GetType(baseDataTypeName);
                    if (baseDataType == null)
                    {
                        return null;
                    }
                    // A base whose underlying CLR type is `ExtensionObject` counts as no base at
                    // all. Such a definition behaves as a root type for `IsPrimitive` and
                    // `IsUnion`.
                    if (baseDataType.UnderlyingType == typeof(ExtensionObject))
                    {
                        return null;
                    }
                    return baseDataType;
                }
                return null;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        UADataTypeDefinition IOpcContainer<UADataTypeDefinition>.Content => this.content;

        public override OpcDataTypeDeclarations Declarations
            => OpcDataTypeDeclarations.Definition;

        public override string Documentation { get; }

        public override OpcEncoding[] Encodings { get; }

        public override bool IsEnum => !IsStruct;

        public override bool IsOpaque => false;

        /// <summary>
        /// With no base type the result is `false`. Otherwise it follows the base chain.
        /// </summary>
        public override bool IsPrimitive => this.BaseType?.IsPrimitive ?? false;

        /// <summary>
        /// A definition whose field values are all 0 is a struct, so a definition with no fields is
        /// a struct too. With values 0, 1 and 2, one value is nonzero, so `IsStruct` is false and
        /// `IsEnum` is true.
        /// </summary>
        public override bool IsStruct 
            => this.content.Fields.All(field => field.Value == 0);

        public override bool IsUnion
        {
            get 
            {
                var baseType = this.BaseType;
                if (baseType == null 
                 && this.TypeId.Namespace.IsDefault)
                {
                    // For a root type in the default namespace, only the numeric id 12756 is a
                    // union. A root type in any other namespace gets `false` from the line below.
                    return this.TypeId.Value is uint typeValue && typeValue == 12756u;
                }
                return baseType?.IsUnion ?? false;
            }
        }

        internal override bool IsPublished => true;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;

        protected virtual OpcDataFieldInfo GetFieldCore(DataTypeDefinitionField field)
        {
            // Enum members all get `EnumFieldType`, whatever their `DataType` says.
            if (IsEnum)
            {
                return new OpcDataFieldInfo(
                    this, this,
                    OpcDataTypeSystem.EnumFieldType, field.Name);
            }

            var typeDictionary = this.TypeDictionary;
            var typeSystem = typeDictionary.TypeSystem;
            
            OpcDataTypeInfo type = null;
            var typeId = field.DataType;
            if (typeId != null)
            {
                type = typeSystem.GetType(typeId);
                if (type == null)
                {
                    // An id the type system does not know is resolved from the field's nested
                    // definition. The wrapper is built with no encodings and is not added to the
                    // type system here.
                    var typeDefinition = field.Definition;
                    if (typeDefinition != null)
                    {
                        type = new OpcUaDataTypeDefinitionInfo(
                            typeDefinition, this.TypeDictionary, typeId, typeDefinition.Name, Array.Empty<OpcEncoding>());
                    }
                    else
                    {
                        // `field.Definition` is null on this branch, so the name always comes from
                        // `typeId.ToString()`.
                        var typeName = field.Definition?.Name?.Name ?? typeId.ToString();
                        type = OpcDataTypeInfo.CreateUnknown(typeDictionary, typeName);
                    }
                }
            }
            
            // A field with no `DataType` falls back to the empty dictionary's empty type.
            if (type == null)
            {
                type = typeSystem.EmptyDictionary.EmptyType;
            }

            // Any value rank except `Scalar` gives an array type, including ranks that also allow
            // a scalar.
            if (field.ValueRank != ValueRanks.Scalar)
            {
                type = type.MakeArrayType();
            }

            return new OpcDataFieldInfo(this, this, type, field.Name);
        }

        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            // Fields from the base implementation come first, then this definition's own fields.
            // Null entries in the list are skipped.
            foreach (var field in base.GetFieldsCore())
            {
                yield return field;
            }
            var fields = this.content.Fields;
            if (fields != null)
            {
                for (int i = 0; i < fields.Count; i++)
                {
                    var field = fields[i];
                    if (field == null)
                    {
                        continue;
                    }
                    yield return this.GetFieldCore(field);
                }
            }
        }

        /// <summary>
        /// The CLR type is first looked up by this type's name. Only when that lookup returns null
        /// does the base implementation decide.
        /// </summary>
        protected override Type GetUnderlyingType() 
            => OpcUaDataTypeInfo.GetUnderlyingType(this.Name.Value) 
            ?? base.GetUnderlyingType();
    }
}

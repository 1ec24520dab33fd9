using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EnumFields = Opc.Ua.EnumFieldCollection;
using StructureFields = Opc.Ua.v104.StructureFieldCollection;
using UaDataTypeDefinition = Opc.Ua.v104.DataTypeDefinition;
using UaEnumDefinition = Opc.Ua.v104.EnumDefinition;
using UaEnumField = Opc.Ua.EnumField;
using UaStructureDefinition = Opc.Ua.v104.StructureDefinition;
using UaStructureField = Opc.Ua.v104.StructureField;
using UaStructureType = Opc.Ua.StructureType;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents the field or enumeration member information of a complex, 
    ///     non-intrinsic type in a <see cref="OpcDataTypeDictionary"/>.
    /// </summary>
    internal class OpcDataTypeDefinitionInfo
    :   OpcDataTypeInfo, IOpcContainer<UaDataTypeDefinition>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly UaDataTypeDefinition content;

        /// <summary>
        /// Null means the decodability check has not run yet. It is set on first access and reused
        /// afterwards.
        /// </summary>
        private Boolean? isDecodable;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcDataTypeDefinitionInfo"/> class.
        /// </summary>
        /// <param name="content">
        ///     The <see cref="UaDataTypeDefinition"/> instance representing the Open Platform 
        ///     Communication Unified Architecture information model source for the data type 
        ///     definition.
        /// </param>
        /// <param name="typeDictionary">
        ///     The <see cref="OpcDataTypeDictionary"/> in which the type is defined.
        /// </param>
        /// <param name="typeId">
        ///     The identifier of the type definition.
        /// </param>
        /// <param name="name">
        ///     The name of the type.
        /// </param>
        /// <param name="encodings">
        ///     The collection of encodings specified for the complex data type.
        /// </param>
        public OpcDataTypeDefinitionInfo(
            UaDataTypeDefinition content, 
            OpcDataTypeDictionary typeDictionary, 
            OpcNodeId typeId, 
            OpcName name, 
            IEnumerable<OpcEncoding> encodings)
        :   base(typeDictionary, typeId, name)
        {
            // Checked before the assignment so that the type-kind properties never see a null
            // definition.
            Guard.NotNull(content);

            this.content = content;

            var xmlNameNamespace = name.Namespace;

            // A relative name namespace falls back to the type identifier's namespace, so the XML
            // name always carries an absolute namespace.
            if (!xmlNameNamespace.IsAbsolute)
            {
                xmlNameNamespace = typeId.Namespace;
            }

            this.XmlName = new XmlQualifiedName(name.Value, xmlNameNamespace.Value);
            // The encodings are copied once into an array. Later changes to the source sequence
            // are not seen, and a null sequence throws.
            this.Encodings = encodings.ToArray();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcDataTypeDefinitionInfo"/> class.
        /// </summary>
        /// <param name="content">
        ///     The <see cref="UaDataTypeDefinition"/> instance representing the Open Platform 
        ///     Communication Unified Architecture information model source for the data type 
        ///     definition.
        /// </param>
        /// <param name="typeDictionary">
        ///     The <see cref="OpcDataTypeDictionary"/> in which the type is defined.
        /// </param>
        /// <param name="typeId">
        ///     The identifier of the type definition.
        /// </param>
        /// <param name="name">
        ///     The name of the type.
        /// </param>
        /// <param name="description">
        ///     The description of the type.
        /// </param>
        /// <param name="encodings">
        ///     The collection of encodings specified for the complex data type.
        /// </param>
        public OpcDataTypeDefinitionInfo(
            UaDataTypeDefinition content,
            OpcDataTypeDictionary typeDictionary,
            OpcNodeId typeId,
            OpcName name,
            OpcText?description,
            IEnumerable<OpcEncoding> encodings)
        :   this(content, typeDictionary, typeId, name, encodings)
        {
            // Documentation stays null when no description is given. The shorter constructor never
            // sets it.
            this.Documentation = description?.Value;
        }

        /// <summary>
        ///     Gets the information of the data type from which this type explicitly derives.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcDataTypeInfo"/> instance representing the information of the type 
        ///     from which this data type explicitly derives; otherwise, <c>null</c> if this type 
        ///     does not explicitly derive from another type, such as <see cref="Object"/>.
        /// </value>
        public override OpcDataTypeInfo? BaseType
        {
            get
            {
                if (this.content is UaStructureDefinition content)
                {
                    var baseDataType = content.BaseDataType;

                    if (!Opc.Ua.NodeId.IsNull(baseDataType))
                    {
                        var baseTypeInfo = this.TypeDictionary.TypeSystem.GetType((OpcNodeId)baseDataType);

                        if (baseTypeInfo == null)
                        {
                            // An unresolvable base also yields null, so the type is then handled
                            // as a root rather than failing.
                            return null;
                        }

                        // NOTE:    The base type of Extension Object is excluded from the 
                        //          structure hierarchy, because the decoder and the encoder
                        //          do not expect there is a 'TypeId' field out of the box.
                        if (baseTypeInfo.UnderlyingType == typeof(Opc.Ua.ExtensionObject))
                        {
                            // Treating this base as missing makes such a type a hierarchy root.
                            // Its fields are then read without an inherited field set.
                            return null;
                        }

                        return baseTypeInfo;
                    }
                }

                // NOTE:    The type has no base type explicitly defined.                
                return null;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        UaDataTypeDefinition IOpcContainer<UaDataTypeDefinition>.Content 
        { 
            get { return this.content; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Object IOpcContainer.Content
        {
            get { return this.content; }
        }

        public override OpcDataTypeDeclarations Declarations
        {
            get { return OpcDataTypeDeclarations.Definition; }
        }

        /// <summary>
        ///     Gets the full custom description of the type.
        /// </summary>
        /// <value>
        ///     The value containing a brief comment about the information of this type.
        /// </value>
        public override String? Documentation { get; }
        
        /// <summary>
        ///     Gets the collection of encodings in which the type can be serialized.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcEncoding"/> array containing the encodings defined for this 
        ///     complex type.
        /// </value>
        public override OpcEncoding[] Encodings { get; }

        public override OpcEncodingMask EncodingMask
        {
            get
            {
                // Only structures with optional fields use the automatic default mask.
                // Enumerations and other structures fall back to the base mask.
                if (this.content is UaStructureDefinition content &&
                    content.StructureType == UaStructureType.StructureWithOptionalFields)
                {
                    return OpcEncodingMask.DefaultAuto;
                }

                // NOTE:    The custom data type uses basic serialization for its fields. 
                //          Which is why it is basically safe to set default encodings up to 
                //          its nesting depth.
                return base.EncodingMask;
            }        
        }

        /// <summary>
        ///     Gets a value indicating whether the type is a numeric enumeration.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this type is an enumeration; otherwise <c>false</c>.
        /// </value>
        public override Boolean IsEnum
        {
            get 
            { 
                return this.content is UaEnumDefinition; 
            }
        }

        public override Boolean IsOpaque
        {
            get { return false; }
        }
        public override Boolean IsPrimitive
        {
            // A definition type is primitive only through its base. With no resolvable base it is
            // never primitive.
            get { return this.BaseType?.IsPrimitive ?? false; }
        }
        public override Boolean IsStruct
        {
            get 
            { 
                return this.content is UaStructureDefinition; 
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the type is considered as a union-based structured.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this type is a union; otherwise <c>false</c>.
        /// </value>
        public override Boolean IsUnion
        {
            get 
            {
                // NOTE:    The type must be explicitly derived from the (the third part of)
                //          Union data type defined in the companion specification.
                //          https://reference.opcfoundation.org/v104/Core/DataTypes/Union/

                if (this.BaseType == null &&
                    this.TypeId.Namespace.IsDefault)
                {
                    // Only a root type in the default namespace with numeric identifier 12756 is
                    // the union root. A string or other identifier kind never matches.
                    return this.TypeId.Value is UInt32 id && id == Opc.Ua.DataTypes.Union;
                }

                // NOTE:    The type is not union-based because it is part of 
                //          other information model or its ancestors are.
                return this.BaseType?.IsUnion ?? false;
            }
        }

        /// <summary>
        ///     Gets a value indicating whether this type and all its nested fields are decodable.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this type and all its nested fields are decodable; otherwise, 
        ///     <c>false</c> if one of its sub-type fields is a multidimensional array (i.e., with 
        ///     two or more element ranks), as the encoders do not support this wire encoding feature.
        /// </value>
        internal Boolean IsDecodable
        {             
            get
            {
                // The result is computed once and cached. Each top-level check starts with a fresh
                // visited set, so the traversal of one type never sees types visited while
                // checking another.
                return this.isDecodable ??= IsDecodableType(this, new HashSet<OpcDataTypeDefinitionInfo>());
            }
        }

        internal override Boolean IsPublished
        {
            get { return true; }
        }

        private static Boolean IsDecodableType(
            OpcDataTypeDefinitionInfo type, 
            HashSet<OpcDataTypeDefinitionInfo> visitedTypes)
        {
            // NOTE:    We do not need to check types we have already visited.
            if (!visitedTypes.Add(type))
            {
                // A type already in the set is either on the current path or already checked, so
                // it counts as decodable here. This stops recursive or mutually nested structures
                // from looping, and a failing type has already made the first visit return false.
                return true;
            }

            // NOTE:    Currently, only JSON encoding supports the multidimensional arrays.
            //          For more information, see the following resource:
            //          https://reference.opcfoundation.org/v104/Core/Part3/#5.1.7
            if (type.content is UaStructureDefinition structure &&
                structure.Fields != null)
            {
                foreach (var field in structure.Fields)
                {
                    // Only scalar (-1) or one-dimensional (1) ranks pass. Ranks of 2 and up are
                    // multidimensional, and rank 0, -2 and -3 leave the dimension count open, so
                    // the type is reported as not decodable.
                    if (!IsFixedRank(field.ValueRank))
                    {
                        return false;
                    }
                }
            }

            // NOTE:    The base structure has to be decodable.
            if (type.BaseType is OpcDataTypeDefinitionInfo baseType &&
                !IsDecodableType(baseType, visitedTypes))
            {
                return false;
            }

            // NOTE:    Every sub-field of the structure has to be decodable.
            foreach (var field in type.GetFields())
            {
                var fieldType = field.FieldType;

                // NOTE:    Resolve the underlying element type of any array,
                //          because it does affect the decodability result.
                while (fieldType.IsArray)
                {
                    // Nested array types are peeled fully, so a jagged or ranked array is checked
                    // by its innermost element type.
                    fieldType = fieldType.GetElementType();
                }

                // NOTE:    If the field type is aliased, we take the type it aliases.                
                while (fieldType.AliasTarget is OpcDataTypeInfo aliasTarget)
                {
                    // Aliases can chain, so they are followed until a type that is not an alias is
                    // reached.
                    fieldType = aliasTarget;
                }

                // NOTE:    Is the element type of the field structured?
                if (fieldType is OpcDataTypeDefinitionInfo fieldTypeInfo &&
                    !IsDecodableType(fieldTypeInfo, visitedTypes))
                {
                    return false;
                }
            }

            // NOTE:    Congratulations, this type and all its sub-field types are decodable.
            return true;
        }
        private static Boolean IsFixedRank(Int32 rank)
        {
            // NOTE:    ValueRank is an integer that specifies the allowed array dimension 
            //          of the Variable’s Value.
            //          https://reference.opcfoundation.org/v104/Core/Part3/#5.1.3.10

            // -3       = ScalarOrOneDimension = If the Variable ValueRank attribute has this value or
            //            the Argument valuerank field has this value, then the Variable or Argument 
            //            parameter value could be a scalar or a one-dimensional array.
            // -2       = Any = If the Variable ValueRank attribute does not place explicit restrictions 
            //            on the number of dimensions an Argument or a Variable value can have, the Variable 
            //            ValueRank attribute has this value.
            // -1       = Scalar = If the Variable ValueRank attribute has this value or the Argument 
            //            valuerank field has this value, then the Variable or Argument parameter value 
            //            cannot be an array.
            //  0       = OneOrMoreDimensions = If the Variable ValueRank attribute has this value or 
            //            the Argument valuerank field has this value, then the Variable or Argument 
            //            parameter can have one or more dimensions.
            //  1       = OneDimension = If the Variable ValueRank attribute has this value or
            //            the Argument valuerank field has this value, then the Variable or Argument 
            //            parameter value is an array with one dimension.
            //  2       = TwoDimension = If the Variable ValueRank attribute has this value or
            //            the Argument valuerank field has this value, then the Variable or Argument 
            //            parameter value is an array with two dimension.
            //  3       = ThreeDimension = If the Variable ValueRank attribute has this value or
            //            the Argument valuerank field has this value, then the Variable or Argument 
            //            parameter value is an array with three dimension.

            return rank == 1 || rank == -1;
        }
        protected virtual OpcDataFieldInfo GetFieldCore(UaStructureField field, Int32 switchValue)
        {
            OpcDataTypeInfo? fieldType = null;

            var typeSystem = this.TypeDictionary.TypeSystem;

            // NOTE:    According to the specification (17.8.11), the value 
            //          should be a reference to a DataType Node.
            var fieldTypeNodeId = field.DataType;

            if (fieldTypeNodeId != null)
            {
                fieldType = typeSystem.GetType((OpcNodeId)fieldTypeNodeId);
                
                var supertypeId = typeSystem.GetSupertypeId((OpcNodeId)fieldTypeNodeId);
                
                // When the field's own type is not known, the supertypes are tried, nearest first,
                // until one resolves or the chain ends.
                while (fieldType == null && supertypeId != null)
                {
                    fieldType = typeSystem.GetType(supertypeId);
                    supertypeId = typeSystem.GetSupertypeId(supertypeId);
                }

                if (fieldType == null)
                {
                    // When neither the type nor any supertype resolves, a placeholder named by the
                    // node identifier is created in the empty dictionary, so the field is still
                    // listed.
                    fieldType = OpcDataTypeInfo.CreateUnknownInfo(typeSystem.EmptyDictionary, (OpcNodeId)field.DataType.ToString());
                }                
            }

            if (fieldType == null)
            {
                // A field without any data type reference gets the empty type instead of null.
                fieldType = typeSystem.EmptyDictionary.EmptyType;
            }

            var fieldValueRank = field.ValueRank;

            // Rank 2 yields a two-dimensional array type. Scalar and open ranks (0, -1, -2, -3)
            // keep the element type unchanged.
            if (fieldValueRank >= 1)
            {
                fieldType = fieldType.MakeArrayType(fieldValueRank);
            }

            return new OpcStructDataFieldInfo(field, this, this, fieldType, field.Name, switchValue);
        }
        protected virtual OpcDataFieldInfo GetFieldCore(UaEnumField field)
        {
            // Every enumeration member shares the same field type, whatever its value.
            return new OpcEnumDataFieldInfo(field, this, this, OpcDataTypeSystem.EnumFieldType, field.Name);
        }
        protected override IEnumerable<OpcDataFieldInfo> GetFieldsCore()
        {
            // Inherited fields are produced first, so base fields always come before this type's
            // own fields and before the union switch field.
            foreach (var field in base.GetFieldsCore())
            {
                yield return field;
            }

            if (this.content is UaStructureDefinition structure &&
                structure.Fields is StructureFields fields)
            {
                // NOTE:    This case is applicable for a structure and a union.
                var isUnion = this.IsUnion;

                // For a union, the switch field comes before the member fields, matching the
                // switch values assigned below.
                if (isUnion)
                {
                    // NOTE:    The union always has a switch field for determinate value.
                    //          https://reference.opcfoundation.org/v104/Core/DataTypes/Union/

                    yield return this.TypeDictionary.TypeSystem.GetSwitchValueField(this);
                }

                for (Int32 i = 0; i < fields.Count; i++)
                {
                    var field = fields[i];
                    
                    // Union members get switch values starting at 1, by position: the first field
                    // gets 1 and the third gets 3. Null fields are skipped but still count, so
                    // positions stay aligned. Plain structures pass -1.
                    var switchValue = isUnion ? 1 + i : -1;

                    if (field != null)
                    {
                        yield return this.GetFieldCore(field, switchValue);
                    }
                }
            }

            if (this.content is UaEnumDefinition enumeration &&
                enumeration.Fields is EnumFields members)
            {
                // Null members are skipped. The enumeration's own values are carried by the member
                // definitions, not by their position.
                for (var i = 0; i < members.Count; i++)
                {
                    var field = members[i];
                    
                    if (field != null)
                    {
                        yield return this.GetFieldCore(field);
                    }
                }
            }
        }
    }
}

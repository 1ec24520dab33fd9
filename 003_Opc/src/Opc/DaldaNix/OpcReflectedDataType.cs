using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal class OpcReflectedDataType : IOpcDataTypeInfo
    {
        private class ArrayType : OpcReflectedDataType
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly OpcReflectedDataType elementType;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly int rank;

            public ArrayType(OpcReflectedDataType elementType)
                : base(elementType?.UnderlyingType?.MakeArrayType(), null, elementType?.TypeId, OpcDataTypeInfo.ArrayTypeInfo.GetName(elementType, 0), elementType?.Encodings, elementType?.EncodingMask)
            {
                Guard.Argument((object)elementType, "elementType", false);
                this.elementType = elementType;
                rank = 0;
            }
            public ArrayType(OpcReflectedDataType elementType, int rank)
                : base(elementType?.UnderlyingType?.MakeArrayType(rank), null, elementType?.TypeId, OpcDataTypeInfo.ArrayTypeInfo.GetName(elementType, rank), elementType?.Encodings, elementType?.EncodingMask)
            {
                // An explicit rank must be 1 to 32.
                Guard.Argument<int>((IComparable<int>)rank, "rank", 1, 32);
                this.elementType = elementType;
                this.rank = rank;
            }

            public override bool IsArray
            {
                get { return true; }
            }
            public override bool IsEnum
            {
                get { return false; }
            }
            public override bool IsOpaque
            {
                get { return false; }
            }
            public override bool IsPrimitive
            {
                get { return false; }
            }
            public override bool IsStruct
            {
                get { return false; }
            }
            public override bool IsSystemType
            {
                get { return elementType.IsSystemType; }
            }

            internal override PropertyInfo ValueProperty
            {
                get { return elementType.ValueProperty; }
            }

            public override int GetArrayRank()
            {
                // Rank 0 marks a vector built by MakeArrayType(), which is reported as rank 1.
                if (rank == 0)
                {
                    return 1;
                }

                return rank;
            }
            public override OpcReflectedDataType GetElementType()
            {
                return elementType;
            }
        }

        internal class Metadata
        {
            public Metadata(Serializable serializable, OpcReflectedDataTypeMember.Slim[] members, OpcReflectedDataTypeMember.Slim encodingMaskMember, OpcReflectedDataTypeMember.Slim[] encodingBitMembers, int encodingBits)
            {
                Serializable = serializable;

                Members = members;
                EncodingMaskMember = encodingMaskMember;
                EncodingBitMembers = encodingBitMembers;
                EncodingBits = encodingBits;
            }

            public OpcReflectedDataTypeMember.Slim[] Members { get; }
            public OpcReflectedDataTypeMember.Slim EncodingMaskMember { get; }
            public OpcReflectedDataTypeMember.Slim[] EncodingBitMembers { get; }
            public int EncodingBits { get; }

            public Serializable Serializable { get; }
        }

        internal class Serializable
        {
            private readonly MethodInfo deserializedMethod;
            private readonly MethodInfo deserializingMethod;
            private readonly MethodInfo serializedMethod;
            private readonly MethodInfo serializingMethod;

            public Serializable(Type type)
            {
                // Only instance methods with no parameters are considered callbacks. If several
                // carry the same attribute, the last one found is used.
                MethodInfo[] members = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                foreach (MethodInfo member in members)
                {
                    if (member.GetParameters().Length == 0)
                    {
                        // A method with several callback attributes is bound only to the first one
                        // in this check order.
                        if (AttributeHelper.HasAttribute<OnSerializingAttribute>(member))
                        {
                            serializingMethod = member;
                        }
                        else if (AttributeHelper.HasAttribute<OnSerializedAttribute>(member))
                        {
                            serializedMethod = member;
                        }
                        else if (AttributeHelper.HasAttribute<OnDeserializingAttribute>(member))
                        {
                            deserializingMethod = member;
                        }
                        else if (AttributeHelper.HasAttribute<OnDeserializedAttribute>(member))
                        {
                            deserializedMethod = member;
                        }
                    }
                }
            }

            public void NotifySerialized(object instance)
            {
                serializedMethod?.Invoke(instance, Array.Empty<object>());
            }
            public void NotifySerializing(object instance)
            {
                serializingMethod?.Invoke(instance, Array.Empty<object>());
            }
            public void NotifyDeserialized(object instance)
            {
                deserializedMethod?.Invoke(instance, Array.Empty<object>());
            }
            public void NotifyDeserializing(object instance)
            {
                deserializingMethod?.Invoke(instance, Array.Empty<object>());
            }
        }

        private static readonly Dictionary<Type, OpcReflectedDataType> Cache;
        private static readonly object CacheSyncRoot;
        private readonly Metadata metadata;
        private readonly Type type;

        private bool? isSystemType;
        private OpcReflectedDataTypeMember[] members;

        private static OpcDataTypeInfo StructuresBaseDataType;

        static OpcReflectedDataType()
        {
            Cache = new Dictionary<Type, OpcReflectedDataType>();
            CacheSyncRoot = new object();
        }
        private OpcReflectedDataType(Type type, IOpcDataTypeInfo baseType)
             : this(type, baseType, type.GetDataTypeId(), null)
        { }
        private OpcReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name)
            : this(type, baseType, typeId, name, type.GetEncodings())
        { }
        private OpcReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings)
            : this(type, baseType, typeId, name, encodings, type.GetEncodingMask())
        { }
        private OpcReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings, OpcEncodingMask encodingMask)
        {
            Guard.Argument((object)type, "type", false);
            this.type = type;

            if (typeId == null)
            {
                typeId = OpcNodeId.Null;
            }

            // Collect metadata by reflecting the type's members.
            var members = ReflectMembers(type, IsUnion).ToArray();

            if (encodingMask == null)
            {
                // Union members get switch bits from ReflectStructMembers, so a null mask stays
                // null for unions and for types whose members declare switches. Every other type
                // falls back to DefaultAuto.
                bool  isFromUnion = members.Any(member => (member.Switch?.Bit ?? -1) != -1);
                if (!isFromUnion)
                {
                    encodingMask = OpcEncodingMask.DefaultAuto;
                }
            }

            // Validation runs here, so a type with an inconsistent encoding mask or misplaced
            // EncodingMask/Bit members throws from the constructor and never gets built.
            metadata = QueryMetadata(type, members, encodingMask);

            BaseType = baseType;

            var dataTypeAttribute = AttributeHelper.GetAttribute<OpcDataTypeAttribute>(this.type);

            if (OpcName.IsNullOrEmpty(name))
            {
                name = null;
            }

            OpcNamespace id = typeId.Namespace ?? OpcNamespace.Default;
            string attributeName = dataTypeAttribute?.Name;
            // Name precedence: the OpcDataTypeAttribute name, then the passed name (empty counts
            // as missing), then the CLR type name in the type id's namespace, or the default
            // namespace when the id has none.
            Name = attributeName != null ? (OpcName)attributeName : name ?? id.GetName(type?.GetName());
            TypeId = typeId;
            Encodings = encodings;
            EncodingMask = encodingMask;

            if (this.type.Implements(typeof(IOpcData<>)))
            {
                // Only IOpcData<> types expose a Value property. GetMembers(Type) returns no
                // members for them, so this property carries their content instead.
                ValueProperty = this.type.GetProperty("Value");
            }

            // Without the attribute both declarations are emitted. With it, declarations start
            // from Inline and gain Description/Definition only when the attribute asks for them.
            if (dataTypeAttribute == null)
            {
                Declarations = OpcDataTypeDeclarations.Description | OpcDataTypeDeclarations.Definition;
            }
            else
            {
                var declarations = OpcDataTypeDeclarations.Inline;

                if (dataTypeAttribute.UseDataTypeDescription)
                {
                    declarations |= OpcDataTypeDeclarations.Description;
                }

                if (dataTypeAttribute.UseDataTypeDefinition)
                {
                    declarations |= OpcDataTypeDeclarations.Definition;
                }

                Declarations = declarations;
            }
        }

        #region Public properties

        /// <summary>
        ///     Gets the type of the underlying data-type, if any.
        /// </summary>
        public IOpcDataTypeInfo BaseType { get; }
        /// <summary>
        ///     Gets the kind of declaration for the data-type inside
        ///     an OPC UA node set file.
        /// </summary>
        public OpcDataTypeDeclarations Declarations { get; }
        /// <summary>
        ///     Gets the description of the data-type, if any.
        /// </summary>
        public string Description
        {
            get
            {
                string description = AttributeHelper.GetAttribute<OpcDataTypeAttribute>(type)?.Description;

                if (description == null)
                {
                    var descriptionAttribute = AttributeHelper.GetAttribute<DescriptionAttribute>(type);
                    description = descriptionAttribute?.Description;
                }

                return description;
            }
        }
        OpcEncoding IOpcDataTypeInfo.Encoding
        {
            get { return CollectionHelper.GetFirst<OpcEncoding>(Encodings); }
        }
        /// <summary>
        ///     Gets the total number of bits used by all encoding bit fields.
        /// </summary>
        public int EncodingBits
        {
            get { return metadata?.EncodingBits ?? 0; }
        }
        /// <summary>
        ///     Gets the total number of bytes used by the type for encoding.
        /// </summary>
        public int EncodingBytes
        {
            get
            {
                // A -1 marks "no declared mask size". In that case the size comes from the
                // EncodingMask member's value type, or else from the switch bits rounded up to
                // bytes.
                int encodingMaskSize = EncodingMask?.SizeInBits ?? -1;
                if (encodingMaskSize == -1)
                {
                    OpcReflectedDataTypeMember.Slim encodingMaskMember = metadata?.EncodingMaskMember;
                    if (encodingMaskMember == null)
                    {
                        // For example, 10 encoding bits need Ceiling(10 / 8) = 2 bytes, and 0 bits
                        // need 0 bytes.
                        return (int)Math.Ceiling(EncodingBits / 8d);
                    }

                    Type encodingMaskMemberType = encodingMaskMember.Type;
                    if (encodingMaskMemberType.IsValueType)
                    {
                        return Marshal.SizeOf(encodingMaskMemberType);
                    }
                }

                // Reached with -1 only when the EncodingMask member is a reference type, which has
                // no marshalled size.
                if (encodingMaskSize == -1)
                {
                    return 0;
                }

                // For example, a 12-bit mask occupies Ceiling(12 / 8) = 2 bytes.
                return (int)Math.Ceiling(encodingMaskSize / 8d);
            }
        }
        public OpcEncodingMask EncodingMask { get; }
        /// <summary>
        ///     Gets the array of supported encodings, if any.
        /// </summary>
        public OpcEncoding[] Encodings { get; }
        /// <summary>
        ///     Gets a value indicating whether the type is an array.
        /// </summary>
        public virtual bool IsArray
        {
            get { return type.IsArray; }
        }
        /// <summary>
        ///     Gets a value indicating whether the type is an enumeration.
        /// </summary>
        public virtual bool IsEnum
        {
            get { return type.IsEnum; }
        }
        /// <summary>
        ///     Gets a value indicating whether the type is an opaque number value.
        /// </summary>
        public virtual bool IsOpaque
        {
            get
            {
                TypeCode typeCode = Type.GetTypeCode(type);
                // The TypeCode range Boolean..DateTime covers the primitive numerics, Decimal and
                // DateTime but not String or Object.
                return typeCode >= TypeCode.Boolean && typeCode <= TypeCode.DateTime;
            }
        }
        /// <summary>
        ///     Gets a value indicating whether the type is a primitive .NET type.
        /// </summary>
        public virtual bool IsPrimitive
        {
            get { return type.IsPrimitive; }
        }
        /// <summary>
        ///     Gets a value indicating whether the type is a structure type.
        /// </summary>
        public virtual bool IsStruct
        {
            // Arrays and strings also count as structs here, since only enums and CLR primitives
            // are excluded.
            get { return !IsEnum && !IsPrimitive; }
        }
        /// <summary>
        ///     Gets a value indicating whether the type is of an OPC UA builtin
        ///     type or a system-type.
        /// </summary>
        public virtual bool IsSystemType
        {
            get
            {
                // The result is computed once and cached in the nullable field.
                if (isSystemType == null)
                {
                    var typeIdContainer = ObjectHelper.Resolve<IOpcContainer<Opc.Ua.NodeId>>((IOpcContainer<Opc.Ua.NodeId>)TypeId);
                    Opc.Ua.NodeId contentNodeId = typeIdContainer?.Content;
                    var builtInType = BuiltInType.Null;

                    // With no type id, the built-in type is inferred from the CLR type; otherwise
                    // it is looked up from the node id.
                    if (contentNodeId.IsNullNodeId)
                    {
                        builtInType = Opc.Ua.TypeInfo.Construct(type).BuiltInType;
                    }
                    else
                    {
                        builtInType = Opc.Ua.TypeInfo.GetBuiltInType(contentNodeId);
                    }

                    // Only a defined BuiltInType above Null counts as a system type.
                    isSystemType = builtInType > BuiltInType.Null && Enum.IsDefined(typeof(BuiltInType), builtInType);
                }

                return isSystemType.Value;
            }
        }
        /// <summary>
        ///     Gets a value indicating whether the type is decorated as an <see cref="IOpcUnion" />.
        /// </summary>
        public bool IsUnion
        {
            get { return type.Implements(typeof(IOpcUnion)); }
        }
        /// <summary>
        ///     Gets the name of the data-type as set by the OPC UA specification.
        /// </summary>
        public OpcName Name { get; }
        /// <summary>
        ///     Gets the size of the data-type in octets.
        /// </summary>
        public long? Size
        {
            get
            {
                // Bit has no octet size because it occupies a single bit; SizeInBits reports 1 for
                // it.
                if (type == typeof(Bit))
                {
                    return null;
                }

                // A bool is sized as one octet, not its marshalled size.
                if (type == typeof(bool))
                {
                    return 1;
                }

                // Value types
                if (type.IsValueType)
                {
                    // Enumeration types
                    if (type.IsEnum)
                    {
                        // Every enum is sized as an Int32, whatever its underlying CLR type.
                        return Marshal.SizeOf(typeof(int));
                    }

                    // Structure types
                    return Marshal.SizeOf(type);
                }

                // Reference types
                return null;
            }
        }
        /// <summary>
        ///     Gets the size of the data-type in bits.
        /// </summary>
        public long? SizeInBits
        {
            get
            {
                if (type == typeof(Bit))
                {
                    return 1;
                }

                if (type == typeof(bool))
                {
                    return 8;
                }

                // A null Size propagates, so reference types also report a null bit size.
                return Size * 8;
            }
        }
        /// <summary>
        ///     Gets the reference to the unique identifier for the node in the address space.
        /// </summary>
        public OpcNodeId TypeId { get; }
        /// <summary>
        ///     Gets the underlying .NET type.
        /// </summary>
        public Type UnderlyingType
        {
            get { return type; }
        }

        #endregion

        internal virtual PropertyInfo ValueProperty { get; }

        #region Private helpers

        internal static IOpcDataTypeInfo GetTypeInfo(Type type, int arrayRank)
        {
            IOpcDataTypeInfo typeInfo = OpcDataTypeSystem.Default.GetType(type);
            if (typeInfo == null)
            {
                typeInfo = Of(type);
            }

            // An arrayRank of 1 builds a vector (rank 0 in ArrayType), while higher ranks build
            // multidimensional arrays.
            if (typeInfo != null && arrayRank > 0)
            {
                if (arrayRank == 1)
                {
                    typeInfo = typeInfo.MakeArrayType();
                }
                else
                {
                    typeInfo = typeInfo.MakeArrayType(arrayRank);
                }
            }

            return typeInfo;
        }

        internal static IOpcDataTypeMapper GetTypeMapper(Type type, out Type targetType)
        {
            if (OpcData.TryGetTypeMapper(type, out IOpcDataTypeMapper mapper, out targetType))
            {
                return mapper;
            }

            return null;
        }

        private static Metadata QueryMetadata(Type type, OpcReflectedDataTypeMember.Slim[] members, OpcEncodingMask encodingMask)
        {
            ValidateMembers(type, encodingMask, members, out OpcReflectedDataTypeMember.Slim encodingMaskMember, out OpcReflectedDataTypeMember.Slim[] encodingBitMembers, out int encodingBitsRequired);

            var serializable = new Serializable(type);

            return new Metadata(serializable, members, encodingMaskMember, encodingBitMembers, encodingBitsRequired);
        }

        #region Array

        public virtual int GetArrayRank()
        {
            // Only ArrayType overrides this, so non-array types always throw.
            throw new ArgumentException("The current type is not an array.");
        }
        public virtual OpcReflectedDataType GetElementType()
        {
            return null;
        }
        IOpcDataTypeInfo IOpcDataTypeInfo.GetElementType()
        {
            return GetElementType();
        }
        /// <summary>
        ///     Gets the <see cref="OpcEnumType" /> representing the type for this type.
        /// </summary>
        /// <returns>
        ///     One of the <see cref="OpcEnumType" /> values.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        ///     This data-type is not defined as an enumeration.
        /// </exception>
        public OpcEnumType GetEnumType()
        {
            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }

            // An explicit OpcEnumAttribute type wins. Otherwise [Flags] enums are handled as
            // values and all others as strings.
            OpcEnumType enumType = AttributeHelper.GetAttribute<OpcEnumAttribute>(type)?.Type ?? OpcEnumType.Default;

            // The user did not configure an explicit type.
            if (enumType == OpcEnumType.Default)
            {
                // Determine the advanced formatting type by checking the type for the FlagsAttribute.
                if (AttributeHelper.HasAttribute<FlagsAttribute>(type))
                {
                    enumType = OpcEnumType.Values;
                }
                else
                {
                    enumType = OpcEnumType.Strings;
                }
            }

            return enumType;
        }

        #endregion

        #region Members

        /// <summary>
        ///     Gets the member with the specified name.
        /// </summary>
        /// <param name="name">
        ///     The name of the member.
        /// </param>
        /// <returns>
        ///     The member that matched the specified name; otherwise null.
        /// </returns>
        IOpcDataFieldInfo IOpcDataTypeInfo.GetField(string name)
        {
            return GetMember(name);
        }
        IOpcDataFieldInfo[] IOpcDataTypeInfo.GetFields()
        {
            IOpcDataFieldInfo[] members = GetMembers();
            return members;
        }
        /// <summary>
        ///     Gets the member with the specified name.
        /// </summary>
        /// <param name="name">
        ///     The name of the member.
        /// </param>
        /// <returns>
        ///     The member that matched the specified name; otherwise null.
        /// </returns>
        public OpcReflectedDataTypeMember GetMember(string name)
        {
            // Names are compared ordinally and case-sensitively. The first match is returned, or
            // null when nothing matches.
            return GetMembers().Where(member => string.Equals(member.Name, name, StringComparison.Ordinal)).FirstOrDefault();
        }
        /// <summary>
        ///     Gets all members of the reflected data type.
        /// </summary>
        /// <returns>
        ///     An array of <see cref="OpcReflectedDataTypeMember" />.
        /// </returns>
        public OpcReflectedDataTypeMember[] GetMembers()
        {
            // Members are built lazily once and cached. Concurrent first calls may each build an
            // array, and the last one assigned is kept.
            if (members == null)
            {
                if (IsEnum)
                {
                    OpcDataTypeInfo enumFieldType = OpcDataTypeSystem.EnumFieldType;
                    // Enum members are always typed as the system's enum field type; mapping is
                    // not applied to them.
                    members = metadata.Members.Select(member => new { member, enumFieldType }).Select(ar => new OpcReflectedDataTypeMember(ar.member, this, this, ar.enumFieldType, null)).ToArray();
                }
                else
                {
                    var isArray = false;
                    Type mapperTargetType = null;

                    // isArray and mapperTargetType are captured locals shared by the lambdas. This
                    // works only because LINQ streams each element through all stages before the
                    // next element, so each value is read right after it is set for the same
                    // member.
                    members = metadata.Members
                            .Select(member => new { member, declaringType = Of(member.DeclaringType) })
                            .Select(ar => new { ar, elementaryType = ar.member.Type.GetElementaryType(out isArray) })
                            .Select(ar => new { ar, arrayRank = isArray ? ar.ar.member.Type.GetArrayRank() : 0 })
                            .Select(ar => new { ar, mapper = GetTypeMapper(ar.ar.elementaryType, out mapperTargetType) })
                            .Select(ar => new { ar, information = GetTypeInfo(mapperTargetType ?? ar.ar.ar.elementaryType, ar.ar.arrayRank) })
                            .Select(ar => new OpcReflectedDataTypeMember(ar.ar.ar.ar.ar.member, this, ar.ar.ar.ar.ar.declaringType, ar.information, ar.ar.mapper))
                            .ToArray();
                }
            }

            // A copy is returned so callers cannot alter the cached array.
            return members.ToArray();
        }

        #endregion

        #region Factory

        public OpcReflectedDataType MakeArrayType()
        {
            return new ArrayType(this);
        }
        IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType()
        {
            return MakeArrayType();
        }
        public OpcReflectedDataType MakeArrayType(int rank)
        {
            return new ArrayType(this, rank);
        }
        IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType(int rank)
        {
            return MakeArrayType(rank);
        }
        /// <summary>
        ///     Notifies the instance that it has been serialized.
        /// </summary>
        /// <param name="instance">
        ///     The instance on which to notify.
        /// </param>
        public void NotifySerialized(object instance)
        {
            metadata?.Serializable.NotifySerialized(instance);
        }
        /// <summary>
        ///     Notifies the instance that is about to be serialized.
        /// </summary>
        /// <param name="instance">
        ///     The instance on which to notify.
        /// </param>
        public void NotifySerializing(object instance)
        {
            metadata?.Serializable.NotifySerializing(instance);
        }
        /// <summary>
        ///     Notifies the instance that it has been deserialized.
        /// </summary>
        /// <param name="instance">
        ///     The instance on which to notify.
        /// </param>
        public void NotifyDeserialized(object instance)
        {
            metadata?.Serializable.NotifyDeserialized(instance);
        }
        /// <summary>
        ///     Notifies the instance that is about to be deserialized.
        /// </summary>
        /// <param name="instance">
        ///     The instance on which to notify.
        /// </param>
        public void NotifyDeserializing(object instance)
        {
            metadata?.Serializable.NotifyDeserializing(instance);
        }

        #endregion

        #endregion

        #region Overrides of Object

        /// <summary>
        ///     Returns a string that represents the current reflected type.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            OpcName name = Name;
            if (OpcName.IsNullOrEmpty(name))
            {
                return type.ToString();
            }

            return name.Value;
        }

        #endregion

        #region Members

        private static MemberInfo[] GetMembers(Type type)
        {
            if (type.Implements(typeof(IOpcData<>)))
            {
                // IOpcData<> types carry their content through the Value property, not through
                // reflected members.
                return Array.Empty<MemberInfo>();
            }

            // The chain lists the type and its data-type bases up to, but not including,
            // ExtensionObject.
            var inheritance = new List<Type> { type };
            for (Type extensionObjectType = typeof(ExtensionObject), baseType = OpcData.GetBaseDataType(type); baseType != null && baseType != extensionObjectType; baseType = OpcData.GetBaseDataType(baseType))
            {
                inheritance.Add(baseType);
            }

            if (type.Implements(typeof(IOpcUnion)))
            {
                // IOpcUnion is added so members declared on the union interface get an inheritance
                // index.
                inheritance.Add(typeof(IOpcUnion));
            }

            // Reversing puts base types first. OrderBy is stable, so members end up grouped
            // base-first while keeping reflection order within each type.
            inheritance.Reverse();

            OpcMemberOrigins origins = AttributeHelper.GetAttribute<OpcDataTypeMembersAttribute>(type)?.Origins ?? OpcMemberOrigins.Default;

            var bindingAttributes = BindingFlags.Instance;
            if ((origins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field)
            {
                bindingAttributes |= BindingFlags.GetField | BindingFlags.SetField;
            }
            if ((origins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property)
            {
                bindingAttributes |= BindingFlags.GetProperty | BindingFlags.SetProperty;
            }

            if ((origins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public)
            {
                bindingAttributes |= BindingFlags.Public;
            }

            // Any of the finer visibility flags needs NonPublic binding; IsMemberOfOrigin then
            // filters by the actual modifier.
            if ((origins & OpcMemberOrigins.NonPublic) == OpcMemberOrigins.NonPublic || (origins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal || (origins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected || (origins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private)
            {
                bindingAttributes |= BindingFlags.NonPublic;
            }

            // With Explicit, or with only kind flags set, both visibilities are bound, and
            // selection is left to the attribute and modifier checks.
            if ((origins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit || origins == OpcMemberOrigins.Field || origins == OpcMemberOrigins.Property || origins == (OpcMemberOrigins.Field | OpcMemberOrigins.Property))
            {
                bindingAttributes |= BindingFlags.Public | BindingFlags.NonPublic;
            }

            return type
                .GetMembers(bindingAttributes)
                .Where(member => member is FieldInfo || member is PropertyInfo)
                .Select(member => new { member, ignore = member.GetCustomAttribute<OpcDataTypeIgnoreMemberAttribute>() })
                .Where(ar => ar.ignore == null && IsMemberOfOrigin(ar.member, origins))
                .Select(ar => new { ar, originType = ar.member.OriginType() })
                .Where(ar => ar.originType != null)
                .Select(ar => new { ar, idx = inheritance.IndexOf(ar.originType) })
                .OrderBy(ar => ar.idx).Select(ar => ar.ar.ar.member)
                .ToArray();
        }
        private static bool IsMemberOfOrigin(MemberInfo member, OpcMemberOrigins origins)
        {
            // Determines whether the passed member is actually a FieldInfo or PropertyInfo;
            // only those types support the required binding flags for the GetMembers method.
            var fieldInfo = member as FieldInfo;
            var propertyInfo = member as PropertyInfo;

            // This method is called after a call to
            //   type.GetMembers(BindingFlags.Instance | (Public|NonPublic|GetField|SetField|GetProperty|SetProperty));
            // What it additoinally ensures is that
            // * the member defines at least FieldInfo (without Init|Literal) or a PropertyInfo having
            //   a not-abstract getter and setter.
            // * the member is visible by modifier Public, Internal, Protected or Private.

            // Determine whether the member has an OpcDataTypeMemberAttribute
            bool isDesigned = AttributeHelper.HasAttribute<OpcDataTypeMemberAttribute>(member);

            var isPublic = false;
            var isInternal = false;
            var isProtected = false;
            var isPrivate = false;

            if (fieldInfo != null)
            {
                // Readonly and const fields are excluded because they cannot be written back
                // during deserialization.
                if (fieldInfo.IsInitOnly || fieldInfo.IsLiteral)
                {
                    // Constants and values intialized once once are considered to not being
                    // part of the OPC UA data type.
                    fieldInfo = null;
                }
                else
                {
                    // Determine the modifiers.
                    isPublic = fieldInfo.IsPublic;
                    isInternal = fieldInfo.IsAssembly;
                    isProtected = fieldInfo.IsFamily;
                    isPrivate = fieldInfo.IsPrivate;
                }
            }
            else if (propertyInfo != null)
            {
                // Auto-properties will be backed up by a compiler generated field, but properties
                // using a getter and setter without being backed up by a field do not provide
                // any associated FieldInfo and need to be checked here.

                // For being part of the OPC UA data type, the property needs to be readable _and_
                // writeable. This is required since all properties are processed and need to
                // be readable, to determine their value, and writeable, to deserialize them.
                MethodInfo getMethod = propertyInfo.GetMethod;
                MethodInfo setMethod = propertyInfo.SetMethod;

                if (getMethod == null || getMethod.IsAbstract || setMethod == null || setMethod.IsAbstract)
                {
                    propertyInfo = null;
                }
                else
                {
                    // A property counts for a visibility only when getter and setter share it. For
                    // example, a public getter with a private setter matches none of the four.
                    isPublic = getMethod.IsPublic && setMethod.IsPublic;
                    isInternal = getMethod.IsAssembly && setMethod.IsAssembly;
                    isProtected = getMethod.IsFamily && setMethod.IsFamily;
                    isPrivate = getMethod.IsPrivate && setMethod.IsPrivate;
                }
            }

            var argumentKind = false;
            // Process this member if it describes a field or a property.
            if (fieldInfo != null || propertyInfo != null)
            {
                bool isKindField = (origins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field;
                bool isKindProperty = (origins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property;

                bool isKindExplicit = (origins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit;

                // Include the field if it is matching the specified origins.
                if (!argumentKind)
                {
                    argumentKind = isKindField && fieldInfo != null;
                }
                if (!argumentKind)
                {
                    argumentKind = isKindProperty && propertyInfo != null;
                }

                // If no specific field or property was specified, then evaluate
                // the first member we find on the type.
                if (!argumentKind && !isKindField && !isKindProperty)
                {
                    argumentKind = fieldInfo != null || propertyInfo != null;
                }

                // Members cannot be resolved implicitly if the OpcMemberOrigins
                // include the Explicit flag, unless the member is marked with
                // OpcDataTypeMemberAttribute.
                argumentKind = argumentKind && (!isKindExplicit || isDesigned);
            }

            // Whether the backed of field or property or its inherited versions
            // are visible with the specified modifier.
            bool argumentModifier = (int)origins < 16 ||
                ((origins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public && isPublic) ||
                ((origins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal && isInternal) ||
                ((origins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected && isProtected) ||
                ((origins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private && isPrivate);

            return argumentKind && argumentModifier;
        }

        private static IEnumerable<OpcReflectedDataTypeMember.Slim> ReflectEnumMembers(Type type)
        {
            // Filtering on enum-typed fields keeps the named enum constants and drops the instance
            // value field of the underlying integer type.
            return type.GetFields().Where(field => field.FieldType.IsEnum).Select(field => new OpcReflectedDataTypeMember.Slim(field));
        }
        private static IEnumerable<OpcReflectedDataTypeMember.Slim> ReflectMembers(Type type, bool defineUnionSwitches)
        {
            if (type.IsEnum)
            {
                return ReflectEnumMembers(type);
            }

            // Determines whether the type is an OPC UA encodeable, e.g. inherits from IEncodeable.
            bool isEncodeable = type.Implements(typeof(IEncodeable));

            // Determines whether the type else chooses to be declared as a structure using the
            // OpcDataTypeAttribute.
            OpcDataTypeAttribute dataTypeAttribute = type.GetCustomAttribute<OpcDataTypeAttribute>();

            // Exceptions:
            // * .NET primitive types like Single or Int32, have no members at all
            // * .NET reference types like string have no members at all.
            // * .NET value types which do not extend from object cannot have members and are
            //   appropriated by the OPC UA data-type system.
            // * builtin OPC UA encodeables, indicated by its type extending from IEncodeable
            if (!isEncodeable || dataTypeAttribute?.UseDataTypeDescription == true)
            {
                // Any additional struct member, e.g. a user-defined struct, will use
                // reflection to determine its members.
                return ReflectStructMembers(type, defineUnionSwitches);
            }
            return Array.Empty<OpcReflectedDataTypeMember.Slim>();
        }
        private static IEnumerable<OpcReflectedDataTypeMember.Slim> ReflectStructMembers(Type type, bool defineUnionSwitches)
        {
            MemberInfo[] members = GetMembers(type);
            var encodingBits = 0;

            for (var i = 0; i < members.Length; i++)
            {
                // In a union the first member gets no switch bit (-1) and member i gets bit i. For
                // example, three members get -1, 1 and 2, giving 3 encoding bits.
                var switchBit = defineUnionSwitches && i != 0 ? i : -1;
                // Each member receives the running number of encoding bits already assigned before
                // it.
                var member = new OpcReflectedDataTypeMember.Slim(members[i], switchBit, encodingBits);

                OpcMemberSwitch memberSwitch = member.Switch;
                // The counter tracks the highest switch bit + 1, so it never decreases when bits
                // are out of order.
                if (memberSwitch != null && encodingBits <= memberSwitch.Bit)
                {
                    encodingBits = memberSwitch.Bit + 1;
                }

                yield return member;
            }
        }

        private static void ValidateEncodingBitMember(Type type, OpcReflectedDataTypeMember.Slim member)
        {
            // Only Bit or Bit[] members can be encoding bits; other members leave IsEncodingBit
            // unset.
            if (member.Type != typeof(Bit) && member.Type != typeof(Bit[]))
            {
                return;
            }

            if (member.Switch != null)
            {
                throw new ArgumentException("The member '" + type.GetName() + "." + member.Name + "' represents an 'EncodingBit' and defines the OpcDataTypeMemberSwitchAttribute. This attribute is not supported on 'EncodingBit' members.");
            }

            member.IsEncodingBit = true;
        }

        private static void ValidateEncodingMask(Type type, OpcEncodingMask encodingMask, int encodingBitsRequired)
        {
            int maskSize = encodingMask?.SizeInBits ?? -1;

            // A mask without a declared size (-1) is not checked here.
            if (maskSize != -1 && maskSize < encodingBitsRequired)
            {
                throw new ArgumentException(
                    "The specified size for the encoding mask defined by the OpcDataTypeEncodingMaskAttribute attribute of the type '" + type.GetName() + "' is less than the required number of bit-optional-members. The mask supports " +
                    $"{maskSize} bits but there are " +
                    $"{encodingBitsRequired} bit-optional-members defined using the" +
                    "OpcDataTypeMemberSwitchAttribute attribute.");
            }
        }

        private static void ValidateEncodingMaskMember(Type type, OpcReflectedDataTypeMember.Slim member, bool isFirstMember)
        {
            if (!member.NameIsEncodingMask)
            {
                return;
            }

            // A member named EncodingMask anywhere but first is an error under sequential
            // encoding.
            if (!isFirstMember)
            {
                throw new ArgumentException("The member '" + type.GetName() + "." + member.Name + "' represents the 'EncodingMask' but is not defined as the first of all members.");
            }

            var typeCode = Type.GetTypeCode(member.Type);

            // Instead of having a seperate flag, the presence of SequentialEncoding is determined
            // on whether there is a member which is named 'EncodingMask' and which is the first of all members
            // and which type is of an integral type.
            if (typeCode > TypeCode.Char && typeCode < TypeCode.Single)
            {
                if (member.Switch != null)
                {
                    throw new ArgumentException("The member '" + type.GetName() + "." + member.Name + "' represents the 'EncodingMask' and defines the OpcDataTypeMemberSwitchAttribute. This attribute is not supported on the 'EncodingMask' member.");
                }

                member.IsEncodingMask = true;
            }
            else
            {
                throw new ArgumentException("The type of the 'EncodingMask' member needs to be an integer type when using sequential encoding.");
            }
        }

        private static void ValidateExplicitTypeEncoding(Type type, int encodingBitsDeclared, int encodingBitsRequired)
        {
            if (encodingBitsDeclared < encodingBitsRequired)
            {
                throw new ArgumentException(
                    "The type '" + type.GetName() + "' does not define enough encoding bit members but defines the use of explicit encoding. The number " +
                    $"of optional members defined requires {encodingBitsRequired} " +
                    "encoding bits.");

            }
        }

        private static void ValidateMembers(Type type, OpcEncodingMask encodingMask, OpcReflectedDataTypeMember.Slim[] members, out OpcReflectedDataTypeMember.Slim encodingMaskMember, out OpcReflectedDataTypeMember.Slim[] encodingBitMembers, out int encodingBitsRequired)
        {
            ValidateMembersConfiguration(type, encodingMask, members, out encodingMaskMember, out encodingBitMembers, out encodingBitsRequired);
            ValidateEncodingMask(type, encodingMask, encodingBitsRequired);

            // Any other or null mask kind skips the kind-specific checks.
            if (encodingMask != null && encodingMask.Kind == OpcEncodingMaskKind.Sequential)
            {
                ValidateSequentialTypeEncoding(type, encodingMask, encodingMaskMember, encodingBitsRequired);
            }
            else if (encodingMask?.Kind == OpcEncodingMaskKind.Explicit)
            {
                // Explicit encoding needs at least one leading Bit member per required switch bit.
                ValidateExplicitTypeEncoding(type, encodingBitMembers.Length, encodingBitsRequired);
            }
        }
        private static void ValidateMembersConfiguration(Type type, OpcEncodingMask encodingMask, OpcReflectedDataTypeMember.Slim[] members, out OpcReflectedDataTypeMember.Slim encodingMaskMember, out OpcReflectedDataTypeMember.Slim[] encodingBitMembers, out int encodingBitsRequired)
        {
            encodingMaskMember = null;
            encodingBitMembers = null;
            encodingBitsRequired = 0;

            bool isSequential = encodingMask?.Kind == OpcEncodingMaskKind.Sequential;
            bool isExplicit = encodingMask?.Kind == OpcEncodingMaskKind.Explicit;

            // The first members encodes the EncodingMask if using sequential encoding.
            // OR
            // The first members encode the EncodingBits if using explicit encoding.

            bool hasEncodingBitsSection = isExplicit;

            // A list of the members representing the encoding bits.
            var memberList = new List<OpcReflectedDataTypeMember.Slim>();

            for (var i = 0; i < members.Length; i++)
            {
                OpcReflectedDataTypeMember.Slim member = members[i];
                // Switch is read for every member before validation, whatever the encoding kind.
                _ = member.Switch;

                // Sequential enocoding terms the entire structure to call _EncodingMask_ mask.
                if (isSequential)
                {
                    // Only index 0 may be the mask member, so encodingMaskMember is either the
                    // first member or null.
                    ValidateEncodingMaskMember(type, member, i == 0);
                    if (member.IsEncodingMask)
                    {
                        encodingMaskMember = member;
                    }
                }

                // For explicit encoding, only the first seceral members are decoded and encoded
                // as encoding bits.
                if (isExplicit && hasEncodingBitsSection)
                {
                    // The encoding-bit section is the unbroken run of leading Bit/Bit[] members.
                    ValidateEncodingBitMember(type, member);
                    if (member.IsEncodingBit)
                    {
                        memberList.Add(member);
                    }
                    else
                    {
                        // The section ends at the first non-Bit member. Bit members after it are
                        // not validated or collected as encoding bits.
                        hasEncodingBitsSection = false;
                    }
                }

                // Required bits accumulate over all members, not only those in the bit section.
                encodingBitsRequired = ValidateMemberSwitch(member, memberList, encodingBitsRequired);
            }

            encodingBitMembers = memberList.ToArray();
        }
        private static int ValidateMemberSwitch(OpcReflectedDataTypeMember.Slim member, List<OpcReflectedDataTypeMember.Slim> encodingBitMembers, int encodingBitsRequired)
        {
            OpcMemberSwitch memberSwitch = member.Switch;

            // With sequential and implicit encoding, the presence of the encoding bits
            // section needs to be determined by the bits defined.
            if (memberSwitch != null)
            {
                // Required bits equal the highest switch bit + 1. For example, switches on bits 0
                // and 3 require 4 bits.
                if (encodingBitsRequired < memberSwitch.Bit + 1)
                {
                    encodingBitsRequired = memberSwitch.Bit + 1;
                }
                else
                {
                    // No need to increase the required bits as of now.
                    int? encodingBit = encodingBitMembers.Where(item => item.NameIsEquals(memberSwitch.Name)).Select((item, index) => (int?)index).FirstOrDefault();

                    if (encodingBit.HasValue)
                    {
                        // E.g. previouslyFound = 1, 1 + 1 = 2 > encodingBitsRequired = 1
                        // There is another bit required and we append a bit to the mask.
                        if (encodingBitsRequired < encodingBit + 1)
                        {
                            encodingBitsRequired = encodingBit.Value + 1;
                        }
                    }
                }
            }
            return encodingBitsRequired;
        }

        private static void ValidateSequentialTypeEncoding(Type type, OpcEncodingMask encodingMask, OpcReflectedDataTypeMember.Slim encodingMaskMember, int encodingBitsRequired)
        {
            if (encodingMaskMember == null)
            {
                throw new ArgumentException(
                    "The type '" + type.GetName() + "' does not define an 'EncodingMask' member but defines the use of sequential encoding.");
            }

            int maskSize = encodingMask?.Size ?? -1;
            // The mask member's marshalled size in bytes must cover both the declared mask size
            // and the required bits.
            int encodingMaskSize = Marshal.SizeOf(encodingMaskMember.Type);

            if (encodingMaskSize < maskSize)
            {
                throw new ArgumentException(
                    "The size of the type of the 'EncodingMask' is less than the size defined by the OpcDataTypeEncodingMaskAttribute attribute defined on '" + type.GetName() + "'.");
            }

            // For example, a ushort mask gives 16 bits, so a switch on bit 16 (17 required bits)
            // throws.
            if (encodingMaskSize * 8 < encodingBitsRequired)
            {
                throw new ArgumentException(
                    "The size of the type of the 'EncodingMask' is less than the required number of bit-optional-members. The mask supports " +
                    $"{encodingMaskSize * 8} bits but there are " +
                    $"{encodingBitsRequired} bit-optional-members defined " +
                    "using the OpcDataTypeMemberSwitchAttribute.");
            }
        }

        #endregion

        #region Define

        /// <summary>
        ///     Installs the <see cref="OpcReflectedDataType" /> for the specified CLR type
        ///     to the data-type system.
        /// </summary>
        /// <typeparam name="T">
        ///     The CLR type that needs to be installed as an OPC UA data-type.
        /// </typeparam>
        /// <returns>
        ///     The reflected data-type for the specified CLR type.
        /// </returns>
        public static OpcReflectedDataType Define<T>()
        {
            return Define(typeof(T));
        }
        /// <summary>
        ///     Installs the <see cref="OpcReflectedDataType" /> for the specified CLR type
        ///     to the data-type system.
        /// </summary>
        /// <typeparam name="T">
        ///     The CLR type that needs to be installed as an OPC UA data-type.
        /// </typeparam>
        /// <param name="typeId">
        ///     The type-identifier for the data-type to register.
        /// </param>
        /// <param name="name">
        ///     The name of the data-type in the data-type system.
        /// </param>
        /// <param name="encodings">
        ///     The supported encodings for the data-type to register.
        /// </param>
        /// <returns>
        ///     The reflected data-type for the specified CLR type.
        /// </returns>
        public static OpcReflectedDataType Define<T>(OpcNodeId typeId, OpcName name, params OpcEncoding[] encodings)
        {
            return Define(typeof(T), typeId, name, encodings);
        }
        /// <summary>
        ///     Installs the <see cref="OpcReflectedDataType" /> for the specified CLR type
        ///     to the data-type system.
        /// </summary>
        /// <param name="type">
        ///     The CLR type that needs to be installed as an OPC UA data-type.
        /// </param>
        /// <returns>
        ///     The reflected data-type for the specified CLR type.
        /// </returns>
        public static OpcReflectedDataType Define(Type type)
        {
            OpcNodeId typeId = type.GetDataTypeId();
            OpcName name = (typeId?.Namespace ?? OpcNamespace.Default).GetName(type.GetName());

            return Define(type, typeId, name, type.GetEncodings());
        }
        /// <summary>
        ///     Installs the <see cref="OpcReflectedDataType" /> for the specified CLR type
        ///     to the data-type system.
        /// </summary>
        /// <param name="type">
        ///     The CLR type that needs to be installed as an OPC UA data-type.
        /// </param>
        /// <param name="typeId">
        ///     The type-identifier for the data-type to register.
        /// </param>
        /// <param name="name">
        ///     The name of the data-type in the data-type system.
        /// </param>
        /// <param name="encodings">
        ///     The supported encodings for the data-type to register.
        /// </param>
        /// <returns>
        ///     The reflected data-type for the specified CLR type.
        /// </returns>
        public static OpcReflectedDataType Define(Type type, OpcNodeId typeId, OpcName name, params OpcEncoding[] encodings)
        {
            Guard.Argument((object)type, "type", false);
            type = type.GetElementaryType(out bool isArray);

            // Determine whether the caller wants us to use our default mapping.
            if (!type.IsEnum && encodings.Length == 0 && !OpcNodeId.IsNullOrEmpty(typeId) && !type.Implements(typeof(IOpcData<>)))
            {
                // Calling this method does not map any type but simply registers
                // a .NET type to an existing or custom data-type.
                encodings = type.GetEncodings();
                if (encodings.Length == 0)
                {
                    OpcNamespace @namespace = OpcNamespace.Create(type.Namespace);
                    encodings = OpcEncoding.All(typeId, @namespace);
                }
            }

            OpcReflectedDataType reflectedType;

            // Define recurses for base types while holding this lock; Monitor locks are reentrant,
            // so the nested lock does not deadlock.
            lock (CacheSyncRoot)
            {
                // Only the first Define for a type builds and caches it; later calls return the
                // cached instance and ignore the passed id, name and encodings.
                if (!Cache.TryGetValue(type, out reflectedType))
                {
                    if (type.IsEnum)
                    {
                        reflectedType = new OpcReflectedDataType(type, null, typeId, name, encodings);
                    }
                    else
                    {
                        Type baseType = OpcData.GetBaseDataType(type);

                        IOpcDataTypeInfo baseTypeInfo = null;
                        if (baseType == typeof(ExtensionObject))
                        {
                            // The ExtensionObject data type is looked up once and reused for all
                            // structures deriving directly from it.
                            if (StructuresBaseDataType == null)
                            {
                                StructuresBaseDataType = OpcDataTypeSystem.Default.GetType(typeof(ExtensionObject));
                            }

                            baseTypeInfo = StructuresBaseDataType;
                        }
                        else if (Type.GetTypeCode(baseType) != TypeCode.Object)
                        {
                            baseTypeInfo = OpcDataTypeSystem.Default.GetType(baseType);
                        }
                        // The base type is either a builtin type or a user-defined type.
                        // We need to call this method recursively in order to register
                        // the underlying type.
                        else
                        {
                            baseTypeInfo = Define(baseType);
                        }

                        reflectedType = new OpcReflectedDataType(type, baseTypeInfo, typeId, name, encodings);
                    }

                    // The cache is keyed by the elementary type, so arrays share their element's
                    // entry.
                    Cache.Add(type, reflectedType);
                }

                // Array wrappers are never cached; each call builds a new ArrayType around the
                // cached element.
                if (isArray)
                {
                    return reflectedType.MakeArrayType();
                }

                return reflectedType;
            }
        }

        #endregion

        #region GetTypeId

        /// <summary>
        ///     Gets the reflected data type-id for the specified CLR type.
        /// </summary>
        /// <typeparam name="T">
        ///     The CLR type to get the type-id for.
        /// </typeparam>
        /// <returns>
        ///     The OPC UA type identifier of the reflected data-type, or <see langword="null" />
        ///     if the CLR type was not installed.
        /// </returns>
        public static OpcNodeId GetTypeId<T>()
        {
            return GetTypeId(typeof(T));
        }
        /// <summary>
        ///     Gets the reflected data type-id for the specified CLR type.
        /// </summary>
        /// <returns>
        ///     The OPC UA type identifier of the reflected data-type, or <see langword="null" />
        ///     if the CLR type was not installed.
        /// </returns>
        public static OpcNodeId GetTypeId(Type type)
        {
            Guard.Argument((object)type, "type", false);
            // Array types resolve to their element's type id.
            type = type.GetElementaryType(out bool isArray);

            lock (CacheSyncRoot)
            {
                if (Cache.TryGetValue(type, out OpcReflectedDataType reflectedType))
                {
                    return reflectedType.TypeId;
                }
            }

            return null;
        }

        #endregion

        #region Of

        public static OpcReflectedDataType Of<T>()
        {
            return Of(typeof(T));
        }
        /// <summary>
        ///     Gets the reflected data type for the specified CLR type.
        /// </summary>
        /// <param name="type">
        ///     The CLR type to get the reflected data type for.
        /// </param>
        /// <returns>
        ///     The reflected data type, or <see langword="null" /> if the CLR type
        ///     was not registered with the system.
        /// </returns>
        public static OpcReflectedDataType Of(Type type)
        {
            Guard.Argument((object)type, "type", false);
            type = type.GetElementaryType(out bool isArray);

            lock (CacheSyncRoot)
            {
                // A type missing from the cache is reflected on each call, and the result here is
                // not added to the cache.
                if (!Cache.TryGetValue(type, out OpcReflectedDataType reflected))
                {
                    Type baseType = OpcData.GetBaseDataType(type);
                    if (baseType == null)
                    {
                        reflected = new OpcReflectedDataType(type, null);
                    }
                    else
                    {
                        // Base types are resolved recursively under the same reentrant lock.
                        reflected = new OpcReflectedDataType(type, Of(baseType));
                    }
                }

                if (isArray)
                {
                    return reflected.MakeArrayType();
                }

                return reflected;
            }
        }
        /// <summary>
        ///     Gets the reflected data type for the specified CLR type.
        /// </summary>
        /// <param name="typeId">
        ///     The node-identifier for the type to get the reflected data-type of.
        /// </param>
        /// <returns>
        ///     The reflected data type, or <see langword="null" /> if the node-identifier
        ///     was not registered with the system or if the node-identifier does not
        ///     represent a data-type.
        /// </returns>
        public static OpcReflectedDataType Of(OpcNodeId typeId)
        {
            Guard.Argument((object)typeId, "typeId", false);

            lock (CacheSyncRoot)
            {
                // This is a linear scan over all cached types, and the first match is returned.
                foreach (OpcReflectedDataType reflectedType in Cache.Values)
                {
                    if (reflectedType.TypeId == typeId)
                    {
                        return reflectedType;
                    }
                }
            }

            return null;
        }

        #endregion

        #region Undefine

        /// <summary>
        ///     Removes the <see cref="OpcReflectedDataType" /> for the specified CLR type
        ///     from the data-type system.
        /// </summary>
        public static void Undefine<T>()
        {
            Undefine(typeof(T));
        }
        /// <summary>
        ///     Removes the <see cref="OpcReflectedDataType" /> for the specified CLR type
        ///     from the data-type system.
        /// </summary>
        /// <param name="type">
        ///     The CLR type that needs to be removed from the data-type system.
        /// </param>
        public static void Undefine(Type type)
        {
            Guard.Argument((object)type, "type", false);

            // Arrays remove their element type's entry. Instances already handed out stay usable;
            // later lookups simply no longer find the type.
            type = type.GetElementaryType();
            lock (CacheSyncRoot)
            {
                Cache.Remove(type);
            }
        }

        #endregion
    }
}

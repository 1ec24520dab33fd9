/*
 * Describes CLR types as OPC data types through reflection and keeps the descriptions in a
 * process-wide cache. Define and Of strip any array from the requested type and look up the
 * elementary type in Cache under CacheSyncRoot. On a miss they construct a new description,
 * resolving its base data type first by recursion; array requests get an ArrayType wrapper around
 * the element description. The constructor reflects the encodable fields and properties
 * base-first, checks the encoding-mask, encoding-bit and switch configuration, and stores the
 * outcome in Metadata together with the type's serialization callbacks. GetMembers later turns
 * that Metadata into full member descriptors, and the Notify methods invoke the callbacks on a
 * given instance.
 */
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
    /// <summary>
    /// An instance describes one elementary CLR type. Everything set in the constructor stays fixed
    /// afterwards; only isSystemType and members are filled later, on first use.
    /// </summary>
    internal class OpcReflectedDataType : IOpcDataTypeInfo
    {
        #region Private Class - ArrayType

        /// <summary>
        /// Describes an array of a described element type. It reuses the element's TypeId,
        /// encodings and encoding mask, and forwards IsSystemType and ValueProperty to the element,
        /// while the other Is* flags are fixed to mark an array.
        /// </summary>
        private class ArrayType : OpcReflectedDataType
        {
            #region Private Fields

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly OpcReflectedDataType elementType;

            /// <summary>
            /// Zero when built by the rank-less constructor, which stands for the vector made with
            /// Type.MakeArrayType(); 1 to 32 when an explicit rank was given.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly int rank;

            #endregion


            #region Public Constructors

            /// <summary>
            /// Builds the vector form T[] of the element type. The null-conditional operators let
            /// the base-call arguments evaluate for a null element; the base constructor's own
            /// check of the resulting null type then runs before the check below.
            /// </summary>
            public ArrayType(OpcReflectedDataType elementType)

                : base(
                    elementType?.UnderlyingType?.MakeArrayType(),
                    null,
                    elementType?.TypeId,
                    OpcDataTypeInfo.ArrayTypeInfo.CreateArrayName(elementType, 0),
                    elementType?.Encodings,
                    elementType?.EncodingMask
                    )
            {
                Guard.NotNull(elementType, nameof(elementType), false);

                this.elementType = elementType;
            }

            /// <summary>
            /// Builds the explicit-rank form via Type.MakeArrayType(rank). For rank 1 this yields a
            /// different Type than the T[] of the other constructor, which is why GetTypeInfo picks
            /// the rank-less form for rank 1.
            /// </summary>
            public ArrayType(OpcReflectedDataType elementType, int rank)

                : base(
                    elementType?.UnderlyingType?.MakeArrayType(rank),
                    null,
                    elementType?.TypeId,
                    OpcDataTypeInfo.ArrayTypeInfo.CreateArrayName(elementType, rank),
                    elementType?.Encodings,
                    elementType?.EncodingMask
                    )
            {
                // This range check runs after the base call, which has already passed the
                // unchecked rank to MakeArrayType.
                Guard.InRange(rank, nameof(rank), 1, 32);

                this.elementType = elementType;
                this.rank = rank;
            }

            #endregion


            #region Public Properties

            public override bool IsArray => true;

            public override bool IsEnum => false;

            public override bool IsOpaque => false;

            public override bool IsPrimitive => false;

            public override bool IsStruct => false;

            public override bool IsSystemType => elementType.IsSystemType;

            internal override PropertyInfo ValueProperty => elementType.ValueProperty;

            #endregion


            #region Public Methods

            /// <summary>
            /// Maps the vector form (rank field 0) to 1, so both T[] and an explicit rank-1 array
            /// report rank 1.
            /// </summary>
            public override int GetArrayRank()
            {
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

            #endregion
        }

        #endregion


        #region Internal Class - Metadata

        /// <summary>
        /// Immutable result of member reflection and validation for one type: the ordered slim
        /// members, the member marked as encoding mask (null if none), the leading Bit members used
        /// as encoding bits, the number of bits the switches require, and the serialization
        /// callbacks.
        /// </summary>
        internal class Metadata
        {
            #region Public Constructors

            public Metadata(
                Serializable serializable,
                OpcReflectedDataTypeMember.Slim[] members,
                OpcReflectedDataTypeMember.Slim encodingMaskMember,
                OpcReflectedDataTypeMember.Slim[] encodingBitMembers,
                int encodingBits
                )
            {
                Serializable = serializable;

                Members = members;
                EncodingMaskMember = encodingMaskMember;
                EncodingBitMembers = encodingBitMembers;
                EncodingBits = encodingBits;
            }

            #endregion


            #region Public Properties

            public OpcReflectedDataTypeMember.Slim[] Members { get; }

            public OpcReflectedDataTypeMember.Slim EncodingMaskMember { get; }

            public OpcReflectedDataTypeMember.Slim[] EncodingBitMembers { get; }

            public int EncodingBits { get; }

            public Serializable Serializable { get; }

            #endregion
        }

        #endregion


        #region Internal Class - Serializable

        /// <summary>
        /// Finds a type's serialization callback methods once, so each Notify call is a single
        /// reflective invoke or nothing.
        /// </summary>
        internal class Serializable
        {
            #region Private Fields

            private readonly MethodInfo deserializedMethod;
            private readonly MethodInfo deserializingMethod;
            private readonly MethodInfo serializedMethod;
            private readonly MethodInfo serializingMethod;

            #endregion


            #region Public Constructors

            public Serializable(Type type)
            {
                // Only instance methods are searched, public or not.
                var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                foreach (var method in methods)
                {
                    // Only parameterless methods qualify, so a callback declared with a parameter
                    // is never found and never invoked.
                    if (method.GetParameters().Length != 0)
                    {
                        continue;
                    }

                    // The else-if chain gives each method at most one role, checked in this order;
                    // if several methods carry the same attribute, the one enumerated last is
                    // kept.
                    if (method.IsDefined<OnSerializingAttribute>())
                    {
                        serializingMethod = method;
                    }
                    else if (method.IsDefined<OnSerializedAttribute>())
                    {
                        serializedMethod = method;
                    }
                    else if (method.IsDefined<OnDeserializingAttribute>())
                    {
                        deserializingMethod = method;
                    }
                    else if (method.IsDefined<OnDeserializedAttribute>())
                    {
                        deserializedMethod = method;
                    }
                }
            }

            #endregion


            #region Public Methods

            public void NotifySerialized(object instance)
            {
                // Invoked with an empty argument array, matching the parameterless filter; a
                // missing callback makes each Notify call a no-op.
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

            #endregion
        }

        #endregion


        #region Private Static Fields

        /// <summary>
        /// Keyed by the elementary type, never by an array type. Define adds entries, Undefine
        /// removes them, and every access happens under CacheSyncRoot.
        /// </summary>
        private static readonly Dictionary<Type, OpcReflectedDataType> Cache = new Dictionary<Type, OpcReflectedDataType>();
        private static readonly object CacheSyncRoot = new object();
        /// <summary>
        /// Type info of ExtensionObject from the default type system, fetched once inside Define's
        /// lock and shared as the base of every structure whose base data type is ExtensionObject.
        /// </summary>
        private static OpcDataTypeInfo StructuresBaseDataType;

        #endregion


        #region Private Fields

        private readonly Metadata metadata;
        private readonly Type type;
        /// <summary>
        /// Filled by the IsSystemType getter; null until first read.
        /// </summary>
        private bool? isSystemType;
        /// <summary>
        /// Built by GetMembers on first use; callers only ever receive copies of it.
        /// </summary>
        private OpcReflectedDataTypeMember[] members;

        #endregion


        #region Private Constructors

        /// <summary>
        /// Takes the data type id from the type's own declarations and leaves the name to be
        /// derived in the main constructor.
        /// </summary>
        private OpcReflectedDataType(Type type, IOpcDataTypeInfo baseType)
            : this(type, baseType, type.GetDataTypeId(), null)
        {
        }

        /// <summary>
        /// This overload and the next fill in the encodings and then the encoding mask from the
        /// type's declarations, so each shorter overload ends in the main constructor.
        /// </summary>
        private OpcReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name)
            : this(type, baseType, typeId, name, type.GetEncodings())
        {
        }

        private OpcReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings)
            : this(type, baseType, typeId, name, encodings, type.GetEncodingMask())
        {
        }

        /// <summary>
        /// The order of steps matters: type must be stored before IsUnion is read for
        /// ReflectMembers, and members must be reflected before the default mask and the Metadata
        /// can be decided. An invalid encoding configuration surfaces here as an ArgumentException
        /// thrown through QueryMetadata.
        /// </summary>
        private OpcReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings, OpcEncodingMask encodingMask)
        {
            Guard.NotNull(type, nameof(type), false);

            this.type = type;

            // A missing id becomes OpcNodeId.Null so the namespace lookup below has an object to
            // read.
            if (typeId == null)
            {
                typeId = OpcNodeId.Null;
            }

            var attribute = type.GetAttribute<OpcDataTypeAttribute>();
            // ToArray runs the lazy ReflectStructMembers iterator now, so each Slim is created
            // once and the validation below can mark it.
            var members = ReflectMembers(type, IsUnion).ToArray();

            if (encodingMask == null)
            {
                // An automatic mask is chosen only when no member declares a switch bit. A plain
                // structure with three fields and no Switch gets OpcEncodingMask.DefaultAuto,
                // while a member whose Switch has Bit 0 leaves the mask null.
                var defineEncodingMask = !members.Any(member => (member.Switch?.Bit ?? -1) != -1);

                if (defineEncodingMask)
                {
                    encodingMask = OpcEncodingMask.DefaultAuto;
                }
            }

            // Validation runs with the final mask, so a DefaultAuto mask is also checked against
            // the bits the members require.
            metadata = QueryMetadata(type, members, encodingMask);

            BaseType = baseType;

            // Without the attribute, both a description and a definition are declared. With it,
            // Inline is always set and the other two flags follow the attribute, so an attribute
            // with neither option yields Inline alone.
            if (attribute == null)
            {
                Declarations = OpcDataTypeDeclarations.Description | OpcDataTypeDeclarations.Definition;
            }
            else
            {
                var declarations = OpcDataTypeDeclarations.Inline;

                if (attribute.UseDataTypeDescription)
                {
                    declarations |= OpcDataTypeDeclarations.Description;
                }

                if (attribute.UseDataTypeDefinition)
                {
                    declarations |= OpcDataTypeDeclarations.Definition;
                }

                Declarations = declarations;
            }

            // Normalises an empty name to null so the fallback chain below treats it as absent.
            if (OpcName.IsNullOrEmpty(name))
            {
                name = null;
            }

            // A derived name lives in the namespace of the type id, or in the default namespace
            // when the id has none.
            var @namespace = typeId.Namespace ?? OpcNamespace.Default;
            var attributeName = attribute?.Name;

            // Precedence: the attribute's Name, then the caller's name, then a name derived from
            // the CLR type.
            Name = attributeName != null
                ? (OpcName)attributeName
                : name ?? @namespace.GetName(type.GetName());

            TypeId = typeId;

            Encodings = encodings;
            EncodingMask = encodingMask;
            // Only types implementing IOpcData<> expose a ValueProperty; it is looked up by the
            // name Value on the concrete type.
            ValueProperty = type.Implements(typeof(IOpcData<>)) ? type.GetProperty(nameof(IOpcData<int>.Value)) : null;
        }

        #endregion


        #region Public Properties

        public IOpcDataTypeInfo BaseType { get; }

        public OpcDataTypeDeclarations Declarations { get; }

        /// <summary>
        /// Read from attributes on each access: the OPC attribute's Description wins over a
        /// DescriptionAttribute, and the result is null when neither supplies one.
        /// </summary>
        public string Description =>
            type.GetAttribute<OpcDataTypeAttribute>()?.Description ??
            type.GetAttribute<DescriptionAttribute>()?.Description;

        /// <summary>
        /// The last declared encoding serves as the single encoding; with an empty array this is
        /// null.
        /// </summary>
        OpcEncoding IOpcDataTypeInfo.Encoding => Encodings.LastOrDefault();

        /// <summary>
        /// Number of bits the member switches require, as computed by ValidateMemberSwitch; 0 when
        /// there is no metadata.
        /// </summary>
        public int EncodingBits => metadata?.EncodingBits ?? 0;

        /// <summary>
        /// Byte count of the encoding mask. A mask with a known bit size wins: 12 bits give
        /// ceil(12/8) = 2. Without one, an encoding-mask member of value type gives its marshaled
        /// size, such as 4 for an int. With no such member the required bits are rounded up, so 3
        /// bits give 1 and 0 bits give 0.
        /// </summary>
        public int EncodingBytes
        {
            get
            {
                var encodingMaskBits = EncodingMask?.SizeInBits ?? -1;

                if (encodingMaskBits == -1)
                {
                    var encodingMaskMember = metadata?.EncodingMaskMember;

                    if (encodingMaskMember == null)
                    {
                        return (int)Math.Ceiling(EncodingBits / (double)8.0);
                    }

                    var encodingMaskType = encodingMaskMember.Type;

                    if (encodingMaskType.IsValueType)
                    {
                        return Marshal.SizeOf(encodingMaskType);
                    }
                }

                // Still -1 here only when a mask member exists but is a reference type, which has
                // no fixed size.
                if (encodingMaskBits == -1)
                {
                    return 0;
                }

                return (int)Math.Ceiling(encodingMaskBits / (double)8.0);
            }
        }

        public OpcEncodingMask EncodingMask { get; }

        public OpcEncoding[] Encodings { get; }

        public virtual bool IsArray => type.IsArray;

        public virtual bool IsEnum => type.IsEnum;

        /// <summary>
        /// True for type codes Boolean through DateTime: bool, char, the integer types, float,
        /// double, decimal and DateTime, but not string or object. Type.GetTypeCode reports an enum
        /// by its underlying integer type, so enums also count as opaque.
        /// </summary>
        public virtual bool IsOpaque
        {
            get
            {
                var code = Type.GetTypeCode(type);
                return code >= TypeCode.Boolean && code <= TypeCode.DateTime;
            }
        }

        public virtual bool IsPrimitive => type.IsPrimitive;

        /// <summary>
        /// Everything that is neither an enum nor a CLR primitive counts as a structure here,
        /// including string, decimal and reference types.
        /// </summary>
        public virtual bool IsStruct => !IsEnum && !IsPrimitive;

        /// <summary>
        /// Computed once and cached in isSystemType. When the type id carries a null NodeId, the
        /// built-in type is inferred from the CLR type; otherwise it comes from the id. The result
        /// is true only for a defined BuiltInType other than Null.
        /// </summary>
        public virtual bool IsSystemType
        {
            get
            {
                if (!isSystemType.HasValue)
                {
                    var builtInTypeNodeId = TypeId
                        .As<IOpcContainer<NodeId>>()?
                        .Content;

                    var builtInType = BuiltInType.Null;

                    if (builtInTypeNodeId.IsNullNodeId)
                    {
                        builtInType = Opc.Ua.TypeInfo.Construct(type).BuiltInType;
                    }
                    else
                    {
                        builtInType = Opc.Ua.TypeInfo.GetBuiltInType(builtInTypeNodeId);
                    }

                    isSystemType = builtInType != BuiltInType.Null && Enum.IsDefined(typeof(BuiltInType), builtInType);
                }

                return isSystemType.Value;
            }
        }

        public bool IsUnion => type.Implements(typeof(IOpcUnion));

        public OpcName Name { get; }

        /// <summary>
        /// Size in bytes, or null when none is fixed. bool is answered before the value-type
        /// branch, where Marshal.SizeOf would report its 4-byte marshaled form. Every enum reports
        /// the size of int, 4, whatever its underlying type; other value types use their marshaled
        /// size; Bit and reference types yield null.
        /// </summary>
        public long? Size
        {
            get
            {
                if (type == typeof(Bit))
                {
                    return null;
                }

                if (type == typeof(bool))
                {
                    return 1;
                }

                if (type.IsValueType)
                {
                    if (type.IsEnum)
                    {
                        return Marshal.SizeOf(typeof(int));
                    }

                    return Marshal.SizeOf(type);
                }

                return null;
            }
        }

        /// <summary>
        /// Bit counts as one bit and bool as eight; other types scale Size by 8, so double gives
        /// 64, an enum 32, and a reference type stays null.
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

                return Size * 8;
            }
        }

        public OpcNodeId TypeId { get; }

        public Type UnderlyingType => type;

        #endregion


        #region Internal Properties

        /// <summary>
        /// Virtual so ArrayType can forward to its element type.
        /// </summary>
        internal virtual PropertyInfo ValueProperty { get; }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Resolves the type info for a member's element type: the default type system wins, and
        /// reflection through Of is the fallback. A positive rank wraps the result once: rank 1
        /// uses the rank-less MakeArrayType, so a T[] member becomes a vector, and higher ranks use
        /// MakeArrayType(rank). Rank 0 returns the element info unwrapped.
        /// </summary>
        internal static IOpcDataTypeInfo GetTypeInfo(Type type, int arrayRank)
        {
            var typeInfo = (IOpcDataTypeInfo)OpcDataTypeSystem.Default.GetType(type) ?? Of(type);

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

        /// <summary>
        /// Returns the registered mapper for the type, or null when there is none. targetType is
        /// whatever OpcData.TryGetTypeMapper set, and GetMembers uses it instead of the element
        /// type when it is not null.
        /// </summary>
        internal static IOpcDataTypeMapper GetTypeMapper(Type type, out Type targetType)
        {
            if (OpcData.TryGetTypeMapper(type, out var dataTypeMapper, out targetType))
            {
                return dataTypeMapper;
            }

            return null;
        }

        #endregion


        #region Private Static Methods

        /// <summary>
        /// Runs all member validation, which may throw ArgumentException, then scans the type's
        /// serialization callbacks; both feed one Metadata instance.
        /// </summary>
        private static Metadata QueryMetadata(Type type, OpcReflectedDataTypeMember.Slim[] members, OpcEncodingMask encodingMask)
        {
            ValidateMembers(type, encodingMask, members, out var encodingMaskMember, out var encodingBitMembers, out var encodingBitsRequired);

            return new Metadata(new Serializable(type), members, encodingMaskMember, encodingBitMembers, encodingBitsRequired);
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Only ArrayType overrides this, so calling it on a non-array description throws.
        /// </summary>
        public virtual int GetArrayRank()
        {
            throw new ArgumentException("Type is not an array.");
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
        /// Resolves how an enum is encoded. An explicit OpcEnumAttribute type other than Default is
        /// used as is; otherwise a [Flags] enum is encoded by values and any other enum by strings.
        /// Calling this on a non-enum type throws InvalidOperationException.
        /// </summary>
        public OpcEnumType GetEnumType()
        {
            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }

            var enumType = type.GetAttribute<OpcEnumAttribute>()?.Type ?? OpcEnumType.Default;

            if (enumType == OpcEnumType.Default)
            {
                if (type.IsDefined<FlagsAttribute>())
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

        IOpcDataFieldInfo IOpcDataTypeInfo.GetField(string name)
        {
            return GetMember(name);
        }

        IOpcDataFieldInfo[] IOpcDataTypeInfo.GetFields()
        {
            return GetMembers();
        }

        /// <summary>
        /// Ordinal, case-sensitive name match over a fresh copy of the members; returns the first
        /// hit or null.
        /// </summary>
        public OpcReflectedDataTypeMember GetMember(string name)
        {
            return GetMembers()
                .Where(member => string.Equals(member.Name, name, StringComparison.Ordinal))
                .FirstOrDefault();
        }

        /// <summary>
        /// Builds the member descriptors on first use and returns a copy on each call, so callers
        /// cannot change the cached array. Enum members all share OpcDataTypeSystem.EnumFieldType
        /// and have this type as their declaring type.
        /// </summary>
        public OpcReflectedDataTypeMember[] GetMembers()
        {
            if (members == null)
            {
                if (IsEnum)
                {
                    var enumFieldType = OpcDataTypeSystem.EnumFieldType;
                    members = metadata.Members
                        .Select(member => (member, enumFieldType))
                        .Select(values => new OpcReflectedDataTypeMember(values.member, this, this, values.enumFieldType, null))
                        .ToArray();
                }
                else
                {
                    // isArray and mapperTargetType are shared by the lambdas below. This works
                    // because Select streams: each member passes through every step before the
                    // next member starts, so a value written in one step is read in the next step
                    // for that same member. A buffering operator such as OrderBy placed between
                    // the steps would mix values across members.
                    var isArray = false;
                    var mapperTargetType = default(Type);

                    // Each Select wraps the previous tuple in a new one, so in the last lambda the
                    // original Slim sits five .member steps deep and the declaring type four. The
                    // steps are: declaring type via Of, elementary type, array rank, mapper, and
                    // finally the type info for the mapper's target type or the element type.
                    members = metadata.Members
                        .Select(member => (member, declaringType: Of(member.DeclaringType)))
                        .Select(member => (member, elementType: member.member.Type.GetElementaryType(out isArray)))
                        .Select(member => (member, arrayRank: isArray ? member.member.member.Type.GetArrayRank() : 0))
                        .Select(member => (member, mapper: GetTypeMapper(member.member.elementType, out mapperTargetType)))
                        .Select(member => (member, type: GetTypeInfo(mapperTargetType ?? member.member.member.elementType, member.member.arrayRank)))
                        .Select(member => new OpcReflectedDataTypeMember(member.member.member.member.member.member, this, member.member.member.member.member.declaringType, member.type, member.member.mapper))
                        .ToArray();
                }
            }

            return members.ToArray();
        }

        /// <summary>
        /// Each call creates a new wrapper; array descriptions are never cached.
        /// </summary>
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
        /// These Notify methods forward to the callbacks found in Metadata; without metadata they
        /// do nothing.
        /// </summary>
        public void NotifySerialized(object instance)
        {
            metadata?.Serializable.NotifySerialized(instance);
        }

        public void NotifySerializing(object instance)
        {
            metadata?.Serializable.NotifySerializing(instance);
        }

        public void NotifyDeserialized(object instance)
        {
            metadata?.Serializable.NotifyDeserialized(instance);
        }

        public void NotifyDeserializing(object instance)
        {
            metadata?.Serializable.NotifyDeserializing(instance);
        }

        /// <summary>
        /// Falls back to the CLR type name when no OPC name is set.
        /// </summary>
        public override string ToString()
        {
            if (OpcName.IsNullOrEmpty(Name))
            {
                return type.ToString();
            }

            return Name.Value;
        }

        #endregion


        #region Private Static Methods

        /// <summary>
        /// Returns the encodable fields and properties of a type, ordered base-first. Types
        /// implementing IOpcData&lt;&gt; yield no reflected members at all.
        /// </summary>
        private static MemberInfo[] GetMembers(Type type)
        {
            if (type.Implements(typeof(IOpcData<>)))
            {
                return Array.Empty<MemberInfo>();
            }
            else
            {
                // The list starts with the type itself; the loop below adds its base data types
                // until it reaches null or ExtensionObject, which is not added.
                var inheritance = new List<Type>()
                {
                    type
                };

                // Inspect the encodeable types from most base type first and add members in the encoding order.
                var baseType = typeof(ExtensionObject);
                var currentType = OpcData.GetBaseDataType(type);

                while (currentType != null && currentType != baseType)
                {
                    inheritance.Add(currentType);
                    currentType = OpcData.GetBaseDataType(currentType);
                }

                // Union types get IOpcUnion as an extra origin. After the reversal it comes first,
                // so members originating there sort before all others.
                if (type.Implements(typeof(IOpcUnion)))
                {
                    inheritance.Add(typeof(IOpcUnion));
                }

                // After reversing, an index into this list ranks origins from most base to most
                // derived: for C deriving from B, which derives from ExtensionObject, B's members
                // come before C's.
                inheritance.Reverse();

                // Without an OpcDataTypeMembersAttribute, OpcMemberOrigins.Default decides which
                // members qualify.
                var origins = type.GetAttribute<OpcDataTypeMembersAttribute>()?.Origins ?? OpcMemberOrigins.Default;
                // Instance is always set and Static never is, so static members never qualify.
                var bindingFlags = BindingFlags.Instance;

                if ((origins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field)
                {
                    bindingFlags |= BindingFlags.GetField | BindingFlags.SetField;
                }

                if ((origins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property)
                {
                    bindingFlags |= BindingFlags.GetProperty | BindingFlags.SetProperty;
                }

                if ((origins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public)
                {
                    bindingFlags |= BindingFlags.Public;
                }

                // Any non-public access flag widens the search to all non-public members;
                // IsMemberOfOrigin narrows the result to the requested access afterwards.
                if ((origins & OpcMemberOrigins.NonPublic) == OpcMemberOrigins.NonPublic ||
                    (origins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal ||
                    (origins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected ||
                    (origins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private)
                {
                    bindingFlags |= BindingFlags.NonPublic;
                }

                // Explicit origins, and origins naming only Field, Property or both, search both
                // public and non-public members.
                if ((origins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit ||
                    origins == OpcMemberOrigins.Field ||
                    origins == OpcMemberOrigins.Property ||
                    origins == (OpcMemberOrigins.Field | OpcMemberOrigins.Property))
                {
                    bindingFlags |= BindingFlags.Public | BindingFlags.NonPublic;
                }

                // Keeps fields and properties that lack OpcDataTypeIgnoreMemberAttribute and pass
                // IsMemberOfOrigin, drops those without an origin type, and sorts by origin index.
                // OrderBy is stable, so members of one origin keep their reflection order; a
                // member whose origin is not in the list gets index -1 and sorts first.
                return type.GetMembers(bindingFlags)
                    .Where(member => member is FieldInfo || member is PropertyInfo)
                    .Select(member => (member, attribute: member.GetCustomAttribute<OpcDataTypeIgnoreMemberAttribute>()))
                    .Where(member => member.attribute == null && IsMemberOfOrigin(member.member, origins))
                    .Select(member => (member, originType: member.member.OriginType()))
                    .Where(member => member.originType != null)
                    .Select(member => (member, index: inheritance.IndexOf(member.originType)))
                    .OrderBy(member => member.index)
                    .Select(member => member.member.member.member)
                    .ToArray();
            }
        }

        /// <summary>
        /// Decides whether a member qualifies under the origins flags. A field qualifies only when
        /// it is neither readonly nor const. A property qualifies only when it has both a getter
        /// and a setter and neither is abstract. Access comes from the field itself, or for a
        /// property from both accessors together.
        /// </summary>
        private static bool IsMemberOfOrigin(MemberInfo member, OpcMemberOrigins origins)
        {
            var field = member as FieldInfo;
            var isPublic = false;
            var isInternal = false;
            var isProtected = false;
            var isPrivate = false;

            var property = member as PropertyInfo;

            var isDataTypeMember = member.IsDefined<OpcDataTypeMemberAttribute>();

            if (field != null)
            {
                if (field.IsInitOnly || field.IsLiteral)
                {
                    field = null;
                }
                else
                {
                    // A protected internal field reports neither IsAssembly nor IsFamily, so it
                    // sets none of the four access flags.
                    isPublic = field.IsPublic;
                    isInternal = field.IsAssembly;
                    isProtected = field.IsFamily;
                    isPrivate = field.IsPrivate;
                }
            }
            else if (property != null)
            {
                var propertyGetMethod = property.GetMethod;
                var propertySetMethod = property.SetMethod;

                if (propertyGetMethod == null ||
                    propertyGetMethod.IsAbstract ||
                    propertySetMethod == null ||
                    propertySetMethod.IsAbstract)
                {
                    property = null;
                }
                else
                {
                    // Both accessors must share an access level: a property with a public getter
                    // and a private setter sets none of the four flags.
                    isPublic = propertyGetMethod.IsPublic && propertySetMethod.IsPublic;
                    isInternal = propertyGetMethod.IsAssembly && propertySetMethod.IsAssembly;
                    isProtected = propertyGetMethod.IsFamily && propertySetMethod.IsFamily;
                    isPrivate = propertyGetMethod.IsPrivate && propertySetMethod.IsPrivate;
                }
            }

            var match = false;

            if (field != null || property != null)
            {
                var originField = (origins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field;
                var originProperty = (origins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property;
                var originExplicit = (origins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit;

                // Kind match: a field needs the Field flag and a property the Property flag, while
                // with neither flag set either kind matches. Explicit then additionally requires
                // OpcDataTypeMemberAttribute.
                if (!match)
                {
                    match = originField && field != null;
                }

                if (!match)
                {
                    match = originProperty && property != null;
                }

                if (!match && !originField && !originProperty)
                {
                    match = field != null || property != null;
                }

                match = match && (!originExplicit || isDataTypeMember);
            }

            // Access match: at least one requested access flag must agree with the member's
            // access.
            var matchAccess = ((origins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public && isPublic) ||
                              ((origins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal && isInternal) ||
                              ((origins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected && isProtected) ||
                              ((origins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private && isPrivate);

            // When the numeric value of origins is below 16, the access check is dropped and only
            // the kind match decides.
            if ((int)origins < 16)
            {
                matchAccess = true;
            }

            return match && matchAccess;
        }

        /// <summary>
        /// For an enum, GetFields returns its public fields. The constants are typed as the enum
        /// itself and are kept; the instance field holding the underlying integer is not of an enum
        /// type and is dropped.
        /// </summary>
        private static IEnumerable<OpcReflectedDataTypeMember.Slim> ReflectEnumMembers(Type type)
        {
            return type.GetFields()
                .Where(field => field.FieldType.IsEnum)
                .Select(field => new OpcReflectedDataTypeMember.Slim(field));
        }

        /// <summary>
        /// Chooses the member source. Enums use their constants. Types that do not implement
        /// IEncodeable, or that opt in via UseDataTypeDescription, use reflected fields and
        /// properties. Any other IEncodeable type gets no members.
        /// </summary>
        private static IEnumerable<OpcReflectedDataTypeMember.Slim> ReflectMembers(Type type, bool defineUnionSwitches)
        {
            if (type.IsEnum)
            {
                return ReflectEnumMembers(type);
            }

            var useMembersDescription =
                // Use data-type description if type is no encodeable instance...
                !type.Implements(typeof(IEncodeable)) ||
                // or if explicitly configured.
                type.GetCustomAttribute<OpcDataTypeAttribute>()?.UseDataTypeDescription == true;

            if (useMembersDescription)
            {
                return ReflectStructMembers(type, defineUnionSwitches);
            }
            else
            {
                return Array.Empty<OpcReflectedDataTypeMember.Slim>();
            }
        }

        /// <summary>
        /// Lazy iterator creating one Slim per reflected member. For unions, every member except
        /// the first gets its position as switch value, so members A, B, C receive -1, 1, 2; for
        /// other types all get -1. switchIndex tracks one past the highest switch bit seen, so bits
        /// 0 then 2 move it to 1 then 3, and each new Slim receives the current value.
        /// </summary>
        private static IEnumerable<OpcReflectedDataTypeMember.Slim> ReflectStructMembers(Type type, bool defineUnionSwitches)
        {
            var index = 0;
            var reflectedMembers = GetMembers(type);
            var switchIndex = 0;

            foreach (var reflectedMember in reflectedMembers)
            {
                var unionSwitch = defineUnionSwitches && index != 0 ? index : -1;
                var member = new OpcReflectedDataTypeMember.Slim(reflectedMember, unionSwitch, switchIndex);
                var memberSwitch = member.Switch;

                if (memberSwitch != null)
                {
                    if (switchIndex <= memberSwitch.Bit)
                    {
                        switchIndex = memberSwitch.Bit + 1;
                    }
                }

                yield return member;

                index++;
            }
        }

        /// <summary>
        /// Marks Bit and Bit[] members as encoding bits; such a member may not also declare a
        /// Switch. Members of other types are left unmarked.
        /// </summary>
        private static void ValidateEncodingBitMember(Type type, OpcReflectedDataTypeMember.Slim member)
        {
            if (member.Type == typeof(Bit) || member.Type == typeof(Bit[]))
            {
                if (member.Switch != null)
                {
                    throw new ArgumentException($"The member '{type.GetName()}.{member.Name}' cannot be the property 'Switch' because the encoding bits are always used for encoding.");
                }

                member.IsEncodingBit = true;
            }
        }

        /// <summary>
        /// Checks a mask with a known bit size against the required bits: an 8-bit mask with 10
        /// required bits throws. A mask without a size, or a null mask, is not checked here.
        /// </summary>
        private static void ValidateEncodingMask(Type type, OpcEncodingMask encodingMask, int encodingBitsRequired)
        {
            var encodingMaskBits = encodingMask?.SizeInBits ?? -1;

            if (encodingMaskBits != -1)
            {
                if (encodingMaskBits < encodingBitsRequired)
                {
                    throw new ArgumentException(
                        $"The encoding mask defined for type '{type.GetName()}' is too small to fit all encoding bits." + Environment.NewLine +
                        $"Defined: {encodingMaskBits}" + Environment.NewLine +
                        $"Required: {encodingBitsRequired}");
                }
            }
        }

        /// <summary>
        /// Only a member whose name marks it as the encoding mask is checked. It must be the first
        /// member, have an integer type code from SByte to UInt64, and have no Switch. An enum with
        /// an integer underlying type also passes, since Type.GetTypeCode reports the underlying
        /// type.
        /// </summary>
        private static void ValidateEncodingMaskMember(Type type, OpcReflectedDataTypeMember.Slim member, bool isFirstMember)
        {
            if (member.NameIsEncodingMask)
            {
                if (!isFirstMember)
                {
                    throw new ArgumentException($"The member '{type.GetName()}.{member.Name}' is not the first member for an implicit typed mask encoding and cannot be used as encoding mask.");
                }

                var memberTypeCode = Type.GetTypeCode(member.Type);

                // Only integer types allowed as encoding mask.
                if (memberTypeCode > TypeCode.Char && memberTypeCode < TypeCode.Single)
                {

                    if (member.Switch != null)
                    {
                        throw new ArgumentException($"The member '{type.GetName()}.{member.Name}' cannot be the property 'Switch' because the encoding bits are always used for encoding.");
                    }

                    member.IsEncodingMask = true;
                }
                else
                {
                    throw new ArgumentException($"The member type is not an integer and cannot be used as encoding mask.");
                }
            }
        }

        /// <summary>
        /// With explicit encoding, the leading Bit members must cover the required bits: two Bit
        /// members plus a switch on bit 3, which requires 4 bits, throw.
        /// </summary>
        private static void ValidateExplicitTypeEncoding(Type type, int encodingBitsDeclared, int encodingBitsRequired)
        {
            if (encodingBitsDeclared < encodingBitsRequired)
            {
                throw new ArgumentException(
                    $"A toggle bit is declared for member '{type.GetName()}.Switch' so the first declared member has to be the EncodingMask." + Environment.NewLine +
                    $"Epected: {encodingBitsRequired} bits" + Environment.NewLine +
                    $"Actual: {encodingBitsDeclared} bits");
            }
        }

        /// <summary>
        /// Runs the checks in order. First it collects the mask member, the encoding bits and the
        /// required bit count, then compares them to the mask size, then applies the rules of the
        /// mask kind. With a null mask only the switch bits are counted.
        /// </summary>
        private static void ValidateMembers(
            Type type,
            OpcEncodingMask encodingMask,
            OpcReflectedDataTypeMember.Slim[] members,
            out OpcReflectedDataTypeMember.Slim encodingMaskMember,
            out OpcReflectedDataTypeMember.Slim[] encodingBitMembers,
            out int encodingBitsRequired
            )
        {
            ValidateMembersConfiguration(
                type,
                encodingMask,
                members,
                out encodingMaskMember,
                out encodingBitMembers,
                out encodingBitsRequired
                );

            ValidateEncodingMask(
                type,
                encodingMask,
                encodingBitsRequired
                );

            if (encodingMask != null)
            {
                if (encodingMask.Kind == OpcEncodingMaskKind.Sequential)
                {
                    ValidateSequentialTypeEncoding(
                        type,
                        encodingMask,
                        encodingMaskMember,
                        encodingBitsRequired
                        );
                }
                else if (encodingMask.Kind == OpcEncodingMaskKind.Explicit)
                {
                    ValidateExplicitTypeEncoding(
                        type,
                        encodingBitMembers.Length,
                        encodingBitsRequired
                        );
                }
            }
        }

        /// <summary>
        /// One pass over the members. Mask-member search is active for sequential masks and
        /// encoding-bit search for explicit ones. The latter stops at the first member that is not
        /// Bit or Bit[], so for Bit a, Bit b, int c, Bit d only a and b become encoding bits and d
        /// is not examined. Every member's Switch updates the required bit count.
        /// </summary>
        private static void ValidateMembersConfiguration(
            Type type,
            OpcEncodingMask encodingMask,
            OpcReflectedDataTypeMember.Slim[] members,
            out OpcReflectedDataTypeMember.Slim encodingMaskMember,
            out OpcReflectedDataTypeMember.Slim[] encodingBitMembers,
            out int encodingBitsRequired)
        {
            encodingMaskMember = null;
            encodingBitMembers = null;
            encodingBitsRequired = 0;

            // Validate whether implicitly typed mask encoding is valid.
            var searchEncodingMask = encodingMask?.Kind == OpcEncodingMaskKind.Sequential;

            // Validate whether explicitly typed mask encoding is valid.
            var searchEncodingBits = encodingMask?.Kind == OpcEncodingMaskKind.Explicit;

            // Validate whether the defined Switch refers to an member and is valid.
            var encodingBitMemberList = new List<OpcReflectedDataTypeMember.Slim>();

            for (var memberIndex = 0; memberIndex < members.Length; memberIndex++)
            {
                var member = members[memberIndex];
                var memberSwitch = member.Switch;

                if (searchEncodingMask)
                {
                    // isFirstMember makes a mask-named member at any later position throw.
                    ValidateEncodingMaskMember(
                        type,
                        member,
                        memberIndex == 0
                        );

                    if (member.IsEncodingMask)
                    {
                        encodingMaskMember = member;
                    }
                }

                if (searchEncodingBits)
                {
                    ValidateEncodingBitMember(
                        type,
                        member
                        );

                    if (member.IsEncodingBit)
                    {
                        encodingBitMemberList.Add(member);
                    }
                    else
                    {
                        searchEncodingBits = false;
                    }
                }

                encodingBitsRequired = ValidateMemberSwitch(
                    member,
                    encodingBitMemberList,
                    encodingBitsRequired
                    );
            }

            encodingBitMembers = encodingBitMemberList.ToArray();
        }

        /// <summary>
        /// Raises the required bit count to cover a member's switch. A higher bit wins directly:
        /// bits 0 and 3 yield 4. Otherwise the switch name is looked up among the encoding-bit
        /// members collected so far, and that member's position plus one can still raise the count.
        /// A Bit of -1 never takes the first branch, since the count is at least 0.
        /// </summary>
        private static int ValidateMemberSwitch(OpcReflectedDataTypeMember.Slim member, List<OpcReflectedDataTypeMember.Slim> encodingBitMembers, int encodingBitsRequired)
        {
            var memberSwitch = member.Switch;

            if (memberSwitch != null)
            {
                // Update encoding bits required by the defined member switch.
                if (encodingBitsRequired < memberSwitch.Bit + 1)
                {
                    encodingBitsRequired = memberSwitch.Bit + 1;
                }
                else
                {
                    var searchSwitchName = memberSwitch.Name;

                    // Projecting to int? lets FirstOrDefault return null rather than 0 when no
                    // name matches.
                    var memberIndex = encodingBitMembers
                        .Select((item, index) => (item, index))
                        .Where(entry => entry.item.NameIsEquals(searchSwitchName))
                        .Select(entry => (int?)entry.index)
                        .FirstOrDefault();

                    if (memberIndex != null)
                    {
                        if (encodingBitsRequired < memberIndex + 1 && memberIndex != null)
                        {
                            encodingBitsRequired = memberIndex.Value + 1;
                        }
                    }
                }
            }

            return encodingBitsRequired;
        }

        /// <summary>
        /// A sequential mask needs the mask member found earlier. encodingMask.Size must not exceed
        /// the member's marshaled byte size, and the member's capacity in bits must cover the
        /// required bits: a byte member gives 8 bits, so 10 required bits throw.
        /// </summary>
        private static void ValidateSequentialTypeEncoding(Type type, OpcEncodingMask encodingMask, OpcReflectedDataTypeMember.Slim encodingMaskMember, int encodingBitsRequired)
        {
            if (encodingMaskMember == null)
            {
                throw new ArgumentException($"A type encoding is declared for type '{type.GetName()}' so the first declared member has to be the EncodingMask.");
            }

            var encodingMaskBits = encodingMask?.Size ?? -1;
            var encodingMaskMemberSize = Marshal.SizeOf(encodingMaskMember.Type);

            if (encodingMaskMemberSize < encodingMaskBits)
            {
                throw new ArgumentException($"The declared member '{type.GetName()}.{encodingMaskMember.Name}' is too small to fit the defined encoding mask (e.g. int for Int32).");
            }

            var encodingMaskCapacityBits = encodingMaskMemberSize * 8;

            if (encodingMaskCapacityBits < encodingBitsRequired)
            {
                throw new ArgumentException(
                    $"The encoding mask defined for type '{type.GetName()}' is too small, its size does not match the defined encoding bits." + Environment.NewLine +
                    $"Size of encoding mask: {encodingMaskCapacityBits}" + Environment.NewLine +
                    $"Defined encoding bits: {encodingBitsRequired}" + Environment.NewLine +
                    $"Decide whether to use a bigger type for the mask (e.g. Int16, Int32, Int64) or reduce the number of encodable bools to {encodingBitsRequired - encodingMaskCapacityBits}.");
            }
        }

        #endregion


        #region Public Static Methods

        public static OpcReflectedDataType Define<T>()
        {
            return Define(typeof(T));
        }

        public static OpcReflectedDataType Define<T>(OpcNodeId typeId, OpcName name, params OpcEncoding[] encodings)
        {
            return Define(typeof(T), typeId, name, encodings);
        }

        /// <summary>
        /// Derives the id, a name in the id's namespace or the default namespace, and the encodings
        /// from the type's declarations, then delegates.
        /// </summary>
        public static OpcReflectedDataType Define(Type type)
        {
            var typeId = type.GetDataTypeId();
            var name = (typeId?.Namespace ?? OpcNamespace.Default).GetName(type.GetName());
            var encodings = type.GetEncodings();

            return Define(type, typeId, name, encodings);
        }

        /// <summary>
        /// Returns the cached description of the elementary type, creating and storing it on the
        /// first call. On a cache hit, the given typeId, name and encodings are ignored. Of an
        /// array request only the fact that it was an array is kept, and it is answered with a
        /// fresh rank-less wrapper around the cached element.
        /// </summary>
        public static OpcReflectedDataType Define(Type type, OpcNodeId typeId, OpcName name, params OpcEncoding[] encodings)
        {
            Guard.NotNull(type, nameof(type), false);

            type = type.GetElementaryType(out var isArray);

            if (!type.IsEnum)
            {
                // For a non-enum with an id but no encodings, declared encodings are used. Failing
                // those, OpcEncoding.All builds encodings from the id and a namespace taken from
                // the CLR namespace. IOpcData<> types keep their empty list.
                if (encodings.Length == 0 && !OpcNodeId.IsNullOrEmpty(typeId) && !type.Implements(typeof(IOpcData<>)))
                {
                    encodings = type.GetEncodings();

                    if (encodings.Length == 0)
                    {
                        var @namespace = OpcNamespace.Create(type.Namespace);

                        encodings = OpcEncoding.All(typeId, @namespace);
                    }
                }
            }

            var dataType = default(OpcReflectedDataType);

            // The whole lookup and creation runs under the lock. The recursive Define of a base
            // type re-enters it on the same thread, which C# lock allows, so base types are cached
            // before the derived type.
            lock (CacheSyncRoot)
            {
                if (!Cache.TryGetValue(type, out dataType))
                {
                    if (type.IsEnum)
                    {
                        dataType = new OpcReflectedDataType(type, null, typeId, name, encodings);
                    }
                    else
                    {
                        var baseType = OpcData.GetBaseDataType(type);
                        var baseTypeInfo = default(IOpcDataTypeInfo);

                        // Structures derive from ExtensionObject; its info is fetched from the
                        // type system once and then shared.
                        if (baseType == typeof(ExtensionObject))
                        {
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
                        else
                        {
                            baseTypeInfo = Define(baseType);
                        }

                        dataType = new OpcReflectedDataType(type, baseTypeInfo, typeId, name, encodings);
                    }

                    Cache.Add(type, dataType);
                }

                if (isArray)
                {
                    return dataType.MakeArrayType();
                }
                else
                {
                    return dataType;
                }
            }
        }

        public static OpcNodeId GetTypeId<T>()
        {
            return GetTypeId(typeof(T));
        }

        /// <summary>
        /// Reports the id of an already defined type, or null; it never creates an entry.
        /// </summary>
        public static OpcNodeId GetTypeId(Type type)
        {
            Guard.NotNull(type, nameof(type), false);

            type = type.GetElementaryType(out _);

            lock (CacheSyncRoot)
            {
                if (Cache.TryGetValue(type, out var dataType))
                {
                    return dataType.TypeId;
                }
            }

            return null;
        }

        public static OpcReflectedDataType Of<T>()
        {
            return Of(typeof(T));
        }

        /// <summary>
        /// Looks up the elementary type in the cache. On a miss it builds a description from the
        /// type's own declarations, resolving its base data type through Of first and using no base
        /// when OpcData reports none. Array requests are wrapped as in Define.
        /// </summary>
        public static OpcReflectedDataType Of(Type type)
        {
            Guard.NotNull(type, nameof(type), false);

            type = type.GetElementaryType(out var isArray);

            var dataType = default(OpcReflectedDataType);

            lock (CacheSyncRoot)
            {
                if (!Cache.TryGetValue(type, out dataType))
                {
                    var baseType = OpcData.GetBaseDataType(type);

                    if (baseType == null)
                    {
                        dataType = new OpcReflectedDataType(type, null);
                    }
                    else
                    {
                        dataType = new OpcReflectedDataType(type, Of(baseType));
                    }
                }

                if (isArray)
                {
                    return dataType.MakeArrayType();
                }
                else
                {
                    return dataType;
                }
            }
        }

        /// <summary>
        /// Linear scan of the cached descriptions for the first whose TypeId equals the given id by
        /// ==; Dictionary enumeration order decides among duplicates. Returns null when none
        /// matches, and array wrappers are never found here.
        /// </summary>
        public static OpcReflectedDataType Of(OpcNodeId typeId)
        {
            Guard.NotNull(typeId, nameof(typeId), false);
    
            lock (CacheSyncRoot)
            {
                foreach (var dataType in Cache.Values)
                {
                    if (dataType.TypeId == typeId)
                    {
                        return dataType;
                    }
                }
            }
    
            return null;
        }

        public static void Undefine<T>()
        {
            Undefine(typeof(T));
        }

        /// <summary>
        /// Removes only the elementary type's entry. Descriptions already handed out, and cached
        /// types that hold it as BaseType, keep their references; the next Define creates a new
        /// instance.
        /// </summary>
        public static void Undefine(Type type)
        {
            Guard.NotNull(type, nameof(type), false);

            type = type.GetElementaryType();

            lock (CacheSyncRoot)
            {
                Cache.Remove(type);
            }
        }

        #endregion
    }
}

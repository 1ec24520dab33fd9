/*
 * Builds and caches descriptions of CLR types for OPC UA data-type encoding: node id, name,
 * encodings, encoding mask, base-type chain, fields and serialization callbacks. Register and
 * GetOrCreateTypeInfo create entries in the static typeCache under cacheLock, recursing up the CLR
 * base-type chain so that a type's base is registered before it, with ExtensionObject info as the
 * base for types deriving directly from object or ValueType. When a type id is supplied, the
 * constructor reflects the members, validates them against the encoding mask (sequential, explicit
 * or default) and keeps the result in an EncodingLayout. That layout's member list later feeds the
 * lazily cached DataField array and its callbacks feed the InvokeOn* methods. ArrayTypeInfo wraps
 * an element info to describe arrays that reuse the element's id, encodings and mask.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Opc.DaldaNix;

internal partial class DataTypeInfo : IOpcDataTypeInfo
{
    #region Private Static Fields

    /// <summary>
    /// Maps a CLR type to its registered info; every read and write below happens inside lock
    /// (cacheLock), which the recursive Register path re-enters on the same thread.
    /// </summary>
    private static readonly Dictionary<Type, DataTypeInfo> typeCache = new Dictionary<Type, DataTypeInfo>();
    private static readonly object cacheLock = new object();
    /// <summary>
    /// Used by the constructor only when no mask is passed in and no member carries a switch with a
    /// bit other than -1.
    /// </summary>
    private static readonly OpcEncodingMask defaultEncodingMask = new OpcEncodingMask(OpcEncodingMaskKind.Auto, 32);
    /// <summary>
    /// Filled lazily from OpcDataTypeSystem.Default the first time an enum's fields are built;
    /// every enum field shares this info as its field type.
    /// </summary>
    private static IOpcDataTypeInfo int32TypeInfo;
    /// <summary>
    /// Filled lazily from OpcDataTypeSystem.Default and used as the base info for types whose CLR
    /// base is object or ValueType.
    /// </summary>
    private static OpcDataTypeInfo extensionObjectTypeInfo;

    #endregion

    #region Private Fields

    /// <summary>
    /// Stays null when the instance is built without a type id; every use below either checks
    /// HasNoTypeId first or goes through a null-conditional call.
    /// </summary>
    private readonly EncodingLayout layout;
    private readonly Type underlyingType;
    /// <summary>
    /// Filled on the first GetFieldInfos call and reused afterwards; callers always receive a copy.
    /// </summary>
    private DataField[] fieldCache;
    private readonly IOpcDataTypeInfo baseTypeInfo;
    private readonly OpcEncodingMask encodingMask;
    private readonly OpcEncoding[] encodings;
    /// <summary>
    /// Records that the constructor received a null typeId, even though the typeId field is later
    /// given a fallback value.
    /// </summary>
    private readonly bool isTypeIdMissing;
    private readonly OpcName name;
    private readonly OpcNodeId typeId;

    #endregion

    #region Constructors

    /// <summary>
    /// Each shorter constructor supplies the next argument from a TypeHierarchy helper and
    /// forwards; this one takes the id from TypeHierarchy.ccu and passes no name.
    /// </summary>
    private DataTypeInfo(Type type, IOpcDataTypeInfo baseType)
        : this(type, baseType, TypeHierarchy.ccu(type), null)
    {
    }

    private DataTypeInfo(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name)
        : this(type, baseType, typeId, name, TypeHierarchy.cct(type))
    {
    }

    private DataTypeInfo(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings)
        : this(type, baseType, typeId, name, encodings, TypeHierarchy.ccs(type))
    {
    }

    /// <summary>
    /// Throws from inside CreateLayout when the members break the encoding-mask rules, so an
    /// invalid type never reaches the cache.
    /// </summary>
    private DataTypeInfo(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings, OpcEncodingMask encodingMask)
    {
        Guard.ThrowIfNullDeep(type, "type", false);

        this.underlyingType = type;

        // Without a type id no members are reflected and layout stays null, which turns fields,
        // bit counts and callbacks into empty or no-op results.
        if (typeId == null)
        {
            this.isTypeIdMissing = true;
        }
        else
        {
            // Materialised once because it is both scanned for switch bits and stored in the
            // layout.
            var members = GetMemberDescriptors(type).ToArray();

            if (encodingMask == null)
            {
                // Applies the default mask only when no member defines a switch bit; if any member
                // does, the mask stays null and neither sequential nor explicit validation runs.
                if (!members.Any(m => (m.bzm()?.Bit ?? -1) != -1))
                    encodingMask = defaultEncodingMask;
            }

            this.layout = CreateLayout(type, members, encodingMask);
        }

        this.baseTypeInfo = baseType;

        // An empty name is treated like a missing one so that the fallbacks below apply.
        if (OpcName.IsNullOrEmpty(name))
            name = null;

        // Fallback order: the name's value, then the ccw string of the CLR type, then an empty
        // string; for a null typeId and a null name the id is built from ccw(type).
        this.typeId = typeId ?? new OpcNodeId(
                name?.Value
                ?? (type != null ? TypeHierarchy.ccw(type) : null)
                ?? string.Empty);

        // A generated name is placed in the namespace of the supplied typeId, or in
        // OpcNamespace.Default when that id is null.
        this.name = name ?? (typeId?.Namespace ?? OpcNamespace.Default).GetName(TypeHierarchy.ccw(type));
        this.encodings = encodings;
        this.encodingMask = encodingMask;
    }

    #endregion

    #region Private Class Definitions

    /// <summary>
    /// Describes an array of a given element info; it has no base info and copies the element's
    /// type id, encodings and mask, so serialization identifies the array by its element's id.
    /// </summary>
    private sealed class ArrayTypeInfo : DataTypeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly DataTypeInfo elementType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int rank;

        /// <summary>
        /// Rank 0 marks a single-dimensional vector built with MakeArrayType(), so the underlying
        /// type is T[].
        /// </summary>
        public ArrayTypeInfo(DataTypeInfo elementType)
            : base(
                  elementType?.UnderlyingType?.MakeArrayType(),
                  null,
                  elementType?.TypeId,
                  OpcDataTypeInfo.ArrayTypeInfo.BuildArrayName(elementType, 0),
                  elementType?.Encodings,
                  elementType?.EncodingMask)
        {
            Guard.ThrowIfNullDeep(elementType, "elementType", false);

            this.elementType = elementType;
            this.rank = 0;
        }

        /// <summary>
        /// Uses MakeArrayType(rank); in .NET, MakeArrayType(1) yields a rank-1 multi-dimensional
        /// type distinct from T[], which is why GetDataTypeInfo uses the parameterless overload for
        /// rank 1.
        /// </summary>
        public ArrayTypeInfo(DataTypeInfo elementType, int rank)
            : base(
                  elementType?.UnderlyingType?.MakeArrayType(rank),
                  null,
                  elementType?.TypeId,
                  OpcDataTypeInfo.ArrayTypeInfo.BuildArrayName(elementType, rank),
                  elementType?.Encodings,
                  elementType?.EncodingMask)
        {
            // Accepts ranks 1 to 32; 32 is the largest array rank the CLR supports.
            Guard.ThrowIfOutOfRange(rank, "rank", 1, 32);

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

        /// <summary>
        /// An array counts as a system type exactly when its element does.
        /// </summary>
        public override bool IsSystemType
        {
            get { return this.elementType.IsSystemType; }
        }

        /// <summary>
        /// Reports rank 1 for the vector form created with rank 0, so callers see the same rank for
        /// T[] and a one-dimensional multi-rank array.
        /// </summary>
        public override int GetArrayRank()
        {
            if (this.rank == 0)
                return 1;

            return this.rank;
        }

        public override DataTypeInfo GetElementTypeInfo()
        {
            return this.elementType;
        }
    }

    /// <summary>
    /// Immutable result of member resolution; its getters return the stored arrays themselves, so
    /// callers share and must not alter them.
    /// </summary>
    internal sealed class EncodingLayout
    {
        private readonly DataField.MemberDescriptor[] allMembers;
        private readonly DataField.MemberDescriptor encodingMaskMember;
        private readonly DataField.MemberDescriptor[] bitMembers;
        private readonly int bitCount;
        private readonly SerializationCallbacks callbacks;

        public EncodingLayout(
            SerializationCallbacks callbacks,
            DataField.MemberDescriptor[] allMembers,
            DataField.MemberDescriptor encodingMaskMember,
            DataField.MemberDescriptor[] bitMembers,
            int bitCount)
        {
            this.callbacks = callbacks;
            this.allMembers = allMembers;
            this.encodingMaskMember = encodingMaskMember;
            this.bitMembers = bitMembers;
            this.bitCount = bitCount;
        }

        public DataField.MemberDescriptor[] GetAllMembers()
        {
            return this.allMembers;
        }

        public DataField.MemberDescriptor GetEncodingMaskMember()
        {
            return this.encodingMaskMember;
        }

        public DataField.MemberDescriptor[] GetBitMembers()
        {
            return this.bitMembers;
        }

        public int GetBitCount()
        {
            return this.bitCount;
        }

        public SerializationCallbacks GetCallbacks()
        {
            return this.callbacks;
        }
    }

    /// <summary>
    /// Locates the serialization callback methods once per type so that each invocation is a single
    /// reflective call, or nothing when the method is absent.
    /// </summary>
    internal sealed class SerializationCallbacks
    {
        private readonly MethodInfo onDeserialized;
        private readonly MethodInfo onDeserializing;
        private readonly MethodInfo onSerialized;
        private readonly MethodInfo onSerializing;

        public SerializationCallbacks(Type type)
        {
            // Instance methods only, public and non-public; private methods declared on base types
            // are not returned by this reflection call.
            var methods = type.GetMethods(
                BindingFlags.Public |
                BindingFlags.Instance |
                BindingFlags.NonPublic);

            for (int matchIndex = 0; matchIndex < methods.Length; matchIndex++)
            {
                var method = methods[matchIndex];

                // Only parameterless methods are considered, so callbacks taking a
                // StreamingContext, as the standard attributes usually expect, are skipped.
                if (method.GetParameters().Length > 0)
                    continue;

                // The else-if chain assigns a method to at most one callback, checked in the order
                // serializing, serialized, deserializing, deserialized; when several methods match
                // the same callback, the last one enumerated wins.
                if (AttributeHelper.e<OnSerializingAttribute>(method))
                    this.onSerializing = method;
                else if (AttributeHelper.e<OnSerializedAttribute>(method))
                    this.onSerialized = method;
                else if (AttributeHelper.e<OnDeserializingAttribute>(method))
                    this.onDeserializing = method;
                else if (AttributeHelper.e<OnDeserializedAttribute>(method))
                    this.onDeserialized = method;
            }
        }

        /// <summary>
        /// Each Invoke* call does nothing when no matching method was found.
        /// </summary>
        public void InvokeOnSerialized(object instance)
        {
            this.onSerialized?.Invoke(instance, Array.Empty<object>());
        }

        public void InvokeOnSerializing(object instance)
        {
            this.onSerializing?.Invoke(instance, Array.Empty<object>());
        }

        public void InvokeOnDeserialized(object instance)
        {
            this.onDeserialized?.Invoke(instance, Array.Empty<object>());
        }

        public void InvokeOnDeserializing(object instance)
        {
            this.onDeserializing?.Invoke(instance, Array.Empty<object>());
        }
    }

    #endregion

    #region Public Properties

    public IOpcDataTypeInfo BaseType
    {
        get { return this.baseTypeInfo; }
    }

    OpcEncoding IOpcDataTypeInfo.Encoding
    {
        get { return EncodingSelector.a<OpcEncoding>(this.Encodings); }
    }

    public OpcEncodingMask EncodingMask
    {
        get { return this.encodingMask; }
    }

    public OpcEncoding[] Encodings
    {
        get { return this.encodings; }
    }

    public virtual bool IsArray
    {
        get { return this.underlyingType.IsArray; }
    }

    public virtual bool IsEnum
    {
        get { return this.underlyingType.IsEnum; }
    }

    /// <summary>
    /// Covers TypeCode values Boolean through DateTime, that is bool, char, the integer and
    /// floating types, decimal and DateTime; string and object types are excluded, while enums
    /// count because GetTypeCode reports their underlying integer code.
    /// </summary>
    public virtual bool IsOpaque
    {
        get
        {
            var typeCode = Type.GetTypeCode(this.underlyingType);
            return typeCode >= TypeCode.Boolean && typeCode <= TypeCode.DateTime;
        }
    }

    public virtual bool IsPrimitive
    {
        get { return this.underlyingType.IsPrimitive; }
    }

    /// <summary>
    /// Anything that is neither an enum nor a CLR primitive counts, so string, decimal and classes
    /// all report true.
    /// </summary>
    public virtual bool IsStruct
    {
        get { return !this.IsEnum && !this.IsPrimitive; }
    }

    public virtual bool IsSystemType
    {
        get
        {
            // Retrieves the SDK NodeId behind TypeId; the type counts as a system type when the
            // OPC UA stack maps that id to a built-in type other than Null.
            var nodeId = ObjectExtensions.Identity<IOpcContainer<Opc.Ua.NodeId>>(this.TypeId)?.Content;
            return Opc.Ua.TypeInfo.GetBuiltInType(nodeId) != Opc.Ua.BuiltInType.Null;
        }
    }

    public OpcName Name
    {
        get { return this.name; }
    }

    /// <summary>
    /// In bytes: null for Bit and for reference types, 1 for bool, 4 for any enum, since it is
    /// measured as int, and the marshalled size for other value types, for example 8 for long.
    /// </summary>
    public long? Size
    {
        get
        {
            if (this.underlyingType == typeof(Bit))
                return null;

            if (this.underlyingType == typeof(bool))
                return 1L;

            if (this.underlyingType.IsValueType)
            {
                if (this.underlyingType.IsEnum)
                    return Marshal.SizeOf(typeof(int));

                return Marshal.SizeOf(this.underlyingType);
            }

            return null;
        }
    }

    /// <summary>
    /// Bit is 1 bit and bool 8; other types scale Size by 8, so long gives 64 and a reference type
    /// stays null because the null Size propagates.
    /// </summary>
    public long? SizeInBits
    {
        get
        {
            if (this.underlyingType == typeof(Bit))
                return 1L;

            if (this.underlyingType == typeof(bool))
                return 8L;

            return this.Size * 8L;
        }
    }

    public OpcNodeId TypeId
    {
        get { return this.typeId; }
    }

    public Type UnderlyingType
    {
        get { return this.underlyingType; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Prefers the Description from the OpcDataTypeAttribute lookup and falls back to
    /// System.ComponentModel.DescriptionAttribute; returns null when neither yields one.
    /// </summary>
    public string GetDescription()
    {
        var description = AttributeHelper.a<OpcDataTypeAttribute>(this.underlyingType)?.Description;

        if (description == null)
        {
            var descriptionAttribute = AttributeHelper.a<System.ComponentModel.DescriptionAttribute>(this.underlyingType);

            if (descriptionAttribute == null)
                return null;

            description = descriptionAttribute.Description;
        }

        return description;
    }

    /// <summary>
    /// Returns 0 for instances built without a type id, because their layout is null.
    /// </summary>
    public int GetEncodingBitCount()
    {
        return this.layout?.GetBitCount() ?? 0;
    }

    /// <summary>
    /// A mask size wins: a mask whose SizeInBits is 32 gives 4 bytes. Without one, a value-typed
    /// encoding-mask member gives its marshalled size, for example 2 for ushort, and with no mask
    /// member the bit count is rounded up, so 10 bits give 2. A reference-typed mask member falls
    /// through to 0.
    /// </summary>
    public int GetByteSize()
    {
        int sizeInBits = this.EncodingMask?.SizeInBits ?? -1;

        if (sizeInBits == -1)
        {
            var encodingMaskMember = this.layout?.GetEncodingMaskMember();

            if (encodingMaskMember == null)
                return (int)Math.Ceiling(this.GetEncodingBitCount() / 8d);

            var memberType = encodingMaskMember.bzq();

            if (memberType.IsValueType)
                return Marshal.SizeOf(memberType);
        }

        if (sizeInBits == -1)
            return 0;

        return (int)Math.Ceiling(sizeInBits / 8d);
    }

    /// <summary>
    /// True only when the constructor received a null type id, regardless of the fallback id stored
    /// in TypeId.
    /// </summary>
    public bool HasNoTypeId()
    {
        return this.isTypeIdMissing;
    }

    #endregion

    #region Private Static Methods

    /// <summary>
    /// Resolves through the global OpcDataTypeSystem first and falls back to the local hierarchy
    /// info; array types are then wrapped according to their rank.
    /// </summary>
    internal static IOpcDataTypeInfo GetDataTypeInfo(Type type)
    {
        // Strips by-ref parameter types, so ref int resolves like int.
        if (type.IsByRef)
            type = type.GetElementType();

        var elementType = TypeHierarchy.c(type, out bool isArray);
        IOpcDataTypeInfo elementInfo = OpcDataTypeSystem.Default.GetType(elementType);

        if (elementInfo == null)
            elementInfo = GetOrCreateHierarchyTypeInfo(elementType);

        if (isArray && elementInfo != null)
        {
            // Rank comes from the original type; for example int[,] gives 2 and a wrapper with
            // rank 2, while int[] gives 1 and the parameterless vector form.
            int arrayDimensions = type.GetArrayRank();

            if (arrayDimensions == 1)
                elementInfo = elementInfo.MakeArrayType();
            else
                elementInfo = elementInfo.MakeArrayType(arrayDimensions);
        }

        return elementInfo;
    }

    /// <summary>
    /// Resolves and validates the special members first, then bundles them with the callbacks found
    /// on the same type.
    /// </summary>
    private static EncodingLayout CreateLayout(Type type, DataField.MemberDescriptor[] dataTypeMembers, OpcEncodingMask encodingMask)
    {
        DataField.MemberDescriptor encodingMaskMemberDetails;
        DataField.MemberDescriptor[] bitOptionalMemberDetails;
        int numberOfBitOptionalMembers;

        ResolveMembers(type, encodingMask, dataTypeMembers, out encodingMaskMemberDetails, out bitOptionalMemberDetails, out numberOfBitOptionalMembers);

        return new EncodingLayout(
            new SerializationCallbacks(type),
            dataTypeMembers,
            encodingMaskMemberDetails,
            bitOptionalMemberDetails,
            numberOfBitOptionalMembers);
    }

    #endregion

    /// <summary>
    /// Non-array infos throw; ArrayTypeInfo overrides this to report its rank.
    /// </summary>
    public virtual int GetArrayRank()
    {
        throw new ArgumentException("The current type is not an array.");
    }

    public virtual DataTypeInfo GetElementTypeInfo()
    {
        return null;
    }

    IOpcDataTypeInfo IOpcDataTypeInfo.GetElementType()
    {
        return this.GetElementTypeInfo();
    }

    IOpcDataFieldInfo IOpcDataTypeInfo.GetField(string name)
    {
        return this.GetFieldByName(name);
    }

    IOpcDataFieldInfo[] IOpcDataTypeInfo.GetFields()
    {
        IOpcDataFieldInfo[] fields = this.GetFieldInfos();

        return fields;
    }

    /// <summary>
    /// Uses an ordinal, case-sensitive comparison and returns the first match, or null when no
    /// field has that name.
    /// </summary>
    public DataField GetFieldByName(string name)
    {
        return this.GetFieldInfos()
            .Where(field => string.Equals(field.Name, name, StringComparison.Ordinal))
            .FirstOrDefault();
    }

    /// <summary>
    /// Empty for infos without a type id; otherwise the DataField array is built once from the
    /// layout's members and then copied on every call.
    /// </summary>
    public DataField[] GetFieldInfos()
    {
        if (this.HasNoTypeId())
            return Array.Empty<DataField>();

        if (this.fieldCache == null)
        {
            // Enum fields all use the int32 info as their field type and this info as their
            // declaring type, matching the 4-byte Size reported for enums.
            if (this.IsEnum)
            {
                if (int32TypeInfo == null)
                    int32TypeInfo = OpcDataTypeSystem.Default.GetType(typeof(int));

                var fieldItems = this.layout.GetAllMembers()
                    .Select(m => new
                    {
                        First = m,
                        Second = int32TypeInfo
                    });

                var fieldArray = fieldItems
                    .Select(n => new DataField(n.First, this, this, n.Second))
                    .ToArray();

                this.fieldCache = fieldArray;
            }
            else
            {
                // For other types, each member's declaring type is resolved through the hierarchy
                // lookup and its field type through GetDataTypeInfo, so nested arrays and
                // registered system types resolve as they do elsewhere.
                var fieldItems = this.layout.GetAllMembers()
                    .Select(m => new
                    {
                        Member = m,
                        DeclaringType = GetOrCreateHierarchyTypeInfo(m.a())
                    })
                    .Select(m => new
                    {
                        Left = m,
                        Right = GetDataTypeInfo(m.Member.bzq())
                    });

                var fieldArray = fieldItems
                    .Select(n => new DataField(n.Left.Member, this, n.Left.DeclaringType, n.Right))
                    .ToArray();

                this.fieldCache = fieldArray;
            }
        }

        // Returns a copy so that callers cannot replace entries in the cached array.
        return this.fieldCache.ToArray();
    }

    /// <summary>
    /// Builds a new wrapper on every call; array infos are not cached.
    /// </summary>
    public DataTypeInfo CreateArrayType()
    {
        return new ArrayTypeInfo(this);
    }

    IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType()
    {
        return this.CreateArrayType();
    }

    public DataTypeInfo CreateArrayType(int rank)
    {
        return new ArrayTypeInfo(this, rank);
    }

    IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType(int rank)
    {
        return this.CreateArrayType(rank);
    }

    /// <summary>
    /// Each InvokeOn* method is a no-op when there is no layout, that is when the info has no type
    /// id.
    /// </summary>
    public void InvokeOnSerialized(object instance)
    {
        this.layout?.GetCallbacks().InvokeOnSerialized(instance);
    }

    public void InvokeOnSerializing(object instance)
    {
        this.layout?.GetCallbacks().InvokeOnSerializing(instance);
    }

    public void InvokeOnDeserialized(object instance)
    {
        this.layout?.GetCallbacks().InvokeOnDeserialized(instance);
    }

    public void InvokeOnDeserializing(object instance)
    {
        this.layout?.GetCallbacks().InvokeOnDeserializing(instance);
    }

    /// <summary>
    /// Falls back to the CLR type's name when the info has no name.
    /// </summary>
    public override string ToString()
    {
        var name = this.Name;

        if (OpcName.IsNullOrEmpty(name))
            return this.underlyingType.ToString();

        return name.Value;
    }

    /// <summary>
    /// Collects the fields and properties selected by the type's OpcDataTypeMembersAttribute (or
    /// OpcMemberOrigins.Default), with members of base types ordered before those of derived types.
    /// </summary>
    private static MemberInfo[] GetDataMembers(Type clrType)
    {
        // The list ends up ordered base-most first: for C : B : A : object it becomes A, B, C,
        // because each base is inserted at the front.
        var baseDataTypes = new List<Type> { clrType };
        var commonBaseType = typeof(object);

        // Value types stop the walk at ValueType, reference types at object, so neither root is
        // treated as a data type.
        if (clrType.IsValueType)
            commonBaseType = typeof(ValueType);

        for (var baseType = clrType.BaseType; baseType != null && baseType != commonBaseType; baseType = baseType.BaseType)
            baseDataTypes.Insert(0, baseType);

        var originsAttribute = AttributeHelper.a<OpcDataTypeMembersAttribute>(clrType);
        var memberOrigins = (originsAttribute != null) ? originsAttribute.Origins : OpcMemberOrigins.Default;

        var bindingFlags = BindingFlags.Instance;

        // Each origin flag widens the reflection flags; the finer per-member checks happen
        // afterwards in IsIncludedMember.
        if ((memberOrigins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field)
            bindingFlags |= BindingFlags.GetField | BindingFlags.SetField;

        if ((memberOrigins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property)
            bindingFlags |= BindingFlags.GetProperty | BindingFlags.SetProperty;

        if ((memberOrigins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public)
            bindingFlags |= BindingFlags.Public;

        if ((memberOrigins & OpcMemberOrigins.NonPublic) == OpcMemberOrigins.NonPublic ||
            (memberOrigins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal ||
            (memberOrigins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected ||
            (memberOrigins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private)
            bindingFlags |= BindingFlags.NonPublic;

        // Explicit origins, or origins naming only member kinds, search both public and non-public
        // members and leave visibility to IsIncludedMember.
        if ((memberOrigins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit ||
            memberOrigins == OpcMemberOrigins.Field ||
            memberOrigins == OpcMemberOrigins.Property ||
            memberOrigins == (OpcMemberOrigins.Field | OpcMemberOrigins.Property))
            bindingFlags |= BindingFlags.NonPublic | BindingFlags.Public;

        // OrderBy is stable, so members keep reflection order within each declaring type; a
        // declaring type missing from the list gets index -1 and sorts first.
        var memberInfos = clrType.GetMembers(bindingFlags)
            .Where(m => m is FieldInfo || m is PropertyInfo)
            .Select(m => new
            {
                Member = m,
                MemberToSkipAttribute = m.GetCustomAttribute<OpcDataTypeIgnoreMemberAttribute>()
            })
            .Where(m => m.MemberToSkipAttribute == null && IsIncludedMember(m.Member, memberOrigins))
            .Select(m => new
            {
                m.Member,
                m.MemberToSkipAttribute,
                DeclaringType = m.Member.DeclaringType
            })
            .Where(m => m.DeclaringType != null)
            .Select(m => new
            {
                m.Member,
                m.MemberToSkipAttribute,
                m.DeclaringType,
                DeclaringTypeIndex = baseDataTypes.IndexOf(m.DeclaringType)
            })
            .OrderBy(n => n.DeclaringTypeIndex)
            .Select(n => n.Member)
            .ToArray();

        return memberInfos;
    }

    /// <summary>
    /// A member passes when it is a writable field or a property with non-abstract getter and
    /// setter, matches the requested kind and, for Explicit, is marked as explicit, and has an
    /// allowed access level.
    /// </summary>
    private static bool IsIncludedMember(MemberInfo clrMember, OpcMemberOrigins memberOrigins)
    {
        var fieldInfo = clrMember as FieldInfo;
        var propertyInfo = clrMember as PropertyInfo;
        var isExplicitMember = AttributeHelper.e<OpcDataTypeMemberAttribute>(clrMember);

        var isPublic = false;
        var isInternal = false;
        var isProtected = false;
        var isPrivate = false;

        if (fieldInfo != null)
        {
            // Readonly and const fields are dropped, as only fields that can be set during
            // deserialization qualify.
            if (fieldInfo.IsInitOnly || fieldInfo.IsLiteral)
                fieldInfo = null;
            else
            {
                isPublic = fieldInfo.IsPublic;
                isInternal = fieldInfo.IsAssembly;
                isProtected = fieldInfo.IsFamily;
                isPrivate = fieldInfo.IsPrivate;
            }
        }
        else if (propertyInfo != null)
        {
            var getMethod = propertyInfo.GetMethod;
            var setMethod = propertyInfo.SetMethod;

            // Properties need both accessors and neither may be abstract; otherwise the property
            // is rejected.
            if (getMethod == null || getMethod.IsAbstract ||
                setMethod == null || setMethod.IsAbstract)
                propertyInfo = null;
            else
            {
                // Both accessors must share an access level: a public getter with a private setter
                // sets none of the four flags.
                isPublic = getMethod.IsPublic && setMethod.IsPublic;
                isInternal = getMethod.IsAssembly && setMethod.IsAssembly;
                isProtected = getMethod.IsFamily && setMethod.IsFamily;
                isPrivate = getMethod.IsPrivate && setMethod.IsPrivate;
            }
        }

        var isFieldMember = false;

        if (fieldInfo != null ||
            propertyInfo != null)
        {
            var requiresFieldMember = (memberOrigins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field;
            var requiresPropertyMember = (memberOrigins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property;
            var requiresExplictMember = (memberOrigins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit;

            if (isFieldMember == false)
                isFieldMember = requiresFieldMember && fieldInfo != null;

            if (isFieldMember == false)
                isFieldMember = requiresPropertyMember && propertyInfo != null;

            // When neither Field nor Property is requested, both kinds qualify.
            if (isFieldMember == false && requiresFieldMember == false && requiresPropertyMember == false)
                isFieldMember = fieldInfo != null || propertyInfo != null;

            // With Explicit set, only members flagged by the isExplicitMember test survive.
            isFieldMember = isFieldMember && ((requiresExplictMember == false) || isExplicitMember);
        }

        // Any origins value numerically below Public skips the access check. Example: Property |
        // Public accepts a public get/set property but rejects a field and a property with a
        // private setter.
        var isValidFieldMember =
            memberOrigins < OpcMemberOrigins.Public ||
            ((memberOrigins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public && isPublic) ||
            ((memberOrigins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal && isInternal) ||
            ((memberOrigins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected && isProtected) ||
            ((memberOrigins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private && isPrivate);

        return isFieldMember && isValidFieldMember;
    }

    /// <summary>
    /// Uses the public fields whose type is an enum; for an enum type these are its named
    /// constants, while the instance field holding the underlying integer value is left out.
    /// </summary>
    private static IEnumerable<DataField.MemberDescriptor> GetEnumMemberDescriptors(Type clrType)
    {
        #region Enumeration Type

        // Retreive all constant fields.
        var enumerationFields = clrType.GetFields().Where(m => m.FieldType.IsEnum);

        var enumerationMembers = enumerationFields
            .Select(m => new DataField.MemberDescriptor(m));

        return enumerationMembers;

        #endregion
    }

    private static IEnumerable<DataField.MemberDescriptor> GetMemberDescriptors(Type clrType)
    {
        if (clrType.IsEnum)
            return GetEnumMemberDescriptors(clrType);

        // Types that pass the IEncodeable test get no reflected members unless their
        // OpcDataTypeAttribute sets UseDataTypeDescription.
        var isEncodeable = TypeHierarchy.cdc(clrType, typeof(Opc.Ua.IEncodeable));
        var useDataTypeDescription = clrType.GetCustomAttribute<OpcDataTypeAttribute>()?.UseDataTypeDescription == true;

        if (!isEncodeable || useDataTypeDescription)
            return GetReflectedMembers(clrType);

        // An empty member list yields a layout with no bits and no fields.
        return Array.Empty<DataField.MemberDescriptor>();
    }

    /// <summary>
    /// Bit-typed members are only checked in explicit mode; they must not carry a switch and are
    /// then marked through a(true).
    /// </summary>
    private static void ValidateBitMember(Type clrType, DataField.MemberDescriptor dataTypeMember)
    {
        if (dataTypeMember.bzq() == typeof(Bit))
        {
            // Ensure that OpcDataTypeMemberSwitchAttribute is not defined if the member's type is encoding bit.
            if (dataTypeMember.bzm() != null)
                throw new ArgumentException(
                    $"The member '{TypeHierarchy.ccw(clrType)}.{dataTypeMember.bzo()}' represents an 'EncodingBit' and defines the OpcDataTypeMemberSwitchAttribute. " +
                    $"This attribute is not supported on 'EncodingBit' members.");

            // Mark the member as bit-optional-member.
            dataTypeMember.a(true);
        }
    }

    /// <summary>
    /// A mask size of -1 means no size is defined, which skips the check; a mask of 8 bits with 9
    /// required bits throws.
    /// </summary>
    private static void ValidateEncodingMaskSize(Type clrType, OpcEncodingMask encodingMask, int numberOfBitOptionalMembers)
    {
        // Retrieve the size of the defined encoding mask.
        int encodingMaskDefinedSizeInBits = encodingMask?.SizeInBits ?? -1;

        // Ensure the size of the custom defined encoding mask is large enough to contain
        // all required bit-optional members.
        if (encodingMaskDefinedSizeInBits != -1 && encodingMaskDefinedSizeInBits < numberOfBitOptionalMembers)
            throw new ArgumentException(
                $"The specified size for the encoding mask defined by the OpcDataTypeEncodingMaskAttribute attribute of the type '{TypeHierarchy.ccw(clrType)}' is less than the required number of bit-optional-members. " +
                $"The mask supports {encodingMaskDefinedSizeInBits} bits but there are " +
                $"{numberOfBitOptionalMembers} bit-optional-members defined using the" +
                $"OpcDataTypeMemberSwitchAttribute attribute.");
    }

    /// <summary>
    /// In sequential mode the member flagged by d() must be first, integer-typed and without a
    /// switch; it is then marked through b(true), which CollectMembers reads back.
    /// </summary>
    private static void ValidateEncodingMaskMember(Type clrType, DataField.MemberDescriptor dataTypeMember, bool isFirstMemberInType)
    {
        if (dataTypeMember.d())
        {
            // Ensure that the encoding mask member is defined as the first member explicitly
            // in the order of members.
            if (!isFirstMemberInType)
                throw new ArgumentException(
                    $"The member '{TypeHierarchy.ccw(clrType)}.{dataTypeMember.bzo()}' represents the 'EncodingMask' but is not defined as the first of all members.");

            // Ensure that the member has the valid type for the encoding mask.
            TypeCode typeCode = Type.GetTypeCode(dataTypeMember.bzq());
            // Accepts TypeCode SByte through UInt64, that is the eight integer types; Char lies
            // just below SByte and is rejected.
            if (typeCode < TypeCode.SByte || typeCode > TypeCode.UInt64)
                throw new ArgumentException(
                    $"The type of the 'EncodingMask' member needs to be an integer type " +
                    $"when using sequential encoding.");

            // Ensure that the encoding mask member does not use the OpcDataTypeSwitchAttribute.
            if (dataTypeMember.bzm() != null)
                throw new ArgumentException(
                    $"The member '{TypeHierarchy.ccw(clrType)}.{dataTypeMember.bzo()}' represents the 'EncodingMask' and defines the OpcDataTypeMemberSwitchAttribute. " +
                    $"This attribute is not supported on the 'EncodingMask' member.");

            dataTypeMember.b(true);
        }
    }

    /// <summary>
    /// For example, two Bit members while a switch on bit 2 requires three bits throws here.
    /// </summary>
    private static void ValidateExplicitBits(Type clrType, int numberOfEncodingBitMembers, int numberOfBitOptionalMembers)
    {
        if (numberOfEncodingBitMembers < numberOfBitOptionalMembers)
            throw new ArgumentException(
                $"The type '{TypeHierarchy.ccw(clrType)}' does not define enough encoding bit members but defines the use of explicit encoding. " +
                $"The number " +
                $"of optional members defined requires {numberOfBitOptionalMembers} " +
                $"encoding bits.");
    }

    /// <summary>
    /// Collects first and then validates, so the checks see the final mask member and the final bit
    /// count; sequential and explicit checks apply only to their own mask kind.
    /// </summary>
    private static void ResolveMembers(Type clrType, OpcEncodingMask encodingMask, DataField.MemberDescriptor[] dataTypeMembers, out DataField.MemberDescriptor encodingMaskMemberDetails, out DataField.MemberDescriptor[] bitOptionalMemberDetails, out int numberOfBitOptionalMembers)
    {
        CollectMembers(clrType, encodingMask, dataTypeMembers, out encodingMaskMemberDetails, out bitOptionalMemberDetails, out numberOfBitOptionalMembers);

        ValidateEncodingMaskSize(clrType, encodingMask, numberOfBitOptionalMembers);

        if (encodingMask != null && encodingMask.Kind == OpcEncodingMaskKind.Sequential)
            ValidateSequentialMask(clrType, encodingMask, encodingMaskMemberDetails, numberOfBitOptionalMembers);

        if (encodingMask?.Kind == OpcEncodingMaskKind.Explicit)
            ValidateExplicitBits(clrType, bitOptionalMemberDetails.Length, numberOfBitOptionalMembers);
    }

    /// <summary>
    /// Single pass over the members in declaration order that finds the mask member, gathers the
    /// leading Bit members in explicit mode and tracks the highest bit any switch requires.
    /// </summary>
    private static void CollectMembers(Type clrType, OpcEncodingMask encodingMask, DataField.MemberDescriptor[] dataTypeMembers, out DataField.MemberDescriptor encodingMaskMemberDetails, out DataField.MemberDescriptor[] bitOptionalMemberDetails, out int numberOfBitOptionalMembers)
    {
        encodingMaskMemberDetails = null;
        bitOptionalMemberDetails = null;
        numberOfBitOptionalMembers = 0;

        bool useSequentialEncoding = encodingMask?.Kind == OpcEncodingMaskKind.Sequential;
        bool useExplicitEncoding = encodingMask?.Kind == OpcEncodingMaskKind.Explicit;
        // Explicit parsing stops at the first member that is not bit-optional, so only the leading
        // run of Bit members is validated and collected.
        bool parseExplictEncodingMask = useExplicitEncoding;

        var bitOptionalMembers = new List<DataField.MemberDescriptor>();

        for (int matchIndex = 0; matchIndex < dataTypeMembers.Length; matchIndex++)
        {
            var dataTypeMember = dataTypeMembers[matchIndex];
            var dataTypeSwitch = dataTypeMember.bzm();

            if (useSequentialEncoding)
            {
                // Every member is validated in sequential mode, and only index 0 may be the mask
                // member.
                ValidateEncodingMaskMember(clrType, dataTypeMember, matchIndex == 0);

                if (dataTypeMember.b())
                    encodingMaskMemberDetails = dataTypeMember;
            }

            if (parseExplictEncodingMask && useExplicitEncoding)
            {
                ValidateBitMember(clrType, dataTypeMember);

                if (dataTypeMember.bzj())
                    bitOptionalMembers.Add(dataTypeMember);
                else
                    parseExplictEncodingMask = false;
            }

            // Runs for every member in every mode, so the required bit count exists even when the
            // mask kind is Auto or the mask is null.
            numberOfBitOptionalMembers = ComputeRequiredBits(dataTypeMember, bitOptionalMembers, numberOfBitOptionalMembers);
        }

        bitOptionalMemberDetails = bitOptionalMembers.ToArray();
    }

    /// <summary>
    /// The count only grows: a switch on bit 3 raises it to at least 4.
    /// </summary>
    private static int ComputeRequiredBits(DataField.MemberDescriptor dataTypeMember, List<DataField.MemberDescriptor> bitOptionalMembers, int numberOfBitOptionalMembers)
    {
        var dataTypeSwitch = dataTypeMember.bzm();

        if (dataTypeSwitch != null)
        {
            // When the count already covers the switch's bit, bitOptionalMembers is consulted
            // through a(Name); the count is still never lowered.
            if (numberOfBitOptionalMembers < dataTypeSwitch.Bit + 1)
                numberOfBitOptionalMembers = dataTypeSwitch.Bit + 1;
            else
            {
                var namedBitOptionalMember = bitOptionalMembers
                    .Where(bim => bim.a(dataTypeSwitch.Name))
                    .Select((bim, bimIndex) => (int?)bimIndex)
                    .FirstOrDefault();

                if (namedBitOptionalMember != null)
                {
                    if (numberOfBitOptionalMembers < namedBitOptionalMember.Value + 1)
                        numberOfBitOptionalMembers = namedBitOptionalMember.Value + 1;
                }
            }
        }
        return numberOfBitOptionalMembers;
    }

    /// <summary>
    /// Throws when no mask member was found, when the marshalled size of its type is below the
    /// mask's Size, or when that size times 8 cannot hold all required bits; a byte member gives 8
    /// bits, so 9 required bits throw.
    /// </summary>
    private static void ValidateSequentialMask(Type clrType, OpcEncodingMask encodingMask, DataField.MemberDescriptor encodingMaskMember, int numberOfBitOptionalMembers)
    {
        // Ensure that an encoding mask member exists if the encoding mask defines
        // that sequential encoding should be used.
        if (encodingMaskMember == null)
            throw new ArgumentException(
                $"The type '{TypeHierarchy.ccw(clrType)}' does not define an 'EncodingMask' member but defines the use of sequential encoding.");

        // Retrieve the size of the defined encoding mask.
        int encodingMaskDefinedSizeInBits = encodingMask?.Size ?? -1;

        // Retrieve the size of the encoding mask member used.
        int encodingMaskMemberSizeInBits = Marshal.SizeOf(encodingMaskMember.bzq());

        // Ensure the size of the 'EncodingMask' member is large enough.
        if (encodingMaskMemberSizeInBits < encodingMaskDefinedSizeInBits)
            throw new ArgumentException(
                $"The size of the type of the 'EncodingMask' is less than the size defined by the OpcDataTypeEncodingMaskAttribute attribute defined on '{TypeHierarchy.ccw(clrType)}'.");

        // Ensure the 'EncodingMask' member provides a bit for each bit-optional-member.
        if ((encodingMaskMemberSizeInBits * 8) < numberOfBitOptionalMembers)
            throw new ArgumentException(
                $"The size of the type of the 'EncodingMask' is less than the required " +
                $"number of bit-optional-members. The mask supports " +
                $"{encodingMaskMemberSizeInBits * 8} bits but there are " +
                $"{numberOfBitOptionalMembers} bit-optional-members defined " +
                $"using the OpcDataTypeMemberSwitchAttribute.");
    }

    public static DataTypeInfo GetOrCreateTypeInfo<T>()
    {
        return GetOrCreateTypeInfo(typeof(T));
    }

    public static DataTypeInfo Register<T>(OpcNodeId typeId, OpcName name, OpcEncoding[] encodings)
    {
        return DataTypeInfo.Register(typeof(T), typeId, name, encodings);
    }

    /// <summary>
    /// Derives id, name and encodings from the type through TypeHierarchy helpers and registers it;
    /// a type that is already cached is returned unchanged.
    /// </summary>
    public static DataTypeInfo GetOrCreateTypeInfo(Type type)
    {
        var typeId = TypeHierarchy.ccu(type);
        var name = (typeId?.Namespace ?? OpcNamespace.Default).GetName(TypeHierarchy.ccw(type));
        var encodings = TypeHierarchy.cct(type);

        return Register(type, typeId, name, encodings);
    }

    /// <summary>
    /// Returns the cached info when the type is already present, ignoring the passed id, name and
    /// encodings, so the first registration wins.
    /// </summary>
    public static DataTypeInfo Register(Type type, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings)
    {
        Guard.ThrowIfNullDeep(type, "type", false);

        // Non-enum types with an id but no encodings get encodings generated from that id and the
        // CLR namespace; encodings must be non-null here for non-enum types, because Length is
        // read.
        if (!type.IsEnum && encodings.Length == 0 && !OpcNodeId.IsNullOrEmpty(typeId))
        {
            var namespaceElement = OpcNamespace.Create(type.Namespace);
            encodings = OpcEncoding.All(typeId, namespaceElement);
        }

        type = TypeHierarchy.c(type, out bool isArray);
        DataTypeInfo info;

        lock (cacheLock)
        {
            // Building the base info recursively re-enters cacheLock on the same thread, which
            // Monitor allows; for B : A : object, B's base is A's info and A's base is the
            // ExtensionObject info.
            if (!typeCache.TryGetValue(type, out info))
            {
                var baseType = type.BaseType;

                // Types without a CLR base, or enums, get no base info.
                if (baseType == null || baseType == typeof(Enum))
                    info = new DataTypeInfo(type, null, typeId, name, encodings);
                else if (baseType == typeof(ValueType) || baseType == typeof(object))
                {
                    if (extensionObjectTypeInfo == null)
                        extensionObjectTypeInfo = OpcDataTypeSystem.Default.GetType(typeof(Opc.Ua.ExtensionObject));

                    info = new DataTypeInfo(type, extensionObjectTypeInfo, typeId, name, encodings);
                }
                else
                    info = new DataTypeInfo(type, GetOrCreateTypeInfo(baseType), typeId, name, encodings);

                // Added only after construction succeeds, so a constructor that throws leaves the
                // cache unchanged.
                typeCache.Add(type, info);
            }

            // When TypeHierarchy.c reports an array, a fresh array wrapper around the cached info
            // is returned rather than the cached info itself.
            if (isArray)
            {
                return info.CreateArrayType();
            }

            return info;
        }
    }

    public static OpcNodeId GetTypeId<T>()
    {
        return GetTypeId(typeof(T));
    }

    /// <summary>
    /// Looks up only; it never registers, returns null for unknown types and ignores the array
    /// flag.
    /// </summary>
    public static OpcNodeId GetTypeId(Type type)
    {
        Guard.ThrowIfNullDeep(type, nameof(type), false);

        type = TypeHierarchy.c(type, out bool isArrayType);

        lock (cacheLock)
        {
            if (typeCache.TryGetValue(type, out DataTypeInfo result))
                return result.TypeId;
        }

        return null;
    }

    public static DataTypeInfo GetOrCreateHierarchyTypeInfo<T>()
    {
        return GetOrCreateHierarchyTypeInfo(typeof(T));
    }

    /// <summary>
    /// Unlike Register it takes no id, name or encodings: the id comes from TypeHierarchy.ccu, and
    /// base infos are resolved through this method up to a type with a null CLR base.
    /// </summary>
    public static DataTypeInfo GetOrCreateHierarchyTypeInfo(Type type)
    {
        Guard.ThrowIfNullDeep(type, "type", false);

        type = TypeHierarchy.c(type, out bool isArray);

        lock (cacheLock)
        {

            if (!typeCache.TryGetValue(type, out DataTypeInfo info))
            {
                var baseType = type.BaseType;

                if (baseType == null)
                    info = new DataTypeInfo(type, null);
                else
                    info = new DataTypeInfo(type, GetOrCreateHierarchyTypeInfo(baseType));
            }

            if (isArray)
            {
                return info.CreateArrayType();
            }

            return info;
        }
    }

    /// <summary>
    /// Linear scan under the lock that returns the first cached info whose TypeId == typeId, or
    /// null; dictionary enumeration order is unspecified.
    /// </summary>
    public static DataTypeInfo FindByTypeId(OpcNodeId typeId)
    {
        Guard.ThrowIfNullDeep(typeId, nameof(typeId), false);

        lock (cacheLock)
        {
            foreach (var cachedTypeInfo in typeCache.Values)
            {
                if (cachedTypeInfo.TypeId == typeId)
                    return cachedTypeInfo;
            }
        }

        return null;
    }

    public static void Unregister<T>()
    {
        Unregister(typeof(T));
    }

    /// <summary>
    /// Removing an unknown type does nothing; infos that already hold this one as their BaseType
    /// keep that reference.
    /// </summary>
    public static void Unregister(Type type)
    {
        Guard.ThrowIfNullDeep(type, "type", false);

        type = TypeHierarchy.c(type);

        lock (cacheLock)
        {
            typeCache.Remove(type);
        }
    }
}

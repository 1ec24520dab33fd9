/*
 * Builds OPC UA data type descriptions for .NET types by reflection and keeps them in a
 * process-wide cache guarded by one lock. RegisterType and CreateDataType build an entry once per
 * element type and chain its base type recursively, or use ExtensionObject for direct
 * ValueType/Object subclasses. Array types are never cached; they are wrapped in a new
 * ArrayDataType on the way out. Building an entry collects members through FieldIterator,
 * GetMembers and IsMemberIncluded, then checks them against the encoding mask and stores the
 * result in a TypeLayout with the type's serialization callbacks. GetFields later resolves each
 * member's own data type lazily.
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
using Opc.DaldaNix;
using MemberMetadata = DataFieldInfoAdapter.MemberMetadata;

/// <summary>
/// Provides information about an OPC UA data type.
/// </summary>
internal partial class ReflectedDataType : IOpcDataTypeInfo
{
    #region Private Fields

    /// <summary>
    /// Keyed by element type, never by an array type. Every read and write happens under Lock. Only
    /// RegisterType adds entries and only Unregister removes them.
    /// </summary>
    private static readonly Dictionary<Type, ReflectedDataType> Cache = new Dictionary<Type, ReflectedDataType>();
    private static readonly Object Lock = new Object();
    /// <summary>
    /// Used only when the constructor receives no mask and no member carries a switch bit other
    /// than -1.
    /// </summary>
    private static readonly OpcEncodingMask DefaultMask = new OpcEncodingMask(OpcEncodingMaskKind.Auto, 32);

    /// <summary>
    /// Fetched lazily the first time any enum's fields are built. All enum data types share it as
    /// the type of each of their members.
    /// </summary>
    private static IOpcDataTypeInfo Int32DataType;

    private readonly TypeLayout Layout;
    private readonly Type RuntimeType;

    /// <summary>
    /// Built on the first GetFields call and reused afterwards. It stays null for types without
    /// fields.
    /// </summary>
    private DataFieldInfoAdapter[] Members;

    /// <summary>
    /// Set when the type has no node id. GetFields then returns an empty array and Layout stays
    /// null.
    /// </summary>
    private readonly Boolean NoFields;

    /// <summary>
    /// Base data type given to every type that derives directly from ValueType or Object. It is
    /// assigned lazily under Lock in RegisterType.
    /// </summary>
    private static OpcDataTypeInfo ExtensionObject;

    #endregion

    #region Constructors

    /// <summary>
    /// Each shorter constructor fills in the next missing argument from UaTypeConverter and
    /// forwards it to the next constructor, ending at the full one.
    /// </summary>
    private ReflectedDataType(Type type, IOpcDataTypeInfo baseType)
        : this(type, baseType, UaTypeConverter.GetDataTypeId(type), null)
    {
        return;
    }

    private ReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name)
        : this(type, baseType, typeId, name, UaTypeConverter.GetEncodings(type))
    {
        return;
    }

    private ReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings)
        : this(type, baseType, typeId, name, encodings, UaTypeConverter.GetEncodingMask2(type))
    {
        return;
    }

    /// <summary>
    /// Builds the layout first, then fills in missing names and ids. Validation failures in
    /// CreateLayout surface here as ArgumentException, so no instance is created.
    /// </summary>
    private ReflectedDataType(Type type, IOpcDataTypeInfo baseType, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings, OpcEncodingMask encodingMask)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        this.RuntimeType = type;

        // Without a node id, no members are reflected and no layout is built. GetMemberCount then
        // yields 0, and the serialization hooks do nothing.
        if (typeId == null)
        {
            this.NoFields = true;
        }
        else
        {
            var fields = ReflectedDataType
                .GetStructureMembers(type)
                .ToArray();

            // An explicit mask always wins. Without one, a member with a switch bit such as 3
            // keeps the mask null, and ConstrainSizeMask then runs neither the sequential nor the
            // explicit checks.
            if (encodingMask == null)
            {
                if (!fields.Any(x => (x.GetSwitch2()?.Bit ?? -1) != -1))
                    encodingMask = DefaultMask;
            }

            this.Layout = ReflectedDataType.CreateLayout(type, fields, encodingMask);
        }

        this.BaseType = baseType;

        // An empty name is normalised to null so that the fallbacks below apply to it.
        if (OpcName.IsNullOrEmpty(name))
            name = null;

        var nodeId = typeId;

        // With no type id, a node id is made from the name, else the type's display name, else an
        // empty string.
        if ((object)typeId == null)
            nodeId = new OpcNodeId(name?.Value ?? (type != null ? UaTypeConverter.GetTypeDisplayName(type) : null) ?? String.Empty);

        // The fallback name is placed in the type id's namespace, or in the default namespace when
        // there is no id.
        if ((object)name == null)
            name = (typeId?.Namespace ?? OpcNamespace.Default).GetName(UaTypeConverter.GetTypeDisplayName(type));

        this.TypeId = nodeId;
        this.Name = name;
        this.Encodings = encodings;
        this.EncodingMask = encodingMask;
    }

    #endregion

    public IOpcDataTypeInfo BaseType { get; }

    public String GetDescription() => AttributeExtensions.GetAttribute<OpcDataTypeAttribute>(this.RuntimeType)?.Description ?? AttributeExtensions.GetAttribute<DescriptionAttribute>(this.RuntimeType)?.Description;

    OpcEncoding IOpcDataTypeInfo.Encoding => ArrayHelpers.FirstElementOrDefault(this.Encodings);

    /// <summary>
    /// Returns the bit length computed by GetMemberSizeOffset, that is the highest referenced
    /// switch bit plus one, not the number of fields.
    /// </summary>
    public Int32 GetMemberCount() => this.Layout?.GetTotalBits() ?? 0;

    /// <summary>
    /// The mask's SizeInBits comes first, rounded up to bytes: 12 bits gives 2. Without it, the
    /// byte count comes from the size field's marshalled size if that field is a value type. If
    /// there is no size field, the bit length is rounded up instead, so 9 bits gives 2. A size
    /// field of reference type gives 0.
    /// </summary>
    public Int32 GetByteSize()
    {
        var sizeInBits = this.EncodingMask?.SizeInBits ?? -1;

        if (sizeInBits == -1)
        {
            var sizeField = this.Layout?.GetSizeField();

            if (sizeField == null)
                return (Int32)Math.Ceiling(this.GetMemberCount() / (Double)8);

            var fieldType = sizeField.GetDataType();

            if (fieldType.IsValueType)
                return Marshal.SizeOf(fieldType);
        }

        if (sizeInBits == -1)
            return 0;

        return (Int32)Math.Ceiling(sizeInBits / (Double)8);
    }

    public OpcEncodingMask EncodingMask { get; }

    public OpcEncoding[] Encodings { get; }

    public virtual Boolean IsArray => this.RuntimeType.IsArray;

    public virtual Boolean IsEnum => this.RuntimeType.IsEnum;

    /// <summary>
    /// This TypeCode range runs from Boolean through DateTime, so it covers all numeric types, Char
    /// and DateTime but excludes String, Object and DBNull. Enums report their underlying type's
    /// code, so they count as opaque too.
    /// </summary>
    public virtual Boolean IsOpaque
    {
        get
        {
            var typeCode = Type.GetTypeCode(this.RuntimeType);
            return typeCode >= TypeCode.Boolean && typeCode <= TypeCode.DateTime;
        }
    }

    public virtual Boolean IsPrimitive => this.RuntimeType.IsPrimitive;

    /// <summary>
    /// Any type that is not an enum or a CLR primitive counts, including classes and String.
    /// </summary>
    public virtual Boolean IsStruct => !this.IsEnum && !this.IsPrimitive;

    /// <summary>
    /// Unwraps the node id to the SDK NodeId and counts the type as a system type when the SDK maps
    /// it to a built-in type other than Null.
    /// </summary>
    public virtual Boolean IsSystemType => Opc.Ua.TypeInfo.GetBuiltInType(ContainerUnwrapper.Unwrap<IOpcContainer<NodeId>>(this.TypeId)?.Content) != BuiltInType.Null;

    public Boolean HasNoFields() => this.NoFields;

    public OpcName Name { get; }

    /// <summary>
    /// Sizes are in bytes. Bit has no whole-byte size and Boolean counts as 1. Enums always report
    /// 4 bytes, the size of Int32, whatever their underlying type. Reference types have no size.
    /// </summary>
    public Int64? Size
    {
        get
        {
            if (this.RuntimeType == typeof(Bit))
                return null;

            if (this.RuntimeType == typeof(Boolean))
                return 1L;

            if (this.RuntimeType.IsValueType)
            {
                if (this.RuntimeType.IsEnum)
                    return Marshal.SizeOf(typeof(Int32));

                return Marshal.SizeOf(this.RuntimeType);
            }

            return null;
        }
    }

    /// <summary>
    /// Bit is 1 and Boolean is 8. Other types get their byte size times 8, and a null Size stays
    /// null.
    /// </summary>
    public Int64? SizeInBits
    {
        get
        {
            if (this.RuntimeType == typeof(Bit))
                return 1L;

            if (this.RuntimeType == typeof(Boolean))
                return 8L;

            return this.Size * 8;
        }
    }

    public OpcNodeId TypeId { get; }

    public Type UnderlyingType => this.RuntimeType;

    /// <summary>
    /// Turns a member's CLR type into a data type. By-ref types are unwrapped first, and registered
    /// system types take precedence over reflected chains. The array shape is restored at the end
    /// from the original type's rank.
    /// </summary>
    internal static IOpcDataTypeInfo ResolveDataType(Type type)
    {
        if (type.IsByRef)
            type = type.GetElementType();

        var elementType = UaTypeConverter.UnwrapElementType(type, out var isArray);

        IOpcDataTypeInfo dataType = OpcDataTypeSystem.Default.GetType(elementType);

        if (dataType == null)
            dataType = ReflectedDataType.GetDataTypeChain(elementType);

        if (isArray && dataType != null)
        {
            var arrayRank = type.GetArrayRank();

            // Rank 1 uses the parameterless overload, so the result stands for a plain vector such
            // as T[]. MakeArrayType(1) would describe a multi-dimensional array of rank 1 instead.
            if (arrayRank == 1)
                dataType = dataType.MakeArrayType();
            else
                dataType = dataType.MakeArrayType(arrayRank);
        }

        return dataType;
    }

    /// <summary>
    /// Validation runs before the layout exists, so an invalid member set throws and no layout is
    /// produced. The out values become the layout's size field, explicit Bit fields and total bit
    /// count.
    /// </summary>
    private static TypeLayout CreateLayout(Type type, MemberMetadata[] fields, OpcEncodingMask encodingMask)
    {
        ReflectedDataType.ConstrainEncodingMask(type, encodingMask, fields, out var sizeField, out var explicitFields, out var encodingSize);

        return new TypeLayout(new SerializationCallbacks(type), fields, sizeField, explicitFields, encodingSize);
    }

    /// <summary>
    /// Non-array types have no rank. ArrayDataType overrides this.
    /// </summary>
    public virtual Int32 GetArrayRank() => throw new ArgumentException(ResourceStringCache.Lookup(414779297));

    public virtual ReflectedDataType GetElementDataType() => null;
    IOpcDataTypeInfo IOpcDataTypeInfo.GetElementType() => GetElementDataType();

    IOpcDataFieldInfo IOpcDataTypeInfo.GetField(String fieldName) => FindField(fieldName);
    IOpcDataFieldInfo[] IOpcDataTypeInfo.GetFields() => GetFields();
    /// <summary>
    /// Matching is ordinal and case-sensitive, and the first match wins. It returns null when no
    /// field matches.
    /// </summary>
    public DataFieldInfoAdapter FindField(String fieldName) => this.GetFields().FirstOrDefault(x => String.Equals(x.Name, fieldName, StringComparison.Ordinal));
    /// <summary>
    /// Returns a fresh copy on each call, so callers cannot alter the cached Members array.
    /// </summary>
    public DataFieldInfoAdapter[] GetFields()
    {
        if (this.HasNoFields())
            return Array.Empty<DataFieldInfoAdapter>();

        if (this.Members == null)
        {
            if (this.IsEnum)
            {
                if (ReflectedDataType.Int32DataType == null)
                    ReflectedDataType.Int32DataType = OpcDataTypeSystem.Default.GetType(typeof(Int32));

                // Enum members are the enum's literal fields, and each one is typed as Int32. The
                // enum itself is both the owning type and the declaring type.
                this.Members = this.Layout.GetMembers()
                    .Select(member => new { Member = member, DataType = ReflectedDataType.Int32DataType })
                    .Select(field => new DataFieldInfoAdapter(field.Member, this, this, field.DataType))
                    .ToArray();
            }
            else
            {
                // Each adapter records the data type chain of the type that declares the member,
                // which may be a base class. It also records the member's own data type, resolved
                // through ResolveDataType.
                this.Members = this.Layout.GetMembers()
                    .Select(member => new { Member = member, DeclaringType = ReflectedDataType.GetDataTypeChain(member.GetDeclaringType()) })
                    .Select(value => new { Value = value, DataType = ReflectedDataType.ResolveDataType(value.Member.GetDataType()) })
                    .Select(field => new DataFieldInfoAdapter(field.Value.Member, this, field.Value.DeclaringType, field.DataType))
                    .ToArray();
            }
        }

        return this.Members.ToArray();
    }

    /// <summary>
    /// A new wrapper is created on every call; array data types are not cached.
    /// </summary>
    public ReflectedDataType ToArrayDataType() => new ArrayDataType(this);
    IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType() => ToArrayDataType();
    public ReflectedDataType ToRankedArray(Int32 rank) => new ArrayDataType(this, rank);
    IOpcDataTypeInfo IOpcDataTypeInfo.MakeArrayType(Int32 rank) => ToRankedArray(rank);

    /// <summary>
    /// Informs the implementation that serialization has completed, 
    /// so it can perform any post-serialization actions.
    /// </summary>
    /// <param name="obj">The <see cref="Object"/> being serialized.</param>
    public void OnSerialized(Object obj)
    {
        // Layout is null for types without a node id; the callback is skipped for them.
        this.Layout?.GetCallbacks().InvokeOnSerialized(obj);
    }

    /// <summary>
    /// Informs the implementation that the serialization process is beginning, 
    /// so it can initialize optional fields to initial values.
    /// </summary>
    /// <param name="obj">The <see cref="Object"/> being serialized.</param>
    public void OnSerializing(Object obj)
    {
        this.Layout?.GetCallbacks().InvokeOnSerializing(obj);
    }

    /// <summary>
    /// Informs the implementation that deserialization is complete, 
    /// so it can perform post-deserialization fixups if optional fields are set.
    /// </summary>
    /// <param name="obj">The <see cref="Object"/> being deserialized.</param>
    public void OnDeserialized(Object obj)
    {
        this.Layout?.GetCallbacks().InvokeOnDeserialized(obj);
    }

    /// <summary>
    /// Informs the implementation that the deserialization process is beginning, 
    /// so it can initialize optional fields to initial values.
    /// </summary>
    /// <param name="obj">The <see cref="Object"/> being deserialized.</param>
    public void OnDeserializing(Object obj)
    {
        this.Layout?.GetCallbacks().InvokeOnDeserializing(obj);
    }

    /// <summary>
    /// Gets the name of the data type.
    /// </summary>
    /// <returns>
    /// The name of the data type.
    /// </returns>
    public override String ToString() => OpcName.IsNullOrEmpty(this.Name) ? this.RuntimeType.ToString() : this.Name.Value;

    /// <summary>
    /// Returns the instance fields and properties to encode, with base-class members first. For C :
    /// B : A the order is A, B, C. OrderBy is stable, so members of one class keep the order
    /// reflection gives them.
    /// </summary>
    private static MemberInfo[] GetMembers(Type type)
    {
        var typeHierarchy = new List<Type>
        {
            type
        };

        // Collect base types for OPC UA data type member descriptions.
        var baseType = typeof(Object);

        if (type.IsValueType)
            baseType = typeof(ValueType);

        // Walks up until Object, or ValueType for structs, is reached, inserting each base at the
        // front.
        for (var i = type.BaseType; i != null && i != baseType; i = i.BaseType)
            typeHierarchy.Insert(0, i);

        // Gather OPC UA data type member origins.
        var memberOrigins = AttributeExtensions.GetAttribute<OpcDataTypeMembersAttribute>(type)?.Origins ?? OpcMemberOrigins.Default;

        // Without a Public or NonPublic flag, Type.GetMembers returns nothing. Origins of only
        // Field, only Property, both of them, or any origins with Explicit therefore add both
        // visibility flags.
        var bindingFlags = BindingFlags.Instance;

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

        if ((memberOrigins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit ||
           memberOrigins == OpcMemberOrigins.Field ||
           memberOrigins == OpcMemberOrigins.Property ||
           memberOrigins == (OpcMemberOrigins.Field | OpcMemberOrigins.Property))
            bindingFlags |= BindingFlags.Public | BindingFlags.NonPublic;

        // Drops members marked with OpcDataTypeIgnoreMember, as well as any that fail
        // IsMemberIncluded, before ordering by declaring class.
        return type.GetMembers(bindingFlags)
            .Where(x => x is FieldInfo || x is PropertyInfo)
            .Select(x => new { Member = x, Ignore = x.GetCustomAttribute<OpcDataTypeIgnoreMemberAttribute>() })
            .Where(x => x.Ignore == null && ReflectedDataType.IsMemberIncluded(x.Member, memberOrigins))
            .Select(x => new { x.Member, DeclaringType = x.Member.DeclaringType })
            .Where(x => x.DeclaringType != null)
            .Select(x => new { x.Member, TypeIndex = typeHierarchy.IndexOf(x.DeclaringType) })
            .OrderBy(x => x.TypeIndex)
            .Select(x => x.Member)
            .ToArray();
    }

    /// <summary>
    /// A member passes two tests. The kind test covers field or property, and the Explicit
    /// attribute when required. The visibility test checks its access level against the origins
    /// flags.
    /// </summary>
    private static Boolean IsMemberIncluded(MemberInfo member, OpcMemberOrigins origins)
    {
        var isExplicitMember = AttributeExtensions.IsAttributeDefined<OpcDataTypeMemberAttribute>(member);

        var memberDefinition = member as FieldInfo;
        var memberDefinitionPublic = false;
        var memberDefinitionInternal = false;
        var memberDefinitionProtected = false;
        var memberDefinitionPrivate = false;

        var memberProperty = member as PropertyInfo;
        var memberPropertyPublic = false;
        var memberPropertyInternal = false;
        var memberPropertyProtected = false;
        var memberPropertyPrivate = false;

        // Fields that are readonly or const are rejected here by nulling the reference, which
        // later makes validMember false.
        if (memberDefinition != null)
        {
            // Init-only fields and constants are not considered.
            if (memberDefinition.IsInitOnly || memberDefinition.IsLiteral)
            {
                memberDefinition = null;
            }
            else
            {
                memberDefinitionPublic = memberDefinition.IsPublic;
                memberDefinitionInternal = memberDefinition.IsAssembly;
                memberDefinitionProtected = memberDefinition.IsFamily;
                memberDefinitionPrivate = memberDefinition.IsPrivate;
            }
        }
        else if (memberProperty != null)
        {
            var memberPropertyGetMethod = memberProperty.GetMethod;
            var memberPropertySetMethod = memberProperty.SetMethod;

            // A property needs both a getter and a setter, and neither may be abstract.
            if (memberPropertyGetMethod == null || memberPropertyGetMethod.IsAbstract ||
                memberPropertySetMethod == null || memberPropertySetMethod.IsAbstract)
            {
                memberProperty = null;
            }
            else
            {
                // Its the same most of the time, e.g. `public int value { get; set; }`.
                // There are just very special cases where the Setter and Getter have different access modifiers.
                memberPropertyPublic = memberPropertyGetMethod.IsPublic && memberPropertySetMethod.IsPublic;
                memberPropertyInternal = memberPropertyGetMethod.IsAssembly && memberPropertySetMethod.IsAssembly;
                memberPropertyProtected = memberPropertyGetMethod.IsFamily && memberPropertySetMethod.IsFamily;
                memberPropertyPrivate = memberPropertyGetMethod.IsPrivate && memberPropertySetMethod.IsPrivate;
            }
        }

        var validMember = false;

        if (memberDefinition != null || memberProperty != null)
        {
            // Consider the OpcMemberOrigins which member origins should be considered.
            var considerFields = (origins & OpcMemberOrigins.Field) == OpcMemberOrigins.Field;
            var considerProperties = (origins & OpcMemberOrigins.Property) == OpcMemberOrigins.Property;
            var considerExplicit = (origins & OpcMemberOrigins.Explicit) == OpcMemberOrigins.Explicit;


            // validMember is still false here, so this first check always runs.
            if (validMember == false)
                validMember = considerFields && memberDefinition != null;

            if (validMember == false)
                validMember = considerProperties && memberProperty != null;

            // When both are undefined, consider all members.
            if (validMember == false && considerFields == false && considerProperties == false)
                validMember = memberDefinition != null || memberProperty != null;

            // With Explicit set, only members carrying OpcDataTypeMember are kept.
            validMember = validMember && (considerExplicit == false || isExplicitMember);
        }

        // None specified is equal to all specified.
        var validOrigin = origins < OpcMemberOrigins.Public ||
            (origins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public && memberDefinitionPublic ||
            (origins & OpcMemberOrigins.Public) == OpcMemberOrigins.Public && memberPropertyPublic ||
            (origins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal && memberDefinitionInternal ||
            (origins & OpcMemberOrigins.Internal) == OpcMemberOrigins.Internal && memberPropertyInternal ||
            (origins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected && memberDefinitionProtected ||
            (origins & OpcMemberOrigins.Protected) == OpcMemberOrigins.Protected && memberPropertyProtected ||
            (origins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private && memberDefinitionPrivate ||
            (origins & OpcMemberOrigins.Private) == OpcMemberOrigins.Private && memberPropertyPrivate;

        return validMember && validOrigin;
    }

    /// <summary>
    /// For an enum type these public fields are its literal values. The instance value__ field is
    /// left out because its type is the underlying integer, not the enum. No position index is
    /// given.
    /// </summary>
    private static IEnumerable<MemberMetadata> GetEnumerationMembers(Type type)
    {
        return type.GetFields()
            .Where(x => x.FieldType.IsEnum)
            .Select(x => new MemberMetadata(x));
    }

    /// <summary>
    /// Enums yield their literals. A type that does not implement IEncodeable, or whose OpcDataType
    /// attribute sets UseDataTypeDescription, yields its reflected members. Any other IEncodeable
    /// type yields no members.
    /// </summary>
    private static IEnumerable<MemberMetadata> GetStructureMembers(Type type)
    {
        if (type.IsEnum)
            return ReflectedDataType.GetEnumerationMembers(type);

        var isEncodeable = UaTypeConverter.ImplementsInterface(type, typeof(IEncodeable));
        var attribute = type.GetCustomAttribute<OpcDataTypeAttribute>();

        if (isEncodeable == false || attribute?.UseDataTypeDescription == true)
            return ReflectedDataType.GetDataTypeMembers(type);

        return Array.Empty<MemberMetadata>();
    }

    private static IEnumerable<MemberMetadata> GetDataTypeMembers(Type type)
    {
        // Lazy: GetMembers runs only when the first MoveNext is called. The state -2 marks a fresh
        // enumerable.
        return new FieldIterator(-2) { Type = type };
    }

    /// <summary>
    /// In explicit layouts, a Bit member may not itself name a switch. Marking it flagged is what
    /// lets ConstrainSizeMask collect it.
    /// </summary>
    private static void ConstrainToMemberTypeBit(Type declaringType, MemberMetadata member)
    {
        if (member.GetDataType() == typeof(Bit))
        {
            if (member.GetSwitch2() != null)
            {
                throw new ArgumentException(String.Concat(new String[]
                {
                    ResourceStringCache.Lookup(414783690),
                    UaTypeConverter.GetTypeDisplayName(declaringType),
                    ResourceStringCache.Lookup(415100661),
                    member.GetName(),
                    ResourceStringCache.Lookup(414783737)
                }));
            }

            member.SetFlagged(true);
        }
    }

    /// <summary>
    /// A mask without SizeInBits, or with -1, skips the check. A mask of 8 bits with a switch on
    /// bit 9 gives an encodingSize of 10 and throws.
    /// </summary>
    private static void ConstrainToEncodingMask(Type declaringType, OpcEncodingMask encodingMask, Int32 encodingSize)
    {
        var objectSize = encodingMask?.SizeInBits ?? -1;

        if (objectSize != -1 && objectSize < encodingSize)
        {
            throw new ArgumentException(ResourceStringCache.Lookup(414783593) + UaTypeConverter.GetTypeDisplayName(declaringType) +
                ResourceStringCache.Lookup(414784496) + String.Format(ResourceStringCache.Lookup(414784421), objectSize) +
                String.Format(ResourceStringCache.Lookup(414784327), encodingSize) + ResourceStringCache.Lookup(414784276));
        }
    }

    /// <summary>
    /// Only the member matching the default name is checked. It must be first, have an integer type
    /// of 8 to 64 bits and carry no switch. Marking it secondary makes ConstrainSizeMask take it as
    /// the size field.
    /// </summary>
    private static void ConstrainToPrimitiveMember(Type declaringType, MemberMetadata member, Boolean isFirstMember)
    {
        if (member.MatchesDefaultName() == false)
            return;

        if (isFirstMember == false)
        {
            throw new ArgumentException(ResourceStringCache.Lookup(414783690) + UaTypeConverter.GetTypeDisplayName(declaringType) +
                ResourceStringCache.Lookup(415100661) + member.GetName() + ResourceStringCache.Lookup(414784218));
        }

        switch (Type.GetTypeCode(member.GetDataType()))
        {
            case TypeCode.SByte:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
                break;

            default:
                throw new ArgumentException(ResourceStringCache.Lookup(414784054));
        }

        if (member.GetSwitch2() != null)
        {
            throw new ArgumentException(ResourceStringCache.Lookup(414783690) + UaTypeConverter.GetTypeDisplayName(declaringType) +
                ResourceStringCache.Lookup(415100661) + member.GetName() + ResourceStringCache.Lookup(414784140));
        }

        member.SetSecondary(true);
    }

    /// <summary>
    /// There must be at least as many leading Bit members as bits referenced. Three Bit members
    /// with an encodingSize of 5 throws.
    /// </summary>
    private static void ConstrainSizeToBitNumber(Type declaringType, Int32 bitNumberLength, Int32 bitSetSize)
    {
        if (bitNumberLength < bitSetSize)
        {
            var message = ResourceStringCache.Lookup(414778105) + UaTypeConverter.GetTypeDisplayName(declaringType) +
                ResourceStringCache.Lookup(414784910) + String.Format(ResourceStringCache.Lookup(414784868), bitSetSize) +
                ResourceStringCache.Lookup(414784820);

            throw new ArgumentException(message);
        }
    }

    /// <summary>
    /// Keeps a running maximum of the bits needed. A switch on bit 4 raises a length of 2 to 5. If
    /// the bit is already within the length, including Bit -1, the switch is looked up by name
    /// among the Bit members collected so far, and the length grows to that index plus one.
    /// </summary>
    private static Int32 GetMemberSizeOffset(MemberMetadata member, List<MemberMetadata> bitMembers, Int32 bitNumberLength)
    {
        var memberSwitch = member.GetSwitch2();

        if (memberSwitch != null)
        {
            if (bitNumberLength < memberSwitch.Bit + 1)
            {
                bitNumberLength = memberSwitch.Bit + 1;
            }
            else
            {
                var bitNumberLast = bitMembers
                    .Select((x, index) => new { Member = x, Index = (Int32?)index })
                    .Where(x => x.Member.NameEquals(memberSwitch.Name))
                    .Select(x => x.Index)
                    .FirstOrDefault();

                if (bitNumberLast.HasValue && bitNumberLength < bitNumberLast + 1)
                    bitNumberLength = bitNumberLast.Value + 1;
            }
        }

        return bitNumberLength;
    }

    /// <summary>
    /// Sequential layouts need a size field. Its marshalled byte size must not be smaller than the
    /// mask's Size: a UInt16 field, 2 bytes, against a Size of 4 throws.
    /// </summary>
    private static void ConstrainSize(Type declaringType, OpcEncodingMask encodingMask, MemberMetadata firstMember, Int32 size)
    {
        if (firstMember == null)
            throw new ArgumentException(ResourceStringCache.Lookup(414778105) + UaTypeConverter.GetTypeDisplayName(declaringType) + ResourceStringCache.Lookup(414784729));

        var objectSize = encodingMask?.Size ?? -1;
        var memberSize = Marshal.SizeOf(firstMember.GetDataType());

        if (memberSize < objectSize)
            throw new ArgumentException(ResourceStringCache.Lookup(414784698) + UaTypeConverter.GetTypeDisplayName(declaringType) + ResourceStringCache.Lookup(414777634));

        if ((memberSize * 8) < objectSize)
        {
            throw new ArgumentException(ResourceStringCache.Lookup(414784564) + String.Format(ResourceStringCache.Lookup(414784421), memberSize * 8) +
                String.Format(ResourceStringCache.Lookup(414785462), size) + ResourceStringCache.Lookup(414785358));
        }
    }

    /// <summary>
    /// The size bound from SizeInBits applies to every mask kind. Then sequential masks check the
    /// size field, and explicit masks check the count of leading Bit members.
    /// </summary>
    private static void ConstrainEncodingMask(Type type, OpcEncodingMask encodingMask, MemberMetadata[] members, out MemberMetadata memberFirst, out MemberMetadata[] memberBits, out Int32 encodingSize)
    {
        ReflectedDataType.ConstrainSizeMask(type, encodingMask, members, out memberFirst, out memberBits, out encodingSize);

        ReflectedDataType.ConstrainToEncodingMask(type, encodingMask, encodingSize);

        if (encodingMask != null && encodingMask.Kind == OpcEncodingMaskKind.Sequential)
        {
            ReflectedDataType.ConstrainSize(type, encodingMask, memberFirst, encodingSize);
            return;
        }

        if (encodingMask?.Kind == OpcEncodingMaskKind.Explicit)
            ReflectedDataType.ConstrainSizeToBitNumber(type, memberBits.Length, encodingSize);
    }

    /// <summary>
    /// A single pass sums encodingSize over every member. Sequential masks check each member for
    /// the size field. Explicit masks collect only the leading run of Bit members: for [Bit a, Bit
    /// b, int c, Bit d] the run is [a, b], and d is never flagged.
    /// </summary>
    private static void ConstrainSizeMask(Type type, OpcEncodingMask encodingMask, MemberMetadata[] members, out MemberMetadata memberFirst, out MemberMetadata[] memberBits, out Int32 encodingSize)
    {
        memberFirst = null;
        memberBits = null;
        encodingSize = 0;

        var considerSequentialOrder = encodingMask?.Kind == OpcEncodingMaskKind.Sequential;
        var considerExplicitOrder = encodingMask?.Kind == OpcEncodingMaskKind.Explicit;

        var selectMembers = considerExplicitOrder;
        var memberBitList = new List<MemberMetadata>();

        for (var index = 0; index < members.Length; index++)
        {
            var member = members[index];

            if (considerSequentialOrder)
            {
                ReflectedDataType.ConstrainToPrimitiveMember(type, member, index == 0);
                if (member.IsSecondary())
                    memberFirst = member;
            }

            if (considerExplicitOrder && selectMembers)
            {
                ReflectedDataType.ConstrainToMemberTypeBit(type, member);
                if (member.IsFlagged())
                    memberBitList.Add(member);
                else
                    selectMembers = false;
            }
            encodingSize = ReflectedDataType.GetMemberSizeOffset(member, memberBitList, encodingSize);
        }
        memberBits = memberBitList.ToArray();
    }

    /// <summary>
    /// Registers T under the id, name and encodings derived from its attributes, or returns the
    /// cached entry.
    /// </summary>
    public static ReflectedDataType GetDataTypeOf<T>() => ReflectedDataType.CreateDataType(typeof(T));

    public static ReflectedDataType RegisterOf<T>(OpcNodeId typeId, OpcName name, OpcEncoding[] encodings) => RegisterType(typeof(T), typeId, name, encodings);

    /// <summary>
    /// The name is put in the namespace of the derived type id, or in the default namespace when
    /// the type has no id.
    /// </summary>
    public static ReflectedDataType CreateDataType(Type type)
    {
        var typeId = UaTypeConverter.GetDataTypeId(type);
        var name = (typeId?.Namespace ?? OpcNamespace.Default).GetName(UaTypeConverter.GetTypeDisplayName(type));

        var encodings = UaTypeConverter.GetEncodings(type);

        return ReflectedDataType.RegisterType(type, typeId, name, encodings);
    }

    /// <summary>
    /// Returns the cached entry for the element type, or builds and caches one. The first
    /// registration fixes id, name and encodings; later calls with other values get the existing
    /// entry back unchanged.
    /// </summary>
    public static ReflectedDataType RegisterType(Type type, OpcNodeId typeId, OpcName name, OpcEncoding[] encodings)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        // A non-enum type that has a node id but no declared encodings gets every encoding for
        // that id. These are placed in a namespace made from the CLR namespace.
        if (type.IsEnum == false && encodings.Length == 0 && OpcNodeId.IsNullOrEmpty(typeId) == false)
        {
            var @namespace = OpcNamespace.Create(type.Namespace);
            encodings = OpcEncoding.All(typeId, @namespace);
        }

        // We don't want to cache array data types.
        type = UaTypeConverter.UnwrapElementType(type, out var isArray);

        ReflectedDataType result;

        lock (ReflectedDataType.Lock)
        {
            if (ReflectedDataType.Cache.TryGetValue(type, out result) == false)
            {
                var baseType = type.BaseType;

                // Types without a base, and enums, get no base data type. Types deriving directly
                // from ValueType or Object get ExtensionObject. Other types register their base
                // first through CreateDataType; that re-enters this method and its lock on the
                // same thread, which Monitor locks allow.
                if (baseType == null || baseType == typeof(Enum))
                {
                    result = new ReflectedDataType(type, null, typeId, name, encodings);
                }
                else if (baseType == typeof(ValueType) || baseType == typeof(Object))
                {
                    if (ReflectedDataType.ExtensionObject == null)
                        ReflectedDataType.ExtensionObject = OpcDataTypeSystem.Default.GetType(typeof(ExtensionObject));

                    result = new ReflectedDataType(type, ReflectedDataType.ExtensionObject, typeId, name, encodings);
                }
                else
                {
                    result = new ReflectedDataType(type, ReflectedDataType.CreateDataType(baseType), typeId, name, encodings);
                }

                // The entry is added only after construction has succeeded, so a failed validation
                // leaves the cache unchanged.
                ReflectedDataType.Cache.Add(type, result);
            }

            return isArray ? result.ToArrayDataType() : result;
        }
    }

    public static OpcNodeId GetNodeIdOf<T>() => ReflectedDataType.GetCachedNodeId(typeof(T));

    /// <summary>
    /// Only reads the cache and never builds an entry. It returns null for unregistered types;
    /// array types map to their element's id.
    /// </summary>
    public static OpcNodeId GetCachedNodeId(Type type)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        // We don't want to cache array data types.
        type = UaTypeConverter.UnwrapElementType(type, out var _);

        lock (ReflectedDataType.Lock)
        {
            return ReflectedDataType.Cache.TryGetValue(type, out var result)
                ? result.TypeId
                : null;
        }
    }

    public static ReflectedDataType GetDataTypeChain<T>()
    {
        return GetDataTypeChain(typeof(T));
    }

    /// <summary>
    /// A cache hit returns the registered entry. A miss builds a new chain from the type's own
    /// attributes, walking bases up to Object. That chain is not stored, so each miss builds new
    /// instances.
    /// </summary>
    public static ReflectedDataType GetDataTypeChain(Type type)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        // We don't want to cache array data types.
        type = UaTypeConverter.UnwrapElementType(type, out var isArray);

        lock (ReflectedDataType.Lock)
        {
            if (ReflectedDataType.Cache.TryGetValue(type, out var result) == false)
            {
                var baseType = type.BaseType;

                if (baseType == null)
                {
                    result = new ReflectedDataType(type, null);
                }
                else
                {
                    result = new ReflectedDataType(type, GetDataTypeChain(baseType));
                }
            }

            return isArray ? result.ToArrayDataType() : result;
        }
    }

    /// <summary>
    /// Scans the cache linearly and returns the first entry whose id compares equal, or null.
    /// </summary>
    public static ReflectedDataType FindByNodeId(OpcNodeId typeId)
    {
        ArgumentGuard.NotNull(typeId, ResourceStringCache.Lookup(414793790), false);

        lock (ReflectedDataType.Lock)
            foreach (var type in ReflectedDataType.Cache.Values)
                if (type.TypeId == typeId)
                    return type;

        return null;
    }

    public static void UnregisterOf<T>()
    {
        ReflectedDataType.Unregister(typeof(T));
    }

    /// <summary>
    /// Removes only the element type's own entry, so unregistering T[] removes T. Base-type entries
    /// remain, and an unknown type is ignored.
    /// </summary>
    public static void Unregister(Type type)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        type = UaTypeConverter.UnwrapElementType(type);

        lock (ReflectedDataType.Lock)
        {
            ReflectedDataType.Cache.Remove(type);
        }
    }

    /// <summary>
    /// Enumerates the data type members of <see cref="Type"/> (see GetMembers), each with its
    /// position. The state -2 marks an enumerable that was not enumerated yet; the first
    /// GetEnumerator on the creating thread uses this instance, any other a new one.
    /// </summary>
    private sealed class FieldIterator : IEnumerable<MemberMetadata>, IEnumerator<MemberMetadata>
    {
        #region Private Fields

        /// <summary>
        /// The states are -2 for a fresh enumerable, 0 for ready to load, 1 for iterating and -1
        /// for finished.
        /// </summary>
        private Int32 state;
        private readonly Int32 initialThreadId;
        private MemberMetadata current;
        private MemberInfo[] members;
        private Int32 index;

        #endregion

        #region Constructors

        public FieldIterator(Int32 state)
        {
            this.state = state;
            this.initialThreadId = Environment.CurrentManagedThreadId;
        }

        #endregion

        #region Public Properties

        public Type Type { get; set; }

        public MemberMetadata Current => this.current;

        Object System.Collections.IEnumerator.Current => this.current;

        #endregion

        #region Public Methods

        /// <summary>
        /// A second enumeration gets a new iterator, so it calls GetMembers again.
        /// </summary>
        public IEnumerator<MemberMetadata> GetEnumerator()
        {
            if (this.state == -2 && this.initialThreadId == Environment.CurrentManagedThreadId)
            {
                this.state = 0;
                return this;
            }

            return new FieldIterator(0) { Type = this.Type };
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => this.GetEnumerator();

        /// <summary>
        /// State 0 loads the ordered members once. Each step wraps the member with its position in
        /// that ordered list.
        /// </summary>
        public Boolean MoveNext()
        {
            switch (this.state)
            {
                case 0:
                    this.members = ReflectedDataType.GetMembers(this.Type);
                    this.index = 0;
                    this.state = 1;
                    break;
                case 1:
                    this.index++;
                    break;
                default:
                    return false;
            }

            if (this.index < this.members.Length)
            {
                this.current = new MemberMetadata(this.members[this.index], this.index);
                return true;
            }

            // Once exhausted, or after Dispose, MoveNext keeps returning false.
            this.state = -1;
            return false;
        }

        /// <summary>
        /// Rewinding is not supported; enumerate the owning enumerable again for a fresh pass.
        /// </summary>
        public void Reset() => throw new NotSupportedException();

        public void Dispose() => this.state = -1;

        #endregion
    }

    /// <summary>
    /// Provides information about an OPC UA array data type.
    /// </summary>
    private sealed class ArrayDataType : ReflectedDataType
    {
        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ReflectedDataType dataType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Int32 rankIndex = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// The base constructor gets the vector CLR type, no base data type, the element's type id
        /// and a rank-0 array name. It also reuses the element's encodings and mask.
        /// </summary>
        public ArrayDataType(ReflectedDataType dataType) : base(dataType?.UnderlyingType?.MakeArrayType(), null, dataType?.TypeId, OpcDataTypeInfo.ArrayTypeInfo.CreateArrayName(dataType, 0), dataType?.Encodings, dataType?.EncodingMask)
        {
            ArgumentGuard.NotNull(dataType, ResourceStringCache.Lookup(414779391), false);

            this.dataType = dataType;
            this.rankIndex = 0;
        }

        /// <summary>
        /// Ranks must lie between 1 and 32, the CLR's maximum array rank.
        /// </summary>
        public ArrayDataType(ReflectedDataType dataType, Int32 rankIndex) : base(dataType?.UnderlyingType?.MakeArrayType(rankIndex), null, dataType?.TypeId, OpcDataTypeInfo.ArrayTypeInfo.CreateArrayName(dataType, rankIndex), dataType?.Encodings, dataType?.EncodingMask)
        {
            ArgumentGuard.InRange(rankIndex, ResourceStringCache.Lookup(414779373), 1, 32);

            this.dataType = dataType;
            this.rankIndex = rankIndex;
        }

        #endregion

        #region Public Properties

        public override Boolean IsArray => true;

        public override Boolean IsEnum => false;

        public override Boolean IsOpaque => false;

        public override Boolean IsPrimitive => false;

        public override Boolean IsStruct => false;

        /// <summary>
        /// Whether an array counts as a system type follows its element type.
        /// </summary>
        public override Boolean IsSystemType => this.dataType.IsSystemType;

        #endregion

        #region Public Methods

        /// <summary>
        /// A rank of 0 comes from the vector constructor and is reported as rank 1.
        /// </summary>
        public override Int32 GetArrayRank()
        {
            return this.rankIndex != 0 ? this.rankIndex : 1;
        }

        public override ReflectedDataType GetElementDataType()
        {
            return this.dataType;
        }

        #endregion
    }

    /// <summary>
    /// Immutable result of CreateLayout. SizeField is the sequential size member, ExplicitFields
    /// the leading Bit run and TotalBits the computed encodingSize. GetMembers returns the stored
    /// array itself.
    /// </summary>
    internal sealed class TypeLayout
    {
        private readonly MemberMetadata[] Members;
        private readonly MemberMetadata SizeField;
        private readonly MemberMetadata[] ExplicitFields;

        private readonly Int32 TotalBits;
        private readonly SerializationCallbacks Callbacks;

        public TypeLayout(SerializationCallbacks callbacks, MemberMetadata[] members, MemberMetadata sizeField, MemberMetadata[] explicitFields, Int32 totalBits)
        {
            this.Callbacks = callbacks;
            this.Members = members;
            this.SizeField = sizeField;
            this.ExplicitFields = explicitFields;
            this.TotalBits = totalBits;
        }

        public MemberMetadata[] GetMembers()
        {
            return this.Members;
        }

        public MemberMetadata GetSizeField()
        {
            return this.SizeField;
        }

        public MemberMetadata[] GetExplicitFields()
        {
            return this.ExplicitFields;
        }

        public Int32 GetTotalBits()
        {
            return this.TotalBits;
        }

        public SerializationCallbacks GetCallbacks()
        {
            return this.Callbacks;
        }
    }

    /// <summary>
    /// Finds the type's serialization hook methods once, so the data type can call them around
    /// encoding and decoding.
    /// </summary>
    internal sealed class SerializationCallbacks
    {
        private readonly MethodInfo OnDeserializedMethodInfo;
        private readonly MethodInfo OnDeserializingDelegate;
        private readonly MethodInfo OnSerializedDelegate;
        private readonly MethodInfo OnSerializingDelegate;

        public SerializationCallbacks(Type runtimeType)
        {
            // Only parameterless instance methods qualify, so hooks declared with a
            // StreamingContext parameter are skipped. A method with several hook attributes takes
            // the first slot in this order. If two methods share an attribute, the later one found
            // wins.
            var methods = runtimeType.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            foreach (var method in methods)
            {
                if (method.GetParameters().Length == 0)
                {
                    if (AttributeExtensions.IsAttributeDefined<OnSerializingAttribute>(method))
                        this.OnSerializingDelegate = method;
                    else if (AttributeExtensions.IsAttributeDefined<OnSerializedAttribute>(method))
                        this.OnSerializedDelegate = method;
                    else if (AttributeExtensions.IsAttributeDefined<OnDeserializingAttribute>(method))
                        this.OnDeserializingDelegate = method;
                    else if (AttributeExtensions.IsAttributeDefined<OnDeserializedAttribute>(method))
                        this.OnDeserializedMethodInfo = method;
                }
            }
        }

        public void InvokeOnSerialized(Object obj)
        {
            // Each Invoke passes no arguments and does nothing when no hook was found. An
            // exception thrown by the hook reaches the caller wrapped in
            // TargetInvocationException.
            OnSerializedDelegate?.Invoke(obj, Array.Empty<Object>());
        }

        public void InvokeOnSerializing(Object obj)
        {
            OnSerializingDelegate?.Invoke(obj, Array.Empty<Object>());
        }

        public void InvokeOnDeserialized(Object obj)
        {
            OnDeserializedMethodInfo?.Invoke(obj, Array.Empty<Object>());
        }

        public void InvokeOnDeserializing(Object obj)
        {
            OnDeserializingDelegate?.Invoke(obj, Array.Empty<Object>());
        }
    }
}

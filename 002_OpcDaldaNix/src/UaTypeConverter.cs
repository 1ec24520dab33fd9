/*
 * Maps CLR types between the OPC UA SDK's types and this library's Opc types in both directions,
 * plus the reflection helpers that mapping needs. ToOpcFxType and ToUaType strip a by-ref, then
 * let IsBuiltInType or IsCustomStructure peel one array level and a Nullable wrapper through
 * UnwrapElementTypeDetailed. Accepted types return unchanged; other element types are mapped, then
 * rewrapped as Nullable and as an array of the original rank. The other members read data type,
 * encoding and event type attributes, query generic interfaces and build display names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Opc.Ua;
using Opc.DaldaNix;

internal static class UaTypeConverter
{
    public static Type ToOpcFxType(this Type type)
    {
        return UaTypeConverter.ToOpcFxType(type, out _);
    }

    /// <summary>
    /// isBuiltIn stays true for null input and for types IsBuiltInType accepts. It turns false for
    /// every type that reaches the mapping, enums included, even when the element type comes back
    /// unchanged.
    /// </summary>
    public static Type ToOpcFxType(this Type type, out bool isBuiltIn)
    {
        isBuiltIn = true;

        if (type == null)
        {
            return null;
        }

        if (type.IsByRef)
        {
            type = type.GetElementType();
        }

        if (UaTypeConverter.IsBuiltInType(type, out var partType, out var isArray, out var isOptional))
        {
            return type;
        }

        isBuiltIn = false;

        if (partType.IsEnum)
        {
            return type;
        }

        // array rank is required later.
        int rank = 0;

        if (isArray)
        {
            // Read from the original type before it is replaced, since only that type still
            // carries the array shape.
            rank = type.GetArrayRank();
        }

        // check specific built-in types.
        if (partType == typeof(ExtensionObject))
        {
            type = typeof(ExtensionObject);
        }
        else if (partType.ImplementsInterface(typeof(IEncodeable)))
        {
            // check for types with native support.
            if (partType == typeof(Opc.Ua.Range))
            {
                type = typeof(OpcValueRange);
            }
            else if (partType == typeof(EUInformation))
            {
                type = typeof(OpcEngineeringUnitInfo);
            }
            else
            {
                type = OpcData.ToUnwrappedType(partType);
            }
        }
        else if (partType == typeof(DataValue))
        {
            type = typeof(OpcValue);
        }
        else if (partType == typeof(QualifiedName))
        {
            type = typeof(OpcName);
        }
        else if (partType == typeof(ExpandedNodeId))
        {
            type = typeof(OpcNodeId);
        }
        else if (partType == typeof(LocalizedText))
        {
            type = typeof(OpcText);
        }
        else if (partType == typeof(NodeId))
        {
            type = typeof(OpcNodeId);
        }
        else if (partType == typeof(StatusCode))
        {
            type = typeof(OpcStatus);
        }
        else if (partType == typeof(Uuid))
        {
            type = typeof(Guid);
        }
        else if (partType == typeof(Variant))
        {
            type = typeof(object);
        }
        else if (partType == typeof(Matrix))
        {
            type = typeof(object[,]);
        }
        else
        {
            // An unlisted element type passes through unchanged but is still rewrapped below. For
            // example, when IsBuiltInType rejects Opc.Ua.NodeId[], partType NodeId maps to
            // OpcNodeId and the result is OpcNodeId[].
            type = partType;
        }

        // wrap value type in nullable.
        if (isOptional)
        {
            // Nullable<> accepts only non-nullable value types, so an optional input needs a
            // struct as its mapped type.
            type = typeof(Nullable<>).MakeGenericType(type);
        }

        // convert back to an array.
        if (isArray)
        {
            // MakeArrayType() makes a vector such as T[], while MakeArrayType(1) would make the
            // distinct rank-one type T[*]; so rank one uses the parameterless form and rank 2
            // gives T[,].
            if (rank == 1)
            {
                type = type.MakeArrayType();
            }
            else
            {
                type = type.MakeArrayType(rank);
            }
        }

        // return processed type.
        return type;
    }

    public static Type ToUaType(this Type type)
    {
        return UaTypeConverter.ToUaType(type, out _);
    }

    /// <summary>
    /// Reverse mapping. isBuiltIn is true for null and for types IsCustomStructure accepts, which
    /// include every type with its own TypeCode, such as int, string and every enum.
    /// </summary>
    public static Type ToUaType(this Type type, out bool isBuiltIn)
    {
        isBuiltIn = true;

        if (type == null)
        {
            return null;
        }

        if (type.IsByRef)
        {
            type = type.GetElementType();
        }

        // check for wrapped types.
        if (type == typeof(Opc.DaldaNix.ByteString))
        {
            // Matched before unwrapping, so only ByteString and ByteString[] get the byte[] forms;
            // a ByteString[,] goes through the general path.
            return typeof(byte[]);
        }

        if (type == typeof(Opc.DaldaNix.ByteString[]))
        {
            return typeof(byte[][]);
        }

        if (UaTypeConverter.IsCustomStructure(type, out var partType, out var isArray, out var isOptional))
        {
            return type;
        }

        isBuiltIn = false;

        if (partType.IsEnum)
        {
            return type;
        }

        // array rank is required later.
        int rank = 0;

        if (isArray)
        {
            rank = type.GetArrayRank();
        }

        // check specific built-in types.
        if (partType.ImplementsInterface(typeof(IOpcContainer<>)))
        {
            // A library container type maps to the type argument of its IOpcContainer<>
            // implementation, and ImplementsInterface accepts any closed form of that interface.
            type = partType.GetInterfaceTypeArgument(typeof(IOpcContainer<>));
        }
        else if (partType == typeof(Guid))
        {
            type = typeof(Uuid);
        }
        else if (partType == typeof(Guid?))
        {
            type = typeof(Uuid?);
        }
        else if (partType == typeof(Array))
        {
            type = typeof(Matrix);
        }
        else if (partType == typeof(object))
        {
            type = typeof(Variant);
        }
        else
        {
            type = OpcData.ToWrapperType(partType);
        }

        // wrap value type in nullable.
        if (isOptional)
        {
            type = typeof(Nullable<>).MakeGenericType(type);
        }

        // convert back to an array.
        if (isArray)
        {
            if (rank == 1)
            {
                type = type.MakeArrayType();
            }
            else
            {
                type = type.MakeArrayType(rank);
            }
        }

        // return processed type.
        return type;
    }

    public static OpcEncodingMask GetEncodingMask2(this Type type)
    {
        var attribute = AttributeExtensions.GetAttribute<OpcDataTypeEncodingMaskAttribute>(type);

        if (attribute != null)
        {
            return attribute.GetEncodingMask();
        }

        return default;
    }

    public static OpcEncoding[] GetEncodings(this Type type)
    {
        // Keeps, in attribute enumeration order, each encoding whose GetEncoding() result is not
        // null; GetEncoding runs once per attribute, and the tuple only carries its result through
        // the filter.
        return AttributeExtensions.EnumerateAttributesOfType<OpcDataTypeEncodingAttribute>(type)
            .Select(a => Tuple.Create(a, a.GetEncoding()))
            .Where(t => t.Item2 != null)
            .Select(t => t.Item2)
            .ToArray();
    }

    public static OpcNodeId GetDataTypeId(this Type type)
    {
        var attribute = AttributeExtensions.GetAttribute<OpcDataTypeAttribute>(type);

        if (attribute != null)
        {
            return attribute.Id;
        }

        return null;
    }

    public static OpcNodeId GetDataTypeIdWithNamespace(this Type type, out OpcNamespace dataTypeNamespace)
    {
        var attribute = AttributeExtensions.GetAttribute<OpcDataTypeAttribute>(type);
        dataTypeNamespace = attribute?.GetNamespace();
        return attribute?.Id;
    }

    /// <summary>
    /// Returns the type of the elements in the array.
    /// </summary>
    public static Type UnwrapElementType(this Type type)
    {
        return UaTypeConverter.UnwrapElementType(type, out _);
    }

    /// <summary>
    /// Returns the type of the elements in the array.
    /// </summary>
    public static Type UnwrapElementType(this Type type, out bool isArray)
    {
        return UaTypeConverter.UnwrapElementTypeDetailed(type, out isArray, out _);
    }

    /// <summary>
    /// Returns the type of the elements in the array.
    /// </summary>
    public static Type UnwrapElementTypeDetailed(this Type type, out bool isArray, out bool isOptional)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        // convert arrays to element type.
        if (type.IsByRef)
        {
            type = type.GetElementType();
        }

        // Only one array level is stripped: int?[][] yields int?[] with isArray true and
        // isOptional false, while ref int?[] yields int with both flags true.
        isArray = type.IsArray;

        if (isArray)
        {
            type = type.GetElementType();
        }
        else if (type == typeof(Array))
        {
            // System.Array itself yields element type object but leaves isArray false, so only
            // concrete array types set that flag.
            type = typeof(object);
        }

        // convert nullable types.
        var partType = Nullable.GetUnderlyingType(type);

        isOptional = partType != null;

        if (isOptional)
        {
            type = partType;
        }

        return type;
    }

    /// <summary>
    /// Returns the node id for the event type of the type.
    /// </summary>
    public static OpcNodeId GetEventTypeId(this Type type)
    {
        var attribute = AttributeExtensions.GetAttributeOfType<OpcEventTypeAttribute>(type, true);

        if (attribute != null)
        {
            return attribute.Id;
        }

        return null;
    }

    /// <summary>
    /// Returns the first generic parameter for the specified interface.
    /// </summary>
    public static Type GetInterfaceTypeArgument(this Type actualType, Type interfaceType)
    {
        var arguments = UaTypeConverter.GetInterfaceTypeArguments(actualType, interfaceType);

        // A null actualType gives null, and an unmatched interface gives an empty array whose
        // FirstOrDefault is null, so both return null. For example, List<int> with IEnumerable<>
        // returns int.
        if (arguments == null)
        {
            return null;
        }

        return arguments.FirstOrDefault();
    }

    /// <summary>
    /// Returns the list of generic parameters for the specified interface.
    /// </summary>
    public static Type[] GetInterfaceTypeArguments(this Type actualType, Type interfaceType)
    {
        if (actualType == null)
        {
            return null;
        }

        // interfaceType should be the open definition, such as IEnumerable<>, because it is
        // compared with GetGenericTypeDefinition results. A closed interface passes these checks
        // but yields the empty array.
        ArgumentGuard.NotNull(interfaceType, ResourceStringCache.Lookup(414895621), false);

        if (!interfaceType.IsInterface)
        {
            throw new ArgumentException(ResourceStringCache.Lookup(414895648), ResourceStringCache.Lookup(414896626));
        }

        if (!interfaceType.IsGenericType)
        {
            throw new ArgumentException(ResourceStringCache.Lookup(414896617), ResourceStringCache.Lookup(414896562));
        }

        // GetInterfaces never lists the type itself, so an interface type that is a form of
        // interfaceType is matched here.
        if (actualType.IsInterface &&
            actualType.IsGenericType &&
            actualType.GetGenericTypeDefinition() == interfaceType)
        {
            return actualType.GetGenericArguments();
        }

        // With several forms, such as IEnumerable<int> and IEnumerable<string>, the first one
        // GetInterfaces returns wins, and that order is not specified.
        foreach (var otherInterfaceType in actualType.GetInterfaces())
        {
            if (otherInterfaceType.IsGenericType &&
                otherInterfaceType.GetGenericTypeDefinition() == interfaceType)
            {
                return otherInterfaceType.GetGenericArguments();
            }
        }

        return Type.EmptyTypes;
    }

    /// <summary>
    /// Returns the list of types nested in the specified type.
    /// </summary>
    public static IEnumerable<Type> GetNestedTypesSafe(this Type actualType)
    {
        var result = default(Type[]);

        try
        {
            // A null actualType skips the call and gives an empty sequence. TypeLoadException and
            // FileNotFoundException during the lookup are swallowed the same way.
            result = actualType?.GetNestedTypes();
        }
        catch (TypeLoadException)
        {
        }
        catch (FileNotFoundException)
        {
        }

        return result ?? Array.Empty<Type>();
    }

    /// <summary>
    /// Returns the types of the specified sequence that match the specified predicate, in their order.
    /// </summary>
    public static IEnumerable<Type> FilterTypes(IEnumerable<Type> types, Func<Type, bool> predicate)
    {
        // Deferred: the predicate runs only when the result is enumerated, and again on each
        // enumeration.
        return types.Where(predicate);
    }

    public static string GetTypeDisplayName(this Type type)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        var name = type.Name;

        if (type.IsGenericType)
        {
            // The backtick arity suffix is cut. Cached texts then open the argument list, separate
            // the arguments and close it, and each argument is named recursively. Dictionary`2 of
            // string and int gives Dictionary, the opener, String, the separator, Int32, the
            // closer.
            var index = name.IndexOf('`');

            if (index != -1)
            {
                name = name.Substring(0, index);
            }

            name += ResourceStringCache.Lookup(415234760);

            var arguments = type.GetGenericArguments();

            for (index = 0; index < arguments.Length; index++)
            {
                if (index > 0)
                {
                    name += ResourceStringCache.Lookup(415044198);
                }

                name += UaTypeConverter.GetTypeDisplayName(arguments[index]);
            }

            name += ResourceStringCache.Lookup(415044418);
        }

        return name;
    }

    public static bool ImplementsInterface(this Type actualType, Type interfaceType)
    {
        ArgumentGuard.NotNull(actualType, ResourceStringCache.Lookup(414792679), false);
        ArgumentGuard.NotNull(interfaceType, ResourceStringCache.Lookup(414896553), false);

        if (!interfaceType.IsInterface)
        {
            throw new ArgumentException(ResourceStringCache.Lookup(414895648), ResourceStringCache.Lookup(414896477));
        }

        // definition stays null for a non-generic interface, so only equality can match. For a
        // generic one, any implemented form sharing its definition matches.
        var definition = default(Type);
        if (interfaceType.IsGenericType)
        {
            definition = interfaceType.GetGenericTypeDefinition();
        }

        foreach (var type in actualType.GetInterfaces())
        {
            if (type == interfaceType)
            {
                return true;
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsGenericSubclassOf(this Type actualType, Type baseType)
    {
        // Only the direct base of actualType's generic definition is examined. For class Foo<T> :
        // Bar<T>, Foo<int> with Bar<> gives Foo<>, whose base Bar<T> has definition Bar<>, so the
        // result is true; a base two levels up is not found.
        if (actualType == null ||
            !baseType.IsGenericTypeDefinition)
        {
            return false;
        }

        if (!actualType.IsGenericType)
        {
            return false;
        }

        var actualGenericType = actualType.GetGenericTypeDefinition();

        if (!actualGenericType.IsGenericType)
        {
            return false;
        }

        return IsGenericTypeOf(actualGenericType.BaseType, baseType);
    }

    public static bool IsGenericTypeOf(this Type actualType, Type baseType)
    {
        // baseType must be an open generic definition such as List<>, or the result is false. Then
        // List<int>, or List<> itself, matches.
        if (actualType == null ||
            !baseType.IsGenericTypeDefinition)
        {
            return false;
        }

        if (!actualType.IsGenericType)
        {
            return false;
        }

        return actualType.GetGenericTypeDefinition() == baseType;
    }

    public static bool IsNullableType(this Type type)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }

    public static bool IsComplexType(this Type type)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        // Primitives, string, DateTime, decimal and DBNull have their own TypeCode, as do enums
        // through their underlying type. So only other structs and classes, Guid among them, count
        // as complex.
        return Type.GetTypeCode(type) == TypeCode.Object;
    }

    public static bool IsBuiltInType(this Type type)
    {
        Type partType;
        return UaTypeConverter.IsBuiltInType(type, out partType);
    }

    public static bool IsBuiltInType(this Type type, out Type partType)
    {
        bool isArray;
        bool isOptional;
        return UaTypeConverter.IsBuiltInType(type, out partType, out isArray, out isOptional);
    }

    public static bool IsBuiltInType(this Type type, out Type partType, out bool isArray)
    {
        bool isOptional;
        return UaTypeConverter.IsBuiltInType(type, out partType, out isArray, out isOptional);
    }

    public static bool IsBuiltInType(this Type type, out Type partType, out bool isArray, out bool isOptional)
    {
        partType = null;
        isArray = false;
        isOptional = false;

        if (type == null)
        {
            return true;
        }

        // unwrap the standard information.
        type = type.UnwrapElementTypeDetailed(out isArray, out isOptional);

        partType = type;

        // Enums are kept out of this shortcut because their TypeCode is that of the underlying
        // integer type.
        if (!type.IsEnum && Type.GetTypeCode(type) != TypeCode.Object)
        {
            return true;
        }

        // Types from the core library, such as Guid or object, and from the System.Xml assembly,
        // such as XmlElement, count as built in.
        if (type.Assembly == typeof(byte).Assembly || type.Assembly == typeof(System.Xml.XmlElement).Assembly)
        {
            return true;
        }

        var name = type.Name;

        // A nested type's name gets its declaring type's name and a cached separator in front, one
        // level only, before the prefix test.
        if (type.IsNested)
        {
            name = type.DeclaringType.Name + ResourceStringCache.Lookup(415100661) + name;
        }

        // Any other type counts as built in only when it is declared in this assembly and its name
        // starts with one of the two cached prefixes. Everything else goes to the mapping in
        // ToOpcFxType.
        return
            (name.StartsWith(ResourceStringCache.Lookup(414896108)) ||
                name.StartsWith(ResourceStringCache.Lookup(414896456))) &&
            type.Assembly == typeof(UaTypeConverter).Assembly;
    }

    public static bool IsCustomStructure(this Type type)
    {
        Type partType;
        return UaTypeConverter.IsCustomStructure(type, out partType);
    }

    public static bool IsCustomStructure(this Type type, out Type partType)
    {
        bool isArray;
        return UaTypeConverter.IsCustomStructure(type, out partType, out isArray);
    }

    public static bool IsCustomStructure(this Type type, out Type partType, out bool isArray)
    {
        bool isOptional;
        return UaTypeConverter.IsCustomStructure(type, out partType, out isArray, out isOptional);
    }

    public static bool IsCustomStructure(this Type type, out Type partType, out bool isArray, out bool isOptional)
    {
        partType = null;
        isArray = false;
        isOptional = false;

        if (type == null)
        {
            return true;
        }

        type = type.UnwrapElementTypeDetailed(out isArray, out isOptional);

        partType = type;

        // Primitives, string, DateTime and all enums, whose TypeCode is their underlying type's,
        // are accepted here and so pass ToUaType unchanged.
        if (Type.GetTypeCode(type) != TypeCode.Object)
        {
            return true;
        }

        // A type marked with OpcDataTypeAttribute is rejected before the SDK lookup, so ToUaType
        // maps it.
        if (AttributeExtensions.GetAttribute<OpcDataTypeAttribute>(type) != null)
        {
            return false;
        }

        if (type != typeof(object))
        {
            var typeInfo = Opc.Ua.TypeInfo.Construct(type);

            // Any type that TypeInfo.Construct resolves to something other than Unknown is
            // accepted; object skips this lookup.
            if (typeInfo != null && !ReferenceEquals(typeInfo, Opc.Ua.TypeInfo.Unknown))
            {
                return true;
            }
        }

        var name = type.Name;

        if (type.IsNested)
        {
            name = type.DeclaringType.Name + ResourceStringCache.Lookup(415100661) + name;
        }

        // The inverse of IsBuiltInType's name test: only types in this assembly whose names lack
        // both prefixes are accepted, so types from other assemblies that reach this point fail.
        return
            !name.StartsWith(ResourceStringCache.Lookup(414896108)) &&
            !name.StartsWith(ResourceStringCache.Lookup(414896456)) &&
            type.Assembly == typeof(UaTypeConverter).Assembly;
    }

    public static T CreateWithArguments<T, TArgument>(this Type type, (Type, object)[] parameters) where T : class
    {
        type = type.MakeGenericWithArgument<TArgument>();

        var constructor = default(ConstructorInfo);
        var constructors = type.GetConstructors();

        // With exactly one public constructor, it is used without checking the tuple types.
        // Otherwise a public constructor matching the Item1 types is looked up, and null is
        // returned if none is found.
        if (constructors.Length == 1)
        {
            constructor = constructors[0];
        }
        else
        {
            var argumentTypes = parameters.Select(t => t.Item1).ToArray();
            constructor = type.GetConstructor(argumentTypes);
        }

        if (constructor == null)
        {
            return null;
        }

        var arguments = parameters.Select(t => t.Item2).ToArray();
        return constructor.Invoke(arguments) as T;
    }

    public static Type MakeGenericWithArgument<T>(this Type type)
    {
        ArgumentGuard.NotNull(type, ResourceStringCache.Lookup(414792679), false);

        if (!type.IsGenericType)
        {
            throw new ArgumentException(ResourceStringCache.Lookup(414896455), ResourceStringCache.Lookup(414896402));
        }

        var partType = typeof(T);
        var replacement = UaTypeConverter.ToUaType(partType);

        // A type nested in a generic type carries the outer type's parameter in its own
        // definition, so two arguments are given: T itself for the outer parameter and its
        // ToUaType mapping for the inner one. This expects exactly two parameters.
        if (type.IsNested && type.DeclaringType.IsGenericType)
        {
            return type.MakeGenericType(partType, replacement);
        }

        return type.MakeGenericType(replacement);
    }

    public static bool TryGetElementType(this Type type, out Type elementType)
    {
        elementType = null;

        if (type.IsByRef)
        {
            type = type.GetElementType();
        }

        if (type.IsArray)
        {
            elementType = type.GetElementType();
        }
        else if (type == typeof(Array))
        {
            elementType = typeof(object);
        }
        else if (type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type))
        {
            // string is left out above even though it is IEnumerable<char>. The IEnumerable<>
            // argument is used when found, otherwise object, so List<int> gives int and ArrayList
            // gives object.
            elementType = UaTypeConverter.GetInterfaceTypeArgument(type, typeof(System.Collections.Generic.IEnumerable<>));

            if (elementType == null)
            {
                elementType = typeof(object);
            }
        }

        return elementType != null;
    }
}

/*
 * Extension methods that funnel every AsObject and AsExpected overload into two workers:
 * AsObjectOfTypeWithOptionsFlag and AsObjectOfTypeValueFlag. The overloads supply a null target
 * type, empty ServiceId? options, or a discarded converted flag. The AsExpected forms then
 * pattern-match the object to TExpected. The type helpers derive the runtime type and hand it to
 * TypeHierarchy methods. Nested classes hold per-type-argument delegate fields and conversion
 * methods between Opc.Ua SDK objects and the library's wrapper types.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;

internal static partial class ConversionExtensions
{
    /// <summary>
    /// Passes no target type and no options, and throws the converted flag away.
    /// </summary>
    public static object AsObject<T>(this T value)
    {
        return ConversionExtensions.AsObjectWithFlag<T>(value, out bool _);
    }

    public static object AsObjectOfType<T>(this T value, Type type)
    {
        return ConversionExtensions.AsObjectOfTypeWithFlag<T>(value, type, out bool _);
    }

    /// <summary>
    /// A null or mismatched result returns default(TExpected). For TExpected int that is 0, which
    /// callers cannot tell from a real 0.
    /// </summary>
    public static TExpected AsExpected<T, TExpected>(this T value)
    {
        object result = ConversionExtensions.AsObjectOfType<T>(value, typeof(TExpected));
        if (result is TExpected expected)
            return expected;
        return default(TExpected);
    }

    /// <summary>
    /// An empty ServiceId? means no options reach the worker.
    /// </summary>
    public static object AsObjectWithFlag<T>(this T value, out bool converted)
    {
        return ConversionExtensions.AsObjectWithOptionsFlag<T>(value, new ServiceId?(), out converted);
    }

    public static object AsObjectOfTypeWithFlag<T>(this T value, Type type, out bool converted)
    {
        return ConversionExtensions.AsObjectOfTypeWithOptionsFlag<T>(value, type, new ServiceId?(), out converted);
    }

    /// <summary>
    /// converted keeps whatever the worker set, even when the cast then fails and
    /// default(TExpected) is returned.
    /// </summary>
    public static TExpected AsExpectedWithFlag<T, TExpected>(this T value, out bool converted)
    {
        object result = ConversionExtensions.AsObjectOfTypeWithFlag<T>(value, typeof(TExpected), out converted);
        if (result is TExpected expected)
            return expected;
        return default(TExpected);
    }

    public static object AsObjectWithOptions<T>(this T value, ServiceId? options)
    {
        return ConversionExtensions.AsObjectWithOptionsFlag<T>(value, options, out bool _);
    }

    public static object AsObjectOfTypeWithOptions<T>(this T value, Type type, ServiceId? options)
    {
        return ConversionExtensions.AsObjectOfTypeWithOptionsFlag<T>(value, type, options, out bool _);
    }

    public static object AsObjectByTypeInfo<T>(this T value, TypeInfo typeInfo)
    {
        return ConversionExtensions.AsObjectByTypeInfoWithOptions<T>(value, typeInfo, new ServiceId?());
    }

    /// <summary>
    /// Only a ByteString built-in type produces a target type; ValueRank 1 then turns it into an
    /// array. A ByteString variant of rank 1 therefore targets ByteString[]. Any other built-in
    /// type, or a null typeInfo, leaves type null, so the worker gets no target type.
    /// </summary>
    public static object AsObjectByTypeInfoWithOptions<T>(this T value, TypeInfo typeInfo, ServiceId? options)
    {
        Type type = (Type) null;
        if (typeInfo != null)
        {
            if (typeInfo.BuiltInType == BuiltInType.ByteString)
                type = typeof (Opc.DaldaNix.ByteString);
            if (typeInfo.ValueRank == 1)
                type = type != null ? type.MakeArrayType() : (Type) null;
        }
        return ConversionExtensions.AsObjectOfTypeWithOptionsFlag<T>(value, type, options, out bool _);
    }

    public static TExpected AsExpectedWithOptions<T, TExpected>(this T value, ServiceId? options)
    {
        object result = ConversionExtensions.AsObjectOfTypeWithOptions<T>(value, typeof(TExpected), options);
        if (result is TExpected expected)
            return expected;
        return default(TExpected);
    }

    /// <summary>
    /// A null type means no target type is imposed on the conversion.
    /// </summary>
    public static object AsObjectWithOptionsFlag<T>(this T value, ServiceId? options, out bool converted)
    {
        return ConversionExtensions.AsObjectOfTypeWithOptionsFlag<T>(value, (Type) null, options, out converted);
    }

    public static TExpected AsExpectedWithOptionsFlag<T, TExpected>(this T value, ServiceId? options, out bool converted)
    {
        object result = ConversionExtensions.AsObjectOfTypeWithOptionsFlag<T>(value, typeof(TExpected), options, out converted);
        if (result is TExpected expected)
            return expected;
        return default(TExpected);
    }

    /// <summary>
    /// The Value family routes through AsObjectOfTypeValueFlag, which takes no ServiceId? options,
    /// unlike the WithOptions family.
    /// </summary>
    public static object AsObjectValue<T>(this T value)
    {
        return ConversionExtensions.AsObjectValueFlag<T>(value, out bool _);
    }

    public static object AsObjectOfTypeValue<T>(this T value, Type type)
    {
        return ConversionExtensions.AsObjectOfTypeValueFlag<T>(value, type, out bool _);
    }

    public static TExpected AsExpectedValue<T, TExpected>(this T value)
    {
        object result = ConversionExtensions.AsObjectOfTypeValue<T>(value, typeof(TExpected));
        if (result is TExpected expected)
            return expected;
        return default(TExpected);
    }

    public static object AsObjectValueFlag<T>(this T value, out bool converted)
    {
        return ConversionExtensions.AsObjectOfTypeValueFlag<T>(value, (Type) null, out converted);
    }

    /// <summary>
    /// Unlike the other AsExpected methods this returns object and gives null, not
    /// default(TExpected), on a mismatch. For int it returns null rather than 0.
    /// </summary>
    public static object AsExpectedValueFlag<T, TExpected>(this T value, out bool converted)
    {
        object result = ConversionExtensions.AsObjectOfTypeValueFlag<T>(value, typeof(TExpected), out converted);
        if (result is TExpected expected)
            return (object) expected;
        return (object) null;
    }

    /// <summary>
    /// A null value falls back to the static type. For example, a null string gives typeof(string),
    /// while object o = 5 gives typeof(int).
    /// </summary>
    public static Type GetRuntimeType<T>(this T value)
    {
        return value?.GetType() ?? typeof(T);
    }

    public static Type GetUnwrappedType<T>(this T value)
    {
        Type type = ConversionExtensions.GetRuntimeType<T>(value);
        // When the value is itself a Type, that Type instance is passed on instead of
        // typeof(Type).
        if (type == typeof(Type))
        {
            if (!(value is Type valueType))
                return (Type) null;
            return TypeHierarchy.c(valueType);
        }
        return TypeHierarchy.c(type);
    }

    public static Type GetContainedValueType<T>(this T value)
    {
        Type type = ConversionExtensions.GetUnwrappedType<T>(value);
        // Falls back to the unwrapped type itself when TypeHierarchy.a finds nothing for the open
        // IOpcContainer<> interface.
        return (type != (Type) null ? TypeHierarchy.a(type, typeof(Opc.DaldaNix.IOpcContainer<>)) : (Type) null) ?? type;
    }

    public static bool IsOpcContainer<T>(this T value)
    {
        Type type = ConversionExtensions.GetUnwrappedType<T>(value);
        if (type == (Type) null)
            return false;
        // Checks against both the non-generic interface and the open generic interface, so either
        // form counts.
        return TypeHierarchy.cdc(type, typeof(Opc.DaldaNix.IOpcContainer)) || TypeHierarchy.cdc(type, typeof(Opc.DaldaNix.IOpcContainer<>));
    }

    public static bool IsSpecialRuntimeType<T>(this T value)
    {
        return TypeHierarchy.d(ConversionExtensions.GetRuntimeType<T>(value));
    }

    /// <summary>
    /// These wrappers differ only in how many out values they expose; each passes the runtime type,
    /// falling back to T for null.
    /// </summary>
    public static bool TryGetRuntimeType<T>(this T value, out Type type)
    {
        return TypeHierarchy.b(ConversionExtensions.GetRuntimeType<T>(value), out type);
    }

    public static bool TryGetRuntimeTypeFlagged<T>(this T value, out Type type, out bool flag)
    {
        return TypeHierarchy.b(ConversionExtensions.GetRuntimeType<T>(value), out type, out flag);
    }

    public static bool TryGetRuntimeTypeFlags<T>(this T value, out Type type, out bool firstFlag, out bool secondFlag)
    {
        return TypeHierarchy.b(ConversionExtensions.GetRuntimeType<T>(value), out type, out firstFlag, out secondFlag);
    }

    public static bool IsAbstractRuntimeType<T>(this T value)
    {
        return TypeHierarchy.cda(ConversionExtensions.GetRuntimeType<T>(value));
    }

    public static bool TryGetGenericType<T>(this T value, out Type type)
    {
        return TypeHierarchy.a(ConversionExtensions.GetRuntimeType<T>(value), out type);
    }

    public static bool TryGetGenericTypeFlagged<T>(this T value, out Type type, out bool flag)
    {
        return TypeHierarchy.a(ConversionExtensions.GetRuntimeType<T>(value), out type, out flag);
    }

    public static bool TryGetGenericTypeFlags<T>(this T value, out Type type, out bool firstFlag, out bool secondFlag)
    {
        return TypeHierarchy.a(ConversionExtensions.GetRuntimeType<T>(value), out type, out firstFlag, out secondFlag);
    }

    /// <summary>
    /// Same lookup as GetContainedValueType but without the fallback. The result is false with a
    /// null argumentType when nothing is found.
    /// </summary>
    public static bool TryGetContainerArgument<T>(this T value, out Type argumentType)
    {
        Type type = ConversionExtensions.GetUnwrappedType<T>(value);
        Type containerType;
        if ((object) type == null)
        {
            containerType = (Type) null;
        }
        else
        {
            containerType = TypeHierarchy.a(type, typeof(Opc.DaldaNix.IOpcContainer<>));
        }

        argumentType = containerType;
        return argumentType != (Type) null;
    }

    [Serializable]
    private sealed class TypeConverters<T0>
    {
        public static readonly ConversionExtensions.TypeConverters<T0> Instance = new ConversionExtensions.TypeConverters<T0>();
        public static Func<byte[], Opc.DaldaNix.ByteString> ByteStringConverter;
        public static Converter<Opc.Ua.Range, Opc.DaldaNix.OpcValueRange> ValueRangeConverter;
        public static Converter<Opc.Ua.EUInformation, Opc.DaldaNix.OpcEngineeringUnitInfo> EngineeringUnitConverter;
        public static Converter<Opc.Ua.Argument, Opc.DaldaNix.OpcArgument> ArgumentConverter;
        public static Converter<Opc.Ua.QualifiedName, Opc.DaldaNix.OpcName> NameConverter;
        public static Converter<Opc.Ua.ExpandedNodeId, Opc.DaldaNix.OpcNodeId> ExpandedNodeIdConverter;
        public static Converter<Opc.Ua.LocalizedText, Opc.DaldaNix.OpcText> TextConverter;
        public static Converter<Opc.Ua.NodeId, Opc.DaldaNix.OpcNodeId> NodeIdConverter;
        public static Converter<Opc.Ua.Uuid, Guid> UuidConverter;
        public static Converter<Opc.Ua.Uuid?, Guid?> NullableUuidConverter;

        /// <summary>
        /// Uses a cast operator defined from byte[] to ByteString.
        /// </summary>
        internal Opc.DaldaNix.ByteString ToByteString(byte[] bytes)
        {
            return (Opc.DaldaNix.ByteString) bytes;
        }

        /// <summary>
        /// Each wrapper mapping below constructs the wrapper only for non-null input and returns
        /// null otherwise.
        /// </summary>
        internal Opc.DaldaNix.OpcValueRange ToValueRange(Opc.Ua.Range range)
        {
            if (range != null)
                return new Opc.DaldaNix.OpcValueRange(range);
            return (Opc.DaldaNix.OpcValueRange) null;
        }

        internal Opc.DaldaNix.OpcEngineeringUnitInfo ToEngineeringUnitInfo(Opc.Ua.EUInformation information)
        {
            if (information != null)
                return new Opc.DaldaNix.OpcEngineeringUnitInfo(information);
            return (Opc.DaldaNix.OpcEngineeringUnitInfo) null;
        }

        internal Opc.DaldaNix.OpcArgument ToArgument(Opc.Ua.Argument argument)
        {
            if (argument != null)
                return new Opc.DaldaNix.OpcArgument(argument);
            return (Opc.DaldaNix.OpcArgument) null;
        }

        internal Opc.DaldaNix.OpcName ToOpcName(Opc.Ua.QualifiedName name)
        {
            // Comparing against a typed null invokes QualifiedName's own == operator.
            if (name != (Opc.Ua.QualifiedName) null)
                return new Opc.DaldaNix.OpcName(name);
            return (Opc.DaldaNix.OpcName) null;
        }

        internal Opc.DaldaNix.OpcNodeId ToOpcExpandedNodeId(Opc.Ua.ExpandedNodeId nodeId)
        {
            // Casting null to object makes this a reference comparison, bypassing any == operator
            // on the node id type.
            if (nodeId != (object) null)
                return new Opc.DaldaNix.OpcNodeId(nodeId);
            return (Opc.DaldaNix.OpcNodeId) null;
        }

        internal Opc.DaldaNix.OpcText ToOpcText(Opc.Ua.LocalizedText text)
        {
            if (text != (Opc.Ua.LocalizedText) null)
                return new Opc.DaldaNix.OpcText(text);
            return (Opc.DaldaNix.OpcText) null;
        }

        internal Opc.DaldaNix.OpcNodeId ToOpcNodeId(Opc.Ua.NodeId nodeId)
        {
            if (nodeId != (object) null)
                return new Opc.DaldaNix.OpcNodeId(nodeId);
            return (Opc.DaldaNix.OpcNodeId) null;
        }

        internal Guid ToGuid(Opc.Ua.Uuid uuid)
        {
            return (Guid) uuid;
        }

        /// <summary>
        /// An empty Uuid? maps to an empty Guid?; otherwise the contained Uuid is cast through its
        /// Guid conversion.
        /// </summary>
        internal Guid? ToNullableGuid(Opc.Ua.Uuid? uuid)
        {
            if (!uuid.HasValue)
                return new Guid?();
            return new Guid?((Guid) uuid.GetValueOrDefault());
        }
    }

    [Serializable]
    private sealed class ReverseConverters<T0>
    {
        public static readonly ConversionExtensions.ReverseConverters<T0> Instance = new ConversionExtensions.ReverseConverters<T0>();
        public static Func<Opc.DaldaNix.OpcNodeId, bool> NodeIdPredicate;
        public static Converter<Opc.DaldaNix.IOpcContainer, object> ContentConverter;
        public static Converter<Opc.DaldaNix.ByteString, byte[]> ByteStringToArrayConverter;
        public static Converter<Opc.DaldaNix.ByteString?, byte[]> NullableByteStringToArrayConverter;
        public static Converter<Guid, Opc.Ua.Uuid> GuidToUuidConverter;
        public static Converter<Guid?, Opc.Ua.Uuid?> NullableGuidToUuidConverter;
        public static Converter<object, object> ObjectConverter;

        internal bool HasNodeId(Opc.DaldaNix.OpcNodeId nodeId)
        {
            return (object) NodeIdConverter.bxu(nodeId) != null;
        }

        internal object GetContent(Opc.DaldaNix.IOpcContainer container)
        {
            if (container == null)
                return (object) null;
            return container.Content;
        }

        internal byte[] ToByteArray(Opc.DaldaNix.ByteString byteString)
        {
            return (byte[]) byteString;
        }

        /// <summary>
        /// An empty ByteString? yields a null array, not an empty one.
        /// </summary>
        internal byte[] ToNullableByteArray(Opc.DaldaNix.ByteString? byteString)
        {
            if (!byteString.HasValue)
                return (byte[]) null;
            return (byte[]) byteString.Value;
        }

        internal Uuid ToUuid(Guid guid)
        {
            return new Uuid(guid);
        }

        internal Opc.Ua.Uuid? ToNullableUuid(Guid? guid)
        {
            if (!guid.HasValue)
                return new Opc.Ua.Uuid?();
            return new Opc.Ua.Uuid?(new Uuid(guid.Value));
        }

        /// <summary>
        /// Wraps any body, null included, in a new ExtensionObject.
        /// </summary>
        internal object ToExtensionObject(object body)
        {
            return (object) new ExtensionObject(body);
        }
    }

    [Serializable]
    private sealed class BoolConverters<T0>
    {
        public static readonly ConversionExtensions.BoolConverters<T0> Instance = new ConversionExtensions.BoolConverters<T0>();
        public static Func<ExtensionObject, bool> ExtensionObjectPredicate;
        public static Func<DataValue, bool> DataValuePredicate;
        public static Func<Variant, bool> VariantPredicate;
        public static Func<Variant?, bool> NullableVariantPredicate;
        public static Func<object, bool> ObjectPredicate;
        public static Func<object, bool> BoolObjectPredicate;

        internal bool HasBoolBody(ExtensionObject extensionObject)
        {
            object body = extensionObject?.Body;
            if (body == null)
                return false;
            return ConversionExtensions.IsTrue<object>(body);
        }

        internal bool HasBoolValue(DataValue dataValue)
        {
            object value = dataValue?.Value;
            if (value == null)
                return false;
            return ConversionExtensions.IsTrue<object>(value);
        }

        internal bool HasBoolVariant(Variant variant)
        {
            // Variant is a struct, so only its Value needs a null check.
            object value = variant.Value;
            if (value == null)
                return false;
            return ConversionExtensions.IsTrue<object>(value);
        }

        internal bool HasBoolNullableVariant(Variant? variant)
        {
            if (!variant.HasValue)
                return false;
            object value = variant.GetValueOrDefault().Value;
            if (value == null)
                return false;
            return ConversionExtensions.IsTrue<object>(value);
        }

        internal bool IsTruthy(object value)
        {
            if (value == null)
                return false;
            return ConversionExtensions.IsTrue<object>(value);
        }

        internal bool IsTruthyValue(object value)
        {
            if (value == null)
                return false;
            return ConversionExtensions.IsTrue<object>(value);
        }
    }

    private sealed class ContextualConverters<T0>
    {
        /// <summary>
        /// Left null, it behaves like the overloads that pass no options.
        /// </summary>
        public ServiceId? EncodingContext;

        internal object ToObjectBody(ExtensionObject extensionObject)
        {
            if (extensionObject == null)
                return (object) null;
            object body = extensionObject.Body;
            if (body == null)
                return (object) null;
            return (object) ConversionExtensions.AsObjectWithOptions<object>(body, this.EncodingContext);
        }

        internal Opc.DaldaNix.OpcValue ToOpcValue(DataValue dataValue)
        {
            if (dataValue != null)
                return new Opc.DaldaNix.OpcValue(dataValue, this.EncodingContext);
            return (Opc.DaldaNix.OpcValue) null;
        }

        internal Opc.DaldaNix.OpcStatus ToOpcStatus(StatusCode statusCode)
        {
            // StatusCode is a value type, so a status object is always created here.
            return new Opc.DaldaNix.OpcStatus(statusCode, this.EncodingContext);
        }

        internal Opc.DaldaNix.OpcStatus ToNullableOpcStatus(StatusCode? statusCode)
        {
            if (statusCode.HasValue)
                return new Opc.DaldaNix.OpcStatus(statusCode.Value, this.EncodingContext);
            return (Opc.DaldaNix.OpcStatus) null;
        }

        internal object ToObjectVariant(Variant variant)
        {
            object obj = variant.Value;
            if (obj == null)
                return (object) null;
            // Passing the variant's TypeInfo lets ByteString values and one-dimensional ByteString
            // arrays get a target type.
            return ConversionExtensions.AsObjectByTypeInfoWithOptions<object>(obj, variant.TypeInfo, this.EncodingContext);
        }

        internal object ToNullableObjectVariant(Variant? variant)
        {
            if (!variant.HasValue)
                return (object) null;
            object obj = variant.GetValueOrDefault().Value;
            if (obj == null)
                return (object) null;
            return ConversionExtensions.AsObjectByTypeInfoWithOptions<object>(obj, variant.GetValueOrDefault().TypeInfo, this.EncodingContext);
        }

        internal object ToObjectValue(object value)
        {
            return ConversionExtensions.AsObjectWithOptions<object>(value, this.EncodingContext);
        }

        internal object ToObjectFallback(object value)
        {
            return ConversionExtensions.AsObjectWithOptions<object>(value, this.EncodingContext);
        }
    }

    private sealed class TypeBoundConverter<T0>
    {
        public Type TargetType;

        internal object ConvertToTargetType(object value)
        {
            return ConversionExtensions.AsObjectOfTypeValue<object>(value, this.TargetType);
        }
    }
}

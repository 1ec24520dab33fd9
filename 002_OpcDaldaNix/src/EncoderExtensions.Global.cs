/*
 * Writes a CLR value into an OPC UA IEncoder by choosing the encoder method from a declared Type,
 * not from the runtime value. WriteTyped and WriteObject are the entry points. WriteObject sends
 * array types to WriteArray and all other types to WriteValue, and each of those walks an ordered
 * if-else chain: primitives, then built-in UA types, then wrapper types, enums, registrable types
 * and IEncodeable types. OpcNodeId, OpcName, OpcText and OpcValue are unwrapped to their UA
 * content before writing. Enums whose underlying type is not int are converted and dispatched
 * again with that integer type. Nothing is kept between calls; every write goes into the encoder
 * passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Opc.Ua;
using Opc.DaldaNix;

internal static class EncoderExtensions
{
    /// <summary>
    /// The SDK EncodingType is cast to OpcEncodingType by its numeric value, so members of the two
    /// enums correspond only through their underlying numbers.
    /// </summary>
    public static OpcEncodingType EncodingTypeOf(this IEncoder encoder)
    {
        return (OpcEncodingType) encoder.EncodingType;
    }

    /// <summary>
    /// Of the encoders, only a BinaryEncoder gives a position here; any other encoder yields -1, so
    /// callers can test for a negative result instead of checking the encoder's kind.
    /// </summary>
    public static int GetPosition(this IEncoder encoder)
    {
        if (encoder is BinaryEncoder binaryEncoder)
        {
            return binaryEncoder.Position;
        }

        return -1;
    }

    public static bool IsBinary(this IEncoder encoder)
    {
        return encoder.EncodingType == EncodingType.Binary;
    }

    /// <summary>
    /// The static type argument is used, not value.GetType(), so a null reference still finds a
    /// writer; e.g. WriteTyped&lt;string&gt;("Name", null) reaches the string branch of WriteValue
    /// and writes a null string.
    /// </summary>
    public static void WriteTyped<T>(this IEncoder encoder, string fieldName, T value)
    {
        Type type = typeof(T);
        WriteObject(encoder, fieldName, value, type);
    }

    /// <summary>
    /// Only the declared type decides between array and scalar encoding; an int[] passed with
    /// valueType typeof(object) goes to WriteValue and is written as a Variant, not through
    /// WriteInt32Array.
    /// </summary>
    public static void WriteObject(this IEncoder encoder, string fieldName, object value, Type valueType)
    {
        if (valueType.IsArray)
        {
            WriteArray(encoder, fieldName, value, valueType);
        }
        else
        {
            WriteValue(encoder, fieldName, value, valueType);
        }
    }

    /// <summary>
    /// Each element is written as its own field under the same fieldName, one after another, with
    /// no count written by this method; a value that is not an Array writes nothing.
    /// </summary>
    public static void WriteArrayElements(this IEncoder encoder, string fieldName, object value, Type valueType, Type itemType, long length)
    {
        if (value is Array valueArray)
        {
            itemType = valueType ?? itemType;

            // length must not exceed the array's length, or Array.GetValue throws partway through,
            // after earlier elements are already in the encoder.
            for (long i = 0; i < length; ++i)
            {
                object element = valueArray.GetValue(i);
                WriteObject(encoder, fieldName, element, itemType);
            }
        }
    }

    /// <summary>
    /// valueType is compared by exact type equality, so only the listed array types take the typed
    /// branches. elementType is read once and used only by the enum, registrable and IEncodeable
    /// checks at the end of the chain.
    /// </summary>
    private static void WriteArray(IEncoder encoder, string fieldName, object value, Type valueType)
    {
        Type elementType = valueType.GetElementType();

        if (valueType == typeof(bool[]))
        {
            // In the typed branches, `value as T[]` turns a null value into a null array, so null
            // is handed to the same writer instead of taking a separate path.
            encoder.WriteBooleanArray(fieldName, value as bool[]);
        }
        else if (valueType == typeof(byte[]))
        {
            encoder.WriteByteArray(fieldName, value as byte[]);
        }
        else if (valueType == typeof(sbyte[]))
        {
            encoder.WriteSByteArray(fieldName, value as sbyte[]);
        }
        else if (valueType == typeof(ByteString[]))
        {
            // Each ByteString is converted with its explicit byte[] conversion and the results are
            // collected into a List; the ?. keeps a null input as a null list.
            encoder.WriteByteStringArray(fieldName, (value as ByteString[])?
                .Select(item => (byte[]) item).ToList());
        }
        else if (valueType == typeof(short[]))
        {
            encoder.WriteInt16Array(fieldName, value as short[]);
        }
        else if (valueType == typeof(ushort[]))
        {
            encoder.WriteUInt16Array(fieldName, value as ushort[]);
        }
        else if (valueType == typeof(int[]))
        {
            encoder.WriteInt32Array(fieldName, value as int[]);
        }
        else if (valueType == typeof(uint[]))
        {
            encoder.WriteUInt32Array(fieldName, value as uint[]);
        }
        else if (valueType == typeof(long[]))
        {
            encoder.WriteInt64Array(fieldName, value as long[]);
        }
        else if (valueType == typeof(ulong[]))
        {
            encoder.WriteUInt64Array(fieldName, value as ulong[]);
        }
        else if (valueType == typeof(float[]))
        {
            encoder.WriteFloatArray(fieldName, value as float[]);
        }
        else if (valueType == typeof(double[]))
        {
            encoder.WriteDoubleArray(fieldName, value as double[]);
        }
        else if (valueType == typeof(decimal[]))
        {
            // Decimal is written as Double: each element is narrowed, e.g. 1.25m becomes 1.25, and
            // any digits beyond double precision are dropped.
            encoder.WriteDoubleArray(fieldName, (value as decimal[])?.Select(item => (double) item).ToArray());
        }
        else if (valueType == typeof(string[]))
        {
            encoder.WriteStringArray(fieldName, value as string[]);
        }
        else if (valueType == typeof(DateTime[]))
        {
            encoder.WriteDateTimeArray(fieldName, value as DateTime[]);
        }
        else if (valueType == typeof(Guid[]))
        {
            encoder.WriteGuidArray(fieldName, value as Guid[]);
        }
        else if (valueType == typeof(Uuid[]))
        {
            encoder.WriteGuidArray(fieldName, value as Uuid[]);
        }
        else if (valueType == typeof(XmlElement[]))
        {
            encoder.WriteXmlElementArray(fieldName, value as XmlElement[]);
        }
        else if (valueType == typeof(NodeId[]) || valueType == typeof(OpcNodeId[]))
        {
            // Either declared type accepts either runtime form. A NodeId[] is written as is. For
            // an OpcNodeId[], each item is cast to IOpcContainer<NodeId> and passed to
            // ContainerUnwrapper.a, and its Content is taken; the ?. puts a null element in the
            // array when that call returns null. Any other value, null included, writes a null
            // array.
            if (value is NodeId[] valueArrayNodeIds)
            {
                // if the arguments value is NodeId[].
                encoder.WriteNodeIdArray(fieldName, valueArrayNodeIds);
            }
            else if (value is OpcNodeId[] valueArrayNodeIdOpcs)
            {
                // if the arguments value is OpcNodeId[].
                encoder.WriteNodeIdArray(fieldName,
                    valueArrayNodeIdOpcs.Select(item => ContainerUnwrapper.a((IOpcContainer<NodeId>) item)?.Content).ToArray());
            }
            else
            {
                encoder.WriteNodeIdArray(fieldName, null);
            }
        }
        else if (valueType == typeof(ExpandedNodeId[]))
        {
            // Only ExpandedNodeId[] is a declared type here, but an OpcNodeId[] value is still
            // accepted and converted element by element with GetExpandedNodeId.
            if (value is ExpandedNodeId[] valueArrayNodeIdEs)
            {
                // if the arguments value is ExpandedNodeId[].
                encoder.WriteExpandedNodeIdArray(fieldName, valueArrayNodeIdEs);
            }
            else if (value is OpcNodeId[] valueArrayNodeIdOpcs)
            {
                // if the arguments value is OpcNodeId[].
                encoder.WriteExpandedNodeIdArray(fieldName,
                    valueArrayNodeIdOpcs.Select(item => item.GetExpandedNodeId()).ToArray());
            }
            else
            {
                encoder.WriteExpandedNodeIdArray(fieldName, null);
            }
        }
        else if (valueType == typeof(StatusCode[]))
        {
            encoder.WriteStatusCodeArray(fieldName, value as StatusCode[]);
        }
        else if (valueType == typeof(DiagnosticInfo[]))
        {
            encoder.WriteDiagnosticInfoArray(fieldName, value as DiagnosticInfo[]);
        }
        else if (valueType == typeof(QualifiedName[]) || valueType == typeof(OpcName[]))
        {
            // OpcName elements go through OpcContainerExtensions.ContentOrDefault to get
            // QualifiedName values. The OpcText and OpcValue branches below follow the same
            // pattern for LocalizedText and DataValue.
            if (value is QualifiedName[] valueArrayNames)
            {
                // if the arguments value is QualifiedName[].
                encoder.WriteQualifiedNameArray(fieldName, valueArrayNames);
            }
            else if (value is OpcName[] valueArrayNameOpcs)
            {
                // if the arguments value is OpcName[].
                encoder.WriteQualifiedNameArray(fieldName,
                    valueArrayNameOpcs.Select(item => OpcContainerExtensions.ContentOrDefault(item)).ToArray());
            }
            else
            {
                encoder.WriteQualifiedNameArray(fieldName, null);
            }
        }
        else if (valueType == typeof(LocalizedText[]) || valueType == typeof(OpcText[]))
        {
            if (value is LocalizedText[] valueArrayTexts)
            {
                // if the arguments value is LocalizedText[].
                encoder.WriteLocalizedTextArray(fieldName, valueArrayTexts);
            }
            else if (value is OpcText[] valueArrayTextOpcs)
            {
                // if the arguments value is OpcText[].
                encoder.WriteLocalizedTextArray(fieldName,
                    valueArrayTextOpcs.Select(item => OpcContainerExtensions.ContentOrDefault(item)).ToArray());
            }
            else
            {
                encoder.WriteLocalizedTextArray(fieldName, null);
            }
        }
        else if (valueType == typeof(DataValue[]) || valueType == typeof(OpcValue[]))
        {
            if (value is DataValue[] valueArrayDataValues)
            {
                // if the arguments value is DataValue[].
                encoder.WriteDataValueArray(fieldName, valueArrayDataValues);
            }
            else if (value is OpcValue[] valueArrayDataValueOpcs)
            {
                // if the arguments value is OpcValue[].
                encoder.WriteDataValueArray(fieldName,
                    valueArrayDataValueOpcs.Select(item => OpcContainerExtensions.ContentOrDefault(item)).ToArray());
            }
            else
            {
                encoder.WriteDataValueArray(fieldName, null);
            }
        }
        else if (valueType == typeof(Variant[]) || valueType == typeof(object[]))
        {
            // For object[], each element gets its own new Variant(item), so a mixed array such as
            // {1, "a"} becomes one Variant per element, each with its own type.
            if (value is Variant[] valueArrayVariants)
            {
                // if the arguments value is Variant[].
                encoder.WriteVariantArray(fieldName, valueArrayVariants);
            }
            else if (value is object[] variantArrayVariants)
            {
                // if the arguments value is object[].
                encoder.WriteVariantArray(fieldName, variantArrayVariants.Select(item => new Variant(item)).ToArray());
            }
            else
            {
                encoder.WriteVariantArray(fieldName, null);
            }
        }
        else if (elementType.IsEnum)
        {
            var underlyingType = Enum.GetUnderlyingType(elementType);

            // Only int-backed enums go through WriteEnumeratedArray; enums with any other
            // underlying type are re-encoded as arrays of that integer type.
            if (underlyingType == typeof(int))
            {
                // A typed array such as MyEnum[] is not an Enum[], because array covariance does
                // not apply to value-type elements. In that case `as` yields null and the loop
                // boxes each element into a new Enum[]. A null value leaves items null, so a null
                // array is written.
                Enum[] items = value as Enum[];

                if (items == null && value is Array valueArray)
                {
                    // if the arguments is not Enum[].
                    items = new Enum[valueArray.Length];

                    for (int i = 0; i < valueArray.Length; i++)
                    {
                        items[i] = (Enum) valueArray.GetValue(i);
                    }
                }

                encoder.WriteEnumeratedArray(fieldName, items, valueType);
            }
            else
            {
                // Example: an enum E : byte with elements {E.A = 1, E.B = 2} becomes byte[] {1,
                // 2}. valueType becomes byte[], and the recursive call lands in the WriteByteArray
                // branch.
                valueType = underlyingType.MakeArrayType();

                // Each element is converted into an array of the underlying type, so it matches
                // the branch named by valueType. A null value is written as a null array.
                if (value is Array itemArray)
                {
                    Array items = Array.CreateInstance(underlyingType, itemArray.Length);
                    for (int i = 0; i < itemArray.Length; i++)
                    {
                        items.SetValue(System.Convert.ChangeType(itemArray.GetValue(i), underlyingType), i);
                    }
                    WriteArray(encoder, fieldName, items, valueType);
                }
                else
                {
                    WriteArray(encoder, fieldName, null, valueType);
                }
            }
        }
        else if (OpcData.IsRegistrableType(elementType))
        {
            var schemaType = OpcData.ToWrapperType(elementType);

            if (value == null)
            {
                // When value is null.
                encoder.WriteEncodeableArray(fieldName, null, schemaType);
            }
            else
            {
                var items = OpcData.WrapValueAs(value, elementType) as IEncodeable[];

                // When value is a Wrapper<IEncodeable>[].
                encoder.WriteEncodeableArray(fieldName, items, schemaType);
            }
        }
        else if (UaTypeConverter.ImplementsInterface(elementType, typeof(IEncodeable)))
        {
            if (value == null)
            {
                // When value is null.
                encoder.WriteEncodeableArray(fieldName, null, elementType);
            }
            else if (value is IEncodeable[] valueArrayStructs)
            {
                // When value is an IEncodeable[].
                encoder.WriteEncodeableArray(fieldName, valueArrayStructs, elementType);
            }
            else if (OpcData.WrapValue(value) is IEncodeable[] valueArrayObjects)
            {
                // When value is an OpcObject[].
                encoder.WriteEncodeableArray(fieldName, valueArrayObjects, elementType);
            }
        }
    }

    /// <summary>
    /// Most scalar branches need both the declared type and the runtime value to match. A boxed int
    /// declared as long fails `value is long`, since unboxing needs the exact type. The string,
    /// XmlElement and DiagnosticInfo branches test only the declared type, so a null value is
    /// written as null there.
    /// </summary>
    private static void WriteValue(IEncoder encoder, string fieldName, object value, Type valueType)
    {
        if (valueType == typeof(bool) && value is bool boolValue)
        {
            // When value is a Boolean.
            encoder.WriteBoolean(fieldName, boolValue);
        }
        else if (valueType == typeof(byte) && value is byte byteValue)
        {
            // When value is a Byte.
            encoder.WriteByte(fieldName, byteValue);
        }
        else if (valueType == typeof(sbyte) && value is sbyte sbyteValue)
        {
            // When value is a SByte.
            encoder.WriteSByte(fieldName, sbyteValue);
        }
        else if (valueType == typeof(ByteString) && value is ByteString byteStringValue)
        {
            // When value is a ByteString.
            encoder.WriteByteString(fieldName, (byte[]) byteStringValue);
        }
        else if (valueType == typeof(short) && value is short shortValue)
        {
            // When value is a Int16.
            encoder.WriteInt16(fieldName, shortValue);
        }
        else if (valueType == typeof(ushort) && value is ushort ushortValue)
        {
            // When value is a UInt16.
            encoder.WriteUInt16(fieldName, ushortValue);
        }
        else if (valueType == typeof(int) && value is int intValue)
        {
            // When value is a Int32.
            encoder.WriteInt32(fieldName, intValue);
        }
        else if (valueType == typeof(uint) && value is uint uintValue)
        {
            // When value is a UInt32.
            encoder.WriteUInt32(fieldName, uintValue);
        }
        else if (valueType == typeof(long) && value is long longValue)
        {
            // When value is a Int64.
            encoder.WriteInt64(fieldName, longValue);
        }
        else if (valueType == typeof(ulong) && value is ulong ulongValue)
        {
            // When value is a UInt64.
            encoder.WriteUInt64(fieldName, ulongValue);
        }
        else if (valueType == typeof(float) && value is float floatValue)
        {
            // When value is a Single.
            encoder.WriteFloat(fieldName, floatValue);
        }
        else if (valueType == typeof(double) && value is double doubleValue)
        {
            // When value is a Double.
            encoder.WriteDouble(fieldName, doubleValue);
        }
        else if (valueType == typeof(decimal) && value is decimal decimalValue)
        {
            // When value is a Decimal.
            encoder.WriteDouble(fieldName, decimal.ToDouble(decimalValue));
        }
        else if (valueType == typeof(string))
        {
            // When value is void or null or a String.
            encoder.WriteString(fieldName, value as string);
        }
        else if (valueType == typeof(DateTime) && value is DateTime dateTimeValue)
        {
            // When value is a DateTime.
            encoder.WriteDateTime(fieldName, dateTimeValue);
        }
        else if (valueType == typeof(Guid) && value is Guid guidValue)
        {
            // When value is a Guid.
            encoder.WriteGuid(fieldName, guidValue);
        }
        else if (valueType == typeof(Uuid) && value is Uuid uuidValue)
        {
            // When value is a Uuid.
            encoder.WriteGuid(fieldName, uuidValue);
        }
        else if (valueType == typeof(XmlElement))
        {
            // When value is void or null or an XmlElement.
            encoder.WriteXmlElement(fieldName, value as XmlElement);
        }
        else if (valueType == typeof(NodeId) || valueType == typeof(OpcNodeId))
        {
            // A null value, or any type other than NodeId or OpcNodeId, falls to the default case
            // and writes a null NodeId.
            switch (value)
            {
                case NodeId valueNode:
                    // When value is a NodeId.
                    encoder.WriteNodeId(fieldName, valueNode);
                    break;
                case OpcNodeId valueOpc:
                    // When value is a OpcNodeId.
                    encoder.WriteNodeId(fieldName, ContainerUnwrapper.a((IOpcContainer<NodeId>) valueOpc).Content);
                    break;
                default:
                    encoder.WriteNodeId(fieldName, null);
                    break;
            }
        }
        else if (valueType == typeof(ExpandedNodeId))
        {
            // An OpcNodeId value is turned into an ExpandedNodeId by GetExpandedNodeId; null or
            // any other type writes a null ExpandedNodeId.
            switch (value)
            {
                case ExpandedNodeId valueNode:
                    // When value is a ExpandedNodeId.
                    encoder.WriteExpandedNodeId(fieldName, valueNode);
                    break;
                case OpcNodeId valueOpc:
                    // When value is a OpcNodeId.
                    encoder.WriteExpandedNodeId(fieldName, valueOpc.GetExpandedNodeId());
                    break;
                default:
                    encoder.WriteExpandedNodeId(fieldName, null);
                    break;
            }
        }
        else if (valueType == typeof(StatusCode) && value is StatusCode statusCodeValue)
        {
            // When value is a StatusCode.
            encoder.WriteStatusCode(fieldName, statusCodeValue);
        }
        else if (valueType == typeof(DiagnosticInfo))
        {
            // When value is void or null or a DiagnosticInfo.
            encoder.WriteDiagnosticInfo(fieldName, value as DiagnosticInfo);
        }
        else if (valueType == typeof(QualifiedName) || valueType == typeof(OpcName))
        {
            switch (value)
            {
                case QualifiedName valueName:
                    // When value is a QualifiedName.
                    encoder.WriteQualifiedName(fieldName, valueName);
                    break;
                case OpcName valueOpc:
                    // When value is a OpcName.
                    encoder.WriteQualifiedName(fieldName, OpcContainerExtensions.ContentOrDefault(valueOpc));
                    break;
                default:
                    encoder.WriteQualifiedName(fieldName, null);
                    break;
            }
        }
        else if (valueType == typeof(LocalizedText) || valueType == typeof(OpcText))
        {
            switch (value)
            {
                case LocalizedText valueText:
                    // When value is a LocalizedText.
                    encoder.WriteLocalizedText(fieldName, valueText);
                    break;
                case OpcText valueOpc:
                    // When value is a OpcText.
                    encoder.WriteLocalizedText(fieldName, OpcContainerExtensions.ContentOrDefault(valueOpc));
                    break;
                default:
                    encoder.WriteLocalizedText(fieldName, null);
                    break;
            }
        }
        else if (valueType == typeof(DataValue) || valueType == typeof(OpcValue))
        {
            switch (value)
            {
                case DataValue valueData:
                    // When value is a DataValue.
                    encoder.WriteDataValue(fieldName, valueData);
                    break;
                case OpcValue valueOpc:
                    // When value is a OpcValue.
                    encoder.WriteDataValue(fieldName, OpcContainerExtensions.ContentOrDefault(valueOpc));
                    break;
                default:
                    encoder.WriteDataValue(fieldName, null);
                    break;
            }
        }
        else if (valueType == typeof(Variant) || valueType == typeof(object))
        {
            // Variant is a struct, so a null value can only match the null case and is written as
            // Variant.Null. Any other object is wrapped by the Variant constructor; e.g. a boxed 5
            // declared as object is written as a Variant holding that int.
            switch (value)
            {
                case Variant valueVariant:
                    // When value is a Variant.
                    encoder.WriteVariant(fieldName, valueVariant);
                    break;
                case null:
                    // When value is a null.
                    encoder.WriteVariant(fieldName, Variant.Null);
                    break;
                default:
                    // When value is a object or any other type.
                    encoder.WriteVariant(fieldName, new Variant(value));
                    break;
            }
        }
        else if (valueType.IsEnum)
        {
            // Int-backed enums are written by WriteEnumerated, with `as Enum` passing null
            // through. For other underlying types the value is converted and dispatched again,
            // e.g. an enum F : ushort holding 7 becomes ushort 7 and reaches WriteUInt16. A value
            // that is not an Enum is passed on as null with the underlying type.
            var underlyingType = Enum.GetUnderlyingType(valueType);

            if (underlyingType == typeof(int))
            {
                // When value is a Enum.
                encoder.WriteEnumerated(fieldName, value as Enum);
            }
            else
            {
                if (value is Enum valueEnum)
                {
                    var item = System.Convert.ChangeType(valueEnum, underlyingType);
                    WriteValue(encoder, fieldName, item, underlyingType);
                }
                else
                {
                    WriteValue(encoder, fieldName, null, underlyingType);
                }
            }
        }
        else if (OpcData.IsRegistrableType(valueType))
        {
            // As with arrays, registrable types are checked before IEncodeable. A null value is
            // written as a null encodeable under the wrapper schema type. Otherwise the value is
            // wrapped by WrapValueAs and cast with `as`.
            var schemaType = OpcData.ToWrapperType(valueType);

            if (value == null)
            {
                // When value is null.
                encoder.WriteEncodeable(fieldName, null, schemaType);
            }
            else
            {
                var item = OpcData.WrapValueAs(value, valueType) as IEncodeable;

                // When value is a Wrapper<IEncodeable>.
                encoder.WriteEncodeable(fieldName, item, schemaType);
            }
        }
        else if (UaTypeConverter.ImplementsInterface(valueType, typeof(IEncodeable)))
        {
            // A value that already is an IEncodeable is written as is; otherwise OpcData.WrapValue
            // is tried, and its result is used when that result is an IEncodeable.
            if (value == null)
            {
                // When value is null.
                encoder.WriteEncodeable(fieldName, null, valueType);
            }
            else if (value is IEncodeable encodeable)
            {
                // When value is an IEncodeable.
                encoder.WriteEncodeable(fieldName, encodeable, valueType);
            }
            else if (OpcData.WrapValue(value) is IEncodeable wrappedEncodeable)
            {
                // When value is an OpcObject.
                encoder.WriteEncodeable(fieldName, wrappedEncodeable, valueType);
            }
        }
    }
}

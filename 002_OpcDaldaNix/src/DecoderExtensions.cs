/*
 * Extension methods over the OPC UA IDecoder that read a value whose CLR type is chosen at run
 * time. ReadObject sends array types to ReadArray and scalar types to ReadValue. Each of these
 * tests the requested type against a fixed chain of known types and calls the matching typed read,
 * wrapping results in OpcNodeId, OpcText or OpcValue where those are asked for. Enums and
 * encodeable or registrable types are handled after the fixed chain, and any other type yields
 * null without reading. ReadOrDefault builds on ReadObject, and no method keeps state beyond the
 * decoder's own position.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;
using Opc.Ua;
using Opc.DaldaNix;

internal static class DecoderExtensions
{
    /// <summary>
    /// The cast keeps the numeric value of the decoder's EncodingType, so OpcEncodingType members
    /// are matched by number, not by name.
    /// </summary>
    public static OpcEncodingType GetEncodingType(this IDecoder decoder)
    {
        return (OpcEncodingType)decoder.EncodingType;
    }

    /// <summary>
    /// Only a BinaryDecoder exposes a byte position. Any other decoder reports -1, so callers must
    /// treat a negative result as unknown rather than as an offset.
    /// </summary>
    public static Int32 GetStreamPosition(this IDecoder decoder)
    {
        if (decoder is BinaryDecoder decoderBinary)
        {
            return decoderBinary.Position;
        }

        return -1;
    }

    public static Boolean IsBinaryEncoding(this IDecoder decoder)
    {
        return decoder.EncodingType == EncodingType.Binary;
    }

    /// <summary>
    /// The default is returned whenever ReadObject yields null or an object not of type T. For
    /// example, with T as String and a null string on the wire, `null is T` is false, so
    /// defaultValue comes back even though the field was consumed.
    /// </summary>
    public static T ReadOrDefault<T>(this IDecoder decoder, String name, T defaultValue)
    {
        Type valueType = typeof(T);
        Object valueObject = decoder.ReadObject(name, valueType);

        if (valueObject is T valueT)
        {
            return valueT;
        }

        return defaultValue;
    }

    /// <summary>
    /// Dispatch rests only on Type.IsArray, so an array type never reaches the scalar chain and the
    /// private ReadArray can assume GetElementType is non-null.
    /// </summary>
    public static Object ReadObject(this IDecoder decoder, String name, Type valueType)
    {
        if (valueType.IsArray)
        {
            return ReadArray(decoder, name, valueType);
        }

        return ReadValue(decoder, name, valueType);
    }

    /// <summary>
    /// Reads valueLength consecutive items under the same name into a fresh array of
    /// valueElementType. A negative length makes Array.CreateInstance throw. Each decoded item must
    /// be assignable to valueElementType, or SetValue throws. For example, Int32 with length 3
    /// makes three ReadInt32 calls.
    /// </summary>
    public static Array ReadArray(this IDecoder decoder, String name, Type valueType, Type valueElementType, Int64 valueLength)
    {
        Array valueArray = Array.CreateInstance(valueElementType, valueLength);

        // A Variant read into object elements stores only each variant's payload. Without this
        // branch, the loop below would store the Variant structs themselves.
        if (valueType == typeof(Opc.Ua.Variant) &&
            valueElementType == typeof(object))
        {
            for (Int64 index = 0; index < valueLength; index++)
            {
                Opc.Ua.Variant variant = decoder.ReadVariant(name);
                valueArray.SetValue(variant.Value, index);
            }

            return valueArray;
        }

        for (Int64 index = 0; index < valueLength; index++)
        {
            // The per-item read uses valueType, not valueElementType, so valueType must name the
            // scalar type of one item.
            Object value = decoder.ReadObject(name, valueType);
            valueArray.SetValue(value, index);
        }

        return valueArray;
    }

    /// <summary>
    /// Each branch reads a whole encoded array in one call. ToArray turns the decoder's collection
    /// into a plain CLR array of exactly the requested type, so callers can cast the result to
    /// valueType.
    /// </summary>
    static Object ReadArray(IDecoder decoder, String name, Type valueType)
    {
        if (valueType == typeof(Boolean[]))
        {
            return decoder.ReadBooleanArray(name).ToArray();
        }

        if (valueType == typeof(Byte[]))
        {
            return decoder.ReadByteArray(name).ToArray();
        }

        if (valueType == typeof(SByte[]))
        {
            return decoder.ReadSByteArray(name).ToArray();
        }

        if (valueType == typeof(ByteString[]))
        {
            // ReadByteStringArray yields byte arrays, and each is converted to ByteString to match
            // the requested element type.
            return decoder.ReadByteStringArray(name).Select((byte[] value) => (ByteString)value).ToArray();
        }

        if (valueType == typeof(Int16[]))
        {
            return decoder.ReadInt16Array(name).ToArray();
        }

        if (valueType == typeof(UInt16[]))
        {
            return decoder.ReadUInt16Array(name).ToArray();
        }

        if (valueType == typeof(Int32[]))
        {
            return decoder.ReadInt32Array(name).ToArray();
        }

        if (valueType == typeof(UInt32[]))
        {
            return decoder.ReadUInt32Array(name).ToArray();
        }

        if (valueType == typeof(Int64[]))
        {
            return decoder.ReadInt64Array(name).ToArray();
        }

        if (valueType == typeof(UInt64[]))
        {
            return decoder.ReadUInt64Array(name).ToArray();
        }

        if (valueType == typeof(Single[]))
        {
            return decoder.ReadFloatArray(name).ToArray();
        }

        if (valueType == typeof(Double[]))
        {
            return decoder.ReadDoubleArray(name).ToArray();
        }

        if (valueType == typeof(Decimal[]))
        {
            // Decimal arrays are read as Doubles and converted item by item. The Decimal
            // constructor throws OverflowException for NaN, infinity or magnitudes beyond the
            // Decimal range.
            return decoder.ReadDoubleArray(name).Select((value) => new Decimal(value)).ToArray();
        }

        if (valueType == typeof(String[]))
        {
            return decoder.ReadStringArray(name).ToArray();
        }

        if (valueType == typeof(DateTime[]))
        {
            return decoder.ReadDateTimeArray(name).ToArray();
        }

        if (valueType == typeof(Guid[]))
        {
            // The decoder yields Uuid elements, and the conversion operator turns each one into a
            // System.Guid.
            return decoder.ReadGuidArray(name).Select((value) => (Guid)value).ToArray();
        }

        if (valueType == typeof(Uuid[]))
        {
            return decoder.ReadGuidArray(name).ToArray();
        }

        if (valueType == typeof(System.Xml.XmlElement[]))
        {
            return decoder.ReadXmlElementArray(name).ToArray();
        }

        if (valueType == typeof(OpcNodeId[]))
        {
            return decoder.ReadNodeIdArray(name).Select((value) => new OpcNodeId(value)).ToArray();
        }

        if (valueType == typeof(Opc.Ua.NodeId[]))
        {
            return decoder.ReadNodeIdArray(name).ToArray();
        }

        if (valueType == typeof(Opc.Ua.ExpandedNodeId[]))
        {
            return decoder.ReadExpandedNodeIdArray(name).ToArray();
        }

        if (valueType == typeof(StatusCode[]))
        {
            return decoder.ReadStatusCodeArray(name).ToArray();
        }

        if (valueType == typeof(DiagnosticInfo[]))
        {
            return decoder.ReadDiagnosticInfoArray(name).ToArray();
        }

        if (valueType == typeof(QualifiedName[]))
        {
            return decoder.ReadQualifiedNameArray(name).ToArray();
        }

        if (valueType == typeof(OpcText[]))
        {
            return decoder.ReadLocalizedTextArray(name).Select((value) => new OpcText(value)).ToArray();
        }

        if (valueType == typeof(LocalizedText[]))
        {
            return decoder.ReadLocalizedTextArray(name).ToArray();
        }

        if (valueType == typeof(object[]))
        {
            // The null-conditional operator makes a null variant array come back as null.
            // Otherwise each variant is reduced to its payload object.
            return decoder.ReadVariantArray(name)?.Select((value) => value.Value).ToArray();
        }

        if (valueType == typeof(Opc.Ua.Variant[]))
        {
            return decoder.ReadVariantArray(name).ToArray();
        }

        if (valueType == typeof(OpcValue[]))
        {
            return decoder.ReadDataValueArray(name).Select((value) => new OpcValue(value)).ToArray();
        }

        if (valueType == typeof(Opc.Ua.DataValue[]))
        {
            return decoder.ReadDataValueArray(name).ToArray();
        }

        // Types outside the fixed chain are handled by element type: enums, then registrable
        // types, then encodeables.
        Type valueElementType = valueType.GetElementType();

        if (valueElementType.IsEnum)
        {
            Type underlyingType = Enum.GetUnderlyingType(valueElementType);

            // Int32-backed enums are read natively. Any other underlying type is read as an array
            // of that type through a recursive ReadObject call. For example, a Byte-backed enum
            // becomes a Byte[] read, and each byte is passed through Enum.ToObject.
            if (underlyingType == typeof(Int32))
            {
                return decoder.ReadEnumeratedArray(name, valueElementType);
            }

            valueType = underlyingType.MakeArrayType();

            if (decoder.ReadObject(name, valueType) is Array valueArray)
            {
                // OfType<Object> drops null entries, so items can be shorter than the decoded
                // array. Array.Copy then unboxes each boxed enum into the typed enum array.
                Object[] items = valueArray.Cast<Object>().OfType<Object>().Select((value) => Enum.ToObject(valueElementType, value)).ToArray();

                Array enumValues = Array.CreateInstance(valueElementType, items.Length);
                Array.Copy(items, enumValues, items.Length);
                return enumValues;
            }

            // Reached when the recursive read did not yield an Array.
            return null;
        }

        // The registrable check must come before the IEncodeable check. Such types are decoded as
        // their wrapper encodeable and then unwrapped back to valueElementType.
        if (OpcData.IsRegistrableType(valueElementType))
        {
            Type wrapperType = OpcData.ToWrapperType(valueElementType);
            return OpcData.UnwrapValueAs(decoder.ReadEncodeableArray(name, wrapperType), valueElementType);
        }

        if (UaTypeConverter.ImplementsInterface(valueElementType, typeof(IEncodeable)))
        {
            Array encodeableArray = decoder.ReadEncodeableArray(name, valueElementType);

            // Encodeables that are value holders are unwrapped to valueElementType. Other
            // encodeable arrays are returned as decoded.
            if (UaTypeConverter.ImplementsInterface(valueElementType, typeof(OpcData.IValueHolder)))
            {
                return OpcData.UnwrapValueAs(encodeableArray, valueElementType);
            }

            return encodeableArray;
        }

        // Unsupported element types read nothing from the decoder and return null.
        return null;
    }

    /// <summary>
    /// Scalar counterpart of ReadArray with the same order of checks, so both paths treat each type
    /// alike.
    /// </summary>
    static Object ReadValue(IDecoder decoder, String name, Type valueType)
    {
        if (valueType == typeof(Boolean))
        {
            return decoder.ReadBoolean(name);
        }

        if (valueType == typeof(Byte))
        {
            return decoder.ReadByte(name);
        }

        if (valueType == typeof(SByte))
        {
            return decoder.ReadSByte(name);
        }

        if (valueType == typeof(ByteString))
        {
            // The conversion to ByteString keeps the returned object typed as requested instead of
            // as a raw byte array.
            return (ByteString)decoder.ReadByteString(name);
        }

        if (valueType == typeof(Int16))
        {
            return decoder.ReadInt16(name);
        }

        if (valueType == typeof(UInt16))
        {
            return decoder.ReadUInt16(name);
        }

        if (valueType == typeof(Int32))
        {
            return decoder.ReadInt32(name);
        }

        if (valueType == typeof(UInt32))
        {
            return decoder.ReadUInt32(name);
        }

        if (valueType == typeof(Int64))
        {
            return decoder.ReadInt64(name);
        }

        if (valueType == typeof(UInt64))
        {
            return decoder.ReadUInt64(name);
        }

        if (valueType == typeof(Single))
        {
            return decoder.ReadFloat(name);
        }

        if (valueType == typeof(Double))
        {
            return decoder.ReadDouble(name);
        }

        if (valueType == typeof(Decimal))
        {
            // Decimal travels as Double. The Decimal constructor throws OverflowException on NaN,
            // infinity or out-of-range values.
            return new Decimal(decoder.ReadDouble(name));
        }

        if (valueType == typeof(String))
        {
            return decoder.ReadString(name);
        }

        if (valueType == typeof(DateTime))
        {
            return decoder.ReadDateTime(name);
        }

        if (valueType == typeof(Guid))
        {
            // ReadGuid yields a Uuid, and the conversion operator produces a System.Guid.
            return (Guid)decoder.ReadGuid(name);
        }

        if (valueType == typeof(Uuid))
        {
            return decoder.ReadGuid(name);
        }

        if (valueType == typeof(System.Xml.XmlElement))
        {
            return decoder.ReadXmlElement(name);
        }

        if (valueType == typeof(OpcNodeId))
        {
            return new OpcNodeId(decoder.ReadNodeId(name));
        }

        if (valueType == typeof(Opc.Ua.NodeId))
        {
            return decoder.ReadNodeId(name);
        }

        if (valueType == typeof(Opc.Ua.ExpandedNodeId))
        {
            return decoder.ReadExpandedNodeId(name);
        }

        if (valueType == typeof(StatusCode))
        {
            return decoder.ReadStatusCode(name);
        }

        if (valueType == typeof(DiagnosticInfo))
        {
            return decoder.ReadDiagnosticInfo(name);
        }

        if (valueType == typeof(QualifiedName))
        {
            return decoder.ReadQualifiedName(name);
        }

        if (valueType == typeof(OpcText))
        {
            return new OpcText(decoder.ReadLocalizedText(name));
        }

        if (valueType == typeof(LocalizedText))
        {
            return decoder.ReadLocalizedText(name);
        }

        // A plain Object request reads a Variant and returns only its payload, so the variant's
        // type information is dropped.
        if (valueType == typeof(Object))
        {
            return decoder.ReadVariant(name).Value;
        }

        if (valueType == typeof(Opc.Ua.Variant))
        {
            return decoder.ReadVariant(name);
        }

        if (valueType == typeof(OpcValue))
        {
            return new OpcValue(decoder.ReadDataValue(name));
        }

        if (valueType == typeof(Opc.Ua.DataValue))
        {
            return decoder.ReadDataValue(name);
        }

        // Int32-backed enums use ReadEnumerated. Any other underlying type is read through a
        // recursive ReadValue call and converted with Enum.ToObject. For example, an Int64-backed
        // enum triggers ReadInt64 and then a conversion of that number.
        if (valueType.IsEnum)
        {
            Type underlyingType = Enum.GetUnderlyingType(valueType);

            if (underlyingType == typeof(Int32))
            {
                return decoder.ReadEnumerated(name, valueType);
            }

            Object enumerationValue = ReadValue(decoder, name, underlyingType);

            // Guards Enum.ToObject, which does not accept a null value.
            if (enumerationValue == null)
            {
                return null;
            }

            return Enum.ToObject(valueType, enumerationValue);
        }

        // Registrable types are decoded through their wrapper encodeable and then unwrapped. This
        // check must precede the IEncodeable check below.
        if (OpcData.IsRegistrableType(valueType))
        {
            Type wrapperType = OpcData.ToWrapperType(valueType);
            return OpcData.UnwrapValue(decoder.ReadEncodeable(name, wrapperType));
        }

        if (UaTypeConverter.ImplementsInterface(valueType, typeof(IEncodeable)))
        {
            IEncodeable encodeable = decoder.ReadEncodeable(name, valueType);

            // Value holders are returned as their unwrapped content instead of the encodeable
            // itself.
            if (UaTypeConverter.ImplementsInterface(valueType, typeof(OpcData.IValueHolder)))
            {
                return OpcData.UnwrapValue(encodeable);
            }

            return encodeable;
        }

        // Any other type reads nothing and yields null, which ReadOrDefault turns into its
        // default.
        return null;
    }
}

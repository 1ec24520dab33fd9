/*
 * Extension methods that read values from an OPC UA IDecoder by CLR type instead of by
 * encoding-specific calls. Read is the entry point. It sends rectangular arrays to
 * ReadMultiDimensionalArray, one-dimensional arrays to the type-based ReadArray and everything
 * else to ReadValue, and these helpers recurse for element types and enum underlying types. Both
 * type switches return stack types as decoded, wrap NodeId, LocalizedText and DataValue into
 * OpcNodeId, OpcText and OpcValue, and read decimals as doubles. Enums, OpcData data types and
 * IEncodeable types are handled last, and null is returned for any other type. ReadNumber and the
 * public length-aware ReadArray serve callers that already know a TypeCode or an element count.
 */
using System;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    static class DecoderExtensions
    {
        /// <summary>
        /// The stack's EncodingType is cast straight to OpcEncodingType, so the result is
        /// meaningful only where both enums use the same numeric values.
        /// </summary>
        public static OpcEncodingType GetEncodingType(this IDecoder decoder)
        {
            return (OpcEncodingType) decoder.EncodingType;
        }

        /// <summary>
        /// Only a BinaryDecoder exposes a stream position; any other decoder yields -1.
        /// </summary>
        public static int GetPosition(this IDecoder decoder)
        {
            var binaryDecoder = decoder as BinaryDecoder;

            if (binaryDecoder != null)
            {
                return binaryDecoder.Position;
            }

            return -1;
        }

        public static bool IsBinary(this IDecoder decoder)
        {
            return decoder.EncodingType == EncodingType.Binary;
        }

        /// <summary>
        /// Returns defaultValue whenever the decoded object is not a T, which includes a null
        /// result from an unsupported type or a null array.
        /// </summary>
        public static T Read<T>(this IDecoder decoder, string fieldName, T defaultValue = default)
        {
            var read = Read(decoder, fieldName, typeof(T));

            if (read is T value)
            {
                return value;
            }

            return defaultValue;
        }

        public static object Read(this IDecoder decoder, string fieldName, Type valueType)
        {
            // The rank test must come before the plain IsArray test, because a rectangular type
            // such as int[,] also reports IsArray and would otherwise be read as a flat array.
            if (valueType.IsArray && valueType.GetArrayRank() > 1)
            {
                return ReadMultiDimensionalArray(decoder, fieldName, valueType);
            }

            if (valueType.IsArray)
            {
                // valueType serves both as the encoded array type and as the target type used when
                // unwrapping value holders.
                return ReadArray(decoder, fieldName, valueType, valueType);
            }

            return ReadValue(decoder, fieldName, valueType);
        }

        /// <summary>
        /// Reads an array of elementType whose wire form uses encodedType. With lengthIsLeading the
        /// decoder reads the length prefix itself and length is ignored. Otherwise exactly length
        /// elements are read one after another under the same fieldName, with no count on the wire.
        /// </summary>
        public static Array ReadArray(this IDecoder decoder, string fieldName, Type encodedType, Type elementType, long length, bool lengthIsLeading)
        {
            Array values = null;

            if (lengthIsLeading)
            {
                // A Variant array read into object elements is flattened to each variant's Value;
                // a null array from the decoder stays null through the null-conditional.
                if (encodedType == typeof(Variant) && elementType == typeof(object))
                {
                    values = decoder
                        .ReadVariantArray(fieldName)
                        ?.Select(variant => variant.Value)
                        .ToArray();
                }
                else
                {
                    // Resolves to the type-based ReadArray below, reading encodedType's
                    // one-dimensional array type and passing elementType as the unwrap target.
                    values = (Array) decoder.ReadArray(fieldName, encodedType.MakeArrayType(), elementType);
                }
            }
            else
            {
                // Array.CreateInstance throws for a negative length; a zero length gives an empty
                // array and nothing is read.
                values = Array.CreateInstance(elementType, length);

                if (encodedType == typeof(Variant) && elementType == typeof(object))
                {
                    for (long i = 0; i < length; i++)
                    {
                        // Each variant is read on its own and only its Value is stored, so object
                        // elements receive the unwrapped payload.
                        var variant = decoder.ReadVariant(fieldName);
                        values.SetValue(variant.Value, i);
                    }
                }
                else
                {
                    for (long i = 0; i < length; i++)
                    {
                        // Each element goes through the Read dispatcher, so enums, wrapped types
                        // and data types are handled per element.
                        var value = decoder.Read(fieldName, encodedType);
                        values.SetValue(value, i);
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// Reads one scalar of the numeric type named by typeCode and wraps it, together with that
        /// code, in a Number.
        /// </summary>
        public static Number ReadNumber(this IDecoder decoder, string fieldName, TypeCode typeCode)
        {
            // The span SByte..Decimal covers the eleven numeric TypeCode members, and each has a
            // branch below, so value is set for every code inside it.
            Verify.IsBetween(typeCode, nameof(typeCode), TypeCode.SByte, TypeCode.Decimal);

            object value = null;

            if (typeCode == TypeCode.SByte)
            {
                value = decoder.ReadSByte(fieldName);
            }
            else if (typeCode == TypeCode.Byte)
            {
                value = decoder.ReadByte(fieldName);
            }
            else if (typeCode == TypeCode.Int16)
            {
                value = decoder.ReadInt16(fieldName);
            }
            else if (typeCode == TypeCode.UInt16)
            {
                value = decoder.ReadUInt16(fieldName);
            }
            else if (typeCode == TypeCode.Int32)
            {
                value = decoder.ReadInt32(fieldName);
            }
            else if (typeCode == TypeCode.UInt32)
            {
                value = decoder.ReadUInt32(fieldName);
            }
            else if (typeCode == TypeCode.Int64)
            {
                value = decoder.ReadInt64(fieldName);
            }
            else if (typeCode == TypeCode.UInt64)
            {
                value = decoder.ReadUInt64(fieldName);
            }
            else if (typeCode == TypeCode.Single)
            {
                value = decoder.ReadFloat(fieldName);
            }
            else if (typeCode == TypeCode.Double)
            {
                value = decoder.ReadDouble(fieldName);
            }
            else if (typeCode == TypeCode.Decimal)
            {
                // Decimal is read as a double and converted, so it carries only double precision.
                // The explicit conversion throws OverflowException for NaN, infinity or values
                // outside decimal's range.
                value = (decimal) decoder.ReadDouble(fieldName);
            }

            return new Number(value, typeCode);
        }

        /// <summary>
        /// Reads a rectangular array as an Int32 array of dimension lengths followed by the
        /// elements in row-major order, each read through Read under fieldName.
        /// </summary>
        static Array ReadMultiDimensionalArray(IDecoder decoder, string fieldName, Type valueType)
        {
            var dimensions = decoder.ReadInt32Array(fieldName);

            // A null dimension list gives a null array, and no elements are read.
            if (dimensions is null)
            {
                return null;
            }

            var arrayType = valueType.GetArrayRank();

            // The number of lengths must equal the rank of valueType, for example two lengths for
            // int[,]; any other count is a decoding error.
            if (dimensions.Count != arrayType)
            {
                throw ServiceResultException.Create(StatusCodes.BadDecodingError, ErrorMessages.Decoder_MultiDimensionalArrayDecodingError, fieldName, dimensions.Count, arrayType);
            }

            // Worked example: lengths [2, 3] give 1*2 = 2, then 2*3 = 6. The check runs after each
            // multiplication, so a negative length or a product past Int32.MaxValue, such as
            // [70000, 70000] reaching 4,900,000,000, is caught before allocation. A zero length
            // makes the total 0, and no element is read.
            long totalLength = 1;
            foreach (int dimension in dimensions)
            {
                totalLength *= dimension;
                if (dimension < 0 || totalLength > Int32.MaxValue)
                {
                    throw ServiceResultException.Create(StatusCodes.BadDecodingError, ErrorMessages.Decoder_MultiDimensionalArrayDimensionOutOfRange, fieldName);
                }
            }

            // A positive MaxArrayLength in the global message context caps the total element
            // count; zero or less disables the cap.
            int maxArrayLength = ServiceMessageContext.GlobalContext.MaxArrayLength;
            if (maxArrayLength > 0 && totalLength > maxArrayLength)
            {
                throw ServiceResultException.Create(StatusCodes.BadEncodingLimitsExceeded, ErrorMessages.Decoder_MaxArrayLengthExceeded, maxArrayLength, totalLength);
            }

            var elementType = valueType.GetElementType();
            var values = Array.CreateInstance(elementType, dimensions.ToArray());
            // position is an odometer over the indices and starts at all zeros.
            var position = new int[arrayType];

            for (long i = 0; i < totalLength; i++)
            {
                values.SetValue(decoder.Read(fieldName, elementType), position);

                // Advances the last index first and carries into earlier ones when an index
                // reaches its dimension length. For [2, 3] the order is (0,0), (0,1), (0,2),
                // (1,0), (1,1), (1,2). After the final element every index wraps back to zero,
                // which has no effect because the loop then ends.
                for (int j = arrayType - 1; j >= 0; j--)
                {
                    ref int current = ref position[j];

                    if (++current < values.GetLength(j))
                    {
                        break;
                    }

                    position[j] = 0;
                }
            }

            return values;
        }

        /// <summary>
        /// Maps a one-dimensional array type to the matching decoder array call; the ?. on each
        /// call keeps a null array as null instead of making it empty. OpcNodeId, OpcText and
        /// OpcValue arrays are built element by element from the stack types, and object[] holds
        /// each variant's Value.
        /// </summary>
        static object ReadArray(this IDecoder decoder, string fieldName, Type valueType, Type targetValueType)
        {
            if (valueType == typeof(bool[]))
            {
                return decoder.ReadBooleanArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(byte[]))
            {
                return decoder.ReadByteArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(sbyte[]))
            {
                return decoder.ReadSByteArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(ByteString[]))
            {
                return decoder.ReadByteStringArray(fieldName)?
                    .Select(item => (ByteString) item)
                    .ToArray();
            }

            if (valueType == typeof(short[]))
            {
                return decoder.ReadInt16Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(ushort[]))
            {
                return decoder.ReadUInt16Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(int[]))
            {
                return decoder.ReadInt32Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(uint[]))
            {
                return decoder.ReadUInt32Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(long[]))
            {
                return decoder.ReadInt64Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(ulong[]))
            {
                return decoder.ReadUInt64Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(float[]))
            {
                return decoder.ReadFloatArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(double[]))
            {
                return decoder.ReadDoubleArray(fieldName)?.ToArray();
            }

            // Decimal elements are read as doubles and converted one by one, with the same
            // precision and range limits as the scalar conversion.
            if (valueType == typeof(decimal[]))
            {
                return decoder.ReadDoubleArray(fieldName)?
                    .Select(item => new decimal(item))
                    .ToArray();
            }

            if (valueType == typeof(string[]))
            {
                return decoder.ReadStringArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(DateTime[]))
            {
                return decoder.ReadDateTimeArray(fieldName)?.ToArray();
            }

            // Guid[] converts each decoded Uuid to Guid, while Uuid[] below returns the decoder's
            // items unchanged.
            if (valueType == typeof(Guid[]))
            {
                return decoder.ReadGuidArray(fieldName)?
                    .Select(item => (Guid) item)
                    .ToArray();
            }

            if (valueType == typeof(Uuid[]))
            {
                return decoder.ReadGuidArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(System.Xml.XmlElement[]))
            {
                return decoder.ReadXmlElementArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(OpcNodeId[]))
            {
                return decoder.ReadNodeIdArray(fieldName)?
                    .Select(item => new OpcNodeId(item))
                    .ToArray();
            }

            if (valueType == typeof(NodeId[]))
            {
                return decoder.ReadNodeIdArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(ExpandedNodeId[]))
            {
                return decoder.ReadExpandedNodeIdArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(StatusCode[]))
            {
                return decoder.ReadStatusCodeArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(DiagnosticInfo[]))
            {
                return decoder.ReadDiagnosticInfoArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(QualifiedName[]))
            {
                return decoder.ReadQualifiedNameArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(OpcText[]))
            {
                return decoder.ReadLocalizedTextArray(fieldName)?
                    .Select(item => new OpcText(item))
                    .ToArray();
            }

            if (valueType == typeof(LocalizedText[]))
            {
                return decoder.ReadLocalizedTextArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(object[]))
            {
                return decoder.ReadVariantArray(fieldName)?
                    .Select(item => item.Value)
                    .ToArray();
            }

            if (valueType == typeof(Variant[]))
            {
                return decoder.ReadVariantArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(OpcValue[]))
            {
                return decoder.ReadDataValueArray(fieldName)?
                    .Select(item => new OpcValue(item))
                    .ToArray();
            }

            if (valueType == typeof(DataValue[]))
            {
                return decoder.ReadDataValueArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(ExtensionObject[]))
            {
                return decoder.ReadExtensionObjectArray(fieldName)?.ToArray();
            }

            // None of the fixed array types matched, so the element type chooses among enum,
            // OpcData data type and IEncodeable; anything else yields null.
            var elementType = valueType.GetElementType();

            if (elementType.IsEnum)
            {
                var underlyingEnumerationType = Enum.GetUnderlyingType(elementType);

                // Enums backed by Int32 use the decoder's own enumerated encoding.
                if (underlyingEnumerationType == typeof(int))
                {
                    return decoder.ReadEnumeratedArray(fieldName, elementType);
                }

                // Other enums are read through this same method as arrays of their underlying
                // type. For an enum over byte, a byte[] of [1, 2] is read, each item is turned
                // into the enum by Enum.ToObject, and the object[] is copied into a typed enum
                // array so the result has the enum's element type.
                valueType = underlyingEnumerationType.MakeArrayType();

                if (decoder.ReadArray(fieldName, valueType, targetValueType) is Array values)
                {
                    var items = values
                        .OfType<object>()
                        .Select(item => Enum.ToObject(elementType, item))
                        .ToArray();

                    var enumValues = Array.CreateInstance(elementType, items.Length);
                    Array.Copy(items, enumValues, items.Length);
                    return enumValues;
                }

                return null;
            }
            else if (OpcData.IsDataType(elementType))
            {
                // Data types are decoded as arrays of their encodeable form and then unwrapped
                // back into elementType.
                var encodableType = OpcData.GetEncodableType(elementType);
                return OpcData.Unwrap(decoder.ReadEncodeableArray(fieldName, encodableType), elementType);
            }
            else if (elementType.Implements(typeof(IEncodeable)))
            {
                var values = decoder.ReadEncodeableArray(fieldName, elementType);

                // Encodeables that hold a value are unwrapped into targetValueType; other
                // encodeables are returned as decoded.
                if (elementType.Implements(typeof(OpcData.IValueHolder)))
                {
                    return OpcData.Unwrap(values, targetValueType);
                }

                return values;
            }

            return default;
        }

        /// <summary>
        /// Reads one scalar by exact type match, in the same order as the array switch; an
        /// unsupported type yields null.
        /// </summary>
        static object ReadValue(IDecoder decoder, string fieldName, Type valueType)
        {
            // Nullable<T> is reduced to T first, so int? is read exactly like int.
            valueType = Nullable.GetUnderlyingType(valueType) ?? valueType;

            /* Initial Ua Types */
            if (valueType == typeof(bool))
            {
                return decoder.ReadBoolean(fieldName);
            }

            if (valueType == typeof(byte))
            {
                return decoder.ReadByte(fieldName);
            }

            if (valueType == typeof(sbyte))
            {
                return decoder.ReadSByte(fieldName);
            }

            if (valueType == typeof(ByteString))
            {
                return (ByteString) decoder.ReadByteString(fieldName);
            }

            if (valueType == typeof(Number))
            {
                return decoder.ReadNumber(fieldName, TypeCode.Byte);
            }

            if (valueType == typeof(short))
            {
                return decoder.ReadInt16(fieldName);
            }

            if (valueType == typeof(ushort))
            {
                return decoder.ReadUInt16(fieldName);
            }

            if (valueType == typeof(int))
            {
                return decoder.ReadInt32(fieldName);
            }

            if (valueType == typeof(uint))
            {
                return decoder.ReadUInt32(fieldName);
            }

            if (valueType == typeof(long))
            {
                return decoder.ReadInt64(fieldName);
            }

            if (valueType == typeof(ulong))
            {
                return decoder.ReadUInt64(fieldName);
            }

            if (valueType == typeof(float))
            {
                return decoder.ReadFloat(fieldName);
            }

            if (valueType == typeof(double))
            {
                return decoder.ReadDouble(fieldName);
            }

            if (valueType == typeof(decimal))
            {
                return new decimal(decoder.ReadDouble(fieldName));
            }

            if (valueType == typeof(string))
            {
                return decoder.ReadString(fieldName);
            }

            if (valueType == typeof(DateTime))
            {
                return decoder.ReadDateTime(fieldName);
            }

            if (valueType == typeof(Guid))
            {
                return (Guid) decoder.ReadGuid(fieldName);
            }

            if (valueType == typeof(Uuid))
            {
                return decoder.ReadGuid(fieldName);
            }

            if (valueType == typeof(System.Xml.XmlElement))
            {
                return decoder.ReadXmlElement(fieldName);
            }

            /* Advanced Ua Types */
            if (valueType == typeof(OpcNodeId))
            {
                return new OpcNodeId(decoder.ReadNodeId(fieldName));
            }

            if (valueType == typeof(NodeId))
            {
                return decoder.ReadNodeId(fieldName);
            }

            if (valueType == typeof(ExpandedNodeId))
            {
                return decoder.ReadExpandedNodeId(fieldName);
            }

            if (valueType == typeof(StatusCode))
            {
                return decoder.ReadStatusCode(fieldName);
            }

            if (valueType == typeof(DiagnosticInfo))
            {
                return decoder.ReadDiagnosticInfo(fieldName);
            }

            if (valueType == typeof(QualifiedName))
            {
                return decoder.ReadQualifiedName(fieldName);
            }

            if (valueType == typeof(OpcText))
            {
                return new OpcText(decoder.ReadLocalizedText(fieldName));
            }

            if (valueType == typeof(LocalizedText))
            {
                return decoder.ReadLocalizedText(fieldName);
            }

            if (valueType == typeof(object))
            {
                // An object target receives only the Variant's Value, without the variant's type
                // information.
                return decoder.ReadVariant(fieldName).Value;
            }

            if (valueType == typeof(Variant))
            {
                return decoder.ReadVariant(fieldName);
            }

            if (valueType == typeof(OpcValue))
            {
                return new OpcValue(decoder.ReadDataValue(fieldName));
            }

            if (valueType == typeof(DataValue))
            {
                return decoder.ReadDataValue(fieldName);
            }

            if (valueType == typeof(ExtensionObject))
            {
                return decoder.ReadExtensionObject(fieldName);
            }

            if (valueType.IsEnum)
            {
                var underlyingEnumerationType = Enum.GetUnderlyingType(valueType);

                if (underlyingEnumerationType == typeof(int))
                {
                    return decoder.ReadEnumerated(fieldName, valueType);
                }

                // Enums not backed by Int32 recurse with the underlying integral type, and the
                // result is converted with Enum.ToObject; a null read stays null.
                var value = ReadValue(decoder, fieldName, underlyingEnumerationType);

                if (value is null)
                {
                    return null;
                }

                return Enum.ToObject(valueType, value);
            }
            else if (OpcData.IsDataType(valueType))
            {
                // Data types are decoded in their encodeable form and unwrapped to the held value.
                var encodableType = OpcData.GetEncodableType(valueType);
                return OpcData.Unwrap(decoder.ReadEncodeable(fieldName, encodableType, null));
            }
            else if (valueType.Implements(typeof(IEncodeable)))
            {
                var value = decoder.ReadEncodeable(fieldName, valueType, null);

                if (valueType.Implements(typeof(OpcData.IValueHolder)))
                {
                    return OpcData.Unwrap(value);
                }

                return value;
            }

            return default;
        }
    }
}

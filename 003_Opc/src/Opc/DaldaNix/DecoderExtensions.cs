/*
 * Decodes values from an OPC UA IDecoder when the target CLR type is only known at run time. Read
 * picks one of three paths: a multi-dimensional array, a one-dimensional array, or a single value.
 * The array and single-value paths compare the type against a fixed list and call the matching
 * typed decoder method. OpcNodeId, OpcText and OpcValue are built from the decoded stack objects,
 * Decimal is read as a Double and cast, and enums whose underlying type is not Int32 are read as
 * that integer type and converted. Types known to OpcData, and other IEncodeable types, are read
 * as encodeables. A type that matches nothing yields null rather than an exception.
 */
using System;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    internal static class DecoderExtensions
    {
        #region Public Methods

        /// <summary>
        /// The stack's EncodingType value is cast to OpcEncodingType by its number, so both enums
        /// must give each encoding the same value.
        /// </summary>
        public static OpcEncodingType GetEncodingType(this IDecoder decoder)
        {
            return (OpcEncodingType)decoder.EncodingType;
        }

        /// <summary>
        /// Only a BinaryDecoder exposes a stream position, so any other decoder yields -1.
        /// </summary>
        public static Int32 GetPosition(this IDecoder decoder)
        {
            return ((decoder as BinaryDecoder)?.Position) ?? -1;
        }

        public static Boolean IsBinary(this IDecoder decoder)
        {
            return decoder.EncodingType == EncodingType.Binary;
        }

        /// <summary>
        /// Returns defaultValue when the non-generic Read yields null (unsupported type or null
        /// array) or an object that is not a T. A boxed Int32 still matches when T is Int32?.
        /// </summary>
        public static T Read<T>(this IDecoder decoder, String fieldName, T defaultValue = default)
        {
            var valueType = typeof(T);
            if (decoder.Read(fieldName, valueType) is T value)
                return value;

            return defaultValue;
        }

        /// <summary>
        /// The rank test must come first, because multi-dimensional arrays are also IsArray and
        /// would otherwise reach the one-dimensional path. No type-list entry there matches them,
        /// so they would decode as null.
        /// </summary>
        public static object Read(this IDecoder decoder, String fieldName, Type valueType)
        {
            if (valueType.IsArray &&
                valueType.GetArrayRank() > 1)
            {
                return decoder.ReadMultiDimensionalArray(fieldName, valueType);
            }

            if (valueType.IsArray)
            {
                // The array type is passed both as the type to read and as the target type that
                // OpcData.Unwrap later receives.
                return decoder.ReadArray(fieldName, valueType, valueType);
            }

            return decoder.ReadValue(fieldName, valueType);
        }

        /// <summary>
        /// With lengthIsLeading the stream carries its own count, so length is ignored and
        /// encodedType is the element type read through the array dispatch. Otherwise exactly
        /// length elements are read one after another under the same fieldName. In both cases a
        /// Variant-encoded object array is reduced to the Variants' inner values.
        /// </summary>
        public static Array ReadArray(
            this IDecoder decoder,
            String fieldName, Type encodedType, Type elementType, Int64 length, Boolean lengthIsLeading)
        {
            Array values = null;

            if (lengthIsLeading)
            {
                if (encodedType == typeof(Variant) &&
                    elementType == typeof(object))
                {
                    values = decoder
                        .ReadVariantArray(fieldName)
                        ?.Select(variant => variant.Value)
                        ?.ToArray();
                }
                else
                {
                    // MakeArrayType turns an element type into its array type, for example Int32
                    // into Int32[], which is the form the private ReadArray dispatch matches on.
                    values = (Array)decoder.ReadArray(fieldName, encodedType.MakeArrayType(), elementType);
                }
            }
            else
            {
                // The caller-supplied length sizes the array up front, and a length of 0 returns
                // an empty array without reading anything.
                values = Array.CreateInstance(elementType, new[] { length });

                if (encodedType == typeof(Variant) &&
                    elementType == typeof(object))
                {
                    for (Int64 index = 0; index < length; index++)
                    {
                        Variant variant = decoder.ReadVariant(fieldName);
                        values.SetValue(variant.Value, index);
                    }
                }
                else
                {
                    for (Int64 index = 0; index < length; index++)
                    {
                        // Each element goes through the general Read, so any type that Read
                        // supports can be an element type here.
                        Object value = decoder.Read(fieldName, encodedType);
                        values.SetValue(value, index);
                    }
                }
            }

            return values;
        }

        /// <summary>
        /// In TypeCode the range SByte..Decimal holds exactly the eleven codes handled below, so
        /// once the guard passes one branch always assigns value.
        /// </summary>
        public static Number ReadNumber(this IDecoder decoder, String fieldName, TypeCode typeCode)
        {
            typeCode.MustBeInInclusiveRange(nameof(typeCode), TypeCode.SByte, TypeCode.Decimal);

            Object value = null;
            if (typeCode == TypeCode.SByte)
                value = decoder.ReadSByte(fieldName);
            else if (typeCode == TypeCode.Byte)
                value = decoder.ReadByte(fieldName);
            else if (typeCode == TypeCode.Int16)
                value = decoder.ReadInt16(fieldName);
            else if (typeCode == TypeCode.UInt16)
                value = decoder.ReadUInt16(fieldName);
            else if (typeCode == TypeCode.Int32)
                value = decoder.ReadInt32(fieldName);
            else if (typeCode == TypeCode.UInt32)
                value = decoder.ReadUInt32(fieldName);
            else if (typeCode == TypeCode.Int64)
                value = decoder.ReadInt64(fieldName);
            else if (typeCode == TypeCode.UInt64)
                value = decoder.ReadUInt64(fieldName);
            else if (typeCode == TypeCode.Single)
                value = decoder.ReadFloat(fieldName);
            else if (typeCode == TypeCode.Double)
                value = decoder.ReadDouble(fieldName);
            else if (typeCode == TypeCode.Decimal)
                value = (Decimal)decoder.ReadDouble(fieldName);

            return new Number(value, typeCode);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The dimension lengths are read first as an Int32 array under fieldName, followed by the
        /// elements in row-major order under the same name. If the dimensions are null, the result
        /// is null.
        /// </summary>
        private static Array ReadMultiDimensionalArray(this IDecoder decoder, String fieldName, Type valueType)
        {
            Int64 length;
            Int32 index;

            var dimensions = decoder.ReadInt32Array(fieldName);
            if (dimensions == null)
                return null;

            var rank = valueType.GetArrayRank();
            if (dimensions.Count != rank)
            {
                var message = "The field '{0}' states {1} dimensions instead of {2}.";
                throw ServiceResultException.Create(
                    StatusCodes.BadDecodingError, message, fieldName, dimensions.Count, rank);
            }

            // The product is checked after every step. Each size and each earlier product is at
            // most Int32.MaxValue, so the Int64 product cannot overflow before the test. For
            // example, dimensions [3, 4] give 12, while a negative size fails even when the
            // product is small.
            length = 1;
            foreach (var size in dimensions)
            {
                length *= size;
                if (size < 0 ||
                    length > Int32.MaxValue)
                {
                    throw ServiceResultException.Create(
                        StatusCodes.BadDecodingError, "The field '{0}' states invalid dimensions.", fieldName);
                }
            }

            // A MaxArrayLength of zero or less disables this limit, and the value is taken from
            // the process-wide global message context.
            var maxArrayLength = ServiceMessageContext.GlobalContext.MaxArrayLength;
            if (maxArrayLength > 0 &&
                length > maxArrayLength)
            {
                throw ServiceResultException.Create(
                    StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}", maxArrayLength, length);
            }

            var elementType = valueType.GetElementType();
            var values = Array.CreateInstance(elementType, dimensions.ToArray());
            // The indices advance like an odometer with the last dimension fastest. For dimensions
            // [2, 3] the order is (0,0), (0,1), (0,2), (1,0), (1,1), (1,2). A zero dimension makes
            // length 0, so nothing is read.
            var indices = new Int32[rank];

            for (Int64 count = 0; count < length; count++)
            {
                values.SetValue(decoder.Read(fieldName, elementType), indices);

                for (index = rank - 1; index >= 0; index--)
                {
                    // When the current dimension is not exhausted, the loop stops. Otherwise that
                    // index resets to 0 and the carry moves to the dimension to its left.
                    if (++indices[index] < values.GetLength(index))
                        break;

                    indices[index] = 0;
                }
            }

            return values;
        }

        /// <summary>
        /// valueType is always a one-dimensional array type. targetValueType is kept unchanged
        /// through the enum recursion so it can reach OpcData.Unwrap. Each match converts the
        /// decoder's collection with ToArray, and a null collection stays null through the ?.
        /// chain.
        /// </summary>
        private static object ReadArray(this IDecoder decoder, String fieldName, Type valueType, Type targetValueType)
        {
            if (valueType == typeof(Boolean[]))
            {
                return decoder.ReadBooleanArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(Byte[]))
            {
                return decoder.ReadByteArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(SByte[]))
            {
                return decoder.ReadSByteArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(ByteString[]))
            {
                return decoder.ReadByteStringArray(fieldName)?.Select(item => (ByteString)item)?.ToArray();
            }

            if (valueType == typeof(Int16[]))
            {
                return decoder.ReadInt16Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(UInt16[]))
            {
                return decoder.ReadUInt16Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(Int32[]))
            {
                return decoder.ReadInt32Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(UInt32[]))
            {
                return decoder.ReadUInt32Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(Int64[]))
            {
                return decoder.ReadInt64Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(UInt64[]))
            {
                return decoder.ReadUInt64Array(fieldName)?.ToArray();
            }

            if (valueType == typeof(Single[]))
            {
                return decoder.ReadFloatArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(Double[]))
            {
                return decoder.ReadDoubleArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(Decimal[]))
            {
                // Decimal arrays are read as Double arrays and each item is converted, with the
                // same precision and overflow rules as the scalar case.
                return decoder.ReadDoubleArray(fieldName)?.Select(item => (Decimal)item)?.ToArray();
            }

            if (valueType == typeof(String[]))
            {
                return decoder.ReadStringArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(DateTime[]))
            {
                return decoder.ReadDateTimeArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(Guid[]))
            {
                // Guid[] casts each decoded Uuid to Guid, whereas a requested Uuid[] below keeps
                // the stack type.
                return decoder.ReadGuidArray(fieldName)?.Select(item => (Guid)item)?.ToArray();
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
                // Each NodeId is wrapped in an OpcNodeId. A plain NodeId[] is returned unwrapped
                // by the next branch.
                return decoder.ReadNodeIdArray(fieldName)?.Select(item => new OpcNodeId(item))?.ToArray();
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
                return decoder.ReadLocalizedTextArray(fieldName)?.Select(item => new OpcText(item))?.ToArray();
            }

            if (valueType == typeof(LocalizedText[]))
            {
                return decoder.ReadLocalizedTextArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(object[]))
            {
                // object[] holds the Variants' inner values, while Variant[] below keeps the
                // Variant wrappers.
                return decoder.ReadVariantArray(fieldName)?.Select(item => item.Value)?.ToArray();
            }

            if (valueType == typeof(Variant[]))
            {
                return decoder.ReadVariantArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(OpcValue[]))
            {
                return decoder.ReadDataValueArray(fieldName)?.Select(item => new OpcValue(item))?.ToArray();
            }

            if (valueType == typeof(DataValue[]))
            {
                return decoder.ReadDataValueArray(fieldName)?.ToArray();
            }

            if (valueType == typeof(ExtensionObject[]))
            {
                return decoder.ReadExtensionObjectArray(fieldName)?.ToArray();
            }

            // Only element types not listed above reach this point: enums, OpcData data types and
            // IEncodeable types. Anything else yields null.
            var elementType = valueType.GetElementType();
            if (elementType.IsEnum)
            {
                var elementTypeCode = Enum.GetUnderlyingType(elementType);
                // Int32-backed enums use the decoder's own enumerated reader. For other enums the
                // array is read as its underlying integer type by recursion and each item is
                // converted. For example, an enum based on Byte is read through ReadByteArray and
                // every byte becomes an enum value.
                if (elementTypeCode == typeof(Int32))
                {
                    return decoder.ReadEnumeratedArray(fieldName, elementType);
                }
                else
                {
                    valueType = elementTypeCode.MakeArrayType();

                    var values = decoder.ReadArray(fieldName, valueType, targetValueType) as Array;
                    if (values != null)
                    {
                        var items = values
                            .OfType<object>()
                            .Select(item => Enum.ToObject(elementType, item))
                            .ToArray();

                        // items is an object[] of boxed enum values. Copying them into a typed
                        // array makes the result an E[] rather than object[].
                        var enumValues = Array.CreateInstance(elementType, items.Length);
                        Array.Copy(items, enumValues, items.Length);
                        return enumValues;
                    }

                    return null;
                }
            }

            if (OpcData.IsDataType(elementType))
            {
                // OpcData maps the data type to the encodeable type that is actually on the wire.
                // The decoded encodeables are then handed to OpcData.Unwrap together with the
                // element type.
                var encodableType = OpcData.GetEncodableType(elementType);
                var encodables = decoder.ReadEncodeableArray(fieldName, encodableType);

                return OpcData.Unwrap(encodables, elementType);
            }

            if (elementType.Implements(typeof(IEncodeable)))
            {
                var values = decoder.ReadEncodeableArray(fieldName, elementType);

                // Encodeables that also implement OpcData.IEncodable are passed through
                // OpcData.Unwrap with targetValueType. Other encodeables are returned as decoded.
                if (elementType.Implements(typeof(OpcData.IEncodable)))
                    return OpcData.Unwrap(values, targetValueType);

                return values;
            }

            return null;
        }

        /// <summary>
        /// Nullable types are reduced to their underlying type first, so Int32? is read exactly
        /// like Int32. Types that match nothing return null.
        /// </summary>
        private static object ReadValue(this IDecoder decoder, String fieldName, Type valueType)
        {
            valueType = Nullable.GetUnderlyingType(valueType) ?? valueType;
            if (valueType == typeof(Boolean))
            {
                return decoder.ReadBoolean(fieldName);
            }

            if (valueType == typeof(Byte))
            {
                return decoder.ReadByte(fieldName);
            }

            if (valueType == typeof(SByte))
            {
                return decoder.ReadSByte(fieldName);
            }

            if (valueType == typeof(ByteString))
            {
                return (ByteString)decoder.ReadByteString(fieldName);
            }

            if (valueType == typeof(Number))
            {
                // A Number field is read through ReadNumber with the Byte type code, so a single
                // byte is consumed.
                return decoder.ReadNumber(fieldName, TypeCode.Byte);
            }

            if (valueType == typeof(Int16))
            {
                return decoder.ReadInt16(fieldName);
            }

            if (valueType == typeof(UInt16))
            {
                return decoder.ReadUInt16(fieldName);
            }

            if (valueType == typeof(Int32))
            {
                return decoder.ReadInt32(fieldName);
            }

            if (valueType == typeof(UInt32))
            {
                return decoder.ReadUInt32(fieldName);
            }

            if (valueType == typeof(Int64))
            {
                return decoder.ReadInt64(fieldName);
            }

            if (valueType == typeof(UInt64))
            {
                return decoder.ReadUInt64(fieldName);
            }

            if (valueType == typeof(Single))
            {
                return decoder.ReadFloat(fieldName);
            }

            if (valueType == typeof(Double))
            {
                return decoder.ReadDouble(fieldName);
            }

            if (valueType == typeof(Decimal))
            {
                // Decimal goes through ReadDouble like the array case, and NaN or an infinity
                // throws on the cast.
                return (Decimal)decoder.ReadDouble(fieldName);
            }

            if (valueType == typeof(String))
            {
                return decoder.ReadString(fieldName);
            }

            if (valueType == typeof(DateTime))
            {
                return decoder.ReadDateTime(fieldName);
            }

            if (valueType == typeof(Guid))
            {
                // Guid is produced by casting the decoded Uuid, and a requested Uuid is returned
                // as decoded.
                return (Guid)decoder.ReadGuid(fieldName);
            }

            if (valueType == typeof(Uuid))
            {
                return decoder.ReadGuid(fieldName);
            }

            if (valueType == typeof(System.Xml.XmlElement))
            {
                return decoder.ReadXmlElement(fieldName);
            }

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
                // object receives the Variant's inner value, and Variant below keeps the wrapper.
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
                // Int32-backed enums use ReadEnumerated. Others are read as their underlying
                // integer through Read and then converted with Enum.ToObject.
                var valueTypeCode = Enum.GetUnderlyingType(valueType);
                if (valueTypeCode == typeof(Int32))
                {
                    return decoder.ReadEnumerated(fieldName, valueType);
                }
                else
                {
                    var value = decoder.Read(fieldName, valueTypeCode);
                    // A null read is passed on as null instead of being given to Enum.ToObject.
                    if (value == null)
                        return null;

                    return Enum.ToObject(valueType, value);
                }
            }

            if (OpcData.IsDataType(valueType))
            {
                var encodableType = OpcData.GetEncodableType(valueType);
                var encodable = decoder.ReadEncodeable(fieldName, encodableType);
                // The encodeable is read as the type OpcData maps to and then handed to
                // OpcData.Unwrap.
                return OpcData.Unwrap(encodable);
            }

            if (valueType.Implements(typeof(IEncodeable)))
            {
                // No encodeable type id is passed, so the encodeable is read by its CLR type
                // alone.
                var value = decoder.ReadEncodeable(fieldName, valueType, null);
                if (valueType.Implements(typeof(OpcData.IEncodable)))
                    return OpcData.Unwrap(value);

                return value;
            }

            return null;
        }

        #endregion
    }
}

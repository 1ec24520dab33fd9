namespace Opc.DaldaNix
{
    using Opc.Ua;
    using System;
    using System.Linq;
    using System.Xml;

    /// <summary>
    ///   Defines extension methods for <see cref="IEncoder"/>.
    /// </summary>
    internal static class EncoderExtensions
    {
        #region Methods

        /// <summary>
        ///   Gets the encoding type of the specified encoder.
        /// </summary>
        /// <param name="encoder">
        ///   The encoder for which to get the encoding type.
        /// </param>
        /// <returns>
        ///   A <see cref="OpcEncodingType"/> that defines the format
        ///   used by the <paramref name="encoder"/>.
        /// </returns>
        public static OpcEncodingType GetEncodingType(this IEncoder encoder) =>
            (OpcEncodingType)encoder.EncodingType;

        /// <summary>
        ///   Gets the position of the specified encoder.
        /// </summary>
        /// <remarks>
        ///   This method is only valid for an encoder that uses binary format.
        ///   Encoders using <see cref="BinaryEncoder"/> have a <c>Position</c>
        ///   property that reveals the <see cref="int"/> position in bytes.
        ///   For other encoder types this method returns <c>-1</c>.
        /// </remarks>
        /// <param name="encoder">
        ///   The encoder for which to get the position.
        /// </param>
        /// <returns>
        ///   An <see cref="int"/> that indicates the position of
        ///   the <paramref name="encoder"/> in bytes.
        /// </returns>
        public static int GetPosition(this IEncoder encoder)
        {
            // Only a BinaryEncoder exposes a byte offset, so every other encoder yields -1 and
            // callers must treat it as "no position available".
            if (encoder is BinaryEncoder binaryEncoder)
                return binaryEncoder.Position;

            return -1;
        }

        /// <summary>
        ///   Determines if the specified encoder uses binary format.
        /// </summary>
        /// <param name="encoder">
        ///   The encoder to check.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the <paramref name="encoder"/> is using
        ///   binary format when serializing; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsBinary(this IEncoder encoder) =>
            encoder.EncodingType == EncodingType.Binary;

        /// <summary>
        ///   Writes a value in an implicit way. The type is determind
        ///   from generic argument.
        /// </summary>
        /// <typeparam name="T">
        ///   The type of the value to write.
        /// </typeparam>
        /// <param name="encoder">
        ///   The encoder to write to.
        /// </param>
        /// <param name="fieldName">
        ///   The name of the value to write. This parameter can be <c>null</c>.
        /// </param>
        /// <param name="value">
        ///   The value to write.
        /// </param>
        public static void Write<T>(this IEncoder encoder, string fieldName, T value = default)
        {
            // The static type T picks the branch, not the runtime type: Write<object>("x", 5) is
            // wrapped in a Variant, while Write<int>("x", 5) goes to WriteInt32.
            var valueType = typeof(T);

            encoder.Write(fieldName, value, valueType);
        }

        /// <summary>
        ///   Writes a value in an explicit way. The type is defined
        ///   by a further parameter.
        /// </summary>
        /// <param name="encoder">
        ///   The encoder to write to.
        /// </param>
        /// <param name="fieldName">
        ///   The name of the value to write. This parameter can be <c>null</c>.
        /// </param>
        /// <param name="value">
        ///   The value to write.
        /// </param>
        /// <param name="valueType">
        ///   The type of the value to write.
        /// </param>
        public static void Write(this IEncoder encoder, string fieldName, object value, Type valueType)
        {
            // The rank test must come before the plain IsArray test, because typeof(int[,]) never
            // equals typeof(int[]) and a multi-dimensional array would match none of the typed
            // branches in WriteArray.
            if (valueType.IsArray && valueType.GetArrayRank() > 1)
            {
                WriteMultiDimensionalArray(encoder, fieldName, value, valueType);
                return;
            }

            if (valueType.IsArray)
            {
                encoder.WriteArray(fieldName, value, valueType);
                return;
            }

            WriteValue(encoder, fieldName, value, valueType);
        }

        /// <summary>
        ///   Writes an array with values in an explicit way.
        /// </summary>
        /// <param name="encoder">
        ///   The encoder to write to.
        /// </param>
        /// <param name="fieldName">
        ///   The name of the value to write. This parameter can be <c>null</c>.
        /// </param>
        /// <param name="value">
        ///   The value to write.
        /// </param>
        /// <param name="encodedType">
        ///   The type used to encode the values in the <paramref name="value"/>.
        ///   This parameter can be <c>null</c>.
        /// </param>
        /// <param name="elementType">
        ///   The type of the values in the <paramref name="value"/>.
        /// </param>
        /// <param name="length">
        ///   The length of the <paramref name="value"/> array.
        /// </param>
        /// <param name="lengthIsLeading">
        ///   The value indicates if the <paramref name="length"/>
        ///   should be written.
        /// </param>
        public static void WriteArray(
            this IEncoder encoder,
            string fieldName,
            object value,
            Type encodedType,
            Type elementType,
            long length,
            bool lengthIsLeading)
        {
            // A value that is not an Array, including null, writes nothing at all, not even an
            // empty or null array.
            if (value is Array array)
            {
                // A non-null encodedType replaces elementType for both paths below.
                elementType = encodedType ?? elementType;

                if (lengthIsLeading)
                {
                    // With a leading length the typed array writer is used, which carries the
                    // element count itself, and the length parameter plays no part.
                    encoder.WriteArray(fieldName, array, elementType.MakeArrayType());
                }
                else
                {
                    // Without a leading length each element is written bare under the same field
                    // name, so the reader must already know the count. length must not exceed the
                    // array's length, or GetValue throws IndexOutOfRangeException.
                    for (long index = 0; index < length; index++)
                    {
                        var itemValue = array.GetValue(index);
                        encoder.Write(fieldName, itemValue, elementType);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a Number through the encoder method that matches its stored type code.
        /// </summary>
        public static void WriteNumber(this IEncoder encoder, string fieldName, Number number)
        {
            var typeCode = number.typeCode;
            var value = number.value;

            // Type codes not listed here, such as Boolean, String or Empty, write nothing.
            switch (typeCode)
            {
                case TypeCode.SByte:
                    encoder.WriteSByte(fieldName, (SByte)value);
                    break;
                case TypeCode.Byte:
                    encoder.WriteByte(fieldName, (Byte)value);
                    break;

                case TypeCode.Int16:
                    encoder.WriteInt16(fieldName, (Int16)value);
                    break;
                case TypeCode.UInt16:
                    encoder.WriteUInt16(fieldName, (UInt16)value);
                    break;
                case TypeCode.Int32:
                    encoder.WriteInt32(fieldName, (Int32)value);
                    break;
                case TypeCode.UInt32:
                    encoder.WriteUInt32(fieldName, (UInt32)value);
                    break;
                case TypeCode.Int64:
                    encoder.WriteInt64(fieldName, (Int64)value);
                    break;
                case TypeCode.UInt64:
                    encoder.WriteUInt64(fieldName, (UInt64)value);
                    break;

                case TypeCode.Single:
                    encoder.WriteFloat(fieldName, (Single)value);
                    break;
                case TypeCode.Double:
                    encoder.WriteDouble(fieldName, (Double)value);
                    break;
                case TypeCode.Decimal:
                    // Decimal has no encoder type of its own, so it is narrowed to Double and
                    // digits beyond Double's roughly 15 to 17 significant digits are rounded away.
                    encoder.WriteDouble(fieldName, (Double)(Decimal)value);
                    break;
            }
        }

        /// <summary>
        ///   Writes an array of any supported embedded values or custom
        ///   objects.
        /// </summary>
        /// <param name="encoder">
        ///   The encoder used to write the specified <paramref name="value"/>.
        /// </param>
        /// <param name="fieldName">
        ///   The name of the written value. This parameter can be <c>null</c>.
        /// </param>
        /// <param name="value">
        ///   The value. Only value or custom objects with a corresponding
        ///   type converter are supported.
        /// </param>
        /// <param name="valueType">
        ///   The type of array that should be encoded. The array type may differ
        ///   from the actual runtime type of the <paramref name="value"/>
        ///   to be encoded. Ensure that the <paramref name="valueType"/> is
        ///   the type of the array and not the element type.
        /// </param>
        private static void WriteArray(this IEncoder encoder, string fieldName, object value, Type valueType)
        {
            // Only the enum, data-type and IEncodeable fallbacks at the end use the element type.
            // All earlier branches compare the whole array type.
            var elementType = valueType.GetElementType();

            // Branches match on valueType, not on the runtime type, and cast with "as", so a value
            // whose runtime type differs (for example Int64[] declared as Int32[]) is written as a
            // null array.
            if (valueType == typeof(Boolean[]))
            {
                encoder.WriteBooleanArray(fieldName, value as Boolean[]);

                return;
            }
            if (valueType == typeof(Byte[]))
            {
                encoder.WriteByteArray(fieldName, value as Byte[]);

                return;
            }
            if (valueType == typeof(SByte[]))
            {
                encoder.WriteSByteArray(fieldName, value as SByte[]);

                return;
            }
            if (valueType == typeof(ByteString[]))
            {
                // Each ByteString becomes a Byte[], and a null array stays null through the ?.
                // operator.
                encoder.WriteByteStringArray(fieldName, (value as ByteString[])?.Select((item) => (Byte[])item).ToList());

                return;
            }
            if (valueType == typeof(Int16[]))
            {
                encoder.WriteInt16Array(fieldName, value as Int16[]);

                return;
            }
            if (valueType == typeof(UInt16[]))
            {
                encoder.WriteUInt16Array(fieldName, value as UInt16[]);

                return;
            }
            if (valueType == typeof(Int32[]))
            {
                encoder.WriteInt32Array(fieldName, value as Int32[]);

                return;
            }
            if (valueType == typeof(UInt32[]))
            {
                encoder.WriteUInt32Array(fieldName, value as UInt32[]);

                return;
            }
            if (valueType == typeof(Int64[]))
            {
                encoder.WriteInt64Array(fieldName, value as Int64[]);

                return;
            }
            if (valueType == typeof(UInt64[]))
            {
                encoder.WriteUInt64Array(fieldName, value as UInt64[]);

                return;
            }
            if (valueType == typeof(Single[]))
            {
                encoder.WriteFloatArray(fieldName, value as Single[]);

                return;
            }
            if (valueType == typeof(Double[]))
            {
                encoder.WriteDoubleArray(fieldName, value as Double[]);

                return;
            }
            if (valueType == typeof(Decimal[]))
            {
                // Decimal elements are narrowed to Double, as for single Decimal values.
                encoder.WriteDoubleArray(fieldName, (value as Decimal[])?.Select((item) => (Double)item).ToArray());

                return;
            }
            if (valueType == typeof(String[]))
            {
                encoder.WriteStringArray(fieldName, value as String[]);

                return;
            }
            if (valueType == typeof(DateTime[]))
            {
                encoder.WriteDateTimeArray(fieldName, value as DateTime[]);

                return;
            }
            if (valueType == typeof(Guid[]))
            {
                encoder.WriteGuidArray(fieldName, value as Guid[]);

                return;
            }
            if (valueType == typeof(Uuid[]))
            {
                encoder.WriteGuidArray(fieldName, value as Uuid[]);

                return;
            }
            if (valueType == typeof(XmlElement[]))
            {
                encoder.WriteXmlElementArray(fieldName, value as XmlElement[]);

                return;
            }
            // Under either declared type both NodeId[] and OpcNodeId[] are accepted. Null elements
            // of an OpcNodeId[] become null NodeIds.
            if (valueType == typeof(NodeId[]) || valueType == typeof(OpcNodeId[]))
            {
                if (value is NodeId[] nodeIds)
                    encoder.WriteNodeIdArray(fieldName, nodeIds);

                else if (value is OpcNodeId[] opcNodeIds)
                    encoder.WriteNodeIdArray(fieldName, opcNodeIds.Select(item => (item as IOpcContainer<NodeId>)?.Content).ToArray());

                else
                    encoder.WriteNodeIdArray(fieldName, null);

                return;
            }
            if (valueType == typeof(ExpandedNodeId[]))
            {
                if (value is ExpandedNodeId[] expandedNodeIds)
                    encoder.WriteExpandedNodeIdArray(fieldName, expandedNodeIds);

                else if (value is OpcNodeId[] opcNodeIds)
                    encoder.WriteExpandedNodeIdArray(fieldName, opcNodeIds.Select(item => item.GetExpandedNodeId()).ToArray());

                else
                    encoder.WriteExpandedNodeIdArray(fieldName, null);

                return;
            }
            if (valueType == typeof(StatusCode[]))
            {
                encoder.WriteStatusCodeArray(fieldName, value as StatusCode[]);

                return;
            }
            if (valueType == typeof(DiagnosticInfo[]))
            {
                encoder.WriteDiagnosticInfoArray(fieldName, value as DiagnosticInfo[]);

                return;
            }
            if (valueType == typeof(QualifiedName[]) || valueType == typeof(OpcName[]))
            {
                if (value is QualifiedName[] qualifiedNames)
                    encoder.WriteQualifiedNameArray(fieldName, qualifiedNames);

                else if (value is OpcName[] opcNames)
                    encoder.WriteQualifiedNameArray(fieldName, opcNames.Select((item) => item.GetContent()).ToArray());

                else
                    encoder.WriteQualifiedNameArray(fieldName, null);

                return;
            }
            if (valueType == typeof(LocalizedText[]) || valueType == typeof(OpcText[]))

            {
                if (value is LocalizedText[] localizedTexts)
                    encoder.WriteLocalizedTextArray(fieldName, localizedTexts);

                else if (value is OpcText[] opcTexts)
                    encoder.WriteLocalizedTextArray(fieldName, opcTexts.Select((item) => item.GetContent()).ToArray());

                else
                    encoder.WriteLocalizedTextArray(fieldName, null);

                return;
            }
            if (valueType == typeof(DataValue[]) || valueType == typeof(OpcValue[]))
            {
                if (value is DataValue[] dataValues)
                    encoder.WriteDataValueArray(fieldName, dataValues);

                else if (value is OpcValue[] opcValues)
                    encoder.WriteDataValueArray(fieldName, opcValues.Select((item) => item.GetContent()).ToArray());

                else
                    encoder.WriteDataValueArray(fieldName, null);

                return;
            }
            // Variant is a struct, so a Variant[] is never an object[] and needs its own test.
            // Each element of an object[] is wrapped in its own Variant.
            if (valueType == typeof(Variant[]) || valueType == typeof(object[]))
            {
                if (value is Variant[] variants)
                    encoder.WriteVariantArray(fieldName, variants);

                else if (value is object[] variantObjects)
                    encoder.WriteVariantArray(fieldName, variantObjects.Select((item) => new Variant(item)).ToArray<Variant>());

                else
                    encoder.WriteVariantArray(fieldName, null);

                return;
            }
            if (valueType == typeof(ExtensionObject[]))
            {
                if (value is ExtensionObject[] extensionObjects)
                    encoder.WriteExtensionObjectArray(fieldName, extensionObjects);

                else
                    encoder.WriteExtensionObjectArray(fieldName, null);

                return;
            }
            // An enum array with an Int32 underlying type is written in the encoder's enumerated
            // form. Any other underlying type is rerouted through the array writer for that type,
            // so an enum based on UInt16 goes to the UInt16[] branch.
            if (elementType.IsEnum)
            {
                var enumValueType = Enum.GetUnderlyingType(elementType);

                // if the enum has an explicit int value, write it as an enumerated array
                if (enumValueType == typeof(Int32))
                {
                    var enumItems = value as Enum[];

                    // "as Enum[]" succeeds only for an actual Enum[]. A typed enum array is not
                    // covariant to it, so each element is boxed into a new Enum[]. A null value
                    // leaves enumItems null and writes a null array.
                    if (enumItems == null && value is Array enumArray)
                    {
                        enumItems = new Enum[enumArray.Length];

                        for (int index = 0; index < enumArray.Length; index++)
                        {
                            enumItems[index] = (Enum)enumArray.GetValue(index);
                        }
                    }

                    encoder.WriteEnumeratedArray(fieldName, enumItems, valueType);

                    return;
                }

                // otherwise modify type and go for a general array writing
                valueType = enumValueType.MakeArrayType();

                if (value is Array enums)
                {
                    // convert to a base enum type array; ushort and such
                    var convertedValue = Array.CreateInstance(enumValueType, enums.Length);
                    for (int index = 0; index < enums.Length; index++)
                    {
                        convertedValue.SetValue(Convert.ChangeType(enums.GetValue(index), enumValueType), index);
                    }
                    encoder.WriteArray(fieldName, convertedValue, valueType);
                }
                else
                {
                    encoder.WriteArray(fieldName, null, valueType);
                }

                return;
            }
            // Data types known to OpcData are checked before IEncodeable and written with the
            // encodable type OpcData reports. If wrapping does not yield an IEncodeable[], a null
            // array is written.
            if (OpcData.IsDataType(elementType))
            {
                var encodedType = OpcData.GetEncodableType(elementType);

                if (value == null)
                {
                    encoder.WriteEncodeableArray(fieldName, null, encodedType);
                }
                else
                {
                    var elements = OpcData.Wrap(value, elementType) as IEncodeable[];

                    encoder.WriteEncodeableArray(fieldName, elements, encodedType);
                }

                return;
            }
            // If the element type matches no branch, or wrapping yields no IEncodeable[], nothing
            // is written for this field.
            if (elementType.Implements(typeof(IEncodeable)))
            {
                if (value == null)
                {
                    encoder.WriteEncodeableArray(fieldName, null, elementType);
                }
                else if (value is IEncodeable[] elements)
                {
                    encoder.WriteEncodeableArray(fieldName, elements, elementType);
                }
                else if (OpcData.Wrap(value) is IEncodeable[] wrappedElements)
                {
                    encoder.WriteEncodeableArray(fieldName, wrappedElements, elementType);
                }
            }
        }

        /// <summary>
        ///   Writes a multi-dimensional array by its dimensions followed by its values.
        /// </summary>
        /// <param name="encoder">
        ///   The encoder to write to.
        /// </param>
        /// <param name="fieldName">
        ///   The name of the value to write. This parameter can be <c>null</c>.
        /// </param>
        /// <param name="value">
        ///   The value to write.
        /// </param>
        /// <param name="valueType">
        ///   The type of the array in the <paramref name="value"/>.
        /// </param>
        private static void WriteMultiDimensionalArray(IEncoder encoder, string fieldName, object value, Type valueType)
        {
            // A null or non-array value writes only a null dimension array and no elements.
            if (!(value is Array valueArray))
            {
                encoder.WriteInt32Array(fieldName, null);
                return;
            }

            var arrayRank = valueArray.Rank;
            var arrayDims = new int[arrayRank];

            for (int dim = 0; dim < arrayDims.Length; dim++)
            {
                arrayDims[dim] = valueArray.GetLength(dim);
            }

            // The dimensions go first, then every element in row-major order under the same field
            // name. For example, an int[2,3] writes [2, 3] followed by six Int32 values, [0,0]
            // through [1,2].
            encoder.WriteInt32Array(fieldName, arrayDims);

            // For int[,] this returns int, so each element takes the single-value path.
            var elementType = valueType.GetElementType();

            foreach (var item in valueArray)
            {
                encoder.Write(fieldName, item, elementType);
            }
        }

        private static void WriteValue(IEncoder encoder, string fieldName, object value, Type valueType)
        {
            // Nullable types are unwrapped, so int? is handled as int. A null int? then fails the
            // "is Int32" pattern and does not reach WriteInt32.
            valueType = Nullable.GetUnderlyingType(valueType) ?? valueType;

            // if the exact write method can be determined from the value type, then write the value
            if (valueType == typeof(Boolean) && value is Boolean booleanItem)
            {
                // Value-type branches need both the declared type and the boxed runtime type to
                // match, so a boxed Int32 declared as Int64 skips the Int64 branch.
                encoder.WriteBoolean(fieldName, booleanItem);
                return;
            }
            if (valueType == typeof(Byte) && value is Byte byteItem)
            {
                encoder.WriteByte(fieldName, byteItem);
                return;
            }
            if (valueType == typeof(SByte) && value is SByte sbyteItem)
            {
                encoder.WriteSByte(fieldName, sbyteItem);
                return;
            }
            if (valueType == typeof(ByteString) && value is ByteString byteStringItem)
            {
                encoder.WriteByteString(fieldName, (Byte[])byteStringItem);
                return;
            }
            if (valueType == typeof(Number) && value is Number numberItem)
            {
                encoder.WriteNumber(fieldName, numberItem);
                return;
            }
            if (valueType == typeof(Int16) && value is Int16 shortItem)
            {
                encoder.WriteInt16(fieldName, shortItem);
                return;
            }
            if (valueType == typeof(UInt16) && value is UInt16 ushortItem)
            {
                encoder.WriteUInt16(fieldName, ushortItem);
                return;
            }
            if (valueType == typeof(Int32) && value is Int32 intItem)
            {
                encoder.WriteInt32(fieldName, intItem);
                return;
            }
            if (valueType == typeof(UInt32) && value is UInt32 uintItem)
            {
                encoder.WriteUInt32(fieldName, uintItem);
                return;
            }
            if (valueType == typeof(Int64) && value is Int64 longItem)
            {
                encoder.WriteInt64(fieldName, longItem);
                return;
            }
            if (valueType == typeof(UInt64) && value is UInt64 ulongItem)
            {
                encoder.WriteUInt64(fieldName, ulongItem);
                return;
            }
            if (valueType == typeof(Single) && value is Single floatItem)
            {
                encoder.WriteFloat(fieldName, floatItem);
                return;
            }
            if (valueType == typeof(Double) && value is Double doubleItem)
            {
                encoder.WriteDouble(fieldName, doubleItem);
                return;
            }
            if (valueType == typeof(Decimal) && value is Decimal decimalItem)
            {
                // Decimal is narrowed to Double, with the same rounding as in WriteNumber.
                encoder.WriteDouble(fieldName, (Double)decimalItem);
                return;
            }
            // String, XmlElement and DiagnosticInfo are matched by declared type only, so a null
            // or differently typed value is passed on as null.
            if (valueType == typeof(String))
            {
                encoder.WriteString(fieldName, value as String);
                return;
            }
            if (valueType == typeof(DateTime) && value is DateTime dateTimeItem)
            {
                encoder.WriteDateTime(fieldName, dateTimeItem);
                return;
            }
            if (valueType == typeof(Guid) && value is Guid guidItem)
            {
                encoder.WriteGuid(fieldName, guidItem);
                return;
            }
            if (valueType == typeof(Uuid) && value is Uuid uuiItem)
            {
                encoder.WriteGuid(fieldName, uuiItem);
                return;
            }
            if (valueType == typeof(XmlElement))
            {
                encoder.WriteXmlElement(fieldName, value as XmlElement);
                return;
            }
            if (valueType == typeof(NodeId) || valueType == typeof(OpcNodeId))
            {
                if (value is NodeId nodeId)
                    encoder.WriteNodeId(fieldName, nodeId);

                else if (value is OpcNodeId opcNodeId)
                    encoder.WriteNodeId(fieldName, ((IOpcContainer<NodeId>)opcNodeId).Content);

                else
                    encoder.WriteNodeId(fieldName, null);

                return;
            }

            if (valueType == typeof(ExpandedNodeId))
            {
                if (value is ExpandedNodeId expandedNodeId)
                    encoder.WriteExpandedNodeId(fieldName, expandedNodeId);

                else if (value is OpcNodeId opcNodeId)
                    encoder.WriteExpandedNodeId(fieldName, opcNodeId.GetExpandedNodeId());

                else
                    encoder.WriteExpandedNodeId(fieldName, null);

                return;
            }

            if (valueType == typeof(StatusCode) && value is StatusCode statusCode)
            {
                encoder.WriteStatusCode(fieldName, statusCode);
                return;
            }
            if (valueType == typeof(DiagnosticInfo))
            {
                encoder.WriteDiagnosticInfo(fieldName, value as DiagnosticInfo);
                return;
            }

            if (valueType == typeof(QualifiedName) || valueType == typeof(OpcName))
            {
                if (value is QualifiedName qualifiedName)
                    encoder.WriteQualifiedName(fieldName, qualifiedName);

                else if (value is OpcName opcName)
                    encoder.WriteQualifiedName(fieldName, opcName.GetContent());

                else
                    encoder.WriteQualifiedName(fieldName, null);

                return;
            }
            if (valueType == typeof(LocalizedText) || valueType == typeof(OpcText))
            {
                if (value is LocalizedText localizedText)
                    encoder.WriteLocalizedText(fieldName, localizedText);

                else if (value is OpcText opcText)
                    encoder.WriteLocalizedText(fieldName, opcText.GetContent());

                else
                    encoder.WriteLocalizedText(fieldName, null);

                return;
            }

            if (valueType == typeof(DataValue) || valueType == typeof(OpcValue))
            {
                if (value is DataValue dataValue)
                    encoder.WriteDataValue(fieldName, dataValue);

                else if (value is OpcValue opcValue)
                    encoder.WriteDataValue(fieldName, opcValue.GetContent());

                else
                    encoder.WriteDataValue(fieldName, null);

                return;
            }

            // With a declared type of object, any non-null value is wrapped in a Variant whose
            // type the Variant constructor chooses, and null becomes Variant.Null.
            if (valueType == typeof(Variant) || valueType == typeof(object))
            {
                if (value is Variant variant)
                    encoder.WriteVariant(fieldName, variant);

                else if (value is object variantObject)
                    encoder.WriteVariant(fieldName, new Variant(variantObject));

                else
                    encoder.WriteVariant(fieldName, Variant.Null);

                return;
            }
            if (valueType == typeof(ExtensionObject))
            {
                if (value is ExtensionObject extensionObject)
                    encoder.WriteExtensionObject(fieldName, extensionObject);

                else
                    encoder.WriteExtensionObject(fieldName, null);

                return;
            }

            // Int32-based enums use the encoder's enumerated form. Other underlying types are
            // converted and written by their base type, so a member of an enum based on Byte with
            // value 3 is written through WriteByte as 3.
            if (valueType.IsEnum)
            {
                var enumBaseType = Enum.GetUnderlyingType(valueType);

                // if the enum has an int value, write it as an enumerated type
                if (enumBaseType == typeof(Int32))
                {
                    encoder.WriteEnumerated(fieldName, value as Enum);

                    return;
                }

                // otherwise modify type and go for a general value writing
                if (value is Enum enumItem)
                {
                    // convert to a base enum type; ushort and such
                    var convertedValue = Convert.ChangeType(enumItem, enumBaseType);

                    // The recursion ends after one step, because an enum's underlying type is
                    // never itself an enum.
                    WriteValue(encoder, fieldName, convertedValue, enumBaseType);
                }
                else
                    WriteValue(encoder, fieldName, null, enumBaseType);

                return;
            }
            // Same order and fallbacks as for arrays: OpcData data types are wrapped and written
            // with their encodable type before plain IEncodeable types are tried.
            if (OpcData.IsDataType(valueType))
            {
                var encodedType = OpcData.GetEncodableType(valueType);

                if (value == null)
                {
                    encoder.WriteEncodeable(fieldName, null, encodedType);
                }
                else
                {
                    var element = OpcData.Wrap(value, valueType) as IEncodeable;

                    encoder.WriteEncodeable(fieldName, element, encodedType);
                }

                return;
            }
            // A value that is neither IEncodeable nor wrappable into one writes nothing.
            if (valueType.Implements(typeof(IEncodeable)))
            {
                if (value == null)
                {
                    encoder.WriteEncodeable(fieldName, null, valueType);
                }
                else if (value is IEncodeable element)
                {
                    encoder.WriteEncodeable(fieldName, element, valueType);
                }
                else if (OpcData.Wrap(value) is IEncodeable wrappedElement)
                {
                    encoder.WriteEncodeable(fieldName, wrappedElement, valueType);
                }
            }
        }

        #endregion
    }
}

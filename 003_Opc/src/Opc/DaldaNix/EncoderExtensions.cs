using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides extension methods supporting <see cref="Opc.Ua.IEncoder"/> types.
    /// </summary>
    internal static class EncoderExtensions
    {
        /// <summary>
        /// Gets the encoding type of the encoder.
        /// </summary>
        /// 
        /// <param name="encoder">
        /// The encoder.
        /// </param>
        /// 
        /// <returns>
        /// An <see cref="OpcEncodingType"/> specifying the encoding type of the current encoder.
        /// </returns>
        public static OpcEncodingType GetEncodingType(this IEncoder encoder)
        {
            // The cast relies on OpcEncodingType sharing numeric values with the stack's
            // EncodingType; a value with no matching member still casts without error.
            return (OpcEncodingType)encoder.EncodingType;
        }

        /// <summary>
        /// Gets the position of the encoder buffer.
        /// </summary>
        /// 
        /// <param name="encoder">
        /// The encoder.
        /// </param>
        /// 
        /// <returns>
        /// The position of the current encoder buffer.
        /// </returns>
        public static int GetPosition(this IEncoder encoder)
        {
            BinaryEncoder binaryEncoder = encoder as BinaryEncoder;
            if (binaryEncoder != null)
            {
                return binaryEncoder.Position;
            }

            // Non-binary encoders such as XML or JSON have no byte position, so -1 is the sentinel
            // that callers must check for before treating the result as an offset.
            return -1;
        }

        /// <summary>
        /// Gets a value indicating whether the encoding type to use when encoding/decoding
        /// incoming and outgoing stream is binary.
        /// </summary>
        /// 
        /// <param name="encoder">
        /// The encoder.
        /// </param>
        /// 
        /// <returns>
        /// <c>true</c> if the encoding type to use when encoding/decoding incoming and
        /// outgoing stream is binary; <c>false</c> if the encoding type is not set, or
        /// XML encoding.
        /// </returns>
        public static bool IsBinary(this IEncoder encoder)
        {
            // Only binary counts; XML, JSON or an unset type all give false, as the summary
            // states.
            return encoder.EncodingType == EncodingType.Binary;
        }

        /// <summary>
        /// Writes a specific value to the stream.
        /// </summary>
        /// 
        /// <typeparam name="T">
        /// The type of <paramref name="value"/> to write to the encoder's stream.
        /// </typeparam>
        /// 
        /// <param name="encoder">
        /// The encoder.
        /// </param>
        /// <param name="fieldName">
        /// A <see cref="String"/> containing the JSON property name. Can be omitted
        /// or set to <c><see langword="null"/></c> to encode to a JSON array.
        /// </param>
        /// <param name="value">
        /// The value or array to write to the encoder's stream.
        /// </param>
        public static void Write<T>(this IEncoder encoder, string fieldName, T value = default(T))
        {
            // The static type T, not the runtime type of value, drives dispatch, so a boxed Int32
            // passed as object is written as a Variant rather than as an Int32.
            Type valueType = typeof(T);
            Write(encoder, fieldName, value, valueType);
        }

        /// <summary>
        /// Writes a value or array of the specified type to the encoder's stream.
        /// </summary>
        /// 
        /// <param name="encoder">
        /// The encoder.
        /// </param>
        /// <param name="fieldName">
        /// The name of the field to be written.
        /// </param>
        /// <param name="value">
        /// The value or array to write to the encoder's stream.
        /// </param>
        /// <param name="valueType">
        /// The type of the value to write.
        /// </param>
        public static void Write(this IEncoder encoder, string fieldName, object value, Type valueType)
        {
            // Encode multi-dimensional arrays as the dimensions (a single dimension array of
            // Int32) followed by each element of the matrix...
            //
            if (valueType.IsArray && valueType.GetArrayRank() > 1)
            {
                // Rank is checked before IsArray because a multi-dimensional array is also an
                // array; swapping the branches would send a matrix into the single-dimension
                // writer.
                WriteMultiDimensionalArray(encoder, fieldName, value, valueType);
            }

            // Encode single-dimension arrays...
            //
            else if (valueType.IsArray)
            {
                WriteArray(encoder, fieldName, value, valueType);
            }

            // Encode scalars, strings and structures...
            //
            else
            {
                WriteValue(encoder, fieldName, value, valueType);
            }
        }

        /// <summary>
        /// Writes an array value to the encoder.
        /// </summary>
        /// 
        /// <param name="encoder">
        /// The encoder.
        /// </param>
        /// <param name="fieldName">
        /// The name of the field to be written. Can be omitted or set to <c><see langword="null"/></c>
        /// to encode to a JSON array.
        /// </param>
        /// <param name="value">
        /// The value or array to write to the encoder's stream.
        /// </param>
        /// <param name="encodedType">
        /// The type of the array elements to encode. If <c><see langword="null"/></c>,
        /// <paramref name="elementType"/> is used.
        /// </param>
        /// <param name="elementType">
        /// The type of the array element.
        /// </param>
        /// <param name="length">
        /// The number of array elements.
        /// </param>
        /// <param name="lengthIsLeading">
        /// A value indicating whether the array length is leading.
        /// </param>
        public static void WriteArray(this IEncoder encoder, string fieldName, object value, Type encodedType, Type elementType, long length, bool lengthIsLeading)
        {
            // A null or non-array value writes nothing at all, not even a null array marker, so
            // the field is absent from the stream.
            Array array = value as Array;
            if (array != null)
            {
                // The encoded type overrides the declared element type; with lengthIsLeading this
                // picks which typed array writer is used.
                elementType = encodedType ?? elementType;

                if (lengthIsLeading)
                {
                    // The leading-length path lets the encoder write the length prefix itself and
                    // ignores length; the other path writes length elements with no prefix, so
                    // length must not exceed the array size or GetValue throws.
                    WriteArray(encoder, fieldName, array, elementType.MakeArrayType());
                }
                else
                {
                    for (long i = 0; i < length; i++)
                    {
                        object item = array.GetValue(i);
                        Write(encoder, fieldName, item, elementType);
                    }
                }
            }
        }

        /// <summary>
        /// Writes a <see cref="Number"/> value to the encoder's stream.
        /// </summary>
        /// 
        /// <param name="encoder">
        /// The encoder.
        /// </param>
        /// <param name="fieldName">
        /// A <see cref="String"/> containing the JSON property name. Can be omitted
        /// or set to <c><see langword="null"/></c> to encode to a JSON array.
        /// </param>
        /// <param name="number">
        /// The <see cref="Number"/> value to write to the encoder's stream.
        /// </param>
        public static void WriteNumber(this IEncoder encoder, string fieldName, Number number)
        {
            // A typeCode outside the cases below writes nothing, so the field is silently skipped.
            TypeCode typeCode = number.typeCode;
            object value = number.value;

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
                    // Decimal has no protocol type and is sent as Double, losing precision beyond
                    // about 15 to 17 significant digits; for example 0.1234567890123456789m comes
                    // back rounded.
                    encoder.WriteDouble(fieldName, (Double)(Decimal)value);
                    break;
            }
        }

        #region Write Methods

        private static void WriteArray(this IEncoder encoder, string fieldName, object value, Type valueType)
        {
            // The checks compare the exact array type, so a derived element type or a covariant
            // array cast does not match the built-in branches and falls through to the enum or
            // encodeable branches.
            Type elementType = valueType.GetElementType();

            if (valueType == typeof(Boolean[]))
            {
                encoder.WriteBooleanArray(fieldName, value as Boolean[]);
            }
            else if (valueType == typeof(Byte[]))
            {
                encoder.WriteByteArray(fieldName, value as Byte[]);
            }
            else if (valueType == typeof(SByte[]))
            {
                encoder.WriteSByteArray(fieldName, value as SByte[]);
            }
            else if (valueType == typeof(ByteString[]))
            {
                // Each ByteString is converted to Byte[] for the stack writer; a null array stays
                // null through the conditional access.
                encoder.WriteByteStringArray(fieldName, (value as ByteString[])?.Select(item => (Byte[])item).ToList());
            }
            else if (valueType == typeof(Int16[]))
            {
                encoder.WriteInt16Array(fieldName, value as Int16[]);
            }
            else if (valueType == typeof(UInt16[]))
            {
                encoder.WriteUInt16Array(fieldName, value as UInt16[]);
            }
            else if (valueType == typeof(Int32[]))
            {
                encoder.WriteInt32Array(fieldName, value as Int32[]);
            }
            else if (valueType == typeof(UInt32[]))
            {
                encoder.WriteUInt32Array(fieldName, value as UInt32[]);
            }
            else if (valueType == typeof(Int64[]))
            {
                encoder.WriteInt64Array(fieldName, value as Int64[]);
            }
            else if (valueType == typeof(UInt64[]))
            {
                encoder.WriteUInt64Array(fieldName, value as UInt64[]);
            }
            else if (valueType == typeof(Single[]))
            {
                encoder.WriteFloatArray(fieldName, value as Single[]);
            }
            else if (valueType == typeof(Double[]))
            {
                encoder.WriteDoubleArray(fieldName, value as Double[]);
            }
            else if (valueType == typeof(Decimal[]))
            {
                // Decimal arrays are widened element by element to Double, with the same precision
                // loss as scalars.
                encoder.WriteDoubleArray(fieldName, (value as Decimal[])?.Select(item => (Double)item).ToArray());
            }
            else if (valueType == typeof(String[]))
            {
                encoder.WriteStringArray(fieldName, value as String[]);
            }
            else if (valueType == typeof(DateTime[]))
            {
                encoder.WriteDateTimeArray(fieldName, value as DateTime[]);
            }
            else if (valueType == typeof(Guid[]))
            {
                // The IList casts pick between the Guid and Uuid overloads of WriteGuidArray;
                // without them the call is ambiguous.
                encoder.WriteGuidArray(fieldName, (IList<Guid>)(value as Guid[]));
            }
            else if (valueType == typeof(Uuid[]))
            {
                encoder.WriteGuidArray(fieldName, (IList<Uuid>)(value as Uuid[]));
            }
            else if (valueType == typeof(XmlElement[]))
            {
                encoder.WriteXmlElementArray(fieldName, value as XmlElement[]);
            }
            else if (valueType == typeof(NodeId[]) || valueType == typeof(OpcNodeId[]))
            {
                NodeId[] nodeIds = value as NodeId[];
                if (nodeIds != null)
                    encoder.WriteNodeIdArray(fieldName, nodeIds);
                else
                {
                    OpcNodeId[] opcNodeIds = value as OpcNodeId[];
                    // Each OpcNodeId is unwrapped to the stack's NodeId; a null element gives a
                    // null entry rather than throwing.
                    if (opcNodeIds != null)
                        encoder.WriteNodeIdArray(fieldName, opcNodeIds.Select(item => item.Q()?.Content).ToArray());
                    else
                        encoder.WriteNodeIdArray(fieldName, null);
                }
            }
            else if (valueType == typeof(ExpandedNodeId[]))
            {
                ExpandedNodeId[] nodeIds = value as ExpandedNodeId[];
                if (nodeIds != null)
                    encoder.WriteExpandedNodeIdArray(fieldName, nodeIds);
                else
                {
                    // An OpcNodeId array can reach here only if it is passed with an
                    // ExpandedNodeId[] declared type, because OpcNodeId[] is routed to the NodeId
                    // branch above.
                    OpcNodeId[] opcNodeIds = value as OpcNodeId[];
                    if (opcNodeIds != null)
                        encoder.WriteExpandedNodeIdArray(fieldName, opcNodeIds.Select(item => item.GetExpanded()).ToArray());
                    else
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
                QualifiedName[] names = value as QualifiedName[];
                if (names != null)
                    encoder.WriteQualifiedNameArray(fieldName, names);
                else
                {
                    OpcName[] opcNames = value as OpcName[];
                    if (opcNames != null)
                        encoder.WriteQualifiedNameArray(fieldName, opcNames.Select(item => item.GetContent()).ToArray());
                    else
                        encoder.WriteQualifiedNameArray(fieldName, null);
                }
            }
            else if (valueType == typeof(LocalizedText[]) || valueType == typeof(OpcText[]))
            {
                LocalizedText[] texts = value as LocalizedText[];
                if (texts != null)
                    encoder.WriteLocalizedTextArray(fieldName, texts);
                else
                {
                    OpcText[] opcTexts = value as OpcText[];
                    if (opcTexts != null)
                        encoder.WriteLocalizedTextArray(fieldName, opcTexts.Select(item => item.GetContent()).ToArray());
                    else
                        encoder.WriteLocalizedTextArray(fieldName, null);
                }
            }
            else if (valueType == typeof(DataValue[]) || valueType == typeof(OpcValue[]))
            {
                DataValue[] dataValues = value as DataValue[];
                if (dataValues != null)
                    encoder.WriteDataValueArray(fieldName, dataValues);
                else
                {
                    OpcValue[] opcValues = value as OpcValue[];
                    if (opcValues != null)
                        encoder.WriteDataValueArray(fieldName, opcValues.Select(item => item.GetContent()).ToArray());
                    else
                        encoder.WriteDataValueArray(fieldName, null);
                }
            }
            else if (valueType == typeof(Variant[]) || valueType == typeof(Object[]))
            {
                Variant[] variants = value as Variant[];
                if (variants != null)
                    encoder.WriteVariantArray(fieldName, variants);
                else
                {
                    Object[] objects = value as Object[];
                    // Every object is boxed into a Variant, so element types must be ones the
                    // Variant constructor accepts.
                    if (objects != null)
                        encoder.WriteVariantArray(fieldName, objects.Select(item => new Variant(item)).ToArray());
                    else
                        encoder.WriteVariantArray(fieldName, null);
                }
            }
            else if (valueType == typeof(ExtensionObject[]))
            {
                ExtensionObject[] extensionObjects = value as ExtensionObject[];
                if (extensionObjects != null)
                    encoder.WriteExtensionObjectArray(fieldName, extensionObjects);
                else
                    encoder.WriteExtensionObjectArray(fieldName, null);
            }
            else if (elementType.IsEnum)
            {
                // Marshal Enum arrays as the underlying type.
                //
                Type enumValueType = Enum.GetUnderlyingType(elementType);

                // If underlying type is Int32 the native Type and the marshal Type are the
                // same; encode array as is...
                //
                if (enumValueType == typeof(Int32))
                {
                    // The direct cast succeeds only for a real Enum[]; a typed array such as
                    // MyEnum[] is copied element by element into Enum[] so the writer gets the
                    // base type.
                    Enum[] enumValues = value as Enum[];
                    if (enumValues == null && value is Array)
                    {
                        Array array = value as Array;
                        enumValues = new Enum[array.Length];
                        for (int i = 0; i < array.Length; i++)
                            enumValues[i] = (Enum)array.GetValue(i);
                    }
                    // A null value reaches here with enumValues null and is written as a null
                    // array.
                    encoder.WriteEnumeratedArray(fieldName, enumValues, valueType);
                }
                else
                {
                    // Reassign the valueType with the new enum value type, because arrays
                    // of enums do not inherit from array of enum value type...
                    //
                    valueType = enumValueType.MakeArrayType();

                    // If underlying type was not Int32; Convert the Enum array to an Array
                    // of the value type (i.e. Int64); encode as that type...
                    //
                    Array enumValues = value as Array;
                    if (enumValues != null)
                    {
                        // Each element is converted to the underlying type and stored in an array
                        // of that type, so it matches the exact-type branch named by valueType; a
                        // null value is written as a null array of the underlying type.
                        Array convertedValue = Array.CreateInstance(enumValueType, enumValues.Length);
                        for (int i = 0; i < enumValues.Length; i++)
                            convertedValue.SetValue(Convert.ChangeType(enumValues.GetValue(i), enumValueType), i);
                        WriteArray(encoder, fieldName, convertedValue, valueType);
                    }
                    else
                        WriteArray(encoder, fieldName, null, valueType);
                }
            }
            else if (OpcData.IsDataType(elementType))
            {
                // Get the encodable .NET class type that is associated with the data type...
                //
                Type encodableType = OpcData.GetEncodableType(elementType);

                // If the value is empty then the array has no body; encode as empty...
                //
                if (value == null)
                {
                    // The encodable type is passed even for null so the encoder knows the element
                    // type of the empty array.
                    encoder.WriteEncodeableArray(fieldName, null, encodableType);
                }
                else
                {
                    // Wrap the array in an provider type to normalize object...
                    //
                    IEncodeable[] encodeableArray = OpcData.Wrap(value, elementType) as IEncodeable[];

                    encoder.WriteEncodeableArray(fieldName, encodeableArray, encodableType);
                }
            }
            else if (elementType.Implements(typeof(IEncodeable)))
            {
                if (value == null)
                {
                    encoder.WriteEncodeableArray(fieldName, null, elementType);
                }
                else if (value is IEncodeable[])
                {
                    // Nothing needed for IEncodeable type...
                    encoder.WriteEncodeableArray(fieldName, value as IEncodeable[], elementType);
                }
                else
                {
                    // Wrap the array in an provider type to normalize object...
                    IEncodeable[] encodeableArray = OpcData.Wrap(value) as IEncodeable[];
                    // If wrapping fails nothing is written for this field, not even a null marker.
                    if (encodeableArray != null)
                        encoder.WriteEncodeableArray(fieldName, encodeableArray, elementType);
                }
            }
        }

        private static void WriteMultiDimensionalArray(IEncoder encoder, string fieldName, object value, Type valueType)
        {
            Array array = value as Array;
            if (array == null)
            {
                // A null matrix is written as a null dimensions array and no elements, so a reader
                // sees no dimensions and reads nothing further.
                encoder.WriteInt32Array(fieldName, null);
                return;
            }

            // Dimensions are written before the elements so a reader can size the matrix first;
            // for a 2x3 array this writes [2, 3] followed by six elements.
            Int32[] dimensions = new Int32[array.Rank];
            for (Int32 ii = 0; ii < dimensions.Length; ii++)
                dimensions[ii] = array.GetLength(ii);

            // Write dimensions and matrix as array of single dimension...
            encoder.WriteInt32Array(fieldName, dimensions);

            Type elementType = valueType.GetElementType();
            // The foreach walks the array in row-major order, the last index changing fastest, so
            // [0,0], [0,1], [0,2], [1,0] and so on.
            foreach (object element in array)
            {
                encoder.Write(fieldName, element, elementType);
            }
        }

        private static void WriteValue(IEncoder encoder, string fieldName, object value, Type valueType)
        {
            // A nullable type is reduced to its underlying type, so int? follows the Int32 branch;
            // a null value then matches no branch and writes nothing.
            valueType = Nullable.GetUnderlyingType(valueType) ?? valueType;

            // Value-type branches also check the runtime type, so a mismatched value falls
            // through; reference-type branches accept null and write a null field.
            if (valueType == typeof(Boolean) && value is Boolean)
            {
                encoder.WriteBoolean(fieldName, (Boolean)value);
            }
            else if (valueType == typeof(Byte) && value is Byte)
            {
                encoder.WriteByte(fieldName, (Byte)value);
            }
            else if (valueType == typeof(SByte) && value is SByte)
            {
                encoder.WriteSByte(fieldName, (SByte)value);
            }
            else if (valueType == typeof(ByteString) && value is ByteString)
            {
                encoder.WriteByteString(fieldName, (Byte[])(ByteString)value);
            }
            else if (valueType == typeof(Number) && value is Number)
            {
                WriteNumber(encoder, fieldName, (Number)value);
            }
            else if (valueType == typeof(Int16) && value is Int16)
            {
                encoder.WriteInt16(fieldName, (Int16)value);
            }
            else if (valueType == typeof(UInt16) && value is UInt16)
            {
                encoder.WriteUInt16(fieldName, (UInt16)value);
            }
            else if (valueType == typeof(Int32) && value is Int32)
            {
                encoder.WriteInt32(fieldName, (Int32)value);
            }
            else if (valueType == typeof(UInt32) && value is UInt32)
            {
                encoder.WriteUInt32(fieldName, (UInt32)value);
            }
            else if (valueType == typeof(Int64) && value is Int64)
            {
                encoder.WriteInt64(fieldName, (Int64)value);
            }
            else if (valueType == typeof(UInt64) && value is UInt64)
            {
                encoder.WriteUInt64(fieldName, (UInt64)value);
            }
            else if (valueType == typeof(Single) && value is Single)
            {
                encoder.WriteFloat(fieldName, (Single)value);
            }
            else if (valueType == typeof(Double) && value is Double)
            {
                encoder.WriteDouble(fieldName, (Double)value);
            }
            else if (valueType == typeof(Decimal) && value is Decimal)
            {
                // Decimal is narrowed to Double, as in WriteNumber.
                encoder.WriteDouble(fieldName, (Double)(Decimal)value);
            }
            else if (valueType == typeof(String))
            {
                encoder.WriteString(fieldName, value as String);
            }
            else if (valueType == typeof(DateTime) && value is DateTime)
            {
                encoder.WriteDateTime(fieldName, (DateTime)value);
            }
            else if (valueType == typeof(Guid) && value is Guid)
            {
                encoder.WriteGuid(fieldName, (Guid)value);
            }
            else if (valueType == typeof(Uuid) && value is Uuid)
            {
                encoder.WriteGuid(fieldName, (Uuid)value);
            }
            else if (valueType == typeof(XmlElement))
            {
                encoder.WriteXmlElement(fieldName, value as XmlElement);
            }
            else if (valueType == typeof(NodeId) || valueType == typeof(OpcNodeId))
            {
                if (value is NodeId)
                    encoder.WriteNodeId(fieldName, value as NodeId);
                else if (value is OpcNodeId)
                    encoder.WriteNodeId(fieldName, (value as OpcNodeId).Q().Content);
                else
                    encoder.WriteNodeId(fieldName, null);
            }
            else if (valueType == typeof(ExpandedNodeId))
            {
                if (value is ExpandedNodeId)
                    encoder.WriteExpandedNodeId(fieldName, value as ExpandedNodeId);
                else if (value is OpcNodeId)
                    encoder.WriteExpandedNodeId(fieldName, (value as OpcNodeId).GetExpanded());
                else
                    encoder.WriteExpandedNodeId(fieldName, null);
            }
            else if (valueType == typeof(StatusCode) && value is StatusCode)
            {
                encoder.WriteStatusCode(fieldName, (StatusCode)value);
            }
            else if (valueType == typeof(DiagnosticInfo))
            {
                encoder.WriteDiagnosticInfo(fieldName, value as DiagnosticInfo);
            }
            else if (valueType == typeof(QualifiedName) || valueType == typeof(OpcName))
            {
                if (value is QualifiedName)
                    encoder.WriteQualifiedName(fieldName, value as QualifiedName);
                else if (value is OpcName)
                    encoder.WriteQualifiedName(fieldName, (value as OpcName).GetContent());
                else
                    encoder.WriteQualifiedName(fieldName, null);
            }
            else if (valueType == typeof(LocalizedText) || valueType == typeof(OpcText))
            {
                if (value is LocalizedText)
                    encoder.WriteLocalizedText(fieldName, value as LocalizedText);
                else if (value is OpcText)
                    encoder.WriteLocalizedText(fieldName, (value as OpcText).GetContent());
                else
                    encoder.WriteLocalizedText(fieldName, null);
            }
            else if (valueType == typeof(DataValue) || valueType == typeof(OpcValue))
            {
                if (value is DataValue)
                    encoder.WriteDataValue(fieldName, value as DataValue);
                else if (value is OpcValue)
                    encoder.WriteDataValue(fieldName, (value as OpcValue).GetContent());
                else
                    encoder.WriteDataValue(fieldName, null);
            }
            else if (valueType == typeof(Variant) || valueType == typeof(Object))
            {
                if (value is Variant)
                    encoder.WriteVariant(fieldName, (Variant)value);
                else if (value != null)
                    encoder.WriteVariant(fieldName, new Variant(value));
                else
                    encoder.WriteVariant(fieldName, Variant.Null);
            }
            else if (valueType == typeof(ExtensionObject))
            {
                if (value is ExtensionObject)
                    encoder.WriteExtensionObject(fieldName, value as ExtensionObject);
                else
                    encoder.WriteExtensionObject(fieldName, null);
            }

            // Enums with the underlying type Int32 are written as enumerated values;
            // otherwise, the value is converted to the underlying type and written as
            // that type...
            //
            else if (valueType.IsEnum)
            {
                // Int32-backed enums go out as enumerated values; other widths are converted and
                // written through the matching integer branch.
                Type enumValueType = Enum.GetUnderlyingType(valueType);

                if (enumValueType == typeof(Int32))
                {
                    encoder.WriteEnumerated(fieldName, value as Enum);
                }
                else
                {
                    Enum enumValue = value as Enum;
                    if (enumValue != null)
                    {
                        // ChangeType turns the enum into its underlying integer, for example a
                        // byte-backed enum with value 5 becomes Byte 5 and goes to WriteByte.
                        object convertedValue = Convert.ChangeType(enumValue, enumValueType);
                        WriteValue(encoder, fieldName, convertedValue, enumValueType);
                    }
                    else
                        WriteValue(encoder, fieldName, null, enumValueType);
                }
            }
            else if (OpcData.IsDataType(valueType))
            {
                // Get the encodable .NET class type that is associated with the data type...
                //
                Type encodableType = OpcData.GetEncodableType(valueType);

                // If the value is empty then the value has no body; encode as empty...
                //
                if (value == null)
                {
                    encoder.WriteEncodeable(fieldName, null, encodableType);
                }
                else
                {
                    // Wrap the value in an provider type to normalize object...
                    IEncodeable encodeable = OpcData.Wrap(value, valueType) as IEncodeable;

                    encoder.WriteEncodeable(fieldName, encodeable, encodableType);
                }
            }
            else if (valueType.Implements(typeof(IEncodeable)))
            {
                if (value == null)
                {
                    encoder.WriteEncodeable(fieldName, null, valueType);
                }
                else if (value is IEncodeable)
                {
                    // Nothing needed for IEncodeable type...
                    encoder.WriteEncodeable(fieldName, value as IEncodeable, valueType);
                }
                else
                {
                    // Wrap the value in an provider type to normalize object...
                    IEncodeable encodeable = OpcData.Wrap(value) as IEncodeable;
                    // If wrapping fails nothing is written for this field.
                    if (encodeable != null)
                        encoder.WriteEncodeable(fieldName, encodeable, valueType);
                }
            }
        }

        #endregion
    }
}

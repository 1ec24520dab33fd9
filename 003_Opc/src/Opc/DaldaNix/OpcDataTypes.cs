using System;
using System.Xml;
using Opc.Ua;
using NodeId = Opc.Ua.NodeId;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a collection of OPC standard data type identifiers.
    /// </summary>
    public static class OpcDataTypes
    {
        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="Boolean"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Boolean = DataTypeIds.Boolean;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="sbyte"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId SByte = DataTypeIds.SByte;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="byte"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Byte = DataTypeIds.Byte;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="short"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Int16 = DataTypeIds.Int16;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="ushort"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId UInt16 = DataTypeIds.UInt16;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="int"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Int32 = DataTypeIds.Int32;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="uint"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId UInt32 = DataTypeIds.UInt32;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="long"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Int64 = DataTypeIds.Int64;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="ulong"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId UInt64 = DataTypeIds.UInt64;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="float"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Float = DataTypeIds.Float;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="double"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Double = DataTypeIds.Double;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="string"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId String = DataTypeIds.String;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="DateTime"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId DateTime = DataTypeIds.DateTime;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="Guid"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Guid = DataTypeIds.Guid;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="ByteString"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId ByteString = DataTypeIds.ByteString;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="XmlElement"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId XmlElement = DataTypeIds.XmlElement;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="NodeId"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId NodeId = DataTypeIds.NodeId;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="ExpandedNodeId"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId ExpandedNodeId = DataTypeIds.ExpandedNodeId;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="Status"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Status = DataTypeIds.StatusCode;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="QualifiedName"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId QualifiedName = DataTypeIds.QualifiedName;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="LocalizedText"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId LocalizedText = DataTypeIds.LocalizedText;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="Value"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Value = DataTypeIds.DataValue;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="DiagnosticInfo"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId DiagnosticInfo = DataTypeIds.DiagnosticInfo;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="Number"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Number = DataTypeIds.Number;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="Integer"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Integer = DataTypeIds.Integer;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="UInteger"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId UInteger = DataTypeIds.UInteger;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="Enumeration"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId Enumeration = DataTypeIds.Enumeration;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="OpcEngineeringUnit"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId EngineeringUnitInfo = DataTypeIds.EUInformation;

        /// <summary>
        /// Represents the <see cref="OpcNodeId"/> of the <see cref="OpcValueRange"/>
        /// build-in OPC standard data type.
        /// </summary>
        public static readonly OpcNodeId ValueRange = DataTypeIds.Range;

        // Public API:

        /// <summary>
        /// Retrieves the data type identifier of the type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type for which to retrieve the identifier.</typeparam>
        /// <returns>The <see cref="OpcNodeId"/> of the data type.</returns>
        public static OpcNodeId GetNodeId<T>()
        {
            // Resolves through the static type argument, so a null reference typed as T still
            // yields the identifier of T.
            return GetNodeId(typeof(T));
        }

        /// <summary>
        /// Retrieves the data type identifier of the specified type.
        /// </summary>
        /// <param name="type">The type for which to retrieve the identifier.</param>
        /// <returns>The <see cref="OpcNodeId"/> of the data type or
        /// <see cref="OpcNodeId.Null"/> if <paramref name="type"/> is a null
        /// reference.</returns>
        public static OpcNodeId GetNodeId(Type type)
        {
            // A null type has no identifier; callers receive OpcNodeId.Null instead of an
            // exception.
            if (type == null)
            {
                return OpcNodeId.Null;
            }

            // A by-ref parameter type such as "int&" is unwrapped first so that ref and out
            // parameters map like their element type.
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }

            // Arrays map to the identifier of their element type; the array shape is reported
            // separately through the value rank and array dimensions.
            if (type.IsArray)
            {
                type = type.GetElementType();
            }

            // Object maps to the abstract base data type, so an untyped value is accepted as any
            // data type.
            if (type == typeof(object))
            {
                return DataTypeIds.BaseDataType;
            }

            // Byte is matched here, ahead of the general lookups below, so it maps directly to the
            // Byte identifier.
            if (type == typeof(byte))
            {
                return DataTypeIds.Byte;
            }

            // ByteString is matched explicitly so that it always maps to the ByteString identifier
            // and is not resolved through the general lookups.
            if (type == typeof(ByteString))
            {
                return DataTypeIds.ByteString;
            }

            // Each lookup is tried in order and the first non-null result wins: the type
            // hierarchy, then the registered data type infos, then the stack's built-in mapping of
            // the native type.
            return TypeHierarchy.FindDataTypeId(type)
                ?? DataTypeInfo.GetTypeId(type)
                ?? TypeInfo.GetDataTypeId(TypeHierarchy.GetNativeType(type));
        }

        /// <summary>
        /// Retrieves the data type identifier of the type of the specified value.
        /// </summary>
        /// <param name="value">The value for which to retrieve the identifier.</param>
        /// <returns>The <see cref="OpcNodeId"/> of the data type or
        /// <see cref="OpcNodeId.Null"/> if <paramref name="value"/> is a null
        /// reference.</returns>
        public static OpcNodeId GetNodeId(object value)
        {
            if (value == null)
            {
                return OpcNodeId.Null;
            }

            // The runtime type is used, so a value held in an object variable maps to its actual
            // type, e.g. a boxed int maps to Int32.
            return GetNodeId(value.GetType());
        }

        /// <summary>
        /// Retrieves the data type identifier of the specified built-in data type.
        /// </summary>
        /// <param name="type">The <see cref="OpcDataType"/> for which to retrieve
        /// the identifier.</param>
        /// <returns>The <see cref="OpcNodeId"/> of the data type or
        /// <see cref="OpcNodeId.Null"/> if the type is unknown.</returns>
        public static OpcNodeId GetNodeId(OpcDataType type)
        {
            // Only the built-in data types listed here have a fixed identifier; any other member,
            // including Null and Object, yields OpcNodeId.Null.
            switch (type)
            {
                case OpcDataType.Boolean:
                    return Boolean;
                case OpcDataType.Byte:
                    return Byte;
                case OpcDataType.ByteString:
                    return ByteString;
                case OpcDataType.Value:
                    return Value;
                case OpcDataType.DateTime:
                    return DateTime;
                case OpcDataType.DiagnosticInfo:
                    return DiagnosticInfo;
                case OpcDataType.Double:
                    return Double;
                case OpcDataType.Enumeration:
                    return Enumeration;
                case OpcDataType.ExpandedNodeId:
                    return ExpandedNodeId;
                case OpcDataType.Float:
                    return Float;
                case OpcDataType.Guid:
                    return Guid;
                case OpcDataType.Int16:
                    return Int16;
                case OpcDataType.Int32:
                    return Int32;
                case OpcDataType.Int64:
                    return Int64;
                case OpcDataType.Integer:
                    return Integer;
                case OpcDataType.LocalizedText:
                    return LocalizedText;
                case OpcDataType.NodeId:
                    return NodeId;
                case OpcDataType.Number:
                    return Number;
                case OpcDataType.QualifiedName:
                    return QualifiedName;
                case OpcDataType.SByte:
                    return SByte;
                case OpcDataType.Status:
                    return Status;
                case OpcDataType.String:
                    return String;
                case OpcDataType.UInt16:
                    return UInt16;
                case OpcDataType.UInt32:
                    return UInt32;
                case OpcDataType.UInt64:
                    return UInt64;
                case OpcDataType.UInteger:
                    return UInteger;
                case OpcDataType.XmlElement:
                    return XmlElement;
                default:
                    return OpcNodeId.Null;
            }
        }

        /// <summary>
        /// Retrieves the built-in data type of the type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type for which to retrieve the data type.</typeparam>
        /// <returns>The <see cref="OpcDataType"/> of the type.</returns>
        public static OpcDataType GetDataType<T>()
        {
            return GetDataType(typeof(T));
        }

        /// <summary>
        /// Retrieves the built-in data type of the specified type.
        /// </summary>
        /// <param name="type">The type for which to retrieve the data type.</param>
        /// <returns>The <see cref="OpcDataType"/> of the type.</returns>
        public static OpcDataType GetDataType(Type type)
        {
            if (type == null)
            {
                return OpcDataType.Null;
            }

            // The cast unwraps the stack NodeId; when GetNodeId finds no mapping, the
            // null-conditional passes null on to the stack's built-in type lookup.
            return (OpcDataType)TypeInfo.GetBuiltInType(
                ((IOpcContainer<Opc.Ua.NodeId>)GetNodeId(type))?.Content);
        }

        /// <summary>
        /// Retrieves the built-in data type of the specified data type identifier.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the data type.</param>
        /// <returns>The <see cref="OpcDataType"/> of the identifier.</returns>
        public static OpcDataType GetDataType(OpcNodeId nodeId)
        {
            // Null or empty identifiers short-circuit to Null before any comparison takes place.
            if (OpcNodeId.IsNullOrEmpty(nodeId))
            {
                return OpcDataType.Null;
            }

            if (nodeId == Boolean)
            {
                return OpcDataType.Boolean;
            }

            if (nodeId == Byte)
            {
                return OpcDataType.Byte;
            }

            if (nodeId == ByteString)
            {
                return OpcDataType.ByteString;
            }

            if (nodeId == Value)
            {
                return OpcDataType.Value;
            }

            if (nodeId == DateTime)
            {
                return OpcDataType.DateTime;
            }

            if (nodeId == DiagnosticInfo)
            {
                return OpcDataType.DiagnosticInfo;
            }

            if (nodeId == Double)
            {
                return OpcDataType.Double;
            }

            if (nodeId == Enumeration)
            {
                return OpcDataType.Enumeration;
            }

            if (nodeId == ExpandedNodeId)
            {
                return OpcDataType.ExpandedNodeId;
            }

            if (nodeId == Float)
            {
                return OpcDataType.Float;
            }

            if (nodeId == Guid)
            {
                return OpcDataType.Guid;
            }

            if (nodeId == Int16)
            {
                return OpcDataType.Int16;
            }

            if (nodeId == Int32)
            {
                return OpcDataType.Int32;
            }

            if (nodeId == Int64)
            {
                return OpcDataType.Int64;
            }

            if (nodeId == Integer)
            {
                return OpcDataType.Integer;
            }

            if (nodeId == LocalizedText)
            {
                return OpcDataType.LocalizedText;
            }

            if (nodeId == NodeId)
            {
                return OpcDataType.NodeId;
            }

            if (nodeId == Number)
            {
                return OpcDataType.Number;
            }

            if (nodeId == QualifiedName)
            {
                return OpcDataType.QualifiedName;
            }

            if (nodeId == SByte)
            {
                return OpcDataType.SByte;
            }

            if (nodeId == Status)
            {
                return OpcDataType.Status;
            }

            if (nodeId == String)
            {
                return OpcDataType.String;
            }

            if (nodeId == UInt16)
            {
                return OpcDataType.UInt16;
            }

            if (nodeId == UInt32)
            {
                return OpcDataType.UInt32;
            }

            if (nodeId == UInt64)
            {
                return OpcDataType.UInt64;
            }

            if (nodeId == UInteger)
            {
                return OpcDataType.UInteger;
            }

            if (nodeId == XmlElement)
            {
                return OpcDataType.XmlElement;
            }

            // An identifier matching none of the built-in types is reported as Object, for example
            // a structured or custom data type.
            return nodeId.IsNull ? OpcDataType.Null : OpcDataType.Object;
        }

        /// <summary>
        /// Retrieves the runtime type used to represent the specified built-in
        /// data type.
        /// </summary>
        /// <param name="type">The <see cref="OpcDataType"/> for which to retrieve
        /// the runtime type.</param>
        /// <returns>The runtime type of the data type.</returns>
        public static Type GetUnderlyingType(OpcDataType type)
        {
            return GetUnderlyingType(GetNodeId(type));
        }

        /// <summary>
        /// Retrieves the runtime type used to represent the data type with the
        /// specified identifier.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the data type.</param>
        /// <returns>The runtime type of the data type or a null reference if
        /// <paramref name="nodeId"/> is null or empty.</returns>
        public static Type GetUnderlyingType(OpcNodeId nodeId)
        {
            // Mirrors GetDataType, but yields a null type rather than a Null data type.
            if (OpcNodeId.IsNullOrEmpty(nodeId))
            {
                return null;
            }

            if (nodeId == Boolean)
            {
                return typeof(bool);
            }

            if (nodeId == Byte)
            {
                return typeof(byte);
            }

            if (nodeId == ByteString)
            {
                return typeof(ByteString);
            }

            // DataValue is represented by the wrapper type OpcValue, not by the stack type.
            if (nodeId == Value)
            {
                return typeof(OpcValue);
            }

            if (nodeId == DateTime)
            {
                return typeof(System.DateTime);
            }

            if (nodeId == Double)
            {
                return typeof(double);
            }

            // All enumerations share System.Enum, since the concrete enum type cannot be derived
            // from the identifier alone.
            if (nodeId == Enumeration)
            {
                return typeof(System.Enum);
            }

            // ExpandedNodeId and NodeId both map to OpcNodeId, so converting in the other
            // direction cannot restore the expanded form.
            if (nodeId == ExpandedNodeId)
            {
                return typeof(OpcNodeId);
            }

            if (nodeId == Float)
            {
                return typeof(float);
            }

            if (nodeId == Guid)
            {
                return typeof(System.Guid);
            }

            if (nodeId == Int16)
            {
                return typeof(short);
            }

            if (nodeId == Int32)
            {
                return typeof(int);
            }

            if (nodeId == Int64)
            {
                return typeof(long);
            }

            // The abstract Integer type uses the widest signed type, long, so that any concrete
            // integer value fits.
            if (nodeId == Integer)
            {
                return typeof(long);
            }

            if (nodeId == LocalizedText)
            {
                return typeof(OpcText);
            }

            if (nodeId == NodeId)
            {
                return typeof(OpcNodeId);
            }

            // The abstract Number type maps to double, which can hold every numeric subtype, at
            // the cost of precision for large 64-bit integers.
            if (nodeId == Number)
            {
                return typeof(double);
            }

            if (nodeId == QualifiedName)
            {
                return typeof(OpcName);
            }

            if (nodeId == SByte)
            {
                return typeof(sbyte);
            }

            if (nodeId == Status)
            {
                return typeof(OpcStatus);
            }

            if (nodeId == String)
            {
                return typeof(string);
            }

            if (nodeId == UInt16)
            {
                return typeof(ushort);
            }

            if (nodeId == UInt32)
            {
                return typeof(uint);
            }

            if (nodeId == UInt64)
            {
                return typeof(ulong);
            }

            // The abstract UInteger type likewise maps to ulong, the widest unsigned type.
            if (nodeId == UInteger)
            {
                return typeof(ulong);
            }

            if (nodeId == XmlElement)
            {
                return typeof(System.Xml.XmlElement);
            }

            // Unknown identifiers fall back to a registered data type info and then to object, so
            // this method never returns null for a non-empty identifier.
            return DataTypeInfo.FindByTypeId(nodeId)?.UnderlyingType ?? typeof(object);
        }

        /// <summary>
        /// Retrieves the array dimensions of the type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type for which to retrieve the dimensions.</typeparam>
        /// <returns>The <see cref="OpcArrayDimensions"/> of the type or a null
        /// reference if the type is not an array.</returns>
        public static OpcArrayDimensions GetArrayDimensions<T>()
        {
            // Passes default(T), which is null for arrays, so only the rank can be derived, with
            // every length set to zero.
            return GetArrayDimensions<T>(default(T));
        }

        /// <summary>
        /// Retrieves the array dimensions of the specified value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">The value for which to retrieve the dimensions.</param>
        /// <returns>The <see cref="OpcArrayDimensions"/> of the value or a null
        /// reference if the value is not an array.</returns>
        public static OpcArrayDimensions GetArrayDimensions<T>(T value)
        {
            OpcArrayDimensions dimensions = null;
            Array array = value as Array;

            if (array != null)
            {
                // One length per dimension, e.g. a new int[2,3] yields lengths {2, 3}.
                uint[] lengths = new uint[array.Rank];

                for (int index = 0; index < lengths.Length; index++)
                {
                    lengths[index] = (uint)array.GetLength(index);
                }

                dimensions = new OpcArrayDimensions(lengths);
            }
            else
            {
                // Without an array instance the declared or runtime type is used, giving only the
                // rank with each length set to 0.
                Type type = (object)value != null ? value.GetType() : typeof(T);

                if (type.IsByRef)
                {
                    type = type.GetElementType();
                }

                if (type.IsArray)
                {
                    // A zeroed length array of the correct rank means the rank is known but the
                    // lengths are unknown.
                    dimensions = new OpcArrayDimensions(new uint[type.GetArrayRank()]);
                }
            }

            // Null stands for a scalar, never for an array with no elements.
            return dimensions;
        }

        /// <summary>
        /// Retrieves the array dimensions of the specified type.
        /// </summary>
        /// <param name="type">The type for which to retrieve the dimensions.</param>
        /// <returns>The <see cref="OpcArrayDimensions"/> of the type or a null
        /// reference if the type is not an array.</returns>
        public static OpcArrayDimensions GetArrayDimensions(Type type)
        {
            // Unlike the value overloads, a null type is rejected here instead of returning null.
            Guard.ThrowIfNullDeep(type, "type", false);

            OpcArrayDimensions dimensions = null;

            if (type.IsByRef)
            {
                type = type.GetElementType();
            }

            if (type.IsArray)
            {
                dimensions = new OpcArrayDimensions(new uint[type.GetArrayRank()]);
            }

            return dimensions;
        }

        /// <summary>
        /// Retrieves the array dimensions of the specified value or, if the
        /// value is a null reference, of the specified type.
        /// </summary>
        /// <param name="type">The type of the value.</param>
        /// <param name="value">The value for which to retrieve the dimensions.</param>
        /// <returns>The <see cref="OpcArrayDimensions"/> determined or a null
        /// reference if neither represents an array.</returns>
        public static OpcArrayDimensions GetArrayDimensions(Type type, object value)
        {
            Guard.ThrowIfNullDeep(type, "type", false);

            if (value == null)
            {
                return GetArrayDimensions(type);
            }

            // A non-null value takes priority over the declared type, so actual lengths are
            // reported.
            return GetArrayDimensions<object>(value);
        }

        /// <summary>
        /// Retrieves the default value of the type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type for which to retrieve the default value.</typeparam>
        /// <returns>The default value of the type.</returns>
        public static T GetDefaultValue<T>()
        {
            // default(T) is null for reference types, so the value rank here comes from the type
            // alone.
            return GetDefaultValue<T>(default(T));
        }

        /// <summary>
        /// Retrieves the default value of the type <typeparamref name="T"/>
        /// taking into account the value rank of the specified value.
        /// </summary>
        /// <typeparam name="T">The type for which to retrieve the default value.</typeparam>
        /// <param name="value">The value used to determine the value rank.</param>
        /// <returns>The default value of the type.</returns>
        public static T GetDefaultValue<T>(T value)
        {
            OpcNodeId typeId = GetNodeId(typeof(T));
            int valueRank = GetValueRank<T>(value);

            // The stack supplies the default for the data type and rank, e.g. an empty array for
            // rank 1, or null when it has none.
            object defaultValue = TypeInfo.GetDefaultValue(
                ((IOpcContainer<Opc.Ua.NodeId>)typeId)?.Content,
                valueRank);

            // When the stack default is not assignable to T, default(T) is returned instead, e.g.
            // a stack-native type that T does not accept.
            if (defaultValue is T)
            {
                T typedValue = (T)defaultValue;
                // Converts the stack-native default into the framework representation that callers
                // of this API expect.
                object convertedValue = ConversionExtensions.ToFrameworkValue<T>(typedValue);

                // A null conversion result for a reference type is returned as null and not as the
                // unconverted stack object.
                if (convertedValue == null && !typeof(T).IsValueType)
                {
                    return default(T);
                }

                if (convertedValue is T)
                {
                    return (T)convertedValue;
                }

                // Falls back to the stack value when the conversion yields a type that is not T.
                return typedValue;
            }

            return default(T);
        }

        /// <summary>
        /// Retrieves the value rank of the type <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">The type for which to retrieve the value rank.</typeparam>
        /// <returns>The value rank of the type.</returns>
        public static int GetValueRank<T>()
        {
            return GetValueRank(typeof(T));
        }

        /// <summary>
        /// Retrieves the value rank of the specified value.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        /// <param name="value">The value for which to retrieve the value rank.</param>
        /// <returns>The value rank of the value.</returns>
        public static int GetValueRank<T>(T value)
        {
            return GetValueRank(typeof(T), (object)value);
        }

        /// <summary>
        /// Retrieves the value rank of the specified type.
        /// </summary>
        /// <param name="type">The type for which to retrieve the value rank.</param>
        /// <returns>The value rank of the type.</returns>
        public static int GetValueRank(Type type)
        {
            Guard.ThrowIfNullDeep(type, "type", false);
            // Passing a null value forces the rank to be determined from the type alone.
            return GetValueRank(type, null);
        }

        /// <summary>
        /// Retrieves the value rank of the specified value or, if the value is
        /// a null reference, of the specified type.
        /// </summary>
        /// <param name="type">The type of the value.</param>
        /// <param name="value">The value for which to retrieve the value rank.</param>
        /// <returns>The value rank determined.</returns>
        public static int GetValueRank(Type type, object value)
        {
            Guard.ThrowIfNullDeep(type, "type", false);

            int valueRank;

            if (value == null)
            {
                if (type.IsByRef)
                {
                    type = type.GetElementType();
                }

                // Byte arrays are one-dimensional here, and ByteString is scalar (-1), because the
                // stack treats a byte array as a scalar ByteString; these cases are resolved
                // before the general lookup.
                if (type == typeof(byte[]))
                {
                    valueRank = 1;
                }
                else if (type == typeof(ByteString))
                {
                    valueRank = -1;
                }
                else if (type == typeof(ByteString[]))
                {
                    valueRank = 1;
                }
                else
                {
                    // Value rank -1 means scalar and 1 means a one-dimensional array, as the stack
                    // reports for the native type.
                    valueRank = TypeInfo.GetValueRank(TypeHierarchy.GetNativeType(type));
                }
            }
            else if (value is byte[])
            {
                valueRank = 1;
            }
            else if (value is ByteString)
            {
                valueRank = -1;
            }
            else if (value is ByteString[])
            {
                valueRank = 1;
            }
            else
            {
                // The value is converted to its stack-native form first so that the stack can
                // inspect its actual shape.
                valueRank = TypeInfo.GetValueRank(ConversionExtensions.ToNativeValue<object>(value));
            }

            return valueRank;
        }
    }
}

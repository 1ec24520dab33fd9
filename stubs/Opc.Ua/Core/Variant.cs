// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>The built-in types of the OPC UA binary encoding (their numbers are the type ids on the wire).</summary>
    public enum BuiltInType : byte
    {
        Null = 0, Boolean = 1, SByte = 2, Byte = 3, Int16 = 4, UInt16 = 5, Int32 = 6, UInt32 = 7, Int64 = 8, UInt64 = 9,
        Float = 10, Double = 11, String = 12, DateTime = 13, Guid = 14, ByteString = 15, XmlElement = 16, NodeId = 17,
        ExpandedNodeId = 18, StatusCode = 19, QualifiedName = 20, LocalizedText = 21, ExtensionObject = 22, DataValue = 23,
        Variant = 24, DiagnosticInfo = 25, Number = 26, Integer = 27, UInteger = 28, Enumeration = 29
    }

    /// <summary>The built-in type and value rank of a value.</summary>
    public partial class TypeInfo : IFormattable
    {
        public TypeInfo() : this(BuiltInType.Null, ValueRanks.Scalar) { }

        public TypeInfo(BuiltInType builtInType, int valueRank)
        {
            m_builtInType = builtInType;
            m_valueRank = valueRank;
        }

        public static TypeInfo Unknown { get; } = new TypeInfo();

        public BuiltInType BuiltInType => m_builtInType;

        public int ValueRank => m_valueRank;

        #region Construct
        /// <summary>The type info of a value; Unknown when the value is of no built-in type.</summary>
        public static TypeInfo Construct(object value)
        {
            if (value is null) return Unknown;
            if (value is Matrix matrix) return new TypeInfo(matrix.TypeInfo.BuiltInType, matrix.Dimensions.Length);
            if (value is Variant variant) return variant.TypeInfo ?? Unknown;
            BuiltInType scalar = GetScalarType(value.GetType());
            if (scalar != BuiltInType.Null) return new TypeInfo(scalar, ValueRanks.Scalar);
            if (value is Array array)
            {
                BuiltInType element = GetScalarType(value.GetType().GetElementType());
                if (element == BuiltInType.Null && value.GetType().GetElementType() == typeof(object)) element = BuiltInType.Variant;
                return element == BuiltInType.Null ? Unknown : new TypeInfo(element, array.Rank == 1 ? ValueRanks.OneDimension : array.Rank);
            }
            Type listElement = GetListElementType(value.GetType());
            if (listElement is not null)
            {
                BuiltInType element = GetScalarType(listElement);
                return element == BuiltInType.Null ? Unknown : new TypeInfo(element, ValueRanks.OneDimension);
            }
            return Unknown;
        }

        /// <summary>The type info of a system type; Unknown when it is of no built-in type.</summary>
        public static TypeInfo Construct(Type systemType)
        {
            if (systemType is null) return Unknown;
            BuiltInType scalar = GetScalarType(systemType);
            if (scalar != BuiltInType.Null) return new TypeInfo(scalar, ValueRanks.Scalar);
            if (systemType == typeof(Matrix)) return new TypeInfo(BuiltInType.Variant, ValueRanks.OneOrMoreDimensions);
            if (systemType.IsArray)
            {
                Type elementType = systemType.GetElementType();
                BuiltInType element = elementType == typeof(object) ? BuiltInType.Variant : GetScalarType(elementType);
                if (element == BuiltInType.Null) return Unknown;
                int rank = systemType.GetArrayRank();
                return new TypeInfo(element, rank == 1 ? ValueRanks.OneDimension : rank);
            }
            Type listElement = GetListElementType(systemType);
            if (listElement is not null)
            {
                BuiltInType element = GetScalarType(listElement);
                if (element != BuiltInType.Null) return new TypeInfo(element, ValueRanks.OneDimension);
            }
            return Unknown;
        }

        private static BuiltInType GetScalarType(Type type)
        {
            if (type is null) return BuiltInType.Null;
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying is not null) type = underlying;
            if (type.IsEnum) return BuiltInType.Enumeration;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return BuiltInType.Boolean;
                case TypeCode.SByte: return BuiltInType.SByte;
                case TypeCode.Byte: return BuiltInType.Byte;
                case TypeCode.Int16: return BuiltInType.Int16;
                case TypeCode.UInt16: return BuiltInType.UInt16;
                case TypeCode.Int32: return BuiltInType.Int32;
                case TypeCode.UInt32: return BuiltInType.UInt32;
                case TypeCode.Int64: return BuiltInType.Int64;
                case TypeCode.UInt64: return BuiltInType.UInt64;
                case TypeCode.Single: return BuiltInType.Float;
                case TypeCode.Double: return BuiltInType.Double;
                case TypeCode.String: return BuiltInType.String;
                case TypeCode.DateTime: return BuiltInType.DateTime;
            }
            if (type == typeof(Guid) || type == typeof(Uuid)) return BuiltInType.Guid;
            if (type == typeof(byte[])) return BuiltInType.ByteString;
            if (typeof(XmlElement).IsAssignableFrom(type)) return BuiltInType.XmlElement;
            if (type == typeof(NodeId)) return BuiltInType.NodeId;
            if (type == typeof(ExpandedNodeId)) return BuiltInType.ExpandedNodeId;
            if (type == typeof(StatusCode)) return BuiltInType.StatusCode;
            if (type == typeof(QualifiedName)) return BuiltInType.QualifiedName;
            if (type == typeof(LocalizedText)) return BuiltInType.LocalizedText;
            if (type == typeof(ExtensionObject) || typeof(IEncodeable).IsAssignableFrom(type)) return BuiltInType.ExtensionObject;
            if (type == typeof(DataValue)) return BuiltInType.DataValue;
            if (type == typeof(Variant)) return BuiltInType.Variant;
            if (type == typeof(DiagnosticInfo)) return BuiltInType.DiagnosticInfo;
            return BuiltInType.Null;
        }

        private static Type GetListElementType(Type type)
        {
            if (type == typeof(string) || type.IsArray) return null;
            foreach (Type face in type.GetInterfaces())
                if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IList<>)) return face.GetGenericArguments()[0];
            return null;
        }
        #endregion

        #region Ids and Ranks
        /// <summary>The built-in type that represents values of a data type; Null when it is not known.</summary>
        public static BuiltInType GetBuiltInType(NodeId datatypeId) => GetBuiltInType(datatypeId, null);

        /// <summary>The built-in type of a data type, following its super types in the table when it is not a standard one.</summary>
        public static BuiltInType GetBuiltInType(NodeId datatypeId, ITypeTable typeTree)
        {
            for (NodeId typeId = datatypeId; !NodeId.IsNull(typeId); typeId = typeTree?.FindSuperType(typeId))
            {
                if (typeId.NamespaceIndex == 0 && typeId.IdType == IdType.Numeric)
                {
                    uint id = (uint)typeId.Identifier;
                    if (id <= 29) return (BuiltInType)id;
                    switch (id)
                    {
                        case 30: case 2000: case 2001: case 2002: case 2003: case 311: return BuiltInType.ByteString;
                        case 288: case 289: return BuiltInType.UInt32;
                        case 290: return BuiltInType.Double;
                        case 291: case 292: case 295: case 12877: return BuiltInType.String;
                        case 293: case 294: return BuiltInType.DateTime;
                        case 256: case 257: case 302: case 307: case 851: case 852: case 98: case 120: return BuiltInType.Enumeration;
                    }
                }
                if (typeTree is null) break;
            }
            return BuiltInType.Null;
        }

        /// <summary>The id of the data type of a built-in type.</summary>
        public static NodeId GetDataTypeId(BuiltInType builtInType)
            => builtInType == BuiltInType.Null ? NodeId.Null : new NodeId((uint)builtInType);

        public static NodeId GetDataTypeId(TypeInfo typeInfo) => typeInfo is null ? NodeId.Null : GetDataTypeId(typeInfo.BuiltInType);

        public static NodeId GetDataTypeId(Type type) => GetDataTypeId(Construct(type));

        public static NodeId GetDataTypeId(object value) => GetDataTypeId(Construct(value));

        public static int GetValueRank(object value)
        {
            if (value is null) return ValueRanks.Any;
            if (value is Type type) return GetValueRank(type);
            TypeInfo info = Construct(value);
            return info is null ? ValueRanks.Any : info.ValueRank;
        }

        public static int GetValueRank(Type type) => type is null ? ValueRanks.Any : Construct(type).ValueRank;

        /// <summary>The default value of a built-in type (the value a null on the wire decodes to).</summary>
        public static object GetDefaultValue(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean: return false;
                case BuiltInType.SByte: return (sbyte)0;
                case BuiltInType.Byte: return (byte)0;
                case BuiltInType.Int16: return (short)0;
                case BuiltInType.UInt16: return (ushort)0;
                case BuiltInType.Int32: case BuiltInType.Enumeration: return 0;
                case BuiltInType.UInt32: return 0u;
                case BuiltInType.Int64: return 0L;
                case BuiltInType.UInt64: return 0ul;
                case BuiltInType.Float: return 0f;
                case BuiltInType.Double: return 0d;
                case BuiltInType.DateTime: return DateTime.MinValue;
                case BuiltInType.Guid: return Uuid.Empty;
                case BuiltInType.NodeId: return NodeId.Null;
                case BuiltInType.ExpandedNodeId: return ExpandedNodeId.Null;
                case BuiltInType.StatusCode: return new StatusCode(StatusCodes.Good);
                case BuiltInType.QualifiedName: return QualifiedName.Null;
                case BuiltInType.LocalizedText: return LocalizedText.Null;
                case BuiltInType.Variant: return Variant.Null;
                default: return null;
            }
        }

        /// <summary>The default value of a data type with a value rank; null for arrays and unknown types.</summary>
        public static object GetDefaultValue(NodeId dataType, int valueRank, ITypeTable typeTree = null)
            => valueRank != ValueRanks.Scalar ? null : GetDefaultValue(GetBuiltInType(dataType, typeTree));
        #endregion

        #region Data type check
        /// <summary>
        /// The type info of a value when it can stand for a value of the data type and value rank expected; null when it can't.
        /// A data type whose built-in type is not known takes any value of the rank.
        /// </summary>
        public static TypeInfo IsInstanceOfDataType(object value, NodeId expectedDataTypeId, int expectedValueRank, NamespaceTable namespaceUris, ITypeTable typeTree)
        {
            TypeInfo typeInfo = Construct(value);
            BuiltInType expected = GetBuiltInType(expectedDataTypeId, typeTree);

            // A ByteString is also the one-dimensional array of bytes of a Byte (or ByteString) variable.
            if (typeInfo.BuiltInType == BuiltInType.ByteString && (expected == BuiltInType.Byte || expected == BuiltInType.ByteString) && IsValueRankMatch(ValueRanks.OneDimension, expectedValueRank))
            {
                return typeInfo;
            }

            if (typeInfo == Unknown || !IsValueRankMatch(typeInfo.ValueRank, expectedValueRank))
            {
                return null;
            }

            if (expected == BuiltInType.Null || expected == BuiltInType.Variant)
            {
                return typeInfo;
            }

            if (typeInfo.BuiltInType == BuiltInType.Variant && value is Array elements)
            {
                foreach (object element in elements)
                {
                    if (element != null && !IsBuiltInTypeMatch(Construct(element is Variant variant ? variant.Value : element).BuiltInType, expected))
                    {
                        return null;
                    }
                }

                return typeInfo;
            }

            return IsBuiltInTypeMatch(typeInfo.BuiltInType, expected) ? typeInfo : null;
        }

        private static bool IsValueRankMatch(int actual, int expected)
        {
            switch (expected)
            {
                case ValueRanks.Any: return true;
                case ValueRanks.ScalarOrOneDimension: return actual == ValueRanks.Scalar || actual == ValueRanks.OneDimension;
                case ValueRanks.OneOrMoreDimensions: return actual >= ValueRanks.OneDimension;
                default: return actual == expected;
            }
        }

        private static bool IsBuiltInTypeMatch(BuiltInType actual, BuiltInType expected)
        {
            if (actual == expected)
            {
                return true;
            }

            switch (expected)
            {
                case BuiltInType.Enumeration: return actual == BuiltInType.Int32;
                case BuiltInType.Int32: return actual == BuiltInType.Enumeration;
                case BuiltInType.Integer: return actual == BuiltInType.SByte || actual == BuiltInType.Int16 || actual == BuiltInType.Int32 || actual == BuiltInType.Int64;
                case BuiltInType.UInteger: return actual == BuiltInType.Byte || actual == BuiltInType.UInt16 || actual == BuiltInType.UInt32 || actual == BuiltInType.UInt64;
                case BuiltInType.Number: return actual >= BuiltInType.SByte && actual <= BuiltInType.Double;
                default: return false;
            }
        }
        #endregion

        public override bool Equals(object obj) => obj is TypeInfo other && other.m_builtInType == m_builtInType && other.m_valueRank == m_valueRank;

        public override int GetHashCode() => ((int)m_builtInType << 8) ^ m_valueRank;

        public override string ToString() => m_valueRank >= 0 ? m_builtInType + "[]" : m_builtInType.ToString();

        /// <summary>
        /// The format argument is ignored in this stub; the stack's TypeInfo accepts only a null
        /// format and throws a FormatException for any other.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) => ToString();

        private BuiltInType m_builtInType;
        private int m_valueRank;
    }

    /// <summary>A value of any built-in type with its type info.</summary>
    public partial struct Variant : IEquatable<Variant>, IFormattable
    {
        /// <summary>Holds the value; encodeables are wrapped in extension objects and lists become arrays.</summary>
        public Variant(object value)
        {
            if (value is Variant inner) { m_value = inner.m_value; m_typeInfo = inner.m_typeInfo; return; }
            if (value is IEncodeable encodeable) value = new ExtensionObject(encodeable);
            else if (value is IEncodeable[] encodeables) value = Array.ConvertAll(encodeables, e => new ExtensionObject(e));
            else if (value is IList list && !(value is Array))
            {
                TypeInfo listInfo = TypeInfo.Construct(value);
                if (listInfo is not null && listInfo.BuiltInType != BuiltInType.Null)
                {
                    Type elementType = value.GetType().GetInterface("IList`1")?.GetGenericArguments()[0] ?? typeof(object);
                    Array array = Array.CreateInstance(elementType, list.Count);
                    list.CopyTo(array, 0);
                    value = array;
                }
            }
            m_value = value;
            m_typeInfo = TypeInfo.Construct(value);
        }

        public Variant(object value, TypeInfo typeInfo)
        {
            m_value = value;
            m_typeInfo = typeInfo;
        }

        public static readonly Variant Null = new Variant();

        public object Value
        {
            get => m_value;
            set { Variant copy = new Variant(value); m_value = copy.m_value; m_typeInfo = copy.m_typeInfo; }
        }

        public TypeInfo TypeInfo => m_typeInfo;

        public bool Equals(Variant other) => ValueEquals(m_value, other.m_value);

        public override bool Equals(object obj) => obj is Variant other ? Equals(other) : ValueEquals(m_value, obj);

        public override int GetHashCode() => m_value is null ? 0 : m_value is Array ? ((Array)m_value).Length : m_value.GetHashCode();

        public static bool operator ==(Variant a, Variant b) => a.Equals(b);

        public static bool operator !=(Variant a, Variant b) => !a.Equals(b);

        public override string ToString() => ToString(null, null);

        /// <summary>
        /// This stub passes a non-null format on to the held value; the stack's Variant accepts
        /// only a null format and throws a FormatException for any other.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (m_value is null) return "(null)";
            if (m_value is byte[] bytes) return BitConverter.ToString(bytes).Replace("-", "");
            if (m_value is Array array)
            {
                var items = new List<string>();
                foreach (object item in array) items.Add(new Variant(item).ToString());
                return "{" + string.Join("|", items) + "}";
            }
            if (m_value is XmlElement xml) return xml.OuterXml;
            return m_value is IFormattable formattable ? formattable.ToString(format, formatProvider) : m_value.ToString();
        }

        /// <summary>Compares two values of built-in types, arrays element by element.</summary>
        internal static bool ValueEquals(object a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            if (a is Array arrayA && b is Array arrayB)
            {
                if (arrayA.Length != arrayB.Length || arrayA.Rank != arrayB.Rank) return false;
                IEnumerator ea = arrayA.GetEnumerator(), eb = arrayB.GetEnumerator();
                while (ea.MoveNext() && eb.MoveNext())
                    if (!ValueEquals(ea.Current, eb.Current)) return false;
                return true;
            }
            if (a is XmlElement xa && b is XmlElement xb) return xa.OuterXml == xb.OuterXml;
            if (a is IEncodeable ea2 && b is IEncodeable eb2) return ea2.IsEqual(eb2);
            return a.Equals(b);
        }

        private object m_value;
        private TypeInfo m_typeInfo;
    }

    /// <summary>A value with its status and source and server timestamps.</summary>
    public partial class DataValue : IFormattable
    {
        public DataValue() { m_statusCode = StatusCodes.Good; }

        public DataValue(DataValue value)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));
            m_value = value.m_value;
            m_statusCode = value.m_statusCode;
            SourceTimestamp = value.SourceTimestamp;
            SourcePicoseconds = value.SourcePicoseconds;
            ServerTimestamp = value.ServerTimestamp;
            ServerPicoseconds = value.ServerPicoseconds;
        }

        public DataValue(Variant value) : this(value, StatusCodes.Good) { }

        public DataValue(Variant value, StatusCode statusCode)
        {
            m_value = value;
            m_statusCode = statusCode;
        }

        public DataValue(Variant value, StatusCode statusCode, DateTime sourceTimestamp) : this(value, statusCode)
        {
            SourceTimestamp = sourceTimestamp;
        }

        public DataValue(Variant value, StatusCode statusCode, DateTime sourceTimestamp, DateTime serverTimestamp) : this(value, statusCode, sourceTimestamp)
        {
            ServerTimestamp = serverTimestamp;
        }

        public DataValue(StatusCode statusCode) { m_statusCode = statusCode; }

        public DataValue(StatusCode statusCode, DateTime serverTimestamp) : this(statusCode)
        {
            ServerTimestamp = serverTimestamp;
        }

        public object Value
        {
            get => m_value.Value;
            set => m_value = new Variant(value);
        }

        public Variant WrappedValue
        {
            get => m_value;
            set => m_value = value;
        }

        public StatusCode StatusCode
        {
            get => m_statusCode;
            set => m_statusCode = value;
        }

        public DateTime SourceTimestamp { get; set; } = DateTime.MinValue;

        public ushort SourcePicoseconds { get; set; }

        public DateTime ServerTimestamp { get; set; } = DateTime.MinValue;

        public ushort ServerPicoseconds { get; set; }

        public static bool IsGood(DataValue value) => value is not null && StatusCode.IsGood(value.m_statusCode);
        public static bool IsNotGood(DataValue value) => value is null || StatusCode.IsNotGood(value.m_statusCode);
        public static bool IsUncertain(DataValue value) => value is not null && StatusCode.IsUncertain(value.m_statusCode);
        public static bool IsBad(DataValue value) => value is null || StatusCode.IsBad(value.m_statusCode);
        public static bool IsNotBad(DataValue value) => value is not null && StatusCode.IsNotBad(value.m_statusCode);

        public T GetValue<T>(T defaultValue)
        {
            if (StatusCode.IsBad(m_statusCode)) return defaultValue;
            object value = m_value.Value;
            if (value is ExtensionObject extension && extension.Body is T body) return body;
            return value is T typed ? typed : defaultValue;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DataValue other)) return false;
            return other.m_statusCode == m_statusCode && other.SourceTimestamp == SourceTimestamp && other.ServerTimestamp == ServerTimestamp
                && other.SourcePicoseconds == SourcePicoseconds && other.ServerPicoseconds == ServerPicoseconds && m_value.Equals(other.m_value);
        }

        public override int GetHashCode() => m_value.GetHashCode() ^ m_statusCode.GetHashCode();

        public override string ToString() => ToString(null, null);

        /// <summary>
        /// This stub hands any format to the Variant; the stack's DataValue throws a
        /// FormatException for a format that is not null.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) => m_value.ToString(format, formatProvider);

        private Variant m_value;
        private StatusCode m_statusCode;
    }
}

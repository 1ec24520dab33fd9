// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>Reads values in the OPC UA binary encoding (OPC UA Part 6, 5.2).</summary>
    public partial class BinaryDecoder : IDecoder, IDisposable
    {
        #region Constructors
        public BinaryDecoder(byte[] buffer, ServiceMessageContext context) : this(new MemoryStream(buffer ?? new byte[0], false), context) { }

        public BinaryDecoder(byte[] buffer, int start, int count, ServiceMessageContext context) : this(new MemoryStream(buffer, start, count, false), context) { }

        public BinaryDecoder(Stream stream, ServiceMessageContext context)
        {
            m_stream = stream ?? throw new ArgumentNullException(nameof(stream));
            m_reader = new BinaryReader(m_stream, new UTF8Encoding(false), true);
            m_context = context ?? ServiceMessageContext.GlobalContext;
        }
        #endregion

        #region Properties
        public EncodingType EncodingType => EncodingType.Binary;

        public ServiceMessageContext Context => m_context;

        public Stream Stream => m_stream;

        /// <summary>The byte offset in the stream.</summary>
        public int Position
        {
            get => (int)m_stream.Position;
            set => m_stream.Position = value;
        }

        public void Close() => Dispose();

        public void Dispose() => m_reader.Dispose();

        /// <summary>Decodes an encodeable of the type given from a buffer.</summary>
        public static IEncodeable DecodeObject(byte[] buffer, Type expectedType, ServiceMessageContext context)
        {
            using (var decoder = new BinaryDecoder(buffer, context)) return decoder.ReadEncodeable(null, expectedType);
        }
        #endregion

        #region Namespaces
        public void PushNamespace(string namespaceUri) => m_namespaces.Push(namespaceUri);

        /// <summary>
        /// Calling this without a matching push throws InvalidOperationException, because Stack.Pop
        /// throws on an empty stack. The OPC UA stack's binary decoder does nothing for namespace
        /// push or pop, so an unbalanced pop passes there.
        /// </summary>
        public void PopNamespace() => m_namespaces.Pop();
        #endregion

        #region Scalars
        public bool ReadBoolean(string fieldName) => Read(() => m_reader.ReadBoolean());
        public sbyte ReadSByte(string fieldName) => Read(() => m_reader.ReadSByte());
        public byte ReadByte(string fieldName) => Read(() => m_reader.ReadByte());
        public short ReadInt16(string fieldName) => Read(() => m_reader.ReadInt16());
        public ushort ReadUInt16(string fieldName) => Read(() => m_reader.ReadUInt16());
        public int ReadInt32(string fieldName) => Read(() => m_reader.ReadInt32());
        public uint ReadUInt32(string fieldName) => Read(() => m_reader.ReadUInt32());
        public long ReadInt64(string fieldName) => Read(() => m_reader.ReadInt64());
        public ulong ReadUInt64(string fieldName) => Read(() => m_reader.ReadUInt64());
        public float ReadFloat(string fieldName) => Read(() => m_reader.ReadSingle());
        public double ReadDouble(string fieldName) => Read(() => m_reader.ReadDouble());

        public string ReadString(string fieldName)
        {
            byte[] bytes = ReadBytes(m_context.MaxStringLength, "MaxStringLength");
            return bytes is null ? null : Encoding.UTF8.GetString(bytes);
        }

        public DateTime ReadDateTime(string fieldName)
        {
            long ticks = ReadInt64(null);
            if (ticks <= 0) return DateTime.MinValue;
            if (ticks >= DateTime.MaxValue.Ticks - Utils.TimeBase.Ticks) return DateTime.MaxValue;
            return new DateTime(Utils.TimeBase.Ticks + ticks, DateTimeKind.Utc);
        }

        public Uuid ReadGuid(string fieldName) => new Uuid(new Guid(ReadFixed(16)));

        public byte[] ReadByteString(string fieldName) => ReadBytes(m_context.MaxByteStringLength, "MaxByteStringLength");

        public XmlElement ReadXmlElement(string fieldName)
        {
            byte[] bytes = ReadByteString(null);
            if (bytes is null || bytes.Length == 0) return null;
            var document = new XmlDocument();
            try { document.LoadXml(Encoding.UTF8.GetString(bytes)); }
            catch (XmlException e) { throw new ServiceResultException(StatusCodes.BadDecodingError, "Invalid XmlElement.", e); }
            return document.DocumentElement;
        }

        public NodeId ReadNodeId(string fieldName) => ReadNodeId(out byte _);

        private NodeId ReadNodeId(out byte flags)
        {
            byte encoding = ReadByte(null);
            flags = (byte)(encoding & 0xC0);
            switch (encoding & 0x3F)
            {
                case 0x00: return new NodeId(ReadByte(null));
                case 0x01: { ushort ns = ReadByte(null); return new NodeId(ReadUInt16(null), ns); }
                case 0x02: { ushort ns = ReadUInt16(null); return new NodeId(ReadUInt32(null), ns); }
                case 0x03: { ushort ns = ReadUInt16(null); return new NodeId(ReadString(null), ns); }
                case 0x04: { ushort ns = ReadUInt16(null); return new NodeId((Guid)ReadGuid(null), ns); }
                case 0x05: { ushort ns = ReadUInt16(null); return new NodeId(ReadByteString(null), ns); }
                default: throw ServiceResultException.Create(StatusCodes.BadDecodingError, "Invalid NodeId encoding byte 0x{0:X2}.", encoding);
            }
        }

        public ExpandedNodeId ReadExpandedNodeId(string fieldName)
        {
            NodeId nodeId = ReadNodeId(out byte flags);
            string namespaceUri = (flags & 0x80) != 0 ? ReadString(null) : null;
            uint serverIndex = (flags & 0x40) != 0 ? ReadUInt32(null) : 0;
            return new ExpandedNodeId(nodeId, namespaceUri, serverIndex);
        }

        public StatusCode ReadStatusCode(string fieldName) => new StatusCode(ReadUInt32(null));

        public DiagnosticInfo ReadDiagnosticInfo(string fieldName) => ReadDiagnosticInfo(0);

        private DiagnosticInfo ReadDiagnosticInfo(int depth)
        {
            byte mask = ReadByte(null);
            if (mask == 0) return null;
            if (depth > m_context.MaxEncodingNestingLevels) throw new ServiceResultException(StatusCodes.BadEncodingLimitsExceeded, "DiagnosticInfo nested too deeply.");
            var value = new DiagnosticInfo();
            if ((mask & 0x01) != 0) value.SymbolicId = ReadInt32(null);
            if ((mask & 0x02) != 0) value.NamespaceUri = ReadInt32(null);
            if ((mask & 0x08) != 0) value.Locale = ReadInt32(null);
            if ((mask & 0x04) != 0) value.LocalizedText = ReadInt32(null);
            if ((mask & 0x10) != 0) value.AdditionalInfo = ReadString(null);
            if ((mask & 0x20) != 0) value.InnerStatusCode = ReadStatusCode(null);
            if ((mask & 0x40) != 0) value.InnerDiagnosticInfo = ReadDiagnosticInfo(depth + 1);
            return value;
        }

        public QualifiedName ReadQualifiedName(string fieldName)
        {
            ushort ns = ReadUInt16(null);
            return new QualifiedName(ReadString(null), ns);
        }

        public LocalizedText ReadLocalizedText(string fieldName)
        {
            byte mask = ReadByte(null);
            string locale = (mask & 0x01) != 0 ? ReadString(null) : null;
            string text = (mask & 0x02) != 0 ? ReadString(null) : null;
            return new LocalizedText(locale, text);
        }

        public Variant ReadVariant(string fieldName)
        {
            byte encoding = ReadByte(null);
            if (encoding == 0) return Variant.Null;
            BuiltInType type = (BuiltInType)(encoding & 0x3F);
            if ((encoding & 0x80) == 0) return new Variant(ReadScalar(type), new TypeInfo(type, ValueRanks.Scalar));
            int length = ReadLength();
            Array elements = length < 0 ? null : Array.CreateInstance(ElementType(type), length);
            for (int i = 0; i < length; i++) elements.SetValue(ReadScalar(type), i);
            if ((encoding & 0x40) != 0)
            {
                int count = ReadLength();
                int[] dimensions = new int[Math.Max(count, 0)];
                for (int i = 0; i < dimensions.Length; i++) dimensions[i] = ReadInt32(null);
                long total = 1;
                foreach (int dimension in dimensions) total *= dimension;
                if (elements is null || total != elements.Length)
                    throw new ServiceResultException(StatusCodes.BadDecodingError, "The array dimensions do not match the length of the array.");
                return new Variant(new Matrix(elements, type, dimensions), new TypeInfo(type, dimensions.Length));
            }
            return new Variant(elements, new TypeInfo(type, ValueRanks.OneDimension));
        }

        public DataValue ReadDataValue(string fieldName)
        {
            byte mask = ReadByte(null);
            if (mask == 0) return new DataValue();
            var value = new DataValue();
            if ((mask & 0x01) != 0) value.WrappedValue = ReadVariant(null);
            if ((mask & 0x02) != 0) value.StatusCode = ReadStatusCode(null);
            if ((mask & 0x04) != 0) value.SourceTimestamp = ReadDateTime(null);
            if ((mask & 0x10) != 0) value.SourcePicoseconds = ReadUInt16(null);
            if ((mask & 0x08) != 0) value.ServerTimestamp = ReadDateTime(null);
            if ((mask & 0x20) != 0) value.ServerPicoseconds = ReadUInt16(null);
            return value;
        }

        /// <summary>Reads an extension object; a binary body of a type the factory knows is decoded into that type.</summary>
        public ExtensionObject ReadExtensionObject(string fieldName)
        {
            NodeId typeId = ReadNodeId(null);
            byte encoding = ReadByte(null);
            // The type id keeps the namespace index as read. The OPC UA stack instead converts it
            // to an absolute id, swapping a non-zero index for its namespace URI from the
            // context's namespace table, so ExtensionObject.TypeId can differ from the real
            // decoder's for types outside namespace 0.
            ExpandedNodeId expandedTypeId = new ExpandedNodeId(typeId);
            switch (encoding)
            {
                case 0: return new ExtensionObject(expandedTypeId, null);
                case 2: return new ExtensionObject(expandedTypeId, ReadXmlElement(null));
                case 1: break;
                default: throw ServiceResultException.Create(StatusCodes.BadDecodingError, "Invalid ExtensionObject encoding {0}.", encoding);
            }
            byte[] body = ReadByteString(null);
            Type systemType = body is null ? null : m_context.Factory?.GetDynamicType(m_context, typeId, EncodingType.Binary);
            if (systemType is not null && typeof(IEncodeable).IsAssignableFrom(systemType))
            {
                using (var decoder = new BinaryDecoder(body, m_context))
                {
                    decoder.m_nestingLevel = m_nestingLevel;
                    IEncodeable encodeable = decoder.ReadEncodeable(null, systemType, expandedTypeId);
                    return new ExtensionObject(expandedTypeId, encodeable);
                }
            }
            return new ExtensionObject(expandedTypeId, body);
        }

        public IEncodeable ReadEncodeable(string fieldName, Type systemType, ExpandedNodeId encodeableTypeId = null)
        {
            if (systemType is null) throw new ArgumentNullException(nameof(systemType));
            if (!(Activator.CreateInstance(systemType) is IEncodeable encodeable))
                throw ServiceResultException.Create(StatusCodes.BadDecodingError, "Cannot decode type '{0}'.", systemType.FullName);
            if (encodeableTypeId is not null && encodeable is IComplexTypeInstance)
            {
                PropertyInfo typeIdProperty = systemType.GetProperty("TypeId");
                if (typeIdProperty is not null && typeIdProperty.CanWrite) typeIdProperty.SetValue(encodeable, encodeableTypeId);
            }
            if (++m_nestingLevel > m_context.MaxEncodingNestingLevels)
                throw ServiceResultException.Create(StatusCodes.BadEncodingLimitsExceeded, "Maximum nesting level of {0} was exceeded.", m_context.MaxEncodingNestingLevels);
            try { encodeable.Decode(this); }
            finally { m_nestingLevel--; }
            return encodeable;
        }

        public Enum ReadEnumerated(string fieldName, Type enumType) => (Enum)Enum.ToObject(enumType, ReadInt32(null));
        #endregion

        #region Arrays
        public BooleanCollection ReadBooleanArray(string fieldName) => ReadArray(() => ReadBoolean(null), n => new BooleanCollection(n));
        public SByteCollection ReadSByteArray(string fieldName) => ReadArray(() => ReadSByte(null), n => new SByteCollection(n));
        public ByteCollection ReadByteArray(string fieldName) => ReadArray(() => ReadByte(null), n => new ByteCollection(n));
        public Int16Collection ReadInt16Array(string fieldName) => ReadArray(() => ReadInt16(null), n => new Int16Collection(n));
        public UInt16Collection ReadUInt16Array(string fieldName) => ReadArray(() => ReadUInt16(null), n => new UInt16Collection(n));
        public Int32Collection ReadInt32Array(string fieldName) => ReadArray(() => ReadInt32(null), n => new Int32Collection(n));
        public UInt32Collection ReadUInt32Array(string fieldName) => ReadArray(() => ReadUInt32(null), n => new UInt32Collection(n));
        public Int64Collection ReadInt64Array(string fieldName) => ReadArray(() => ReadInt64(null), n => new Int64Collection(n));
        public UInt64Collection ReadUInt64Array(string fieldName) => ReadArray(() => ReadUInt64(null), n => new UInt64Collection(n));
        public FloatCollection ReadFloatArray(string fieldName) => ReadArray(() => ReadFloat(null), n => new FloatCollection(n));
        public DoubleCollection ReadDoubleArray(string fieldName) => ReadArray(() => ReadDouble(null), n => new DoubleCollection(n));
        public StringCollection ReadStringArray(string fieldName) => ReadArray(() => ReadString(null), n => new StringCollection(n));
        public DateTimeCollection ReadDateTimeArray(string fieldName) => ReadArray(() => ReadDateTime(null), n => new DateTimeCollection(n));
        public UuidCollection ReadGuidArray(string fieldName) => ReadArray(() => ReadGuid(null), n => new UuidCollection(n));
        public ByteStringCollection ReadByteStringArray(string fieldName) => ReadArray(() => ReadByteString(null), n => new ByteStringCollection(n));
        public XmlElementCollection ReadXmlElementArray(string fieldName) => ReadArray(() => ReadXmlElement(null), n => new XmlElementCollection(n));
        public NodeIdCollection ReadNodeIdArray(string fieldName) => ReadArray(() => ReadNodeId(null), n => new NodeIdCollection(n));
        public ExpandedNodeIdCollection ReadExpandedNodeIdArray(string fieldName) => ReadArray(() => ReadExpandedNodeId(null), n => new ExpandedNodeIdCollection(n));
        public StatusCodeCollection ReadStatusCodeArray(string fieldName) => ReadArray(() => ReadStatusCode(null), n => new StatusCodeCollection(n));
        public DiagnosticInfoCollection ReadDiagnosticInfoArray(string fieldName) => ReadArray(() => ReadDiagnosticInfo(null), n => new DiagnosticInfoCollection(n));
        public QualifiedNameCollection ReadQualifiedNameArray(string fieldName) => ReadArray(() => ReadQualifiedName(null), n => new QualifiedNameCollection(n));
        public LocalizedTextCollection ReadLocalizedTextArray(string fieldName) => ReadArray(() => ReadLocalizedText(null), n => new LocalizedTextCollection(n));
        public VariantCollection ReadVariantArray(string fieldName) => ReadArray(() => ReadVariant(null), n => new VariantCollection(n));
        public DataValueCollection ReadDataValueArray(string fieldName) => ReadArray(() => ReadDataValue(null), n => new DataValueCollection(n));
        public ExtensionObjectCollection ReadExtensionObjectArray(string fieldName) => ReadArray(() => ReadExtensionObject(null), n => new ExtensionObjectCollection(n));

        public Array ReadEncodeableArray(string fieldName, Type systemType, ExpandedNodeId encodeableTypeId = null)
        {
            int length = ReadLength();
            if (length < 0) return null;
            Array values = Array.CreateInstance(systemType, length);
            for (int i = 0; i < length; i++) values.SetValue(ReadEncodeable(null, systemType, encodeableTypeId), i);
            return values;
        }

        public Array ReadEnumeratedArray(string fieldName, Type enumType)
        {
            int length = ReadLength();
            if (length < 0) return null;
            Array values = Array.CreateInstance(enumType, length);
            for (int i = 0; i < length; i++) values.SetValue(ReadEnumerated(null, enumType), i);
            return values;
        }

        private TList ReadArray<T, TList>(Func<T> read, Func<int, TList> create) where TList : List<T>
        {
            int length = ReadLength();
            if (length < 0) return null;
            TList values = create(Math.Min(length, 1024));
            for (int i = 0; i < length; i++) values.Add(read());
            return values;
        }

        private int ReadLength()
        {
            int length = ReadInt32(null);
            if (m_context.MaxArrayLength > 0 && length > m_context.MaxArrayLength)
                throw ServiceResultException.Create(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}.", m_context.MaxArrayLength, length);
            return length;
        }
        #endregion

        #region Private Methods
        private T Read<T>(Func<T> read)
        {
            try { return read(); }
            catch (EndOfStreamException e) { throw new ServiceResultException(StatusCodes.BadEncodingLimitsExceeded, "Unexpected end of data stream.", e); }
        }

        private byte[] ReadFixed(int count)
        {
            byte[] bytes = m_reader.ReadBytes(count);
            if (bytes.Length < count) throw new ServiceResultException(StatusCodes.BadEncodingLimitsExceeded, "Unexpected end of data stream.");
            return bytes;
        }

        private byte[] ReadBytes(int maxLength, string limitName)
        {
            int length = ReadInt32(null);
            if (length < 0) return null;
            if (maxLength > 0 && length > maxLength)
                throw ServiceResultException.Create(StatusCodes.BadEncodingLimitsExceeded, "{0} {1} < {2}.", limitName, maxLength, length);
            return ReadFixed(length);
        }

        private static Type ElementType(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean: return typeof(bool);
                case BuiltInType.SByte: return typeof(sbyte);
                case BuiltInType.Byte: return typeof(byte);
                case BuiltInType.Int16: return typeof(short);
                case BuiltInType.UInt16: return typeof(ushort);
                case BuiltInType.Int32: return typeof(int);
                case BuiltInType.UInt32: return typeof(uint);
                case BuiltInType.Int64: return typeof(long);
                case BuiltInType.UInt64: return typeof(ulong);
                case BuiltInType.Float: return typeof(float);
                case BuiltInType.Double: return typeof(double);
                case BuiltInType.String: return typeof(string);
                case BuiltInType.DateTime: return typeof(DateTime);
                case BuiltInType.Guid: return typeof(Uuid);
                case BuiltInType.ByteString: return typeof(byte[]);
                case BuiltInType.XmlElement: return typeof(XmlElement);
                case BuiltInType.NodeId: return typeof(NodeId);
                case BuiltInType.ExpandedNodeId: return typeof(ExpandedNodeId);
                case BuiltInType.StatusCode: return typeof(StatusCode);
                case BuiltInType.QualifiedName: return typeof(QualifiedName);
                case BuiltInType.LocalizedText: return typeof(LocalizedText);
                case BuiltInType.ExtensionObject: return typeof(ExtensionObject);
                case BuiltInType.DataValue: return typeof(DataValue);
                case BuiltInType.Variant: return typeof(Variant);
                case BuiltInType.DiagnosticInfo: return typeof(DiagnosticInfo);
                default: throw ServiceResultException.Create(StatusCodes.BadDecodingError, "Invalid built-in type {0} in a variant.", (int)type);
            }
        }

        private object ReadScalar(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean: return ReadBoolean(null);
                case BuiltInType.SByte: return ReadSByte(null);
                case BuiltInType.Byte: return ReadByte(null);
                case BuiltInType.Int16: return ReadInt16(null);
                case BuiltInType.UInt16: return ReadUInt16(null);
                case BuiltInType.Int32: return ReadInt32(null);
                case BuiltInType.UInt32: return ReadUInt32(null);
                case BuiltInType.Int64: return ReadInt64(null);
                case BuiltInType.UInt64: return ReadUInt64(null);
                case BuiltInType.Float: return ReadFloat(null);
                case BuiltInType.Double: return ReadDouble(null);
                case BuiltInType.String: return ReadString(null);
                case BuiltInType.DateTime: return ReadDateTime(null);
                case BuiltInType.Guid: return ReadGuid(null);
                case BuiltInType.ByteString: return ReadByteString(null);
                case BuiltInType.XmlElement: return ReadXmlElement(null);
                case BuiltInType.NodeId: return ReadNodeId(null);
                case BuiltInType.ExpandedNodeId: return ReadExpandedNodeId(null);
                case BuiltInType.StatusCode: return ReadStatusCode(null);
                case BuiltInType.QualifiedName: return ReadQualifiedName(null);
                case BuiltInType.LocalizedText: return ReadLocalizedText(null);
                case BuiltInType.ExtensionObject: return ReadExtensionObject(null);
                case BuiltInType.DataValue: return ReadDataValue(null);
                case BuiltInType.Variant:
                    if (++m_nestingLevel > m_context.MaxEncodingNestingLevels) throw new ServiceResultException(StatusCodes.BadEncodingLimitsExceeded, "Variant nested too deeply.");
                    try { return ReadVariant(null); }
                    finally { m_nestingLevel--; }
                case BuiltInType.DiagnosticInfo: return ReadDiagnosticInfo(null);
                default: throw ServiceResultException.Create(StatusCodes.BadDecodingError, "Invalid built-in type {0} in a variant.", (int)type);
            }
        }

        #endregion

        #region Private Fields
        private readonly Stream m_stream;
        private readonly BinaryReader m_reader;
        private readonly ServiceMessageContext m_context;
        private readonly Stack<string> m_namespaces = new Stack<string>();
        private int m_nestingLevel;
        #endregion
    }
}

// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>Writes values in the OPC UA binary encoding (OPC UA Part 6, 5.2).</summary>
    public partial class BinaryEncoder : IEncoder, IDisposable
    {
        #region Constructors
        public BinaryEncoder(ServiceMessageContext context) : this(new MemoryStream(), context) { }

        public BinaryEncoder(Stream stream, ServiceMessageContext context)
        {
            m_stream = stream ?? throw new ArgumentNullException(nameof(stream));
            m_writer = new BinaryWriter(m_stream, new UTF8Encoding(false), true);
            m_context = context ?? ServiceMessageContext.GlobalContext;
        }

        public BinaryEncoder(byte[] buffer, int start, int count, ServiceMessageContext context)
            : this(new MemoryStream(buffer, start, count), context) { }
        #endregion

        #region Properties
        public EncodingType EncodingType => EncodingType.Binary;

        public ServiceMessageContext Context => m_context;

        public Stream Stream => m_stream;

        /// <summary>The byte offset in the stream.</summary>
        public int Position
        {
            get { m_writer.Flush(); return (int)m_stream.Position; }
            set { m_writer.Flush(); m_stream.Position = value; }
        }
        #endregion

        #region Lifetime
        /// <summary>Returns the bytes written and closes the encoder.</summary>
        public byte[] CloseAndReturnBuffer()
        {
            m_writer.Flush();
            byte[] buffer = m_stream is MemoryStream memory ? memory.ToArray() : null;
            Dispose();
            return buffer;
        }

        public int Close()
        {
            int position = Position;
            Dispose();
            return position;
        }

        public void Dispose()
        {
            m_writer.Flush();
            m_writer.Dispose();
        }

        /// <summary>Encodes an encodeable into a new buffer.</summary>
        public static byte[] EncodeObject(IEncodeable value, ServiceMessageContext context)
        {
            using (var encoder = new BinaryEncoder(context))
            {
                value.Encode(encoder);
                return encoder.CloseAndReturnBuffer();
            }
        }
        #endregion

        #region Namespaces
        public void PushNamespace(string namespaceUri) => m_namespaces.Push(namespaceUri);

        /// <summary>
        /// Calling this without a matching push throws InvalidOperationException, because Stack.Pop
        /// throws on an empty stack. The OPC UA stack's binary encoder does nothing for namespace
        /// push or pop, so an unbalanced pop passes there.
        /// </summary>
        public void PopNamespace() => m_namespaces.Pop();
        #endregion

        #region Scalars
        public void WriteBoolean(string fieldName, bool value) => m_writer.Write(value);
        public void WriteSByte(string fieldName, sbyte value) => m_writer.Write(value);
        public void WriteByte(string fieldName, byte value) => m_writer.Write(value);
        public void WriteInt16(string fieldName, short value) => m_writer.Write(value);
        public void WriteUInt16(string fieldName, ushort value) => m_writer.Write(value);
        public void WriteInt32(string fieldName, int value) => m_writer.Write(value);
        public void WriteUInt32(string fieldName, uint value) => m_writer.Write(value);
        public void WriteInt64(string fieldName, long value) => m_writer.Write(value);
        public void WriteUInt64(string fieldName, ulong value) => m_writer.Write(value);
        public void WriteFloat(string fieldName, float value) => m_writer.Write(value);
        public void WriteDouble(string fieldName, double value) => m_writer.Write(value);

        public void WriteString(string fieldName, string value)
        {
            if (value is null) { m_writer.Write(-1); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (m_context.MaxStringLength > 0 && bytes.Length > m_context.MaxStringLength)
                throw ServiceResultException.Create(StatusCodes.BadEncodingLimitsExceeded, "MaxStringLength {0} < {1}.", m_context.MaxStringLength, bytes.Length);
            m_writer.Write(bytes.Length);
            m_writer.Write(bytes);
        }

        /// <summary>Writes 100 ns ticks since 1601-01-01 UTC; 0 for times at or before 1601, Int64.MaxValue for DateTime.MaxValue.</summary>
        public void WriteDateTime(string fieldName, DateTime value)
        {
            if (value.Kind == DateTimeKind.Local) value = value.ToUniversalTime();
            if (value <= Utils.TimeBase) m_writer.Write(0L);
            else if (value >= DateTime.MaxValue) m_writer.Write(long.MaxValue);
            else m_writer.Write(value.Ticks - Utils.TimeBase.Ticks);
        }

        public void WriteGuid(string fieldName, Uuid value) => m_writer.Write(((Guid)value).ToByteArray());

        public void WriteGuid(string fieldName, Guid value) => m_writer.Write(value.ToByteArray());

        public void WriteByteString(string fieldName, byte[] value)
        {
            if (value is null) { m_writer.Write(-1); return; }
            if (m_context.MaxByteStringLength > 0 && value.Length > m_context.MaxByteStringLength)
                throw ServiceResultException.Create(StatusCodes.BadEncodingLimitsExceeded, "MaxByteStringLength {0} < {1}.", m_context.MaxByteStringLength, value.Length);
            m_writer.Write(value.Length);
            m_writer.Write(value);
        }

        public void WriteXmlElement(string fieldName, XmlElement value)
            => WriteByteString(fieldName, value is null ? null : Encoding.UTF8.GetBytes(value.OuterXml));

        public void WriteNodeId(string fieldName, NodeId value) => WriteNodeId(value ?? NodeId.Null, 0);

        private void WriteNodeId(NodeId value, byte flags)
        {
            ushort ns = value.NamespaceIndex;
            switch (value.IdType)
            {
                case IdType.Numeric:
                    uint id = (uint)(value.Identifier ?? 0u);
                    if (ns == 0 && id <= byte.MaxValue) { m_writer.Write((byte)(0x00 | flags)); m_writer.Write((byte)id); }
                    else if (ns <= byte.MaxValue && id <= ushort.MaxValue) { m_writer.Write((byte)(0x01 | flags)); m_writer.Write((byte)ns); m_writer.Write((ushort)id); }
                    else { m_writer.Write((byte)(0x02 | flags)); m_writer.Write(ns); m_writer.Write(id); }
                    break;
                case IdType.String:
                    m_writer.Write((byte)(0x03 | flags)); m_writer.Write(ns); WriteString(null, (string)value.Identifier);
                    break;
                case IdType.Guid:
                    m_writer.Write((byte)(0x04 | flags)); m_writer.Write(ns); WriteGuid(null, (Guid)(value.Identifier ?? Guid.Empty));
                    break;
                default:
                    m_writer.Write((byte)(0x05 | flags)); m_writer.Write(ns); WriteByteString(null, (byte[])value.Identifier);
                    break;
            }
        }

        public void WriteExpandedNodeId(string fieldName, ExpandedNodeId value)
        {
            value = value ?? ExpandedNodeId.Null;
            byte flags = 0;
            if (value.NamespaceUri is not null) flags |= 0x80;
            if (value.ServerIndex > 0) flags |= 0x40;
            WriteNodeId(value.InnerNodeId, flags);
            if (value.NamespaceUri is not null) WriteString(null, value.NamespaceUri);
            if (value.ServerIndex > 0) m_writer.Write(value.ServerIndex);
        }

        public void WriteStatusCode(string fieldName, StatusCode value) => m_writer.Write(value.Code);

        public void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value)
        {
            if (value is null) { m_writer.Write((byte)0); return; }
            byte mask = 0;
            if (value.SymbolicId >= 0) mask |= 0x01;
            if (value.NamespaceUri >= 0) mask |= 0x02;
            if (value.LocalizedText >= 0) mask |= 0x04;
            if (value.Locale >= 0) mask |= 0x08;
            if (value.AdditionalInfo is not null) mask |= 0x10;
            if (value.InnerStatusCode != StatusCodes.Good) mask |= 0x20;
            if (value.InnerDiagnosticInfo is not null) mask |= 0x40;
            m_writer.Write(mask);
            if ((mask & 0x01) != 0) m_writer.Write(value.SymbolicId);
            if ((mask & 0x02) != 0) m_writer.Write(value.NamespaceUri);
            if ((mask & 0x08) != 0) m_writer.Write(value.Locale);
            if ((mask & 0x04) != 0) m_writer.Write(value.LocalizedText);
            if ((mask & 0x10) != 0) WriteString(null, value.AdditionalInfo);
            if ((mask & 0x20) != 0) m_writer.Write(value.InnerStatusCode.Code);
            if ((mask & 0x40) != 0) WriteDiagnosticInfo(null, value.InnerDiagnosticInfo);
        }

        public void WriteQualifiedName(string fieldName, QualifiedName value)
        {
            value = value ?? QualifiedName.Null;
            m_writer.Write(value.NamespaceIndex);
            WriteString(null, value.Name);
        }

        public void WriteLocalizedText(string fieldName, LocalizedText value)
        {
            byte mask = 0;
            if (value?.Locale is not null) mask |= 0x01;
            if (value?.Text is not null) mask |= 0x02;
            m_writer.Write(mask);
            if ((mask & 0x01) != 0) WriteString(null, value.Locale);
            if ((mask & 0x02) != 0) WriteString(null, value.Text);
        }

        /// <summary>Writes the type byte (0x80 array, 0x40 dimensions) and the value.</summary>
        public void WriteVariant(string fieldName, Variant value)
        {
            object body = value.Value;
            TypeInfo typeInfo = value.TypeInfo ?? TypeInfo.Construct(body);
            if (body is null) { m_writer.Write((byte)0); return; }
            if (typeInfo is null || typeInfo.BuiltInType == BuiltInType.Null)
                throw ServiceResultException.Create(StatusCodes.BadEncodingError, "A value of type {0} cannot be encoded in a variant.", body.GetType().FullName);
            BuiltInType type = WireType(typeInfo.BuiltInType);
            if (typeInfo.ValueRank < 0 && !(body is Matrix))
            {
                m_writer.Write((byte)type);
                WriteScalar(type, body);
                return;
            }
            int[] dimensions = null;
            IList elements;
            if (body is Matrix matrix) { elements = matrix.Elements; dimensions = matrix.Dimensions; }
            else if (body is Array array && array.Rank > 1) { Matrix flat = new Matrix(array, type); elements = flat.Elements; dimensions = flat.Dimensions; }
            else elements = (IList)body;
            m_writer.Write((byte)((byte)type | 0x80 | (dimensions is not null ? 0x40 : 0)));
            WriteLength(elements.Count);
            foreach (object element in elements) WriteScalar(type, element);
            if (dimensions is not null)
            {
                m_writer.Write(dimensions.Length);
                foreach (int dimension in dimensions) m_writer.Write(dimension);
            }
        }

        public void WriteDataValue(string fieldName, DataValue value)
        {
            if (value is null) { m_writer.Write((byte)0); return; }
            byte mask = 0;
            if (value.WrappedValue.Value is not null) mask |= 0x01;
            if (value.StatusCode != StatusCodes.Good) mask |= 0x02;
            if (value.SourceTimestamp != DateTime.MinValue) mask |= 0x04;
            if (value.ServerTimestamp != DateTime.MinValue) mask |= 0x08;
            if (value.SourcePicoseconds != 0) mask |= 0x10;
            if (value.ServerPicoseconds != 0) mask |= 0x20;
            m_writer.Write(mask);
            if ((mask & 0x01) != 0) WriteVariant(null, value.WrappedValue);
            if ((mask & 0x02) != 0) m_writer.Write(value.StatusCode.Code);
            if ((mask & 0x04) != 0) WriteDateTime(null, value.SourceTimestamp);
            if ((mask & 0x10) != 0) m_writer.Write(value.SourcePicoseconds);
            if ((mask & 0x08) != 0) WriteDateTime(null, value.ServerTimestamp);
            if ((mask & 0x20) != 0) m_writer.Write(value.ServerPicoseconds);
        }

        /// <summary>Writes the encoding id, the body kind (0 none, 1 binary, 2 XML) and the body.</summary>
        public void WriteExtensionObject(string fieldName, ExtensionObject value)
        {
            object body = value?.Body;
            ExpandedNodeId typeId = value?.TypeId ?? ExpandedNodeId.Null;
            if (body is IEncodeable encodeable)
            {
                ExpandedNodeId encodingId = encodeable.BinaryEncodingId;
                WriteNodeId(null, ToNodeId(NodeId.IsNull(encodingId) ? typeId : encodingId));
                m_writer.Write((byte)1);
                using (var encoder = new BinaryEncoder(m_context))
                {
                    encodeable.Encode(encoder);
                    WriteByteString(null, encoder.CloseAndReturnBuffer());
                }
                return;
            }
            WriteNodeId(null, ToNodeId(typeId));
            if (body is byte[] bytes) { m_writer.Write((byte)1); WriteByteString(null, bytes); }
            else if (body is XmlElement xml) { m_writer.Write((byte)2); WriteXmlElement(null, xml); }
            else m_writer.Write((byte)0);
        }

        public void WriteEncodeable(string fieldName, IEncodeable value, Type systemType)
        {
            if (value is null && systemType is not null && typeof(IEncodeable).IsAssignableFrom(systemType) && !systemType.IsAbstract)
                value = Activator.CreateInstance(systemType) as IEncodeable;
            if (++m_nestingLevel > m_context.MaxEncodingNestingLevels)
                throw ServiceResultException.Create(StatusCodes.BadEncodingLimitsExceeded, "Maximum nesting level of {0} was exceeded.", m_context.MaxEncodingNestingLevels);
            try { value?.Encode(this); }
            finally { m_nestingLevel--; }
        }

        public void WriteEnumerated(string fieldName, Enum value) => m_writer.Write(value is null ? 0 : Convert.ToInt32(value));
        #endregion

        #region Arrays
        public void WriteBooleanArray(string fieldName, IList<bool> values) => WriteArray(values, v => WriteBoolean(null, v));
        public void WriteSByteArray(string fieldName, IList<sbyte> values) => WriteArray(values, v => WriteSByte(null, v));
        public void WriteByteArray(string fieldName, IList<byte> values) => WriteArray(values, v => WriteByte(null, v));
        public void WriteInt16Array(string fieldName, IList<short> values) => WriteArray(values, v => WriteInt16(null, v));
        public void WriteUInt16Array(string fieldName, IList<ushort> values) => WriteArray(values, v => WriteUInt16(null, v));
        public void WriteInt32Array(string fieldName, IList<int> values) => WriteArray(values, v => WriteInt32(null, v));
        public void WriteUInt32Array(string fieldName, IList<uint> values) => WriteArray(values, v => WriteUInt32(null, v));
        public void WriteInt64Array(string fieldName, IList<long> values) => WriteArray(values, v => WriteInt64(null, v));
        public void WriteUInt64Array(string fieldName, IList<ulong> values) => WriteArray(values, v => WriteUInt64(null, v));
        public void WriteFloatArray(string fieldName, IList<float> values) => WriteArray(values, v => WriteFloat(null, v));
        public void WriteDoubleArray(string fieldName, IList<double> values) => WriteArray(values, v => WriteDouble(null, v));
        public void WriteStringArray(string fieldName, IList<string> values) => WriteArray(values, v => WriteString(null, v));
        public void WriteDateTimeArray(string fieldName, IList<DateTime> values) => WriteArray(values, v => WriteDateTime(null, v));
        public void WriteGuidArray(string fieldName, IList<Uuid> values) => WriteArray(values, v => WriteGuid(null, v));
        public void WriteGuidArray(string fieldName, IList<Guid> values) => WriteArray(values, v => WriteGuid(null, v));
        public void WriteByteStringArray(string fieldName, IList<byte[]> values) => WriteArray(values, v => WriteByteString(null, v));
        public void WriteXmlElementArray(string fieldName, IList<XmlElement> values) => WriteArray(values, v => WriteXmlElement(null, v));
        public void WriteNodeIdArray(string fieldName, IList<NodeId> values) => WriteArray(values, v => WriteNodeId(null, v));
        public void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values) => WriteArray(values, v => WriteExpandedNodeId(null, v));
        public void WriteStatusCodeArray(string fieldName, IList<StatusCode> values) => WriteArray(values, v => WriteStatusCode(null, v));
        public void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values) => WriteArray(values, v => WriteDiagnosticInfo(null, v));
        public void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values) => WriteArray(values, v => WriteQualifiedName(null, v));
        public void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values) => WriteArray(values, v => WriteLocalizedText(null, v));
        public void WriteVariantArray(string fieldName, IList<Variant> values) => WriteArray(values, v => WriteVariant(null, v));
        public void WriteDataValueArray(string fieldName, IList<DataValue> values) => WriteArray(values, v => WriteDataValue(null, v));
        public void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values) => WriteArray(values, v => WriteExtensionObject(null, v));
        public void WriteEncodeableArray(string fieldName, IList<IEncodeable> values, Type systemType) => WriteArray(values, v => WriteEncodeable(null, v, systemType));

        public void WriteEnumeratedArray(string fieldName, Array values, Type systemType)
        {
            if (values is null) { m_writer.Write(-1); return; }
            WriteLength(values.Length);
            foreach (object value in values) m_writer.Write(value is null ? 0 : Convert.ToInt32(value));
        }

        private void WriteArray<T>(IList<T> values, Action<T> write)
        {
            if (values is null) { m_writer.Write(-1); return; }
            WriteLength(values.Count);
            foreach (T value in values) write(value);
        }

        private void WriteLength(int length)
        {
            if (m_context.MaxArrayLength > 0 && length > m_context.MaxArrayLength)
                throw ServiceResultException.Create(StatusCodes.BadEncodingLimitsExceeded, "MaxArrayLength {0} < {1}.", m_context.MaxArrayLength, length);
            m_writer.Write(length);
        }
        #endregion

        #region Private Methods
        private static BuiltInType WireType(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Enumeration: case BuiltInType.Integer: return BuiltInType.Int32;
                case BuiltInType.Number: return BuiltInType.Double;
                case BuiltInType.UInteger: return BuiltInType.UInt32;
                default: return type;
            }
        }

        private void WriteScalar(BuiltInType type, object value)
        {
            switch (type)
            {
                case BuiltInType.Boolean: WriteBoolean(null, Convert.ToBoolean(value)); break;
                case BuiltInType.SByte: WriteSByte(null, Convert.ToSByte(value)); break;
                case BuiltInType.Byte: WriteByte(null, Convert.ToByte(value)); break;
                case BuiltInType.Int16: WriteInt16(null, Convert.ToInt16(value)); break;
                case BuiltInType.UInt16: WriteUInt16(null, Convert.ToUInt16(value)); break;
                case BuiltInType.Int32: WriteInt32(null, value is null ? 0 : Convert.ToInt32(value)); break;
                case BuiltInType.UInt32: WriteUInt32(null, Convert.ToUInt32(value)); break;
                case BuiltInType.Int64: WriteInt64(null, Convert.ToInt64(value)); break;
                case BuiltInType.UInt64: WriteUInt64(null, Convert.ToUInt64(value)); break;
                case BuiltInType.Float: WriteFloat(null, Convert.ToSingle(value)); break;
                case BuiltInType.Double: WriteDouble(null, Convert.ToDouble(value)); break;
                case BuiltInType.String: WriteString(null, (string)value); break;
                case BuiltInType.DateTime: WriteDateTime(null, value is null ? DateTime.MinValue : (DateTime)value); break;
                case BuiltInType.Guid: WriteGuid(null, value is Uuid uuid ? (Guid)uuid : value is null ? Guid.Empty : (Guid)value); break;
                case BuiltInType.ByteString: WriteByteString(null, (byte[])value); break;
                case BuiltInType.XmlElement: WriteXmlElement(null, (XmlElement)value); break;
                case BuiltInType.NodeId: WriteNodeId(null, (NodeId)value); break;
                case BuiltInType.ExpandedNodeId: WriteExpandedNodeId(null, (ExpandedNodeId)value); break;
                case BuiltInType.StatusCode: WriteStatusCode(null, value is StatusCode code ? code : new StatusCode(Convert.ToUInt32(value ?? 0u))); break;
                case BuiltInType.QualifiedName: WriteQualifiedName(null, (QualifiedName)value); break;
                case BuiltInType.LocalizedText: WriteLocalizedText(null, (LocalizedText)value); break;
                case BuiltInType.ExtensionObject: WriteExtensionObject(null, value as ExtensionObject ?? (value is IEncodeable e ? new ExtensionObject(e) : null)); break;
                case BuiltInType.DataValue: WriteDataValue(null, (DataValue)value); break;
                case BuiltInType.Variant: WriteVariant(null, value is Variant variant ? variant : new Variant(value)); break;
                case BuiltInType.DiagnosticInfo: WriteDiagnosticInfo(null, (DiagnosticInfo)value); break;
                default: throw ServiceResultException.Create(StatusCodes.BadEncodingError, "Type {0} cannot be encoded in a variant.", type);
            }
        }

        private NodeId ToNodeId(ExpandedNodeId id)
        {
            if (NodeId.IsNull(id)) return NodeId.Null;
            if (id.NamespaceUri is null) return id.InnerNodeId;
            int index = m_context.NamespaceUris.GetIndex(id.NamespaceUri);
            if (index < 0) throw ServiceResultException.Create(StatusCodes.BadEncodingError, "Namespace {0} is not in the namespace table.", id.NamespaceUri);
            return new NodeId(id.Identifier, (ushort)index);
        }
        #endregion

        #region Private Fields
        private readonly Stream m_stream;
        private readonly BinaryWriter m_writer;
        private readonly ServiceMessageContext m_context;
        private readonly Stack<string> m_namespaces = new Stack<string>();
        private int m_nestingLevel;
        #endregion
    }
}

// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>The encodings of structures.</summary>
    public enum EncodingType
    {
        Binary = 0,
        Xml = 1,
        Json = 2
    }

    /// <summary>A structure that encodes and decodes itself.</summary>
    public partial interface IEncodeable
    {
        ExpandedNodeId TypeId { get; }
        ExpandedNodeId BinaryEncodingId { get; }
        ExpandedNodeId XmlEncodingId { get; }
        void Encode(IEncoder encoder);
        void Decode(IDecoder decoder);
        bool IsEqual(IEncodeable encodeable);
    }

    /// <summary>Marks encodeables whose fields are found at run time.</summary>
    public partial interface IComplexTypeInstance
    {
    }

    /// <summary>What encoders and decoders have in common.</summary>
    public partial interface IEncodingProcessor
    {
        EncodingType EncodingType { get; }
        ServiceMessageContext Context { get; }
        void PushNamespace(string namespaceUri);
        void PopNamespace();
    }

    /// <summary>Writes the built-in types, arrays of them and encodeables.</summary>
    public partial interface IEncoder : IEncodingProcessor
    {
        void WriteBoolean(string fieldName, bool value);
        void WriteSByte(string fieldName, sbyte value);
        void WriteByte(string fieldName, byte value);
        void WriteInt16(string fieldName, short value);
        void WriteUInt16(string fieldName, ushort value);
        void WriteInt32(string fieldName, int value);
        void WriteUInt32(string fieldName, uint value);
        void WriteInt64(string fieldName, long value);
        void WriteUInt64(string fieldName, ulong value);
        void WriteFloat(string fieldName, float value);
        void WriteDouble(string fieldName, double value);
        void WriteString(string fieldName, string value);
        void WriteDateTime(string fieldName, DateTime value);
        void WriteGuid(string fieldName, Uuid value);
        void WriteGuid(string fieldName, Guid value);
        void WriteByteString(string fieldName, byte[] value);
        void WriteXmlElement(string fieldName, XmlElement value);
        void WriteNodeId(string fieldName, NodeId value);
        void WriteExpandedNodeId(string fieldName, ExpandedNodeId value);
        void WriteStatusCode(string fieldName, StatusCode value);
        void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value);
        void WriteQualifiedName(string fieldName, QualifiedName value);
        void WriteLocalizedText(string fieldName, LocalizedText value);
        void WriteVariant(string fieldName, Variant value);
        void WriteDataValue(string fieldName, DataValue value);
        void WriteExtensionObject(string fieldName, ExtensionObject value);
        void WriteEncodeable(string fieldName, IEncodeable value, Type systemType);
        void WriteEnumerated(string fieldName, Enum value);
        void WriteBooleanArray(string fieldName, IList<bool> values);
        void WriteSByteArray(string fieldName, IList<sbyte> values);
        void WriteByteArray(string fieldName, IList<byte> values);
        void WriteInt16Array(string fieldName, IList<short> values);
        void WriteUInt16Array(string fieldName, IList<ushort> values);
        void WriteInt32Array(string fieldName, IList<int> values);
        void WriteUInt32Array(string fieldName, IList<uint> values);
        void WriteInt64Array(string fieldName, IList<long> values);
        void WriteUInt64Array(string fieldName, IList<ulong> values);
        void WriteFloatArray(string fieldName, IList<float> values);
        void WriteDoubleArray(string fieldName, IList<double> values);
        void WriteStringArray(string fieldName, IList<string> values);
        void WriteDateTimeArray(string fieldName, IList<DateTime> values);
        void WriteGuidArray(string fieldName, IList<Uuid> values);
        void WriteGuidArray(string fieldName, IList<Guid> values);
        void WriteByteStringArray(string fieldName, IList<byte[]> values);
        void WriteXmlElementArray(string fieldName, IList<XmlElement> values);
        void WriteNodeIdArray(string fieldName, IList<NodeId> values);
        void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values);
        void WriteStatusCodeArray(string fieldName, IList<StatusCode> values);
        void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values);
        void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values);
        void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values);
        void WriteVariantArray(string fieldName, IList<Variant> values);
        void WriteDataValueArray(string fieldName, IList<DataValue> values);
        void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values);
        void WriteEncodeableArray(string fieldName, IList<IEncodeable> values, Type systemType);
        void WriteEnumeratedArray(string fieldName, Array values, Type systemType);
    }

    /// <summary>Reads the built-in types, arrays of them and encodeables.</summary>
    public partial interface IDecoder : IEncodingProcessor
    {
        bool ReadBoolean(string fieldName);
        sbyte ReadSByte(string fieldName);
        byte ReadByte(string fieldName);
        short ReadInt16(string fieldName);
        ushort ReadUInt16(string fieldName);
        int ReadInt32(string fieldName);
        uint ReadUInt32(string fieldName);
        long ReadInt64(string fieldName);
        ulong ReadUInt64(string fieldName);
        float ReadFloat(string fieldName);
        double ReadDouble(string fieldName);
        string ReadString(string fieldName);
        DateTime ReadDateTime(string fieldName);
        Uuid ReadGuid(string fieldName);
        byte[] ReadByteString(string fieldName);
        XmlElement ReadXmlElement(string fieldName);
        NodeId ReadNodeId(string fieldName);
        ExpandedNodeId ReadExpandedNodeId(string fieldName);
        StatusCode ReadStatusCode(string fieldName);
        DiagnosticInfo ReadDiagnosticInfo(string fieldName);
        QualifiedName ReadQualifiedName(string fieldName);
        LocalizedText ReadLocalizedText(string fieldName);
        Variant ReadVariant(string fieldName);
        DataValue ReadDataValue(string fieldName);
        ExtensionObject ReadExtensionObject(string fieldName);
        IEncodeable ReadEncodeable(string fieldName, Type systemType, ExpandedNodeId encodeableTypeId = null);
        Enum ReadEnumerated(string fieldName, Type enumType);
        BooleanCollection ReadBooleanArray(string fieldName);
        SByteCollection ReadSByteArray(string fieldName);
        ByteCollection ReadByteArray(string fieldName);
        Int16Collection ReadInt16Array(string fieldName);
        UInt16Collection ReadUInt16Array(string fieldName);
        Int32Collection ReadInt32Array(string fieldName);
        UInt32Collection ReadUInt32Array(string fieldName);
        Int64Collection ReadInt64Array(string fieldName);
        UInt64Collection ReadUInt64Array(string fieldName);
        FloatCollection ReadFloatArray(string fieldName);
        DoubleCollection ReadDoubleArray(string fieldName);
        StringCollection ReadStringArray(string fieldName);
        DateTimeCollection ReadDateTimeArray(string fieldName);
        UuidCollection ReadGuidArray(string fieldName);
        ByteStringCollection ReadByteStringArray(string fieldName);
        XmlElementCollection ReadXmlElementArray(string fieldName);
        NodeIdCollection ReadNodeIdArray(string fieldName);
        ExpandedNodeIdCollection ReadExpandedNodeIdArray(string fieldName);
        StatusCodeCollection ReadStatusCodeArray(string fieldName);
        DiagnosticInfoCollection ReadDiagnosticInfoArray(string fieldName);
        QualifiedNameCollection ReadQualifiedNameArray(string fieldName);
        LocalizedTextCollection ReadLocalizedTextArray(string fieldName);
        VariantCollection ReadVariantArray(string fieldName);
        DataValueCollection ReadDataValueArray(string fieldName);
        ExtensionObjectCollection ReadExtensionObjectArray(string fieldName);
        Array ReadEncodeableArray(string fieldName, Type systemType, ExpandedNodeId encodeableTypeId = null);
        Array ReadEnumeratedArray(string fieldName, Type enumType);
    }

    /// <summary>Finds types in a type hierarchy.</summary>
    public partial interface ITypeTable
    {
        bool IsKnown(ExpandedNodeId typeId);
        bool IsKnown(NodeId typeId);
        NodeId FindSuperType(ExpandedNodeId typeId);
        NodeId FindSuperType(NodeId typeId);
        IList<NodeId> FindSubTypes(ExpandedNodeId typeId);
        bool IsTypeOf(ExpandedNodeId subTypeId, ExpandedNodeId superTypeId);
        bool IsTypeOf(NodeId subTypeId, NodeId superTypeId);
    }

    /// <summary>Maps type and encoding ids to the system types of encodeables.</summary>
    public partial class EncodeableFactory
    {
        public EncodeableFactory() { }

        public EncodeableFactory(EncodeableFactory factory)
        {
            if (factory is not null) lock (factory.m_lock) m_types = new Dictionary<ExpandedNodeId, Type>(factory.m_types);
        }

        /// <summary>The factory every context uses unless it is given another one; it knows the structures of the stack.</summary>
        public static EncodeableFactory GlobalFactory => s_globalFactory.Value;

        private static readonly Lazy<EncodeableFactory> s_globalFactory = new Lazy<EncodeableFactory>(() =>
        {
            var factory = new EncodeableFactory();
            Type[] types;
            try { types = typeof(EncodeableFactory).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = Array.FindAll(e.Types, type => type is not null); }
            foreach (Type type in types)
                if (type.Namespace == "Opc.Ua" && !type.IsGenericTypeDefinition) factory.AddEncodeableType(type);
            return factory;
        });

        /// <summary>Asked, when the factory knows no type for an id, with the id and the encoding (null: any).</summary>
        public static Func<ExpandedNodeId, EncodingType?, Type> TypeResolver { get; set; }

        /// <summary>Asked last, with the local id, to build a type for an id nobody knows.</summary>
        public static Func<NodeId, Type> TypeBuilder { get; set; }

        /// <summary>Gives the XML name of an encodeable type.</summary>
        public static Func<Type, XmlQualifiedName> XmlNameResolver { get; set; }

        /// <summary>Registers a type under its type id and its binary and XML encoding ids.</summary>
        public void AddEncodeableType(Type systemType)
        {
            if (systemType is null || !typeof(IEncodeable).IsAssignableFrom(systemType) || systemType.IsAbstract) return;
            if (systemType.GetConstructor(Type.EmptyTypes) == null) return;
            IEncodeable instance;
            try { instance = (IEncodeable)Activator.CreateInstance(systemType); }
            catch (TargetInvocationException) { return; }
            catch (MemberAccessException) { return; }
            AddEncodeableType(instance.TypeId, systemType);
            AddEncodeableType(instance.BinaryEncodingId, systemType);
            AddEncodeableType(instance.XmlEncodingId, systemType);
        }

        public void AddEncodeableType(ExpandedNodeId encodingId, Type systemType)
        {
            if (NodeId.IsNull(encodingId) || systemType is null) return;
            lock (m_lock) m_types[encodingId] = systemType;
        }

        public void RemoveEncodeableType(ExpandedNodeId encodingId)
        {
            if (encodingId is null) return;
            lock (m_lock) m_types.Remove(encodingId);
        }

        /// <summary>The type for a local type or encoding id, looked up by the id and then by its namespace URI in the context.</summary>
        public Type GetDynamicType(ServiceMessageContext context, NodeId typeId, EncodingType encoding)
        {
            if (NodeId.IsNull(typeId)) return null;
            Type type = GetSystemType(new ExpandedNodeId(typeId), encoding);
            string uri = type is null && typeId.NamespaceIndex != 0 ? context?.NamespaceUris?.GetString(typeId.NamespaceIndex) : null;
            return uri is null ? type : GetSystemType(new ExpandedNodeId(typeId, uri), encoding);
        }

        public Type GetSystemType(ExpandedNodeId typeId) => GetSystemType(typeId, null);

        /// <summary>The type registered under the id; else what the resolver or the builder give.</summary>
        public Type GetSystemType(ExpandedNodeId typeId, EncodingType? encoding)
        {
            if (NodeId.IsNull(typeId)) return null;
            lock (m_lock)
            {
                if (m_types.TryGetValue(typeId, out Type type)) return type;
            }
            Type resolved = TypeResolver?.Invoke(typeId, encoding);
            if (resolved is null && TypeBuilder is not null && !typeId.IsAbsolute) resolved = TypeBuilder((NodeId)typeId);
            return resolved;
        }

        private readonly object m_lock = new object();
        private readonly Dictionary<ExpandedNodeId, Type> m_types = new Dictionary<ExpandedNodeId, Type>();
    }

    /// <summary>What encoders and decoders need: the namespace and server tables, the factory and the limits.</summary>
    public partial class ServiceMessageContext
    {
        public ServiceMessageContext()
        {
            NamespaceUris = new NamespaceTable();
            ServerUris = new StringTable();
            Factory = EncodeableFactory.GlobalFactory;
        }

        public static ServiceMessageContext GlobalContext { get; } = new ServiceMessageContext();

        public NamespaceTable NamespaceUris { get; set; }

        public StringTable ServerUris { get; set; }

        public EncodeableFactory Factory { get; set; }

        public int MaxStringLength { get; set; } = ushort.MaxValue;

        public int MaxByteStringLength { get; set; } = ushort.MaxValue * 16;

        public int MaxArrayLength { get; set; } = ushort.MaxValue;

        public int MaxMessageSize { get; set; } = ushort.MaxValue * 64;

        public int MaxEncodingNestingLevels { get; set; } = 200;

        /// <summary>Resolves the data type info of an encoding id (set by the client in dynamic mode).</summary>
        public Func<NodeId, object> ResolveTypeData { get; set; }

        /// <summary>Resolves the data type info of an expanded encoding id.</summary>
        public Func<ExpandedNodeId, object> ResolveTypeDataExpanded { get; set; }
    }

    /// <summary>A table of strings addressed by index.</summary>
    public partial class StringTable
    {
        public StringTable() { }

        public StringTable(IEnumerable<string> strings) { Update(strings); }

        public int Count { get { lock (m_strings) return m_strings.Count; } }

        /// <summary>Raised after a string is appended.</summary>
        public event EventHandler Appended;

        /// <summary>Raised after the whole table is replaced.</summary>
        public event EventHandler Updated;

        /// <summary>
        /// A null list empties the table in this stub, while the stack's StringTable.Update throws
        /// ArgumentNullException for it.
        /// </summary>
        public void Update(IEnumerable<string> strings)
        {
            lock (m_strings)
            {
                m_strings.Clear();
                if (strings is not null) m_strings.AddRange(strings);
            }
            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Any string, null and empty included, is appended in this stub, while the stack's
        /// StringTable.Append throws ArgumentException for a null or empty string.
        /// </summary>
        public uint Append(string value)
        {
            uint index;
            lock (m_strings)
            {
                m_strings.Add(value);
                index = (uint)m_strings.Count - 1;
            }
            Appended?.Invoke(this, EventArgs.Empty);
            return index;
        }

        /// <summary>The string at the index; null when out of range.</summary>
        public string GetString(uint index)
        {
            lock (m_strings) return index < m_strings.Count ? m_strings[(int)index] : null;
        }

        /// <summary>The index of the string; -1 when it is not in the table.</summary>
        public int GetIndex(string value)
        {
            if (value is null) return -1;
            lock (m_strings) return m_strings.IndexOf(value);
        }

        /// <summary>
        /// A null or empty string is looked up and appended like any other in this stub, while the
        /// stack's GetIndexOrAppend throws ArgumentException for it.
        /// </summary>
        public ushort GetIndexOrAppend(string value)
        {
            lock (m_strings)
            {
                int index = m_strings.IndexOf(value);
                if (index >= 0) return (ushort)index;
            }
            return (ushort)Append(value);
        }

        public string[] ToArray() { lock (m_strings) return m_strings.ToArray(); }

        public override string ToString() => string.Join(", ", ToArray());

        private readonly List<string> m_strings = new List<string>();
    }

    /// <summary>The namespace URIs of a server; index 0 is the OPC UA namespace.</summary>
    public partial class NamespaceTable : StringTable
    {
        public NamespaceTable() { Append(Namespaces.OpcUa); }

        /// <summary>
        /// The list is taken as it is in this stub, with no check that the first entry is the OPC
        /// UA namespace, while the stack's NamespaceTable throws ArgumentException when it is not.
        /// </summary>
        public NamespaceTable(IEnumerable<string> namespaceUris) : base(namespaceUris) { }

        public NamespaceTable(string[] namespaceUris) : base(namespaceUris) { }
    }
}

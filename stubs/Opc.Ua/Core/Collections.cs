// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>A list of bool values.</summary>
    public partial class BooleanCollection : List<bool>
    {
        /// <summary>
        /// These stub collections derive only from List of their element type, while the stack's
        /// built-in collections also implement ICloneable.
        /// </summary>
        public BooleanCollection() { }
        public BooleanCollection(int capacity) : base(capacity) { }
        public BooleanCollection(IEnumerable<bool> collection) : base(collection) { }
        public static implicit operator BooleanCollection(bool[] values) => values is null ? new BooleanCollection() : new BooleanCollection(values);
    }

    /// <summary>A list of sbyte values.</summary>
    public partial class SByteCollection : List<sbyte>
    {
        public SByteCollection() { }
        public SByteCollection(int capacity) : base(capacity) { }
        public SByteCollection(IEnumerable<sbyte> collection) : base(collection) { }
        public static implicit operator SByteCollection(sbyte[] values) => values is null ? new SByteCollection() : new SByteCollection(values);
    }

    /// <summary>A list of byte values.</summary>
    public partial class ByteCollection : List<byte>
    {
        public ByteCollection() { }
        public ByteCollection(int capacity) : base(capacity) { }
        public ByteCollection(IEnumerable<byte> collection) : base(collection) { }
        public static implicit operator ByteCollection(byte[] values) => values is null ? new ByteCollection() : new ByteCollection(values);
    }

    /// <summary>A list of short values.</summary>
    public partial class Int16Collection : List<short>
    {
        public Int16Collection() { }
        public Int16Collection(int capacity) : base(capacity) { }
        public Int16Collection(IEnumerable<short> collection) : base(collection) { }
        public static implicit operator Int16Collection(short[] values) => values is null ? new Int16Collection() : new Int16Collection(values);
    }

    /// <summary>A list of ushort values.</summary>
    public partial class UInt16Collection : List<ushort>
    {
        public UInt16Collection() { }
        public UInt16Collection(int capacity) : base(capacity) { }
        public UInt16Collection(IEnumerable<ushort> collection) : base(collection) { }
        public static implicit operator UInt16Collection(ushort[] values) => values is null ? new UInt16Collection() : new UInt16Collection(values);
    }

    /// <summary>A list of int values.</summary>
    public partial class Int32Collection : List<int>
    {
        public Int32Collection() { }
        public Int32Collection(int capacity) : base(capacity) { }
        public Int32Collection(IEnumerable<int> collection) : base(collection) { }
        public static implicit operator Int32Collection(int[] values) => values is null ? new Int32Collection() : new Int32Collection(values);
    }

    /// <summary>A list of uint values.</summary>
    public partial class UInt32Collection : List<uint>
    {
        public UInt32Collection() { }
        public UInt32Collection(int capacity) : base(capacity) { }
        public UInt32Collection(IEnumerable<uint> collection) : base(collection) { }
        public static implicit operator UInt32Collection(uint[] values) => values is null ? new UInt32Collection() : new UInt32Collection(values);
    }

    /// <summary>A list of long values.</summary>
    public partial class Int64Collection : List<long>
    {
        public Int64Collection() { }
        public Int64Collection(int capacity) : base(capacity) { }
        public Int64Collection(IEnumerable<long> collection) : base(collection) { }
        public static implicit operator Int64Collection(long[] values) => values is null ? new Int64Collection() : new Int64Collection(values);
    }

    /// <summary>A list of ulong values.</summary>
    public partial class UInt64Collection : List<ulong>
    {
        public UInt64Collection() { }
        public UInt64Collection(int capacity) : base(capacity) { }
        public UInt64Collection(IEnumerable<ulong> collection) : base(collection) { }
        public static implicit operator UInt64Collection(ulong[] values) => values is null ? new UInt64Collection() : new UInt64Collection(values);
    }

    /// <summary>A list of float values.</summary>
    public partial class FloatCollection : List<float>
    {
        public FloatCollection() { }
        public FloatCollection(int capacity) : base(capacity) { }
        public FloatCollection(IEnumerable<float> collection) : base(collection) { }
        public static implicit operator FloatCollection(float[] values) => values is null ? new FloatCollection() : new FloatCollection(values);
    }

    /// <summary>A list of double values.</summary>
    public partial class DoubleCollection : List<double>
    {
        public DoubleCollection() { }
        public DoubleCollection(int capacity) : base(capacity) { }
        public DoubleCollection(IEnumerable<double> collection) : base(collection) { }
        public static implicit operator DoubleCollection(double[] values) => values is null ? new DoubleCollection() : new DoubleCollection(values);
    }

    /// <summary>A list of string values.</summary>
    public partial class StringCollection : List<string>
    {
        public StringCollection() { }
        public StringCollection(int capacity) : base(capacity) { }
        public StringCollection(IEnumerable<string> collection) : base(collection) { }
        public static implicit operator StringCollection(string[] values) => values is null ? new StringCollection() : new StringCollection(values);
    }

    /// <summary>A list of DateTime values.</summary>
    public partial class DateTimeCollection : List<DateTime>
    {
        public DateTimeCollection() { }
        public DateTimeCollection(int capacity) : base(capacity) { }
        public DateTimeCollection(IEnumerable<DateTime> collection) : base(collection) { }
        public static implicit operator DateTimeCollection(DateTime[] values) => values is null ? new DateTimeCollection() : new DateTimeCollection(values);
    }

    /// <summary>A list of Uuid values.</summary>
    public partial class UuidCollection : List<Uuid>
    {
        public UuidCollection() { }
        public UuidCollection(int capacity) : base(capacity) { }
        public UuidCollection(IEnumerable<Uuid> collection) : base(collection) { }
        public static implicit operator UuidCollection(Uuid[] values) => values is null ? new UuidCollection() : new UuidCollection(values);
    }

    /// <summary>A list of byte[] values.</summary>
    public partial class ByteStringCollection : List<byte[]>
    {
        public ByteStringCollection() { }
        public ByteStringCollection(int capacity) : base(capacity) { }
        public ByteStringCollection(IEnumerable<byte[]> collection) : base(collection) { }
        public static implicit operator ByteStringCollection(byte[][] values) => values is null ? new ByteStringCollection() : new ByteStringCollection(values);
    }

    /// <summary>A list of XmlElement values.</summary>
    public partial class XmlElementCollection : List<XmlElement>
    {
        public XmlElementCollection() { }
        public XmlElementCollection(int capacity) : base(capacity) { }
        public XmlElementCollection(IEnumerable<XmlElement> collection) : base(collection) { }
        public static implicit operator XmlElementCollection(XmlElement[] values) => values is null ? new XmlElementCollection() : new XmlElementCollection(values);
    }

    /// <summary>A list of NodeId values.</summary>
    public partial class NodeIdCollection : List<NodeId>
    {
        public NodeIdCollection() { }
        public NodeIdCollection(int capacity) : base(capacity) { }
        public NodeIdCollection(IEnumerable<NodeId> collection) : base(collection) { }
        public static implicit operator NodeIdCollection(NodeId[] values) => values is null ? new NodeIdCollection() : new NodeIdCollection(values);
    }

    /// <summary>A list of ExpandedNodeId values.</summary>
    public partial class ExpandedNodeIdCollection : List<ExpandedNodeId>
    {
        public ExpandedNodeIdCollection() { }
        public ExpandedNodeIdCollection(int capacity) : base(capacity) { }
        public ExpandedNodeIdCollection(IEnumerable<ExpandedNodeId> collection) : base(collection) { }
        public static implicit operator ExpandedNodeIdCollection(ExpandedNodeId[] values) => values is null ? new ExpandedNodeIdCollection() : new ExpandedNodeIdCollection(values);
    }

    /// <summary>A list of StatusCode values.</summary>
    public partial class StatusCodeCollection : List<StatusCode>
    {
        public StatusCodeCollection() { }
        public StatusCodeCollection(int capacity) : base(capacity) { }
        public StatusCodeCollection(IEnumerable<StatusCode> collection) : base(collection) { }
        public static implicit operator StatusCodeCollection(StatusCode[] values) => values is null ? new StatusCodeCollection() : new StatusCodeCollection(values);
    }

    /// <summary>A list of DiagnosticInfo values.</summary>
    public partial class DiagnosticInfoCollection : List<DiagnosticInfo>
    {
        public DiagnosticInfoCollection() { }
        public DiagnosticInfoCollection(int capacity) : base(capacity) { }
        public DiagnosticInfoCollection(IEnumerable<DiagnosticInfo> collection) : base(collection) { }
        public static implicit operator DiagnosticInfoCollection(DiagnosticInfo[] values) => values is null ? new DiagnosticInfoCollection() : new DiagnosticInfoCollection(values);
    }

    /// <summary>A list of QualifiedName values.</summary>
    public partial class QualifiedNameCollection : List<QualifiedName>
    {
        public QualifiedNameCollection() { }
        public QualifiedNameCollection(int capacity) : base(capacity) { }
        public QualifiedNameCollection(IEnumerable<QualifiedName> collection) : base(collection) { }
        public static implicit operator QualifiedNameCollection(QualifiedName[] values) => values is null ? new QualifiedNameCollection() : new QualifiedNameCollection(values);
    }

    /// <summary>A list of LocalizedText values.</summary>
    public partial class LocalizedTextCollection : List<LocalizedText>
    {
        public LocalizedTextCollection() { }
        public LocalizedTextCollection(int capacity) : base(capacity) { }
        public LocalizedTextCollection(IEnumerable<LocalizedText> collection) : base(collection) { }
        public static implicit operator LocalizedTextCollection(LocalizedText[] values) => values is null ? new LocalizedTextCollection() : new LocalizedTextCollection(values);
    }

    /// <summary>A list of Variant values.</summary>
    public partial class VariantCollection : List<Variant>
    {
        public VariantCollection() { }
        public VariantCollection(int capacity) : base(capacity) { }
        public VariantCollection(IEnumerable<Variant> collection) : base(collection) { }
        public static implicit operator VariantCollection(Variant[] values) => values is null ? new VariantCollection() : new VariantCollection(values);
    }

    /// <summary>A list of DataValue values.</summary>
    public partial class DataValueCollection : List<DataValue>
    {
        public DataValueCollection() { }
        public DataValueCollection(int capacity) : base(capacity) { }
        public DataValueCollection(IEnumerable<DataValue> collection) : base(collection) { }
        public static implicit operator DataValueCollection(DataValue[] values) => values is null ? new DataValueCollection() : new DataValueCollection(values);
    }

    /// <summary>A list of ExtensionObject values.</summary>
    public partial class ExtensionObjectCollection : List<ExtensionObject>
    {
        public ExtensionObjectCollection() { }
        public ExtensionObjectCollection(int capacity) : base(capacity) { }
        public ExtensionObjectCollection(IEnumerable<ExtensionObject> collection) : base(collection) { }
        public static implicit operator ExtensionObjectCollection(ExtensionObject[] values) => values is null ? new ExtensionObjectCollection() : new ExtensionObjectCollection(values);
    }
}

// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace Opc.Ua
{
    /// <summary>How the body of an extension object is held.</summary>
    public enum ExtensionObjectEncoding
    {
        None = 0,
        Binary = 1,
        Xml = 2,
        EncodeableObject = 3,
        Json = 4
    }

    /// <summary>A structure value: a type id and a body (an encodeable, encoded bytes or XML).</summary>
    public partial class ExtensionObject : IFormattable
    {
        public ExtensionObject() { m_typeId = ExpandedNodeId.Null; }

        public ExtensionObject(ExtensionObject value)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));
            m_typeId = value.m_typeId;
            m_body = value.m_body;
        }

        public ExtensionObject(object body) : this(null, body) { }

        public ExtensionObject(ExpandedNodeId typeId, object body)
        {
            m_body = body;
            m_typeId = typeId ?? (body is IEncodeable encodeable ? encodeable.TypeId : null) ?? ExpandedNodeId.Null;
        }

        public static ExtensionObject Null { get; } = new ExtensionObject();

        public ExpandedNodeId TypeId
        {
            get => m_typeId;
            set => m_typeId = value ?? ExpandedNodeId.Null;
        }

        public object Body
        {
            get => m_body;
            set => m_body = value;
        }

        public ExtensionObjectEncoding Encoding
        {
            get
            {
                switch (m_body)
                {
                    case null: return ExtensionObjectEncoding.None;
                    case IEncodeable _: return ExtensionObjectEncoding.EncodeableObject;
                    case byte[] _: return ExtensionObjectEncoding.Binary;
                    case XmlElement _: return ExtensionObjectEncoding.Xml;
                    // Any body that is not null, an encodeable, a byte array or an XML element is
                    // reported as Json here, and nothing rejects it; the OPC UA stack counts only
                    // a string body as Json and throws a ServiceResultException when a body of any
                    // other type is set.
                    default: return ExtensionObjectEncoding.Json;
                }
            }
        }

        public static bool IsNull(ExtensionObject extension) => extension is null || (extension.m_body is null && NodeId.IsNull(extension.m_typeId));

        /// <summary>The body when it is an encodeable, otherwise null.</summary>
        public static IEncodeable ToEncodeable(ExtensionObject extension) => extension?.m_body as IEncodeable;

        /// <summary>The encodeable bodies of an array of extension objects as an array of the element type given.</summary>
        public static Array ToArray(object source, Type elementType)
        {
            if (!(source is IList list)) return null;
            Array result = Array.CreateInstance(elementType, list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                object item = list[i] is ExtensionObject extension ? extension.Body : list[i];
                if (item is not null && !elementType.IsInstanceOfType(item)) return null;
                result.SetValue(item, i);
            }
            return result;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ExtensionObject other)) return false;
            if (m_body is IEncodeable body && other.m_body is IEncodeable otherBody) return body.IsEqual(otherBody);
            return m_typeId == other.m_typeId && Variant.ValueEquals(m_body, other.m_body);
        }

        public override int GetHashCode() => m_body?.GetHashCode() ?? 0;

        public override string ToString() => ToString(null, null);

        public string ToString(string format, IFormatProvider formatProvider)
            => m_body is XmlElement xml ? xml.OuterXml : m_body is byte[] bytes ? "Byte[" + bytes.Length + "]" : m_body?.ToString() ?? "(null)";

        private ExpandedNodeId m_typeId;
        private object m_body;
    }

    /// <summary>Diagnostics of a result: indexes into the string table of the response and an inner status and diagnostic.</summary>
    public partial class DiagnosticInfo
    {
        public DiagnosticInfo() { }

        public DiagnosticInfo(int symbolicId, int namespaceUri, int locale, int localizedText, string additionalInfo)
        {
            SymbolicId = symbolicId;
            NamespaceUri = namespaceUri;
            Locale = locale;
            LocalizedText = localizedText;
            AdditionalInfo = additionalInfo;
        }

        public int SymbolicId { get; set; } = -1;
        public int NamespaceUri { get; set; } = -1;
        public int Locale { get; set; } = -1;
        public int LocalizedText { get; set; } = -1;
        public string AdditionalInfo { get; set; }
        public StatusCode InnerStatusCode { get; set; }
        public DiagnosticInfo InnerDiagnosticInfo { get; set; }
    }

    /// <summary>A GUID as the OPC UA stack holds it.</summary>
    public partial struct Uuid : IComparable, IFormattable, IEquatable<Uuid>
    {
        public Uuid(Guid guid) { m_guid = guid; }

        public Uuid(string text) { m_guid = new Guid(text); }

        public static readonly Uuid Empty = new Uuid(Guid.Empty);

        public static implicit operator Guid(Uuid value) => value.m_guid;
        public static explicit operator Uuid(Guid value) => new Uuid(value);

        public static bool operator ==(Uuid a, Uuid b) => a.m_guid == b.m_guid;
        public static bool operator !=(Uuid a, Uuid b) => a.m_guid != b.m_guid;

        public int CompareTo(object obj) => obj is Uuid u ? m_guid.CompareTo(u.m_guid) : obj is Guid g ? m_guid.CompareTo(g) : -1;
        public bool Equals(Uuid other) => m_guid == other.m_guid;
        public override bool Equals(object obj) => CompareTo(obj) == 0;
        public override int GetHashCode() => m_guid.GetHashCode();
        public override string ToString() => m_guid.ToString();
        public string ToString(string format, IFormatProvider formatProvider) => m_guid.ToString(format, formatProvider);
        public byte[] ToByteArray() => m_guid.ToByteArray();

        private Guid m_guid;
    }

    /// <summary>A multi-dimensional array held as its elements in row order and its dimensions.</summary>
    public partial class Matrix : IFormattable
    {
        public Matrix(Array value, BuiltInType builtInType)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));
            m_dimensions = new int[value.Rank];
            for (int i = 0; i < value.Rank; i++) m_dimensions[i] = value.GetLength(i);
            Type elementType = value.GetType().GetElementType();
            m_elements = Array.CreateInstance(elementType, value.Length);
            int index = 0;
            foreach (object item in value) m_elements.SetValue(item, index++);
            m_typeInfo = new TypeInfo(builtInType, m_dimensions.Length);
        }

        public Matrix(Array elements, BuiltInType builtInType, params int[] dimensions)
        {
            m_elements = elements ?? throw new ArgumentNullException(nameof(elements));
            m_dimensions = dimensions is not null && dimensions.Length > 0 ? dimensions : new[] { elements.Length };
            m_typeInfo = new TypeInfo(builtInType, m_dimensions.Length);
        }

        public Array Elements => m_elements;

        public int[] Dimensions => m_dimensions;

        public TypeInfo TypeInfo => m_typeInfo;

        /// <summary>The elements as a multi-dimensional array.</summary>
        public Array ToArray()
        {
            Array array = Array.CreateInstance(m_elements.GetType().GetElementType(), m_dimensions);
            int[] indexes = new int[m_dimensions.Length];
            for (int i = 0; i < m_elements.Length; i++)
            {
                array.SetValue(m_elements.GetValue(i), indexes);
                for (int d = indexes.Length - 1; d >= 0; d--)
                {
                    if (++indexes[d] < m_dimensions[d]) break;
                    indexes[d] = 0;
                }
            }
            return array;
        }

        public override bool Equals(object obj) => obj is Matrix other && Variant.ValueEquals(m_elements, other.m_elements) && Variant.ValueEquals(m_dimensions, other.m_dimensions);

        public override int GetHashCode() => m_elements.Length;

        public override string ToString() => ToString(null, null);

        public string ToString(string format, IFormatProvider formatProvider) => m_typeInfo.BuiltInType + "[" + string.Join(",", m_dimensions) + "]";

        private readonly Array m_elements;
        private readonly int[] m_dimensions;
        private readonly TypeInfo m_typeInfo;
    }

    /// <summary>An index range ("2", "1:3", "1:2,0:1" for sub ranges of each dimension).</summary>
    public partial struct NumericRange : IFormattable
    {
        public NumericRange(int begin) : this(begin, -1) { }

        public NumericRange(int begin, int end)
        {
            m_begin = begin;
            m_end = end;
            m_subranges = null;
        }

        public static NumericRange Empty => new NumericRange(-1, -1);

        public int Begin { get => m_begin; set => m_begin = value; }

        public int End { get => m_end; set => m_end = value; }

        /// <summary>The number of elements in the range: 0 when empty.</summary>
        public int Count => m_begin < 0 ? 0 : m_end < 0 ? 1 : m_end - m_begin + 1;

        public int Dimensions => m_subranges is not null ? m_subranges.Length : m_begin >= 0 ? 1 : 0;

        public NumericRange[] SubRanges { get => m_subranges; set => m_subranges = value; }

        public static NumericRange Parse(string textToParse)
        {
            ServiceResult result = Validate(textToParse, out NumericRange range);
            if (ServiceResult.IsBad(result)) throw new ServiceResultException(result);
            return range;
        }

        public static ServiceResult Validate(string textToParse, out NumericRange range)
        {
            range = Empty;
            if (string.IsNullOrEmpty(textToParse)) return ServiceResult.Good;
            if (textToParse.Contains(","))
            {
                string[] parts = textToParse.Split(',');
                var subranges = new NumericRange[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    ServiceResult result = Validate(parts[i], out subranges[i]);
                    if (ServiceResult.IsBad(result) || subranges[i].m_begin < 0) return new ServiceResult(StatusCodes.BadIndexRangeInvalid);
                }
                range = subranges[0];
                range.m_subranges = subranges;
                return ServiceResult.Good;
            }
            int sep = textToParse.IndexOf(':');
            string first = sep < 0 ? textToParse : textToParse.Substring(0, sep);
            if (!int.TryParse(first, NumberStyles.None, CultureInfo.InvariantCulture, out int begin)) return new ServiceResult(StatusCodes.BadIndexRangeInvalid);
            int end = -1;
            if (sep >= 0 && (!int.TryParse(textToParse.Substring(sep + 1), NumberStyles.None, CultureInfo.InvariantCulture, out end) || end <= begin))
                return new ServiceResult(StatusCodes.BadIndexRangeInvalid);
            range = new NumericRange(begin, end);
            return ServiceResult.Good;
        }

        /// <summary>Cuts the range out of a one-dimensional array, a string or a byte string.</summary>
        public StatusCode ApplyRange(ref object value)
        {
            if (m_begin < 0 || value is null) return StatusCodes.Good;
            // This stub never applies a range with two or more sub ranges: an array of matching
            // rank still yields BadIndexRangeInvalid, where the OPC UA stack cuts each dimension
            // by its own sub range.
            if (m_subranges is not null && m_subranges.Length > 1)
            {
                if (!(value is Array multi) || multi.Rank != m_subranges.Length) return StatusCodes.BadIndexRangeNoData;
                return StatusCodes.BadIndexRangeInvalid;
            }
            int length;
            if (value is string text) length = text.Length;
            else if (value is Array array && array.Rank == 1) length = array.Length;
            else if (value is IList list) length = list.Count;
            else return StatusCodes.BadIndexRangeInvalid;
            if (m_begin >= length) { value = null; return StatusCodes.BadIndexRangeNoData; }
            int count = Math.Min(m_end < 0 ? 1 : m_end - m_begin + 1, length - m_begin);
            if (value is string s) { value = s.Substring(m_begin, count); return StatusCodes.Good; }
            Type elementType = value is Array a ? a.GetType().GetElementType() : typeof(object);
            Array result = Array.CreateInstance(elementType, count);
            IList source = (IList)value;
            for (int i = 0; i < count; i++) result.SetValue(source[m_begin + i], i);
            value = result;
            return StatusCodes.Good;
        }

        /// <summary>Writes the value into the range of the target array or string.</summary>
        public StatusCode UpdateRange(ref object dst, object src)
        {
            if (m_begin < 0) { dst = src; return StatusCodes.Good; }
            if (dst is string dstText && src is string srcText)
            {
                if (m_begin + srcText.Length > dstText.Length || srcText.Length != Count) return StatusCodes.BadIndexRangeNoData;
                dst = dstText.Substring(0, m_begin) + srcText + dstText.Substring(m_begin + srcText.Length);
                return StatusCodes.Good;
            }
            if (!(dst is Array target) || !(src is Array values) || target.Rank != 1) return StatusCodes.BadIndexRangeInvalid;
            if (values.Length != Count || m_begin + values.Length > target.Length) return StatusCodes.BadIndexRangeNoData;
            Array copy = (Array)target.Clone();
            for (int i = 0; i < values.Length; i++) copy.SetValue(values.GetValue(i), m_begin + i);
            dst = copy;
            return StatusCodes.Good;
        }

        public override bool Equals(object obj) => obj is NumericRange other && other.m_begin == m_begin && other.m_end == m_end && other.ToString() == ToString();

        public override int GetHashCode() => m_begin ^ (m_end << 16);

        public static bool operator ==(NumericRange a, NumericRange b) => a.Equals(b);

        public static bool operator !=(NumericRange a, NumericRange b) => !a.Equals(b);

        public override string ToString()
        {
            if (m_subranges is not null)
            {
                var parts = new List<string>();
                foreach (NumericRange sub in m_subranges) parts.Add(sub.ToString());
                return string.Join(",", parts);
            }
            if (m_begin < 0) return string.Empty;
            return m_end < 0 ? m_begin.ToString(CultureInfo.InvariantCulture) : m_begin.ToString(CultureInfo.InvariantCulture) + ":" + m_end.ToString(CultureInfo.InvariantCulture);
        }

        public string ToString(string format, IFormatProvider formatProvider) => ToString();

        private int m_begin;
        private int m_end;
        private NumericRange[] m_subranges;
    }

    /// <summary>A read-only view of a list.</summary>
    public partial class ReadOnlyList<T> : IList<T>, IReadOnlyList<T>
    {
        public ReadOnlyList(IList<T> list) { m_list = list ?? new T[0]; }

        public ReadOnlyList(IList<T> list, bool makeCopy) { m_list = list is null ? new T[0] : makeCopy ? new List<T>(list).ToArray() : list; }

        public T this[int index] { get => m_list[index]; set => throw new NotSupportedException("The list is read-only."); }

        public int Count => m_list.Count;

        public bool IsReadOnly => true;

        public int IndexOf(T item) => m_list.IndexOf(item);

        public bool Contains(T item) => m_list.Contains(item);

        public void CopyTo(T[] array, int arrayIndex) => m_list.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => m_list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => m_list.GetEnumerator();

        public void Insert(int index, T item) => throw new NotSupportedException("The list is read-only.");
        public void RemoveAt(int index) => throw new NotSupportedException("The list is read-only.");
        public void Add(T item) => throw new NotSupportedException("The list is read-only.");
        public void Clear() => throw new NotSupportedException("The list is read-only.");
        public bool Remove(T item) => throw new NotSupportedException("The list is read-only.");

        public static implicit operator ReadOnlyList<T>(T[] values) => new ReadOnlyList<T>(values);

        private readonly IList<T> m_list;
    }

    /// <summary>Parses and formats the text form of relative paths (OPC UA Part 4, Annex A.2).</summary>
    public partial class RelativePathFormatter
    {
        /// <summary>The kinds of path elements.</summary>
        public enum ElementType
        {
            AnyHierarchical = 1,
            AnyComponent = 2,
            ForwardReference = 3,
            InverseReference = 4
        }

        /// <summary>One element: a reference kind and the target name.</summary>
        public partial class Element
        {
            public ElementType ElementType { get; set; }
            public QualifiedName ReferenceTypeName { get; set; }
            public bool IncludeSubtypes { get; set; } = true;
            public QualifiedName TargetName { get; set; }

            /// <summary>Writes a name with the reserved characters escaped by '&amp;'.</summary>
            public static void EncodeName(StringBuilder builder, string name)
            {
                if (name is null) return;
                foreach (char ch in name)
                {
                    if (Reserved.IndexOf(ch) >= 0) builder.Append('&');
                    builder.Append(ch);
                }
            }

            internal void Format(StringBuilder builder)
            {
                switch (ElementType)
                {
                    case ElementType.AnyHierarchical: builder.Append('/'); break;
                    case ElementType.AnyComponent: builder.Append('.'); break;
                    default:
                        builder.Append('<');
                        if (!IncludeSubtypes) builder.Append('#');
                        if (ElementType == ElementType.InverseReference) builder.Append('!');
                        AppendName(builder, ReferenceTypeName);
                        builder.Append('>');
                        break;
                }
                AppendName(builder, TargetName);
            }

            private static void AppendName(StringBuilder builder, QualifiedName name)
            {
                if (QualifiedName.IsNull(name)) return;
                if (name.NamespaceIndex != 0) builder.Append(name.NamespaceIndex.ToString(CultureInfo.InvariantCulture)).Append(':');
                EncodeName(builder, name.Name);
            }
        }

        public RelativePathFormatter() { }

        public List<Element> Elements { get; } = new List<Element>();

        public static RelativePathFormatter Parse(string textToParse)
        {
            var formatter = new RelativePathFormatter();
            if (string.IsNullOrEmpty(textToParse)) return formatter;
            int position = 0;
            while (position < textToParse.Length)
            {
                var element = new Element();
                char ch = textToParse[position++];
                if (ch == '/') element.ElementType = ElementType.AnyHierarchical;
                else if (ch == '.') element.ElementType = ElementType.AnyComponent;
                else if (ch == '<')
                {
                    element.ElementType = ElementType.ForwardReference;
                    while (position < textToParse.Length && (textToParse[position] == '#' || textToParse[position] == '!'))
                    {
                        if (textToParse[position] == '#') element.IncludeSubtypes = false;
                        else element.ElementType = ElementType.InverseReference;
                        position++;
                    }
                    element.ReferenceTypeName = ReadName(textToParse, ref position, '>');
                    if (position >= textToParse.Length || textToParse[position] != '>')
                        throw new ServiceResultException(StatusCodes.BadSyntaxError, "Missing '>' in relative path: " + textToParse);
                    position++;
                    if (QualifiedName.IsNull(element.ReferenceTypeName))
                        throw new ServiceResultException(StatusCodes.BadSyntaxError, "Missing reference type name in relative path: " + textToParse);
                }
                else throw new ServiceResultException(StatusCodes.BadSyntaxError, "Unexpected '" + ch + "' in relative path: " + textToParse);
                element.TargetName = ReadName(textToParse, ref position, '\0');
                formatter.Elements.Add(element);
            }
            return formatter;
        }

        private static QualifiedName ReadName(string text, ref int position, char stop)
        {
            var name = new StringBuilder();
            ushort ns = 0;
            bool hasNamespace = false;
            while (position < text.Length)
            {
                char ch = text[position];
                if (ch == '&' && position + 1 < text.Length) { name.Append(text[position + 1]); position += 2; continue; }
                if (ch == stop || ch == '/' || ch == '.' || ch == '<' || ch == '>') break;
                if (ch == ':' && !hasNamespace && ushort.TryParse(name.ToString(), NumberStyles.None, CultureInfo.InvariantCulture, out ns))
                {
                    hasNamespace = true;
                    name.Clear();
                    position++;
                    continue;
                }
                name.Append(ch);
                position++;
            }
            if (name.Length == 0 && !hasNamespace) return null;
            return new QualifiedName(name.ToString(), hasNamespace ? ns : (ushort)0);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (Element element in Elements) element.Format(builder);
            return builder.ToString();
        }

        private const string Reserved = "/.<>:#!&";
    }
}

// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Opc.Ua
{
    /// <summary>The kinds of node identifiers.</summary>
    public enum IdType
    {
        Numeric = 0,
        String = 1,
        Guid = 2,
        Opaque = 3
    }

    /// <summary>A node identifier: a namespace index and a numeric, string, guid or opaque identifier.</summary>
    public partial class NodeId : IComparable, IEquatable<NodeId>, IFormattable
    {
        #region Constructors
        public NodeId()
        {
            m_identifierType = IdType.Numeric;
            m_identifier = 0u;
        }

        public NodeId(NodeId value)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));
            m_namespaceIndex = value.m_namespaceIndex;
            m_identifierType = value.m_identifierType;
            m_identifier = value.m_identifier is byte[] bytes ? (byte[])bytes.Clone() : value.m_identifier;
        }

        public NodeId(uint value) : this(value, 0) { }

        public NodeId(uint value, ushort namespaceIndex)
        {
            m_namespaceIndex = namespaceIndex;
            m_identifierType = IdType.Numeric;
            m_identifier = value;
        }

        public NodeId(string value, ushort namespaceIndex)
        {
            m_namespaceIndex = namespaceIndex;
            m_identifierType = IdType.String;
            m_identifier = value;
        }

        public NodeId(Guid value) : this(value, 0) { }

        public NodeId(Guid value, ushort namespaceIndex)
        {
            m_namespaceIndex = namespaceIndex;
            m_identifierType = IdType.Guid;
            m_identifier = value;
        }

        public NodeId(byte[] value) : this(value, 0) { }

        /// <summary>
        /// Stores the caller's array as is, so later changes to that array change this id; the
        /// library's constructor copies a non-null array first.
        /// </summary>
        public NodeId(byte[] value, ushort namespaceIndex)
        {
            m_namespaceIndex = namespaceIndex;
            m_identifierType = IdType.Opaque;
            m_identifier = value;
        }

        /// <summary>Parses the text form ("ns=1;s=Name").</summary>
        public NodeId(string text)
        {
            NodeId id = Parse(text);
            m_namespaceIndex = id.m_namespaceIndex;
            m_identifierType = id.m_identifierType;
            m_identifier = id.m_identifier;
        }

        /// <summary>Creates an id from an identifier of any supported kind.</summary>
        public NodeId(object value, ushort namespaceIndex)
        {
            m_namespaceIndex = namespaceIndex;
            switch (value)
            {
                case null: m_identifierType = IdType.Numeric; m_identifier = 0u; break;
                case uint u: m_identifierType = IdType.Numeric; m_identifier = u; break;
                case int i: m_identifierType = IdType.Numeric; m_identifier = (uint)i; break;
                case ushort us: m_identifierType = IdType.Numeric; m_identifier = (uint)us; break;
                case string s: m_identifierType = IdType.String; m_identifier = s; break;
                case Guid g: m_identifierType = IdType.Guid; m_identifier = g; break;
                case Uuid uu: m_identifierType = IdType.Guid; m_identifier = (Guid)uu; break;
                case byte[] b: m_identifierType = IdType.Opaque; m_identifier = b; break;
                default: throw new ArgumentException("Identifier type not supported: " + value.GetType().Name, nameof(value));
            }
        }
        #endregion

        #region Properties
        public static NodeId Null { get; } = new NodeId();

        /// <summary>The namespace index; callers that bind an id to its namespace late set it.</summary>
        public ushort NamespaceIndex
        {
            get => m_namespaceIndex;
            set => m_namespaceIndex = value;
        }

        public IdType IdType => m_identifierType;

        public object Identifier => m_identifier;

        /// <summary>An object the caller attaches to the id (not part of its value).</summary>
        public object Handle { get; set; }

        /// <summary>True when the namespace is 0 and the identifier is the default of its kind.</summary>
        public bool IsNullNodeId
        {
            get
            {
                if (m_namespaceIndex != 0) return false;
                switch (m_identifierType)
                {
                    case IdType.Numeric: return m_identifier is null || (uint)m_identifier == 0;
                    case IdType.String: return string.IsNullOrEmpty((string)m_identifier);
                    case IdType.Guid: return m_identifier is null || (Guid)m_identifier == Guid.Empty;
                    default: return m_identifier is null || ((byte[])m_identifier).Length == 0;
                }
            }
        }
        #endregion

        #region Static Methods
        public static bool IsNull(NodeId nodeId) => nodeId is null || nodeId.IsNullNodeId;

        public static bool IsNull(ExpandedNodeId nodeId) => nodeId is null || nodeId.IsNull;

        /// <summary>Creates an id in the namespace with the URI given, adding the URI to the table when missing.</summary>
        public static NodeId Create(object identifier, string namespaceUri, NamespaceTable namespaceTable)
        {
            int index = -1;
            if (namespaceTable is not null) index = namespaceTable.GetIndex(namespaceUri);
            // A URI missing from the table is appended here, and with no table the id lands in
            // namespace 0; the library's Create throws a ServiceResultException with
            // BadNodeIdInvalid when the URI is not in the table.
            if (index < 0 && namespaceTable is not null) index = namespaceTable.GetIndexOrAppend(namespaceUri);
            return new NodeId(identifier, (ushort)Math.Max(index, 0));
        }

        /// <summary>Parses the standard text forms: [ns=N;](i=|s=|g=|b=)value.</summary>
        public static NodeId Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return Null;
            ushort ns = 0;
            string rest = text;
            if (rest.StartsWith("ns=", StringComparison.Ordinal))
            {
                int sep = rest.IndexOf(';');
                if (sep < 0 || !ushort.TryParse(rest.Substring(3, sep - 3), NumberStyles.None, CultureInfo.InvariantCulture, out ns))
                    throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Invalid namespace index in NodeId: " + text);
                rest = rest.Substring(sep + 1);
            }
            if (rest.Length < 2 || rest[1] != '=')
            {
                if (uint.TryParse(rest, NumberStyles.None, CultureInfo.InvariantCulture, out uint plain)) return new NodeId(plain, ns);
                throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Invalid NodeId: " + text);
            }
            string value = rest.Substring(2);
            try
            {
                switch (rest[0])
                {
                    case 'i': return new NodeId(uint.Parse(value, NumberStyles.None, CultureInfo.InvariantCulture), ns);
                    case 's': return new NodeId(value, ns);
                    case 'g': return new NodeId(new Guid(value), ns);
                    case 'b': return new NodeId(Convert.FromBase64String(value), ns);
                }
            }
            catch (FormatException e) { throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Invalid NodeId: " + text, e); }
            catch (OverflowException e) { throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Invalid NodeId: " + text, e); }
            throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Invalid NodeId: " + text);
        }

        internal static string FormatIdentifier(IdType type, object identifier)
        {
            switch (type)
            {
                case IdType.Numeric: return "i=" + ((uint)(identifier ?? 0u)).ToString(CultureInfo.InvariantCulture);
                case IdType.String: return "s=" + identifier;
                case IdType.Guid: return "g=" + ((Guid)(identifier ?? Guid.Empty)).ToString();
                default: return "b=" + (identifier is null ? "" : Convert.ToBase64String((byte[])identifier));
            }
        }

        internal static int CompareIdentifiers(IdType t1, object i1, IdType t2, object i2)
        {
            if (t1 != t2) return t1.CompareTo(t2);
            switch (t1)
            {
                case IdType.Numeric: return ((uint)(i1 ?? 0u)).CompareTo((uint)(i2 ?? 0u));
                case IdType.String: return string.CompareOrdinal((string)i1 ?? "", (string)i2 ?? "");
                case IdType.Guid: return ((Guid)(i1 ?? Guid.Empty)).CompareTo((Guid)(i2 ?? Guid.Empty));
                default:
                    byte[] b1 = (byte[])i1 ?? new byte[0], b2 = (byte[])i2 ?? new byte[0];
                    for (int i = 0; i < b1.Length && i < b2.Length; i++)
                        if (b1[i] != b2[i]) return b1[i].CompareTo(b2[i]);
                    return b1.Length.CompareTo(b2.Length);
            }
        }

        internal static int HashIdentifier(IdType type, object identifier)
        {
            if (identifier is null) return 0;
            if (type == IdType.Opaque)
            {
                int hash = 17;
                foreach (byte b in (byte[])identifier) hash = hash * 31 + b;
                return hash;
            }
            if (type == IdType.String && ((string)identifier).Length == 0) return 0;
            return identifier.GetHashCode();
        }
        #endregion

        #region Equality and Formatting
        public int CompareTo(object obj)
        {
            NodeId other = obj as NodeId;
            if (obj is ExpandedNodeId expanded)
            {
                if (expanded.IsAbsolute) return -1;
                other = expanded.InnerNodeId;
            }
            if (other is null) return IsNullNodeId ? 0 : 1;
            if (IsNullNodeId && other.IsNullNodeId) return 0;
            if (m_namespaceIndex != other.m_namespaceIndex) return m_namespaceIndex.CompareTo(other.m_namespaceIndex);
            return CompareIdentifiers(m_identifierType, m_identifier, other.m_identifierType, other.m_identifier);
        }

        public bool Equals(NodeId other) => CompareTo(other) == 0;

        public override bool Equals(object obj) => (obj is null || obj is NodeId || obj is ExpandedNodeId) && CompareTo(obj) == 0;

        public override int GetHashCode() => IsNullNodeId ? 0 : (m_namespaceIndex * 397) ^ HashIdentifier(m_identifierType, m_identifier);

        public static bool operator ==(NodeId value1, object value2)
        {
            if (ReferenceEquals(value1, null)) return ReferenceEquals(value2, null) || (value2 is NodeId n && n.IsNullNodeId);
            return value1.Equals(value2);
        }

        public static bool operator !=(NodeId value1, object value2) => !(value1 == value2);

        public override string ToString() => Format();

        /// <summary>
        /// Both arguments are ignored here; the library throws a FormatException for any non-null
        /// format string.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) => Format();

        public string Format()
        {
            string id = FormatIdentifier(m_identifierType, m_identifier);
            return m_namespaceIndex == 0 ? id : "ns=" + m_namespaceIndex.ToString(CultureInfo.InvariantCulture) + ";" + id;
        }
        #endregion

        #region Conversions
        public static implicit operator NodeId(uint value) => new NodeId(value);
        public static implicit operator NodeId(Guid value) => new NodeId(value);
        public static implicit operator NodeId(byte[] value) => new NodeId(value);
        public static implicit operator NodeId(string text) => Parse(text);
        #endregion

        #region Private Fields
        private ushort m_namespaceIndex;
        private IdType m_identifierType;
        private object m_identifier;
        #endregion
    }

    /// <summary>A node id that may name its namespace by URI and lie on another server.</summary>
    public partial class ExpandedNodeId : IComparable, IEquatable<ExpandedNodeId>, IFormattable
    {
        #region Constructors
        public ExpandedNodeId() { m_nodeId = NodeId.Null; }

        public ExpandedNodeId(ExpandedNodeId value)
        {
            if (value is null) throw new ArgumentNullException(nameof(value));
            m_nodeId = value.m_nodeId;
            m_namespaceUri = value.m_namespaceUri;
            m_serverIndex = value.m_serverIndex;
        }

        public ExpandedNodeId(NodeId nodeId) { m_nodeId = nodeId ?? NodeId.Null; }

        public ExpandedNodeId(NodeId nodeId, string namespaceUri) : this(nodeId, namespaceUri, 0) { }

        public ExpandedNodeId(NodeId nodeId, string namespaceUri, uint serverIndex)
        {
            m_nodeId = nodeId ?? NodeId.Null;
            if (!string.IsNullOrEmpty(namespaceUri))
            {
                m_nodeId = new NodeId(m_nodeId.Identifier, 0);
                m_namespaceUri = namespaceUri;
            }
            m_serverIndex = serverIndex;
        }

        public ExpandedNodeId(object identifier, ushort namespaceIndex, string namespaceUri, uint serverIndex)
            : this(new NodeId(identifier, namespaceIndex), namespaceUri, serverIndex) { }

        public ExpandedNodeId(uint value) : this(new NodeId(value)) { }

        public ExpandedNodeId(uint value, ushort namespaceIndex) : this(new NodeId(value, namespaceIndex)) { }

        public ExpandedNodeId(string value, ushort namespaceIndex) : this(new NodeId(value, namespaceIndex)) { }

        public ExpandedNodeId(Guid value) : this(new NodeId(value)) { }

        public ExpandedNodeId(byte[] value) : this(new NodeId(value)) { }

        /// <summary>Parses the text form ("svr=1;nsu=uri;s=Name").</summary>
        public ExpandedNodeId(string text) : this(Parse(text)) { }
        #endregion

        #region Properties
        public static ExpandedNodeId Null { get; } = new ExpandedNodeId();

        /// <summary>The host name that stands for the local machine.</summary>
        public const string LocalHost = "localhost";

        public NodeId InnerNodeId => m_nodeId;

        public ushort NamespaceIndex => m_nodeId.NamespaceIndex;

        public IdType IdType => m_nodeId.IdType;

        public object Identifier => m_nodeId.Identifier;

        public string NamespaceUri => m_namespaceUri;

        public uint ServerIndex => m_serverIndex;

        /// <summary>True when the namespace is named by URI or the node lies on another server.</summary>
        public bool IsAbsolute => m_namespaceUri is not null || m_serverIndex > 0;

        /// <summary>True when there is no URI, no server and the inner id is null.</summary>
        public bool IsNull => m_namespaceUri is null && m_serverIndex == 0 && m_nodeId.IsNullNodeId;
        #endregion

        #region Static Methods
        /// <summary>Turns the id into a local node id, looking the namespace URI up in the table; null when it is not known or lies on another server.</summary>
        public static NodeId ToNodeId(ExpandedNodeId nodeId, NamespaceTable namespaceTable)
        {
            if (nodeId is null) return null;
            if (nodeId.m_serverIndex > 0) return null;
            if (nodeId.m_namespaceUri is null) return nodeId.m_nodeId;
            int index = namespaceTable is not null ? namespaceTable.GetIndex(nodeId.m_namespaceUri) : -1;
            if (index < 0) return null;
            return new NodeId(nodeId.m_nodeId.Identifier, (ushort)index);
        }

        public static ExpandedNodeId Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return Null;
            uint serverIndex = 0;
            string namespaceUri = null;
            string rest = text;
            if (rest.StartsWith("svr=", StringComparison.Ordinal))
            {
                int sep = rest.IndexOf(';');
                if (sep < 0 || !uint.TryParse(rest.Substring(4, sep - 4), NumberStyles.None, CultureInfo.InvariantCulture, out serverIndex))
                    throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Invalid server index in ExpandedNodeId: " + text);
                rest = rest.Substring(sep + 1);
            }
            if (rest.StartsWith("nsu=", StringComparison.Ordinal))
            {
                int sep = rest.IndexOf(';');
                if (sep < 0) throw new ServiceResultException(StatusCodes.BadNodeIdInvalid, "Invalid namespace URI in ExpandedNodeId: " + text);
                namespaceUri = Uri.UnescapeDataString(rest.Substring(4, sep - 4));
                rest = rest.Substring(sep + 1);
            }
            return new ExpandedNodeId(NodeId.Parse(rest), namespaceUri, serverIndex);
        }

        /// <summary>Parses the text and resolves its namespace URI to an index in the table when it is there.</summary>
        public static ExpandedNodeId Parse(string text, NamespaceTable currentNamespaces, NamespaceTable targetNamespaces)
        {
            ExpandedNodeId id = Parse(text);
            if (id.m_namespaceUri is not null && targetNamespaces is not null)
            {
                int index = targetNamespaces.GetIndex(id.m_namespaceUri);
                if (index >= 0) return new ExpandedNodeId(new NodeId(id.Identifier, (ushort)index), null, id.m_serverIndex);
            }
            return id;
        }
        #endregion

        #region Equality and Formatting
        public int CompareTo(object obj)
        {
            ExpandedNodeId other = obj as ExpandedNodeId;
            if (obj is NodeId nodeId) other = new ExpandedNodeId(nodeId);
            if (other is null) return IsNull ? 0 : 1;
            if (m_serverIndex != other.m_serverIndex) return m_serverIndex.CompareTo(other.m_serverIndex);
            int result = string.CompareOrdinal(m_namespaceUri, other.m_namespaceUri);
            if (result != 0) return result;
            return m_nodeId.CompareTo(other.m_nodeId);
        }

        public bool Equals(ExpandedNodeId other) => CompareTo(other) == 0;

        public override bool Equals(object obj) => (obj is null || obj is NodeId || obj is ExpandedNodeId) && CompareTo(obj) == 0;

        public override int GetHashCode() => IsAbsolute ? (m_nodeId.GetHashCode() ^ (m_namespaceUri ?? "").GetHashCode() ^ (int)m_serverIndex) : m_nodeId.GetHashCode();

        public static bool operator ==(ExpandedNodeId value1, object value2)
        {
            if (ReferenceEquals(value1, null)) return ReferenceEquals(value2, null) || (value2 is ExpandedNodeId e && e.IsNull);
            return value1.Equals(value2);
        }

        public static bool operator !=(ExpandedNodeId value1, object value2) => !(value1 == value2);

        public override string ToString() => Format();

        /// <summary>
        /// Both arguments are ignored here; the library throws a FormatException for any non-null
        /// format string.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) => Format();

        public string Format()
        {
            StringBuilder text = new StringBuilder();
            if (m_serverIndex > 0) text.Append("svr=").Append(m_serverIndex.ToString(CultureInfo.InvariantCulture)).Append(';');
            if (m_namespaceUri is not null)
            {
                text.Append("nsu=").Append(m_namespaceUri.Replace("%", "%25").Replace(";", "%3b")).Append(';');
                text.Append(NodeId.FormatIdentifier(m_nodeId.IdType, m_nodeId.Identifier));
            }
            else
            {
                text.Append(m_nodeId.Format());
            }
            return text.ToString();
        }
        #endregion

        #region Conversions
        public static implicit operator ExpandedNodeId(NodeId value) => value is null ? null : new ExpandedNodeId(value);
        public static implicit operator ExpandedNodeId(uint value) => new ExpandedNodeId(value);
        public static implicit operator ExpandedNodeId(string text) => Parse(text);
        public static explicit operator NodeId(ExpandedNodeId value)
        {
            if (value is null) return null;
            if (value.IsAbsolute) throw new InvalidCastException("Cannot cast an absolute ExpandedNodeId to a NodeId. Use ExpandedNodeId.ToNodeId instead.");
            return value.m_nodeId;
        }
        #endregion

        #region Private Fields
        private NodeId m_nodeId;
        private string m_namespaceUri;
        private uint m_serverIndex;
        #endregion
    }

    /// <summary>A dictionary keyed by node id.</summary>
    public partial class NodeIdDictionary<T> : Dictionary<NodeId, T>
    {
        public NodeIdDictionary() { }
        public NodeIdDictionary(int capacity) : base(capacity) { }
    }
}

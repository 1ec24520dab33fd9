using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using NodeId = Opc.Ua.NodeId;
using ExpandedNodeId = Opc.Ua.ExpandedNodeId;
using ServiceResultException = Opc.Ua.ServiceResultException;
using StatusCodes = Opc.Ua.StatusCodes;
using UriBuilder = System.UriBuilder;

namespace Opc.DaldaNix
{
    /// <summary>Represents an OPC UA node identifier (NodeId).</summary>
    /// <example>
    /// The intent is easy and straight forward. Assume that you simply want to read the current value of a variable node
    /// from the server. The knowledge you need to read the value is the node identifier of this variable. A node identifier
    /// is used to identify a node on a unique address space. If your node were identified by the numerical identifier "43",
    /// you could read the value of this node using the following code line:
    /// <code>
    /// OpcValue value = client.ReadNode("i=43");
    /// </code>
    /// </example>
    [OpcDataType(Opc.Ua.DataTypes.NodeId)]
    public class OpcNodeId
        : IOpcContainer<NodeId>, IOpcContainer<ExpandedNodeId>, IEquatable<OpcNodeId>, IComparable, IComparable<OpcNodeId>
    {
        public static readonly char DefaultSeparator = '/';
        public static readonly char DefaultSeparatorOfPath = '#';

        private static OpcNodeIdFactory _factory;
        private static OpcNodeId _nullId;

        private NodeIdFlags optFlg;
        private NodeId _content;
        private ExpandedNodeId _expndContent;
        private int _hashCode;

        private OpcNamespace _namespace;
        private OpcNodeIdFormat _originalFormat;
        private string _originalString;
        private OpcNamePath _path;

        /// <summary>Gets the default null node identifier.</summary>
        public static OpcNodeId Null
        {
            // Created lazily without locking. Concurrent first calls may create separate
            // instances, but each holds NodeId.Null.
            get => _nullId ??= new OpcNodeId(NodeId.Null);
        }

        /// <summary>Gets or sets the <see cref="OpcNodeId"/> factory instance used for default node identifier generation.</summary>
        public static OpcNodeIdFactory Factory
        {
            // The default factory is created on first access when no factory has been assigned.
            get => _factory ??= new OpcNominalNodeIdFactory();
            set => _factory = value;
        }

        /// <summary>Gets a value indicating whether this node identifier is an absolute one.</summary>
        public bool IsAbsolute
        {
            get => _namespace.IsAbsolute;
        }

        NodeId IOpcContainer<NodeId>.Content => _content;

        ExpandedNodeId IOpcContainer<ExpandedNodeId>.Content => _expndContent;

        object IOpcContainer.Content => _content;

        /// <summary>Gets a value indicating whether this node identifier is a null node.</summary>
        /// <value><see langword="true" /> if this node identifier is a null node; otherwise, <see langword="false" />.</value>
        public bool IsNull
        {
            get => _content.IsNullNodeId;
        }

        /// <summary>Gets the effective namespace of this node identifier.</summary>
        /// <value>The effective namespace of this node identifier.</value>
        public OpcNamespace Namespace
        {
            get => _namespace;
        }

        /// <summary>Gets a value indicating the namespace index portion of the node identifier.</summary>
        public int NamespaceIndex
        {
            get => _content.NamespaceIndex;
        }

        /// <summary>Gets a value indicating the namespace URI portion of the node identifier.</summary>
        public Uri NamespaceUri
        {
            get => _namespace.Uri;
        }

        /// <summary>Gets a value indicating the original node identifier representation format.</summary>
        /// <value>The original node identifier representation format.</value>
        public OpcNodeIdFormat OriginalFormat
        {
            get => _originalFormat;
        }

        /// <summary>Gets the original node identifier string value.</summary>
        /// <value>The original node identifier string value or an empty string if unspecified.</value>
        public string OriginalString
        {
            get => _originalString ?? string.Empty;
        }

        /// <summary>Gets a value indicating the relative or nested path portion of the node identifier.</summary>
        public OpcNamePath Path
        {
            get => _path;
        }

        /// <summary>Gets a value indicating the identifier type of the node identifier value.</summary>
        public OpcNodeIdType Type
        {
            get => (OpcNodeIdType)_content.IdType;
        }

        /// <summary>Gets a value indicating the node identifier value.</summary>
        public object Value
        {
            get => _content.Identifier;
        }

        /// <summary>Gets the node identifier value as string representation.</summary>
        /// <value>The node identifier value as string representation.</value>
        public string ValueAsString
        {
            get
            {
                var value = Value;
                if (Type == OpcNodeIdType.Opaque)
                {
                    // Opaque values are shown as base64 so that the text can be parsed back with
                    // the "b=" prefix. Every other type uses invariant culture so the text does
                    // not depend on locale settings.
                    return Convert.ToBase64String((byte[])value);
                }
                else
                {
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="byte"/> array.
        /// </summary>
        /// <param name="value">The node identifier value.</param>
        [DebuggerStepThrough]
        public OpcNodeId(byte[] value)
            : this(value, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="byte"/> array
        /// and namespace index.
        /// </summary>
        /// <param name="value">The node identifier value.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        [DebuggerStepThrough]
        public OpcNodeId(byte[] value, int namespaceIndex)
            : this(new NodeId(value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="byte"/> array
        /// and <see cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="value">The node identifier value.</param>
        /// <param name="nodeNamespace">The <see cref="OpcNamespace"/>.</param>
        [DebuggerStepThrough]
        public OpcNodeId(byte[] value, OpcNamespace nodeNamespace)
            : this(new NodeId(value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="Guid"/>.
        /// </summary>
        /// <param name="value">The <see cref="Guid"/> node identifier value.</param>
        [DebuggerStepThrough]
        public OpcNodeId(Guid value)
            : this(value, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="Guid"/>
        /// and namespace index.
        /// </summary>
        /// <param name="value">The <see cref="Guid"/> node identifier value.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        [DebuggerStepThrough]
        public OpcNodeId(Guid value, int namespaceIndex)
            : this(new NodeId(value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="Guid"/>
        /// and <see cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="value">The <see cref="Guid"/> node identifier value.</param>
        /// <param name="nodeNamespace">The <see cref="OpcNamespace"/>.</param>
        [DebuggerStepThrough]
        public OpcNodeId(Guid value, OpcNamespace nodeNamespace)
            : this(new NodeId(value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="Int32"/>.
        /// </summary>
        /// <param name="value">The numeric node identifier value.</param>
        [DebuggerStepThrough]
        public OpcNodeId(int value)
            : this(value, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="Int32"/>
        /// and namespace index.
        /// </summary>
        /// <param name="value">The numeric node identifier value.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        [DebuggerStepThrough]
        public OpcNodeId(int value, int namespaceIndex)
            : this(new NodeId((uint)value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="Int32"/>
        /// and <see cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="value">The numeric node identifier value.</param>
        /// <param name="nodeNamespace">The <see cref="OpcNamespace"/>.</param>
        [DebuggerStepThrough]
        public OpcNodeId(int value, OpcNamespace nodeNamespace)
            : this(new NodeId((uint)value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class
        /// using the supplied unsigned integer value.
        /// </summary>
        /// <param name="value">The unsigned integer node identifier value.</param>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public OpcNodeId(uint value)
            : this(value, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class
        /// using the supplied unsigned integer value and namespace index.
        /// </summary>
        /// <param name="value">The unsigned integer node identifier value.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public OpcNodeId(uint value, int namespaceIndex)
            : this(new NodeId(value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class
        /// using the supplied unsigned integer value and <see cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="value">The unsigned integer node identifier value.</param>
        /// <param name="nodeNamespace">The <see cref="OpcNamespace"/>.</param>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public OpcNodeId(uint value, OpcNamespace nodeNamespace)
            : this(new NodeId(value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="string"/>.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value)
            : this(value, 0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="string"/> and path.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        /// <param name="path">The relative or nested path portion of the node identifier.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value, OpcNamePath path)
            : this(value, 0, path)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="string"/> and
        /// path elements.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        /// <param name="pathElements">The relative or nested path elements forming the path portion of the node identifier.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value, params OpcName[] pathElements)
            : this(value, new OpcNamePath(pathElements))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="string"/>
        /// and namespace index.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value, int namespaceIndex)
            : this(new NodeId(value, (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)))
        {
            ApplyAutomatismOnInitialization();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class
        /// using the supplied <see cref="string"/>, namespace index and path.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        /// <param name="path">The relative or nested path portion of the node identifier.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value, int namespaceIndex, OpcNamePath path)
            : this(new NodeId(Stringify(value, path), (ushort)(namespaceIndex < 0 ? 0 : namespaceIndex)), path)
        {
            ApplyAutomatismOnInitialization();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="string"/>,
        /// namespace index and path elements.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        /// <param name="namespaceIndex">The namespace index.</param>
        /// <param name="pathElements">The relative or nested path elements forming the path portion of the node identifier.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value, int namespaceIndex, params OpcName[] pathElements)
            : this(value, namespaceIndex, new OpcNamePath(pathElements))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="string"/>
        /// and <see cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        /// <param name="nodeNamespace">The <see cref="OpcNamespace"/>.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value, OpcNamespace nodeNamespace)
            : this(new NodeId(value, (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace)
        {
            ApplyAutomatismOnInitialization();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="string"/>,
        /// <see cref="OpcNamespace"/> and path.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        /// <param name="nodeNamespace">The <see cref="OpcNamespace"/>.</param>
        /// <param name="path">The relative or nested path portion of the node identifier.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value, OpcNamespace nodeNamespace, OpcNamePath path)
            : this(new NodeId(Stringify(value, path), (ushort)(nodeNamespace?.Index ?? 0)), nodeNamespace, path)
        {
            ApplyAutomatismOnInitialization();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="string"/>,
        /// namespace and path elements.
        /// </summary>
        /// <param name="value">The string node identifier value.</param>
        /// <param name="nodeNamespace">The <see cref="OpcNamespace"/>.</param>
        /// <param name="pathElements">The relative or nested path elements forming the path portion of the node identifier.</param>
        [DebuggerStepThrough]
        public OpcNodeId(string value, OpcNamespace nodeNamespace, params OpcName[] pathElements)
            : this(value, nodeNamespace, new OpcNamePath(pathElements))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeId"/> class using the supplied <see cref="OpcNodeId"/>.
        /// </summary>
        /// <param name="other">The node identifier to copy.</param>
        public OpcNodeId(OpcNodeId other)
        {
            ArgumentChecker.ThrowIfNullDeep(other, "other", false);

            // The NodeId is copied rather than shared, so Handle can point to this new instance
            // without taking the stack NodeId away from the source object.
            _content = new NodeId(other._content);
            _content.Handle = this;
            // The expanded content is shared by reference with the source identifier, not copied.
            _expndContent = other._expndContent;

            _namespace = other._namespace;
            _originalFormat = other._originalFormat;
            _originalString = other._originalString;
            _path = other._path;

            // The hash is copied, not recomputed, so the copy hashes like the source even though
            // its _content is a new object.
            _hashCode = other._hashCode;
        }

        [DebuggerStepThrough]
        internal OpcNodeId(NodeId source)
            : this(source, (OpcNamePath)null)
        {
        }

        [DebuggerStepThrough]
        internal OpcNodeId(NodeId source, OpcNamePath path)
        {
            ArgumentChecker.ThrowIfNullDeep(source, "content", false);

            _content = source;
            // The stack NodeId points back to this wrapper, so that converting the NodeId to
            // OpcNodeId returns the same instance instead of building a new one.
            _content.Handle = this;
            _expndContent = null;

            _namespace = OpcNamespace.Get(source.NamespaceIndex);
            _originalFormat = OpcNodeIdFormat.Foundation;
            // Without an explicit path, the path is recovered from the text after the first '#' in
            // the value. Non-string identifiers go through the same text scan using their string
            // form.
            _path = path ?? ParsePath();

            // The hash mixes the namespace index, the stack NodeId hash plus 10000, and the path
            // hash. Because + binds tighter than ^, it reads as index ^ (hash + 10000) ^ pathHash.
            // Equality through CompareTo ignores the path and uses the namespace value, while this
            // hash includes the path. Constructors that take an OpcNamespace additionally XOR in
            // the hashes of the looked-up and the given namespace values, which cancel when both
            // values are the same.
            _hashCode = source.NamespaceIndex.GetHashCode() ^ source.GetHashCode() + 10000 ^ _path.GetHashCode();
        }

        [DebuggerStepThrough]
        internal OpcNodeId(NodeId source, OpcNamespace nodeNamespace)
            : this(source)
        {
            _hashCode ^= _namespace.Value?.GetHashCode() ?? 0;
            _namespace = nodeNamespace ?? _namespace;
            // The namespace argument replaces the one looked up from the index only when it is not
            // null. Its value is then folded into the hash, so the same index paired with
            // different namespace values hashes differently.
            _hashCode ^= _namespace.Value?.GetHashCode() ?? 0;
        }

        [DebuggerStepThrough]
        internal OpcNodeId(NodeId source, OpcNamespace nodeNamespace, OpcNamePath path)
            : this(source, path)
        {
            _hashCode ^= _namespace.Value?.GetHashCode() ?? 0;
            _namespace = nodeNamespace ?? _namespace;
            _hashCode ^= _namespace.Value?.GetHashCode() ?? 0;
        }

        [DebuggerStepThrough]
        internal OpcNodeId(ExpandedNodeId source)
            : this(source, (OpcNamePath)null)
        {
        }

        [DebuggerStepThrough]
        internal OpcNodeId(ExpandedNodeId source, OpcNamePath path)
        {
            ArgumentChecker.ThrowIfNullDeep(source, "expandedContent", false);

            _expndContent = source;
            // A plain NodeId is built from the expanded one so that comparisons and the NodeId
            // conversion behave the same for both sources. The expanded original is kept in
            // _expndContent for the ExpandedNodeId conversion.
            _content = new NodeId(source.Identifier, source.NamespaceIndex);
            _content.Handle = this;

            var ns = (int)source.NamespaceIndex;
            // A namespace URI in the expanded identifier is passed along to the namespace lookup.
            // Without one, the lookup goes by index alone.
            if (source.NamespaceUri is null)
            {
                _namespace = OpcNamespace.Get(ns);
            }
            else
            {
                _namespace = OpcNamespace.Get(ns, source.NamespaceUri);
            }

            _originalFormat = OpcNodeIdFormat.FoundationExpanded;
            _path = path ?? ParsePath();

            // This is the same mix as the NodeId constructor, with the namespace URI hash XORed in
            // as well. Equal identifiers parsed once as Foundation and once as FoundationExpanded
            // can therefore hash differently.
            _hashCode = source.NamespaceIndex.GetHashCode() ^ source.GetHashCode() + 10000 ^ _path.GetHashCode() ^ (source.NamespaceUri?.GetHashCode() ?? 0);
        }

        internal bool IsFlagOneSet()
        {
            return (optFlg & NodeIdFlags.ModByAutomatism) == NodeIdFlags.ModByAutomatism;
        }

        internal bool IsFlagTwoSet()
        {
            return (optFlg & NodeIdFlags.InvPath) == NodeIdFlags.InvPath;
        }

        /// <summary>Determines whether the specified <see cref="OpcNodeId" /> objects are not equal.</summary>
        /// <param name="left">The left object to compare.</param>
        /// <param name="right">The right object to compare.</param>
        /// <returns><see langword="true" /> if the specified <see cref="OpcNodeId" /> objects are not equal; otherwise, <see langword="false" />.</returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcNodeId left, OpcNodeId right)
        {
            return !(left == right);
        }

        /// <summary>Determines whether the specified <see cref="OpcNodeId" /> objects are equal.</summary>
        /// <param name="left">The left object to compare.</param>
        /// <param name="right">The right object to compare.</param>
        /// <returns><see langword="true" /> if the specified <see cref="OpcNodeId" /> objects are equal; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        /// <example>
        /// If two node identifier represents the same node under the same namespaces but different addresses,
        /// this method will always return <see langword="false" />. Consider the following comparison:
        /// <code>
        /// OpcNodeId identifier1 = new OpcNodeId(43);
        /// OpcNodeId identifier2 = "i=43";
        /// bool result = identifier1 == identifier2;
        /// </code>
        /// The result will always be <see langword="true" /> because both node identifiers are using
        /// the same namespace <c>0</c> and numerical identifier <c>43</c>.
        /// <para />
        /// Be aware that this comparison does <b>not</b> check the namespace URI for an absolute value,
        /// nor the path portion of the node identifier.
        /// </example>
        [DebuggerStepThrough]
        public static bool operator ==(OpcNodeId left, OpcNodeId right)
        {
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        /// <summary>Determines whether the specified <see cref="OpcNodeId" /> objects are greater than the other.</summary>
        /// <param name="left">The left object to compare.</param>
        /// <param name="right">The right object to compare.</param>
        /// <returns><see langword="true" /> if the specified <see cref="OpcNodeId" /> object is greater than the other; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        /// <example>
        /// If two node identifier represents the same node under the same namespaces but different addresses,
        /// this method will always return <see langword="false" />. Consider the following comparison:
        /// <code>
        /// OpcNodeId identifier1 = new OpcNodeId(43);
        /// OpcNodeId identifier2 = "i=43";
        /// bool result = identifier1 &lt; identifier2;
        /// </code>
        /// The result will always be <see langword="false" /> because both node identifiers are using
        /// the same namespace <c>0</c> and numerical identifier <c>43</c>.
        /// </example>
        [DebuggerStepThrough]
        public static bool operator <(OpcNodeId left, OpcNodeId right)
        {
            // Any null operand makes every ordering operator return false, including null <= null.
            return !(left is null) && !(right is null) && left.CompareTo(right) < 0;
        }

        /// <summary>Determines whether the specified <see cref="OpcNodeId" /> objects are greater than or equal to the other.</summary>
        /// <param name="left">The left object to compare.</param>
        /// <param name="right">The right object to compare.</param>
        /// <returns><see langword="true" /> if the specified <see cref="OpcNodeId" /> object is greater than or equal to the other; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        /// <example>
        /// If two node identifier represents the same node under the same namespaces but different addresses,
        /// this method will always return <see langword="false" />. Consider the following comparison:
        /// <code>
        /// OpcNodeId identifier1 = new OpcNodeId(43);
        /// OpcNodeId identifier2 = "i=43";
        /// bool result = identifier1 &lt;= identifier2;
        /// </code>
        /// The result will always be <see langword="true" /> because both node identifiers are using
        /// the same namespace <c>0</c> and numerical identifier <c>43</c>.
        /// </example>
        [DebuggerStepThrough]
        public static bool operator <=(OpcNodeId left, OpcNodeId right)
        {
            return !(left is null) && !(right is null) && left.CompareTo(right) <= 0;
        }

        /// <summary>Determines whether the specified <see cref="OpcNodeId" /> objects are greater than the other.</summary>
        /// <param name="left">The left object to compare.</param>
        /// <param name="right">The right object to compare.</param>
        /// <returns><see langword="true" /> if the specified <see cref="OpcNodeId" /> object is greater than the other; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        /// <example>
        /// If two node identifier represents the same node under the same namespaces but different addresses,
        /// this method will always return <see langword="false" />. Consider the following comparison:
        /// <code>
        /// OpcNodeId identifier1 = new OpcNodeId(43);
        /// OpcNodeId identifier2 = "i=43";
        /// bool result = identifier1 > identifier2;
        /// </code>
        /// The result will always be <see langword="false" /> because both node identifiers are using
        /// the same namespace <c>0</c> and numerical identifier <c>43</c>.
        /// </example>
        [DebuggerStepThrough]
        public static bool operator >(OpcNodeId left, OpcNodeId right)
        {
            // > and >= are defined by swapping the operands, so the null handling is the same as
            // for < and <=.
            return right < left;
        }

        /// <summary>Determines whether the specified <see cref="OpcNodeId" /> objects are greater than or equal to the other.</summary>
        /// <param name="left">The left object to compare.</param>
        /// <param name="right">The right object to compare.</param>
        /// <returns><see langword="true" /> if the specified <see cref="OpcNodeId" /> object is greater than or equal to the other; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        /// <example>
        /// If two node identifier represents the same node under the same namespaces but different addresses,
        /// this method will always return <see langword="false" />. Consider the following comparison:
        /// <code>
        /// OpcNodeId identifier1 = new OpcNodeId(43);
        /// OpcNodeId identifier2 = "i=43";
        /// bool result = identifier1 >= identifier2;
        /// </code>
        /// The result will always be <see langword="true" /> because both node identifiers are using
        /// the same namespace <c>0</c> and numerical identifier <c>43</c>.
        /// </example>
        [DebuggerStepThrough]
        public static bool operator >=(OpcNodeId left, OpcNodeId right)
        {
            return right <= left;
        }

        /// <summary>
        /// Implicitly converts the supplied string value to an instance of <see cref="OpcNodeId" />.
        /// <para />
        /// In general use <see cref="OpcNodeId.TryParse(string, out OpcNodeId)" /> to convert node identifier strings
        /// since it does not throw an exception on error.
        /// </summary>
        /// <param name="value">The node identifier string value to convert.</param>
        /// <returns>An instance of <see cref="OpcNodeId" /> or <see langword="null" />.</returns>
        /// <remarks>
        /// Depending on the node identifier string representation format, an implicit conversion
        /// is potentially losing information like the original namespace index or namespace URI.
        /// <para />
        /// While node identifier format <see cref="OpcNodeIdFormat.Foundation" /> is prone to this
        /// information loss, a conversion from format <see cref="OpcNodeIdFormat.FoundationExpanded" />
        /// is lossless since the namespace URI is able to contain the default namespace in string
        /// representation. Some examples:
        /// <code>
        /// // NodeId format is losing namespace information completely
        /// OpcNodeId identifier1 = "i=84";                         // ns:0; i=84
        /// OpcNodeId identifier2 = "ns=4;s=Kepware.KEPServerEX.V6";// ns:4; "Kepware.KEPServerEX.V6"
        /// OpcNodeId identifier3 = "ns=7;i=84";                    // ns:7; i=84
        ///
        /// // NodeId format is including the URI of the namespace index
        /// OpcNodeId identifier4 = "nsu=http://opcfoundation.org/UA/;i=84";  // ns:0; i=84
        /// OpcNodeId identifier5 = "nsu=http://kepware.com/V6;s=Alias.Tag";  // ns:4; "Alias.Tag"
        /// OpcNodeId identifier6 = "nsu=http://opcfoundation.org/UA/Di;i=91";// ns:7; i=91
        /// </code>
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcNodeId(string value)
        {
            if (value is null)
            {
                return null;
            }

            return Parse(value);
        }

        /// <summary>
        /// Implicitly converts the supplied integer value to an instance of <see cref="OpcNodeId" />.
        /// <para />
        /// This will always use the default namespace index <c>0</c> to build the node identifier.
        /// </summary>
        /// <param name="value">The integer node identifier value to convert.</param>
        /// <returns>An instance of <see cref="OpcNodeId" /> or <see langword="null" />.</returns>
        /// <remarks>
        /// Because of implicit representation, this will always use the default namespace index <c>0</c>
        /// to build the node identifier. You have to specify the namespace index in the extended constructor
        /// overload <see cref="OpcNodeId(int, int)" />.
        /// </remarks>
        [DebuggerStepThrough]
        public static implicit operator OpcNodeId(int value)
        {
            return new OpcNodeId(value);
        }

        /// <summary>
        /// Implicitly converts the supplied <see cref="NodeId" /> value to an instance of <see cref="OpcNodeId" />.
        /// </summary>
        /// <param name="value">The node identifier value to convert.</param>
        /// <returns>An instance of <see cref="OpcNodeId" /> or <see langword="null" />.</returns>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcNodeId(NodeId value)
        {
            if (value == null)
            {
                return null;
            }

            // Returns the existing wrapper that owns this NodeId, so the round trip through the
            // explicit NodeId conversion keeps the same instance.
            if (value.Handle is OpcNodeId nodeId)
            {
                return nodeId;
            }

            return new OpcNodeId(value);
        }

        /// <summary>
        /// Implicitly converts the supplied <see cref="ExpandedNodeId" /> value to an instance of <see cref="OpcNodeId" />.
        /// </summary>
        /// <param name="value">The expanded node identifier value to convert.</param>
        /// <returns>An instance of <see cref="OpcNodeId" /> or <see langword="null" />.</returns>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcNodeId(ExpandedNodeId value)
        {
            if (value == null)
            {
                return null;
            }

            return new OpcNodeId(value);
        }

        /// <summary>
        /// Explicitly converts the supplied <see cref="OpcNodeId" /> object to an instance of <see cref="NodeId" />.
        /// </summary>
        /// <param name="value">The node identifier value to convert.</param>
        /// <returns>An instance of <see cref="NodeId" /> or <see langword="null" />.</returns>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static explicit operator NodeId(OpcNodeId value)
        {
            if (value == null)
            {
                return null;
            }

            // This hands out the internal NodeId itself, not a copy. Changes made to it are seen
            // by this identifier.
            return value._content;
        }

        /// <summary>
        /// Explicitly converts the supplied <see cref="OpcNodeId" /> object to an instance of <see cref="ExpandedNodeId" />.
        /// <para />
        /// Namespace index and URI portions are included in the expanded node identifier instance.
        /// </summary>
        /// <param name="value">The node identifier value to convert.</param>
        /// <returns>An instance of <see cref="ExpandedNodeId" /> or <see langword="null" />.</returns>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static explicit operator ExpandedNodeId(OpcNodeId value)
        {
            if (value == null)
            {
                return null;
            }

            // Prefers the expanded identifier this instance was built from, so a namespace URI
            // that came with it is preserved.
            return value._expndContent ?? value.ToExpandedNodeId();
        }

        /// <summary>
        /// Verifies that the two specified <see cref="OpcNodeId" /> objects are equal. The objects are considered equal
        /// if they both represent the same node. Both objects can differ in namespace index or namespace URI since absolute
        /// address representation (meaning an explicit namespace URI portion in the node identifier) is given precedence.
        /// <para />
        /// For specific comparison use one of the <see cref="OpcNodeId.Equals(OpcNodeId, OpcNodeId, OpcNodeIdComparison)" /> methods.
        /// </summary>
        /// <param name="first">The first object to compare.</param>
        /// <param name="second">The second object to compare.</param>
        /// <returns><see langword="true" /> if the objects are equal; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        public static bool Equals(OpcNodeId first, OpcNodeId second)
        {
            return Equals(first, second, OpcNodeIdComparison.Default);
        }

        /// <summary>
        /// Verifies that the two specified <see cref="OpcNodeId" /> objects are equal. The objects are considered equal
        /// if they represent the same node by the given <see cref="OpcNodeIdComparison" /> value.
        /// </summary>
        /// <param name="first">The first object to compare.</param>
        /// <param name="second">The second object to compare.</param>
        /// <param name="comparisonType">One of the <see cref="OpcNodeIdComparison" /> values.</param>
        /// <returns><see langword="true" /> if the objects are equal; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        public static bool Equals(OpcNodeId first, OpcNodeId second, OpcNodeIdComparison comparisonType)
        {
            if (first is null && second is null)
            {
                return true;
            }

            if (first is null || second is null)
            {
                return false;
            }

            return first.Equals(second, comparisonType);
        }

        /// <summary>
        /// Indicates whether the supplied <see cref="OpcNodeId" /> object is <see langword="null" />
        /// or empty value.
        /// </summary>
        /// <param name="identifier">The object to test.</param>
        /// <returns><see langword="true" /> if <paramref name="identifier" /> object is <see langword="null" /> or empty value; otherwise, <see langword="false" />.</returns>
        /// <seealso cref="OpcNodeId.Null" />
        public static bool IsNullOrEmpty(OpcNodeId identifier)
        {
            if (identifier is null)
            {
                return true;
            }

            var idValue = identifier.Value;
            if (idValue is null)
            {
                return true;
            }

            if (idValue is string strVal && string.IsNullOrEmpty(strVal))
            {
                return true;
            }
            // The stack stores numeric identifiers as uint, so a numeric zero counts as empty
            // here, just like a null GUID, an empty string or an empty byte array.
            if (idValue is uint intVal && intVal == 0)
            {
                return true;
            }
            if (idValue is Guid guidVal && Guid.Equals(guidVal, Guid.Empty))
            {
                return true;
            }
            if (idValue is byte[] blkVal && blkVal.Length == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>Creates a new <see cref="OpcNodeId" /> object with the supplied name identified by it's namespace and value.</summary>
        /// <param name="name">The object containing the namespace index and value.</param>
        /// <returns>A new instance of a node identifier object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">The resulting node identifier was <see langword="null" />.</exception>
        /// <remarks>
        /// The node identifier type depends entirely on the input value. This means that
        /// the namespace index value is ignored when using literal strings for identifying
        /// an instance of <i>OpcName</i>.
        /// </remarks>
        public static OpcNodeId Of(OpcName name)
        {
            ArgumentChecker.ThrowIfNullDeep(name, "name", false);

            if (name.IsNull)
            {
                throw new ArgumentException("The name does not provide a value nor namespace index to create a node identifier.");
            }

            return new OpcNodeId(name.Value, name.Namespace);
        }

        /// <summary>
        /// Creates a new <see cref="OpcNodeId" /> object with the supplied name and parent identifier.
        /// The name is appended as path element to the parent identifier.
        /// The <see cref="DefaultSeparator" /> value is used as separator between.
        /// </summary>
        /// <param name="name">The object containing the namespace index and value to append to the parent node identifier.</param>
        /// <param name="parentNodeId">The parent node identifier.</param>
        /// <returns>A new instance of a node identifier object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name" /> or <paramref name="parentNodeId" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">The <paramref name="parentNodeId" /> is a null identifier or the resulting node identifier is <see langword="null" />.</exception>
        /// <remarks>
        /// The node identifier type depends on the parent identifier. This means that the namespace
        /// index value of the given <paramref name="name" /> is only evaluated if not default <c>0</c>.
        /// In case of the default namespace index <c>0</c> of <paramref name="name" /> the namespace of
        /// the parent identifier is used as result.
        /// </remarks>
        public static OpcNodeId Of(OpcName name, OpcNodeId parentNodeId)
        {
            return Of(name, parentNodeId, DefaultSeparator);
        }

        /// <summary>
        /// Creates a new <see cref="OpcNodeId" /> object with the supplied name, parent identifier and separator character.
        /// The name is appended as path element to the parent identifier.
        /// </summary>
        /// <param name="name">The object containing the namespace index and value to append to the parent node identifier.</param>
        /// <param name="parentNodeId">The parent node identifier.</param>
        /// <param name="separator">The character used as separator between the parent identifier and <paramref name="name" />.</param>
        /// <returns>A new instance of a node identifier object.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name" /> or <paramref name="parentNodeId" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentException">The <paramref name="parentNodeId" /> is a null identifier or the resulting node identifier is <see langword="null" />.</exception>
        /// <remarks>
        /// The node identifier type depends on the parent identifier. This means that the namespace
        /// index value of the given <paramref name="name" /> is only evaluated if not default <c>0</c>.
        /// In case of the default namespace index <c>0</c> of <paramref name="name" /> the namespace of
        /// the parent identifier is used as result.
        /// </remarks>
        public static OpcNodeId Of(OpcName name, OpcNodeId parentNodeId, char separator)
        {
            ArgumentChecker.ThrowIfNullDeep(name, "name", false);
            ArgumentChecker.ThrowIfNullDeep(parentNodeId, "parentNodeId", false);

            if (parentNodeId.IsNull)
            {
                throw new ArgumentException("The parentNodeId is a null node identifier and can therefore not used to create a parent-child related node identifier.");
            }

            if (name.IsNull)
            {
                throw new ArgumentException("The name does not provide a value nor namespace index to create a node identifier.");
            }

            // Two shapes: if the parent has no path, the name is glued into the string value with
            // the separator, for example "Pump" + "/" + "Valve" gives "Pump/Valve". If the parent
            // already has a path, the name is added to that path and the value stays the parent's
            // value.
            var bidStr = name.Value;
            var bidOri = parentNodeId.ParseValueWithoutPath();
            var bidNsp = name.Namespace;
            // The name's namespace applies only when it is not the default one. Otherwise the
            // child inherits the parent's namespace.
            if (bidNsp.IsDefault)
            {
                bidNsp = parentNodeId._namespace;
            }

            var bidPth = parentNodeId._path;
            if (bidPth.IsEmpty)
            {
                bidStr = $"{bidOri}{separator}{bidStr}";
            }
            else
            {
                var pthName = bidNsp.GetName(bidStr);
                bidPth = OpcNamePath.Combine(bidPth, (OpcNamePath)pthName);
                bidStr = bidOri;
            }

            var newId = new OpcNodeId(bidStr, bidNsp, bidPth);

            return newId;
        }

        /// <summary>Parses the supplied string into an <see cref="OpcNodeId" /> object.</summary>
        /// <param name="value">The node identifier string.</param>
        /// <returns>A new instance of a node identifier object.</returns>
        /// <exception cref="FormatException">The supplied <paramref name="value" /> argument could not be parsed.</exception>
        /// <remarks>
        /// <see cref="Parse(string)" /> identifies several kinds of node identifier string representations. This can
        /// be nominal representations, foundation representations or OPC Reflection node identifier definitions. The
        /// following node identifier formats are parsed and identified:
        /// <list type="bullet">
        /// <item>Nominal and standard node identifier URI like <c>nsu={Namespace URI};[i=|g=|b=|s=|]{Content}</c>.</item>
        /// <item>Nominal and equal node identifier representation to standard URI but uses the namespace index like <c>ns={Namespace Index};[i=|g=|b=|s=|]{Content}</c>.</item>
        /// <item>Foundation e.g. node identifier URI like <c>svr=1;ns=2;[i=|g=|b=|s=|]{Content}</c>.</item>
        /// <item>Foundation e.g. node identifier URI like <c>{Namespace Index}:[i=|g=|b=|s=|]{Content}</c>.</item>
        /// <item>Foundation node identifier expression like <c>[i=|g=|b=|s=|]{Content}</c>, containing no namespace information
        /// but parseable by the OPC UA protocol standard.</item>
        /// </list>
        /// </remarks>
        [DebuggerStepThrough]
        public static OpcNodeId Parse(string value)
        {
            if (!TryParse(value, out var nodeId))
            {
                throw new FormatException("Invalid node identifier format.");
            }

            return nodeId;
        }

        /// <summary>Parses the supplied string into an <see cref="OpcNodeId" /> object.</summary>
        /// <param name="value">The node identifier string.</param>
        /// <param name="nodeId">The created node identifier or <see langword="null" /> if the string could not be parsed.</param>
        /// <returns><see langword="true" /> if the string was successfully parsed; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// <see cref="Parse(string)" /> identifies several kinds of node identifier string representations. This can
        /// be nominal representations, foundation representations or OPC Reflection node identifier definitions. The
        /// following node identifier formats are parsed and identified:
        /// <list type="bullet">
        /// <item>Nominal and standard node identifier URI like <c>nsu={Namespace URI};[i=|g=|b=|s=|]{Content}</c>.</item>
        /// <item>Nominal and equal node identifier representation to standard URI but uses the namespace index like <c>ns={Namespace Index};[i=|g=|b=|s=|]{Content}</c>.</item>
        /// <item>Foundation e.g. node identifier URI like <c>svr=1;ns=2;[i=|g=|b=|s=|]{Content}</c>.</item>
        /// <item>Foundation e.g. node identifier URI like <c>{Namespace Index}:[i=|g=|b=|s=|]{Content}</c>.</item>
        /// <item>Foundation node identifier expression like <c>[i=|g=|b=|s=|]{Content}</c>, containing no namespace information
        /// but parseable by the OPC UA protocol standard.</item>
        /// </list>
        /// </remarks>
        public static bool TryParse(string value, out OpcNodeId nodeId)
        {
            // Parsers are tried in order: an absolute URI first (Advanced formats), then an
            // "index:" prefix (Compound formats), and finally the protocol stack's parser
            // (Foundation formats). The first result that is not null wins. For example,
            // "nsu=...;i=5" is not an absolute URI and has no numeric "index:" prefix, so it
            // reaches the stack parser.
            nodeId = null;

            if (Uri.TryCreate(value, UriKind.Absolute, out var uri))
            {
                nodeId = InitAbsoluteUriNodeId(uri);
            }

            // Null and empty strings skip the compound parser, which would call IndexOf on them,
            // and fall through to the stack parser.
            if (nodeId is null && !string.IsNullOrEmpty(value))
            {
                nodeId = InitOpcUaNodeId(value);
            }

            if (nodeId is null)
            {
                nodeId = InitFoundationExpandedNodeId(value);
            }

            if (!(nodeId is null))
            {
                // The exact input text is kept, including for the URI and compound formats, whose
                // ToString output may differ from it.
                nodeId._originalString = value;
            }

            return !(nodeId is null);
        }

        /// <summary>Gets the node identifier of a node <see cref="Uri" /> if supported and value is available.</summary>
        /// <param name="nodeId">The node identifier to retrieve from.</param>
        /// <returns>
        /// The node identifier of a node <see cref="Uri" /> if supported and value is available; otherwise, <see langword="null" />.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="nodeId" /> is <see langword="null" />.</exception>
        public static Uri UriIdentifier(OpcNodeId nodeId)
        {
            ArgumentChecker.ThrowIfNullDeep(nodeId, "nodeId", false);

            if (nodeId.IsNull)
            {
                return null;
            }

            if (nodeId.Type != OpcNodeIdType.String)
            {
                return null;
            }

            if (nodeId.Value is string strVal && Uri.TryCreate(strVal, UriKind.Absolute, out var uriID))
            {
                return uriID;
            }

            return null;
        }

        internal static OpcNodeId FromStringIdentifier(string value)
        {
            // With the switch on, the string constructor handles parsing through
            // ApplyAutomatismOnInitialization and does not throw. With the switch off, Parse
            // throws FormatException on invalid text.
            if (OpcAutomatism.AlwaysParseStringIdentifiers)
            {
                return new OpcNodeId(value);
            }
            else
            {
                return Parse(value);
            }
        }

        /// <summary>Compares the current instance with another object and returns an integer that indicates their relative order.</summary>
        /// <param name="other">The object to compare.</param>
        /// <returns>A value that indicates the relative order of the objects being compared.</returns>
        public int CompareTo(object other)
        {
            return CompareTo(other as OpcNodeId);
        }

        /// <summary>Compares the current instance with another object of the same type and returns an integer that indicates whether the current instance precedes, follows, or occurs in the same position in the sort order as the other object.</summary>
        /// <param name="other">The object to compare.</param>
        /// <returns>A value that indicates the relative order of the objects being compared. The return value has these meanings:
        /// <list type="table">
        /// <listheader><term> Value</term><description> Meaning</description></listheader>
        /// <item><term> Less than zero</term><description> This instance precedes <paramref name="other"/> in the sort order.</description></item>
        /// <item><term> Zero</term><description> This instance occurs in the same position in the sort order as <paramref name="other"/>.</description></item>
        /// <item><term> Greater than zero</term><description> This instance follows <paramref name="other"/> in the sort order.</description></item>
        /// </list>
        /// </returns>
        public int CompareTo(OpcNodeId other)
        {
            if (other is null)
            {
                return +1;
            }

            // Ordering goes by the CLR type code of the identifier first, then by IdType, then by
            // the value, then by namespace index, and last by namespace value. Identifiers of
            // different kinds therefore never compare equal, and within a kind the value matters
            // more than the namespace.
            var lvl = System.Type.GetTypeCode(_content.Identifier.GetType());
            var rvl = System.Type.GetTypeCode(other._content.Identifier.GetType());
            if (lvl != rvl)
            {
                return (lvl > rvl) ? +1 : -1;
            }

            var lid = _content.IdType;
            var rid = other._content.IdType;
            if (lid != rid)
            {
                return (lid > rid) ? +1 : -1;
            }

            int num;
            // Strings are compared with culture-sensitive, case-sensitive string.Compare. Other
            // comparable values (uint, Guid) use their own CompareTo.
            if (_content.Identifier is IComparable comp && other._content.Identifier is IComparable othr)
            {
                num = 0;
                if (comp is string lstr && othr is string rstr)
                {
                    num = string.Compare(lstr, rstr, false);
                }
                else
                {
                    num = comp.CompareTo(othr);
                }

                if (num != 0)
                {
                    return num;
                }
            }

            // Byte arrays are not IComparable, so opaque identifiers are ordered by lexicographic
            // byte comparison.
            if (_content.Identifier is byte[] labr && other._content.Identifier is byte[] rabr)
            {
                num = labr.AsSpan().SequenceCompareTo(rabr);
                if (num != 0)
                {
                    return num;
                }
            }

            if (_content.NamespaceIndex != other._content.NamespaceIndex)
            {
                return (_content.NamespaceIndex > other._content.NamespaceIndex) ? +1 : -1;
            }

            // The namespace value, not the path, decides the final tie-break. That is why Equals
            // ignores the path portion, as stated in the docs above.
            return string.Compare(_namespace.Value, other._namespace.Value, false);
        }

        /// <summary>Indicates whether this instance and a specified object are equal.</summary>
        /// <param name="other">The object to compare.</param>
        /// <returns><see langword="true" /> if the object are equal; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        /// <example>
        /// If two node identifier represents the same node under the same namespaces but different addresses,
        /// this method will always return <see langword="false" />. Consider the following comparison:
        /// <code>
        /// OpcNodeId identifier1 = new OpcNodeId(43);
        /// OpcNodeId identifier2 = "i=43";
        /// bool result = identifier1.Equals(identifier2);
        /// </code>
        /// The result will always be <see langword="true" /> because both node identifiers are using
        /// the same namespace <c>0</c> and numerical identifier <c>43</c>.
        /// <para />
        /// Be aware that this comparison does <b>not</b> check the namespace URI for an absolute value,
        /// nor the path portion of the node identifier.
        /// </example>
        public override bool Equals(object other)
        {
            return Equals(other as OpcNodeId);
        }

        /// <summary>Indicates whether this instance and a specified <see cref="OpcNodeId"/> object are equal.</summary>
        /// <param name="other">The <see cref="OpcNodeId"/> object to compare.</param>
        /// <returns><see langword="true" /> if the <see cref="OpcNodeId"/> objects are equal; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        /// <example>
        /// If two node identifier represents the same node under the same namespaces but different addresses,
        /// this method will always return <see langword="false" />. Consider the following comparison:
        /// <code>
        /// OpcNodeId identifier1 = new OpcNodeId(43);
        /// OpcNodeId identifier2 = "i=43";
        /// bool result = identifier1.Equals(identifier2);
        /// </code>
        /// The result will always be <see langword="true" /> because both node identifiers are using
        /// the same namespace <c>0</c> and numerical identifier <c>43</c>.
        /// <para />
        /// Be aware that this comparison does <b>not</b> check the namespace URI for an absolute value,
        /// nor the path portion of the node identifier.
        /// </example>
        public bool Equals(OpcNodeId other)
        {
            // Equality is defined as ordering equality, which keeps Equals and CompareTo
            // consistent. Note that _hashCode also covers the path.
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal by the
        /// given <see cref="OpcNodeIdComparison" /> value.
        /// </summary>
        /// <param name="other">The object to compare.</param>
        /// <param name="comparisonType">One of the <see cref="OpcNodeIdComparison" /> values.</param>
        /// <returns><see langword="true" /> if the object are equal; otherwise, <see langword="false" />.</returns>
        /// <remarks>
        /// Compares according to the <see href="https://opcfoundation.org/developer-tools/specifications-unified-architecture/part-3-address-space-model/">OPC UA nodeset specification</see>.
        /// </remarks>
        public bool Equals(OpcNodeId other, OpcNodeIdComparison comparisonType)
        {
            // The IgnoreCase variants only affect string identifier values and the namespace value
            // comparison.
            var ignoreCase = comparisonType == OpcNodeIdComparison.IgnoreCase
                || comparisonType == OpcNodeIdComparison.IgnoreNamespaceIgnoreCase
                || comparisonType == OpcNodeIdComparison.IgnoreNamespaceIndexIgnoreCase
                || comparisonType == OpcNodeIdComparison.IgnoreNamespaceUriIgnoreCase;

            if (other is null)
            {
                return false;
            }

            var lvl = System.Type.GetTypeCode(_content.Identifier.GetType());
            var rvl = System.Type.GetTypeCode(other._content.Identifier.GetType());
            if (lvl != rvl)
            {
                return false;
            }

            var lid = _content.IdType;
            var rid = other._content.IdType;
            if (lid != rid)
            {
                return false;
            }

            //////////////////////////
            /// IDENTIFIER VALUE CHECK

            if (_content.Identifier is IComparable comp && other._content.Identifier is IComparable othr)
            {
                int num = 0;
                if (comp is string lstr && othr is string rstr)
                {
                    // With no ignore-case option this is case-sensitive but culture-sensitive,
                    // unlike the ordinal comparison used for namespace values further down.
                    num = string.Compare(lstr, rstr, ignoreCase);
                }
                else
                {
                    num = comp.CompareTo(othr);
                }

                if (num != 0)
                {
                    return false;
                }
            }

            if (_content.Identifier is byte[] labr && other._content.Identifier is byte[] rabr)
            {
                var num = labr.AsSpan().SequenceCompareTo(rabr);
                if (num != 0)
                {
                    return false;
                }
            }

            ////////////////////////////
            /// NAMESAPCE INDEX/URI CHECK

            if (comparisonType == OpcNodeIdComparison.IgnoreNamespace || comparisonType == OpcNodeIdComparison.IgnoreNamespaceIgnoreCase)
            {
                return true;
            }

            // Namespace index and namespace URI are checked on their own, so each can be ignored
            // separately. Default checks both.
            if (comparisonType != OpcNodeIdComparison.IgnoreNamespaceIndex && comparisonType != OpcNodeIdComparison.IgnoreNamespaceIndexIgnoreCase)
            {
                if (_content.NamespaceIndex != other._content.NamespaceIndex)
                {
                    return false;
                }
            }

            if (comparisonType != OpcNodeIdComparison.IgnoreNamespaceUri && comparisonType != OpcNodeIdComparison.IgnoreNamespaceUriIgnoreCase)
            {
                return string.Equals(_namespace.Value, other._namespace.Value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            }

            return true;
        }

        /// <summary>
        /// Returns a new node identifier created from this instance without the path portion.
        /// </summary>
        /// <returns>A new node identifier without the path portion.</returns>
        public OpcNodeId ExcludePath()
        {
            // The path is removed by rebuilding the identifier from the string value without its
            // path. Non-string identifiers therefore come back as string identifiers of their text
            // form, for example "84" instead of numeric 84.
            return new OpcNodeId(ParseValueWithoutPath(), _namespace)
            {
                _originalFormat = this._originalFormat,
                _originalString = this._originalString,
            };
        }

        /// <summary>Returns a hash code for this instance.</summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            return _hashCode;
        }

        /// <summary>
        /// Returns a new node identifier created from this instance with an updated namespace by the given
        /// <paramref name="resolver" /> object.
        /// </summary>
        /// <returns>
        /// A new node identifier without the updated namespace based on the given <paramref name="resolver" />.
        /// </returns>
        public OpcNodeId Resolve(IOpcNamespaceResolver resolver)
        {
            ArgumentChecker.ThrowIfNullDeep(resolver, "resolver", false);

            var nsp = resolver.Resolve(_namespace)
                    ?? _namespace;

            // Only the namespace changes. The identifier value is reused as is, and the index
            // comes from the resolved namespace, or from the current one when the resolver returns
            // null.
            return new OpcNodeId(new NodeId(_content.Identifier, (ushort)nsp.Index), nsp)
            {
                _originalFormat = this._originalFormat,
                _originalString = this._originalString,
            };
        }

        /// <summary>Returns the string representation of the current node identifier instance.</summary>
        /// <returns>The string representation of current node identifier instance.</returns>
        /// <remarks>
        /// Because of the different formatting of the <see cref="OpcNodeId" />, the string representation is
        /// created using the format specified in <see cref="OriginalFormat" />. The default format is
        /// <see cref="OpcNodeIdFormat.Foundation" />.
        /// </remarks>
        public override string ToString()
        {
            return ToString(_originalFormat);
        }

        /// <summary>Returns the string representation of the current node identifier instance.</summary>
        /// <param name="format">A string representation of the current node identifier instance in the format specified by the format parameter.</param>
        /// <returns>The string representation of the current node identifier instance.</returns>
        public string ToString(OpcNodeIdFormat format)
        {
            if (format == OpcNodeIdFormat.Foundation)
            {
                return InitFoundation();
            }
            if (format == OpcNodeIdFormat.FoundationExpanded)
            {
                return InitFoundationExpanded();
            }
            if (format == OpcNodeIdFormat.Advanced)
            {
                return InitAdvanced(false);
            }
            if (format == OpcNodeIdFormat.AdvancedExplicit)
            {
                return InitAdvanced(true);
            }
            if (format == OpcNodeIdFormat.Compound)
            {
                return InitCompound(false);
            }
            if (format == OpcNodeIdFormat.CompoundExplicit)
            {
                return InitCompound(true);
            }

            // Format values not listed above fall back to the type name from object.ToString.
            return base.ToString();
        }

        /// <summary>
        /// Returns a new node identifier created from this instance with an updated path portion
        /// by the given <paramref name="path" />.
        /// </summary>
        /// <returns>
        /// A new node identifier without the updated path portion based on the given <paramref name="path" />.
        /// </returns>
        public OpcNodeId WithPath(OpcNamePath path)
        {
            // The new path is appended to the existing one, not substituted for it. Like
            // ExcludePath, this builds a string identifier from the value text.
            return new OpcNodeId(ParseValueWithoutPath(), _namespace, OpcNamePath.Combine(_path, path))
            {
                _originalFormat = _originalFormat,
                _originalString = _originalString,
            };
        }

        /// <summary>
        /// Returns a new node identifier created from this instance with an updated path portion by the given
        /// <paramref name="pathElements" />.
        /// </summary>
        /// <returns>
        /// A new node identifier without the updated path portion based on the given <paramref name="pathElements" />.
        /// </returns>
        public OpcNodeId WithPath(params OpcName[] pathElements)
        {
            return WithPath(new OpcNamePath(pathElements));
        }

        internal OpcNodeId SetFlagOne()
        {
            optFlg |= NodeIdFlags.ModByAutomatism;
            return this;
        }

        internal OpcNodeId SetFlagTwo()
        {
            optFlg |= NodeIdFlags.InvPath;
            return this;
        }

        internal ExpandedNodeId ToExpandedNodeId()
        {
            // An identifier built from an expanded NodeId returns that original. Otherwise a new
            // expanded identifier is built, and it includes the namespace value when one is set.
            if (_expndContent is null)
            {
                var ns = Namespace?.Value;
                if (ns is null)
                {
                    return new ExpandedNodeId(_content);
                }
                else
                {
                    return new ExpandedNodeId(_content, ns);
                }
            }

            return _expndContent;
        }

        private static OpcNodeId InitAbsoluteUriNodeId(Uri uri)
        {
            OpcNodeId nodeId1 = null;

            var nsUri = OpcNamespace.Get(uri);
            if (!(nsUri is null))
            {
                // The node content comes from the URI query plus the fragment, unescaped.
                // InitAdvanced writes the content into the fragment when there is no path and into
                // the query when there is a path, so both places have to be read back.
                TryParseNodeIdentifierContent(Uri.UnescapeDataString(uri.Query.Length > 0 ? uri.Query.TrimStart('?') + uri.Fragment : uri.Fragment.TrimStart('#')), nsUri, out var nodeId2, out var newFormat);
                if (!(nodeId2 is null))
                {
                    nodeId1 = nodeId2;
                    if (newFormat)
                    {
                        nodeId1._originalFormat = OpcNodeIdFormat.AdvancedExplicit;
                    }
                    else
                    {
                        nodeId1._originalFormat = OpcNodeIdFormat.Advanced;
                    }
                }
            }

            return nodeId1;
        }

        private static OpcNodeId InitOpcUaNodeId(string value)
        {
            OpcNodeId nodeId = null;

            // Only the text before the first ':' is tried as a ushort namespace index. Input such
            // as "ns=2;s=a:b" fails that parse and falls through to the next parser.
            var unjuceIndex = value.IndexOf(':');
            if (unjuceIndex != -1 && ushort.TryParse(value.Substring(0, unjuceIndex), out var nsp))
            {
                value = value.Substring(unjuceIndex + 1);

                var nsUri = OpcNamespace.Get(nsp);
                if (!(nsUri is null))
                {
                    TryParseNodeIdentifierContent(value, nsUri, out var nodeId2, out var newFormat);
                    if (!(nodeId2 is null))
                    {
                        nodeId = nodeId2;
                        if (newFormat)
                        {
                            nodeId._originalFormat = OpcNodeIdFormat.CompoundExplicit;
                        }
                        else
                        {
                            nodeId._originalFormat = OpcNodeIdFormat.Compound;
                        }
                    }
                }
            }

            return nodeId;
        }

        private static OpcNodeId InitFoundationExpandedNodeId(string value)
        {
            OpcNodeId nodeId = null;

            try
            {
                // A result from the expanded parser without a namespace URI is stored as a plain
                // NodeId with format Foundation. Only input that carries a URI becomes
                // FoundationExpanded.
                var eni = ExpandedNodeId.Parse(value);
                if (string.IsNullOrEmpty(eni.NamespaceUri))
                {
                    if (!(eni.InnerNodeId is null))
                    {
                        nodeId = new OpcNodeId(eni.InnerNodeId);
                        nodeId._originalFormat = OpcNodeIdFormat.Foundation;
                    }
                }
                else
                {
                    nodeId = new OpcNodeId(eni);
                    nodeId._originalFormat = OpcNodeIdFormat.FoundationExpanded;
                }
            }
            catch (ServiceResultException ex)
            {
                // Only BadNodeIdInvalid means "not this format" and lets the next parser try. Any
                // other service error reaches the caller.
                if (ex.StatusCode != StatusCodes.BadNodeIdInvalid)
                {
                    throw;
                }
            }

            // The plain NodeId parser is a second attempt for input the expanded parser rejected
            // as invalid.
            if (nodeId is null)
            {
                try
                {
                    nodeId = new OpcNodeId(NodeId.Parse(value));
                    nodeId._originalFormat = OpcNodeIdFormat.Foundation;
                }
                catch (ServiceResultException ex)
                {
                    if (ex.StatusCode != StatusCodes.BadNodeIdInvalid)
                    {
                        throw;
                    }
                }
            }

            return nodeId;
        }

        private static string Stringify(string value, OpcNamePath path)
        {
            if (path is null || path.IsEmpty)
            {
                return value;
            }

            // For example, value "Machine" with path "A/B" becomes "Machine#A/B" (assuming the
            // path prints that way). ParsePath and ParseValueWithoutPath later split the string
            // again at that separator.
            return string.Format("{0}{1}{2}", value, DefaultSeparatorOfPath, path);
        }

        private static bool TryParseNodeIdentifierContent(string value, OpcNamespace nodeNamespace, out OpcNodeId nodeId, out bool newFormat)
        {
            nodeId = null;
            // The flag stays true when the content carries an explicit type prefix (i=, g=, b=,
            // s=). It is cleared only for bare string content, and callers then pick Advanced or
            // Compound instead of the Explicit format.
            newFormat = true;

            if (value.StartsWith("i="))
            {
                value = value.Substring(2);
                // A numeric value that does not fit a uint leaves nodeId null, so the whole parse
                // reports failure instead of falling back to a string identifier.
                if (uint.TryParse(value, out var int32id))
                {
                    nodeId = new OpcNodeId(int32id, nodeNamespace);
                }
            }
            else if (value.StartsWith("g="))
            {
                value = value.Substring(2);
                if (Guid.TryParse(value, out var guidId))
                {
                    nodeId = new OpcNodeId(guidId, nodeNamespace);
                }
            }
            else if (value.StartsWith("b="))
            {
                value = value.Substring(2);
                // Invalid base64 leaves nodeId null, so the parse reports failure.
                try
                {
                    var byteId = Convert.FromBase64String(value);
                    nodeId = new OpcNodeId(byteId, nodeNamespace);
                }
                catch (FormatException)
                {
                }
            }
            else
            {
                if (value.StartsWith("s="))
                {
                    value = value.Substring(2);
                }
                else
                {
                    newFormat = false;
                }

                // Only the first '#' splits the value from the path. A leading '#' drops the
                // separator and keeps the rest as the plain value with no path, so "#x" becomes
                // string identifier "x".
                var pathSep = value.IndexOf(DefaultSeparatorOfPath);
                if (pathSep == -1)
                {
                    nodeId = new OpcNodeId(value, nodeNamespace);
                }
                else if (pathSep == 0)
                {
                    value = value.Substring(pathSep + 1);
                    nodeId = new OpcNodeId(value, nodeNamespace);
                }
                else
                {
                    var pathStr = value.Substring(pathSep + 1);
                    value = value.Substring(0, pathSep);
                    // When the text after '#' does not parse as a path, no identifier is produced
                    // and the string is rejected.
                    if (OpcNamePath.TryParse(pathStr, out var pathNms))
                    {
                        nodeId = new OpcNodeId(value, nodeNamespace, pathNms);
                    }
                }
            }

            return !(nodeId is null);
        }

        private OpcNamePath ParsePath()
        {
            // ATTENTION: This method performs a parsing of the string identifier and might
            // be slow in case for massive instantiation of node identifiers.

            var path = OpcNamePath.Empty;
            // Opaque values are checked in their base64 form, and numbers and GUIDs in invariant
            // text. A '#' can only come from a string identifier or from base64 text, and base64
            // never contains '#'.
            var text = ValueAsString;
            var index = text.IndexOf(DefaultSeparatorOfPath);
            if (index != -1)
            {
                // A path that fails to parse is ignored here and the empty path is kept, while the
                // value string still contains the '#' text.
                OpcNamePath.TryParse(text.Substring(index + 1), out path);
            }

            return path;
        }

        private string ParseValueWithoutPath()
        {
            var value = ValueAsString;

            // The path text is cut off only when the value ends with it. For example,
            // "Machine#A/B" with path "A/B" has length 11 and index 1+3=4, which leaves "Machine".
            // The extra 1 is the separator character just before the path.
            if (!(_path is null) && !_path.IsEmpty)
            {
                var path = _path.ToString();
                if (value.EndsWith(path))
                {
                    var index = 1 + path.Length;
                    value = value.Substring(0, value.Length - index);
                }
            }

            return value;
        }

        /// <summary>
        /// Re-parses the string identifier when OpcAutomatism.AlwaysParseStringIdentifiers is on,
        /// so that a prefix such as "ns=2;s=..." or a path part embedded in the string ends up in
        /// the namespace, type and path instead of staying in the raw string value. It runs after
        /// the constructor chain has already set _content, _namespace and _hashCode, and overwrites
        /// them. When the switch is off, or the string cannot be parsed, the instance stays exactly
        /// as the constructor built it.
        /// </summary>
        private void ApplyAutomatismOnInitialization()
        {
            // The OpcAutomatism.AlwaysParseStringIdentifiers switch forces the string parser and the parser is not
            // always complaining about the occurences of the path portion in the string identifier, so we have to
            // realign the whole object if this switch is on and reparse the node identifier.

            if (OpcAutomatism.AlwaysParseStringIdentifiers && TryParse(ValueAsString, out var nodeId))
            {
                // The hash code, format and original string are taken from the parsed instance, so
                // two identifiers built from the same text hash alike however they were
                // constructed.
                _hashCode = nodeId._hashCode;
                _originalFormat = nodeId._originalFormat;
                _originalString = nodeId._originalString;

                // With namespace index 0 the parsed namespace index wins. For "ns=3;i=5" passed as
                // a string, the result is a numeric identifier 5 in namespace 3, not a string
                // identifier in namespace 0.
                if (_content.NamespaceIndex == 0)
                {
                    if (nodeId.Type == OpcNodeIdType.String)
                    {
                        // For string identifiers, only the value before the path separator is
                        // stored in _content. The path itself is not re-read here; _path keeps
                        // whatever the constructor set.
                        _content = new NodeId(nodeId.ParseValueWithoutPath());
                        _content.NamespaceIndex = nodeId._content.NamespaceIndex;
                    }
                    else
                    {
                        _content = new NodeId(nodeId.Value, nodeId._content.NamespaceIndex);
                    }

                    // A non-zero parsed index brings the parsed namespace along with it. Otherwise
                    // a non-default namespace that was given to the constructor is kept, and its
                    // index is written into _content.
                    if (_content.NamespaceIndex != 0)
                    {
                        _namespace = nodeId._namespace;
                    }
                    else if (!_namespace.IsDefault)
                    {
                        // Format Foundation cannot print the namespace URI, so it is raised to
                        // FoundationExpanded. That keeps ToString round-tripping when the
                        // namespace is known only through the OpcNamespace argument.
                        if (_originalFormat == OpcNodeIdFormat.Foundation)
                        {
                            _originalFormat = OpcNodeIdFormat.FoundationExpanded;
                        }

                        if (_content.NamespaceIndex == 0)
                        {
                            _content.NamespaceIndex = (ushort)_namespace.Index;
                        }
                    }
                }
                else
                {
                    // A non-zero namespace index chosen by the caller wins over anything the
                    // parsed string says. Only the identifier value and type are taken from the
                    // parsed instance.
                    if (nodeId.Type == OpcNodeIdType.String)
                    {
                        _content = new NodeId(nodeId.ParseValueWithoutPath());
                        _content.NamespaceIndex = _content.NamespaceIndex;
                    }
                    else
                    {
                        _content = new NodeId(nodeId.Value, _content.NamespaceIndex);
                    }

                    if (_content.NamespaceIndex != 0)
                    {
                        // The namespace is looked up again from the index so that _namespace
                        // agrees with _content after the rebuild.
                        _namespace = OpcNamespace.Get(_content.NamespaceIndex);
                    }
                    else if (!_namespace.IsDefault)
                    {
                        if (_originalFormat == OpcNodeIdFormat.Foundation)
                        {
                            _originalFormat = OpcNodeIdFormat.FoundationExpanded;
                        }

                        if (_content.NamespaceIndex == 0)
                        {
                            _content.NamespaceIndex = (ushort)_namespace.Index;
                        }
                    }
                }

                // _content was replaced, so the back-reference has to be set again. The implicit
                // NodeId-to-OpcNodeId conversion relies on Handle to hand back this same instance.
                _content.Handle = this;
            }
        }

        private string InitAdvanced(bool explicitTypeDecl)
        {
            // The namespace text is the base of the URI, and the node content goes into the
            // fragment or the query. For namespace index 0 the port is cleared so that the printed
            // URI has no explicit port.
            var uri = new UriBuilder(_namespace.ToString());
            if (NamespaceIndex == 0)
            {
                uri.Port = -1;
            }

            var nidValue = Value;
            var nidType = Type;
            var nidTdecl = string.Empty;

            if (nidType == OpcNodeIdType.String)
            {
                if (explicitTypeDecl)
                {
                    nidTdecl = "s=";
                }
            }
            else if (nidType == OpcNodeIdType.Numeric)
            {
                nidTdecl = "i=";
            }
            else if (nidType == OpcNodeIdType.Guid)
            {
                nidTdecl = "g=";
            }
            else if (nidType == OpcNodeIdType.Opaque)
            {
                nidTdecl = "b=";
                if (!(nidValue is null))
                {
                    nidValue = Convert.ToBase64String((byte[])nidValue);
                }
            }

            // Every type except a bare string carries its prefix. For example, numeric 84 becomes
            // "i=84", and opaque bytes are printed as base64 after "b=".
            var content = string.Format(CultureInfo.InvariantCulture, nidTdecl + "{0}", nidValue);

            // The same placement rule InitAbsoluteUriNodeId reads back: fragment when there is no
            // path, query when a path exists.
            if (_path.IsEmpty)
            {
                uri.Fragment = content;
            }
            else
            {
                uri.Query = content;
            }

            return uri.ToString();
        }

        private string InitCompound(bool explicitTypeDecl)
        {
            var nidValue = Value;
            var nidType = Type;
            var nidTdecl = string.Empty;

            if (nidType == OpcNodeIdType.String)
            {
                if (explicitTypeDecl)
                {
                    nidTdecl = "s=";
                }
            }
            else if (nidType == OpcNodeIdType.Numeric)
            {
                nidTdecl = "i=";
            }
            else if (nidType == OpcNodeIdType.Guid)
            {
                nidTdecl = "g=";
            }
            else if (nidType == OpcNodeIdType.Opaque)
            {
                nidTdecl = "b=";
                if (!(nidValue is null))
                {
                    nidValue = Convert.ToBase64String((byte[])nidValue);
                }
            }

            // For example, namespace 2 with numeric 5 gives "2:i=5", and string "Tag" without the
            // explicit flag gives "2:Tag". InitOpcUaNodeId parses exactly this shape.
            return string.Format(CultureInfo.InvariantCulture, "{0}:" + nidTdecl + "{1}", NamespaceIndex, nidValue);
        }

        private string InitFoundation()
        {
            return _content.ToString();
        }

        private string InitFoundationExpanded()
        {
            return ToExpandedNodeId().ToString();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA namespace defined by its index and value, backed
    /// by a process-wide cache of all known namespaces.
    /// </summary>
    public class OpcNamespace : IEquatable<OpcNamespace>, IComparable, IComparable<OpcNamespace>
    {
        /// <summary>
        /// The host of a URI that identifies a namespace by its index only.
        /// </summary>
        public static readonly string UriHost = ResourceStringCache.Lookup(414781790);
        /// <summary>
        /// The URI scheme that is replaced by the HTTP scheme.
        /// </summary>
        public static readonly string UriScheme = ResourceStringCache.Lookup(414781775);

        private static readonly Dictionary<int, OpcNamespace> _index2namespaceCaches =
            new Dictionary<int, OpcNamespace>();
        private static readonly object _namespaceCacheLock = new object();
        /// <summary>
        /// Values are matched without regard to case, which agrees with CompareTo and IsDefault.
        /// </summary>
        private static readonly Dictionary<string, OpcNamespace> _value2namespaceCaches =
            new Dictionary<string, OpcNamespace>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The default namespace has index 0 and is shared; Clear never removes it because it lives
        /// outside both caches.
        /// </summary>
        private static readonly OpcNamespace _defaultNamespace = new OpcNamespace(0, ResourceStringCache.Lookup(415036394))
        {
            Scope = OpcNamespaceScope.Shared
        };

        private OpcNamespaceScope _scope;
        private int _index;
        private Uri _uri;
        private string _value;

        /// <summary>
        /// Constructor to create an OpcNamespace with the specified namespace
        /// index.
        /// </summary>
        private OpcNamespace(int index)
        {
            ArgumentGuard.InRange(index, ResourceStringCache.Lookup(414792160), 0, 65535);

            // Sets the value of the namespace index for this namespace instance
            Index = index;
        }

        /// <summary>
        /// Constructor to create an OpcNamespace with a namespace index and
        /// value.
        /// </summary>
        /// <param name="index">
        /// A 16-bit unsigned integer value between <c>0</c> and <c>65535</c>.
        /// </param>
        /// <param name="value">
        /// A <see cref="System.String"/> instance that contains the value of
        /// the namepace.
        /// </param>
        private OpcNamespace(int index, string value)
            : this(index)
        {
            Value = value;

            // Assigns the URI when the value is an absolute URI.
            if (Uri.TryCreate(value, UriKind.Absolute, out var uri))
                Uri = uri;
        }

        /// <summary>
        /// Constructor to create an OpcNamespace with a namespace index and
        /// value.
        /// </summary>
        /// <param name="index">
        /// A 16-bit unsigned integer value between <c>0</c> and <c>65535</c>.
        /// </param>
        /// <param name="value">
        /// A <see cref="System.String"/> instance that contains the value of
        /// the namepace.
        /// </param>
        /// <param name="uri">
        /// A <see cref="System.Uri"/> instance that contains an absolute uniform
        /// resource identifier for the namepace.
        /// </param>
        private OpcNamespace(int index, string value, Uri uri)
            : this(index, value)
        {
            ArgumentGuard.NotNull(uri, ResourceStringCache.Lookup(414809091), false);

            Uri = uri;
        }

        /// <summary>
        /// Gets a value that represents the default OPC UA namespace.
        /// </summary>
        public static OpcNamespace Default => _defaultNamespace;

        /// <summary>
        /// Returns a value that indicates whether this namespace has a
        /// <see cref="Value"/>; otherwise <see langword="false"/>.
        /// </summary>
        public bool IsAbsolute => Value != null;

        /// <summary>
        /// Gets a value that indicates whether the value of this namespace
        /// equals the value of <see cref="Default"/> and whether the index
        /// value is `0`; otherwise <see langword="false"/>.
        /// </summary>
        public bool IsDefault => Index == 0 && Value != null && StringExtensions.EqualsIgnoreCase(Value, ResourceStringCache.Lookup(415036394));

        /// <summary>
        /// Gets a value that indicates whether this namespace is known and
        /// resolved with an associated <see cref="Index"/> and <see cref="Value"/>.
        /// </summary>
        /// <remarks>
        /// If <see cref="IsDefault"/> returns <see langword="true"/>,
        /// <see cref="IsResolved"/> also returns <see langword="true"/> as the
        /// namespace with index value of <c>0</c> is always resolved.
        /// </remarks>
        public bool IsResolved => IsDefault || (Index != 0 && Value != null);

        /// <summary>
        /// Gets the zero-based index value of the OPC UA namespace.
        /// </summary>
        /// <remarks>
        /// If <see cref="IsResolved"/> is <see langword="false"/>, the value of
        /// this property can either be <c>0</c>, which holds no relevance, or
        /// a value that is greater than zero and lesser than <c>65535</c> which
        /// may be the index as of when this namespace was created from an
        /// <see cref="OpcExpandedNodeId"/> that contained no 
        /// <see cref="OpcExpandedNodeId.NamespaceUri"/>.
        /// This can happen while reading a namespace from a <c>.NET</c> object;
        /// which then needs to be further resolved to its unique resource
        /// indicator against a known OPC UA namespace table that was loaded
        /// from an OPC server.
        /// </remarks>
        public int Index
        {
            get => _index;
            private set => _index = value;
        }

        /// <summary>
        /// Gets a value that indicates whether the namespace is shared across
        /// instances of name spaces with different namespace indexes.
        /// </summary>
        public OpcNamespaceScope Scope
        {
            get => _scope;
            internal set => _scope = value;
        }

        /// <summary>
        /// Gets and internally sets a <see cref="System.Uri"/> instance that
        /// contains the uniform resource indicator of this namespace.
        /// </summary>
        public Uri Uri
        {
            get => _uri;
            private set => _uri = value;
        }

        /// <summary>
        /// Gets and internally sets a <see cref="System.String"/> that
        /// contains the value of this namespace.
        /// </summary>
        public string Value
        {
            get => _value;
            private set => _value = value;
        }

        /// <summary>Returns a value that indicates whether the value of the
        /// <paramref name="left"/> instance is less than the value of the
        /// <paramref name="right"/> instance.</summary>
        /// <param name="left">The first value to compare.</param>
        /// <param name="right">The second value to compare.</param>
        /// <returns><c>true</c> when <paramref name="left"/> is less than
        /// <paramref name="right"/>; otherwise <c>false</c>.</returns>
        [DebuggerStepThrough]
        public static bool operator <(OpcNamespace left, OpcNamespace right)
        {
            // Any null operand makes the ordering operators return false, so a null is neither
            // less nor greater than anything.
            return left != null && right != null && left.CompareTo(right) < 0;
        }

        /// <summary>Returns a value that indicates whether the value of the
        /// <paramref name="left"/> instance is less than or equal to the value
        /// of the <paramref name="right"/> instance.</summary>
        /// <param name="left">The first value to compare.</param>
        /// <param name="right">The second value to compare.</param>
        /// <returns><c>true</c> when <paramref name="left"/> is less than or
        /// equal to <paramref name="right"/>; otherwise <c>false</c>.</returns>
        [DebuggerStepThrough]
        public static bool operator <=(OpcNamespace left, OpcNamespace right)
        {
            return left != null && right != null && left.CompareTo(right) <= 0;
        }

        /// <summary>Returns a value that indicates whether the value of the
        /// <paramref name="left"/> instance is not equal to the value of the
        /// <paramref name="right"/> instance.</summary>
        /// <param name="left">The first value to compare.</param>
        /// <param name="right">The second value to compare.</param>
        /// <returns><c>true</c> when <paramref name="left"/> is not equal to
        /// <paramref name="right"/>; otherwise <c>false</c>.</returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcNamespace left, OpcNamespace right)
        {
            return !(left == right);
        }

        /// <summary>Returns a value that indicates whether the value of the
        /// <paramref name="left"/> instance is equal to the value of the
        /// <paramref name="right"/> instance.</summary>
        /// <param name="left">The first value to compare.</param>
        /// <param name="right">The second value to compare.</param>
        /// <returns><c>true</c> when <paramref name="left"/> is equal to
        /// <paramref name="right"/>; otherwise <c>false</c>.</returns>
        [DebuggerStepThrough]
        public static bool operator ==(OpcNamespace left, OpcNamespace right)
        {
            if (left is null)
                return right is null;

            return left.Equals(right);
        }

        /// <summary>Returns a value that indicates whether the value of the
        /// <paramref name="left"/> instance is greater than the value of the
        /// <paramref name="right"/> instance.</summary>
        /// <param name="left">The first value to compare.</param>
        /// <param name="right">The second value to compare.</param>
        /// <returns><c>true</c> when <paramref name="left"/> is greater than
        /// <paramref name="right"/>; otherwise <c>false</c>.</returns>
        [DebuggerStepThrough]
        public static bool operator >(OpcNamespace left, OpcNamespace right)
        {
            return (right < left);
        }

        /// <summary>Returns a value that indicates whether the value of the
        /// <paramref name="left"/> instance is greater than or equal to the
        /// value of the <paramref name="right"/> instance.</summary>
        /// <param name="left">The first value to compare.</param>
        /// <param name="right">The second value to compare.</param>
        /// <returns><c>true</c> when <paramref name="left"/> is greater than or
        /// equal to <paramref name="right"/>; otherwise <c>false</c>.</returns>
        [DebuggerStepThrough]
        public static bool operator >=(OpcNamespace left, OpcNamespace right)
        {
            return (right <= left);
        }

        /// <summary>Converts the specified value to its equivalent
        /// <see cref="OpcNamespace"/> representation.</summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>An instance of a <see cref="OpcNamespace"/> equivalent to
        /// <paramref name="value"/>.</returns>
        /// <exception cref="System.FormatException">
        /// <paramref name="value"/> is not formatted correctly.
        /// </exception>
        [DebuggerStepThrough]
        public static implicit operator OpcNamespace(string value)
        {
            if (value is null)
                return null;

            return Parse(value);
        }

        /// <summary>
        /// Converts the specified namespace index to an independent
        /// <see cref="OpcNamespace"/>.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator OpcNamespace(int value)
        {
            // An integer converts to a fresh independent instance that bypasses the caches, so two
            // conversions of the same index are equal but not the same object.
            return new OpcNamespace(value)
            {
                Scope = OpcNamespaceScope.Independent
            };
        }

        /// <summary>
        /// Clears all cached namespaces from internal cache.
        /// </summary>
        public static void Clear()
        {
            // Both caches are cleared under one lock so a concurrent lookup never sees an index
            // entry without its value entry or the reverse.
            lock (_namespaceCacheLock)
            {
                _index2namespaceCaches.Clear();
                _value2namespaceCaches.Clear();
            }
        }

        /// <summary>
        /// Constructs a new namespace instance from a URI with matching port.
        /// </summary>
        /// <param name="uri">
        /// An absolute uniform resource indicator for a namespace.
        /// </param>
        /// <returns>
        /// The instance of a <see cref="OpcNamespace"/> that matches the
        /// <paramref name="uri"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="uri"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="FormatException">
        /// <paramref name="uri"/> is not a valid OPC UA URI.
        /// </exception>
        [DebuggerStepThrough]
        public static OpcNamespace Create(Uri uri)
        {
            return Create(uri, 0);
        }

        /// <summary>
        /// Constructs a new namespace instance from a URI with matching port.
        /// </summary>
        /// <param name="uri">
        /// An absolute uniform resource indicator for a namespace.
        /// </param>
        /// <param name="index">
        /// An optional index to the namespace instance.
        /// </param>
        /// <returns>
        /// The instance of a <see cref="OpcNamespace"/> that matches the
        /// <paramref name="uri"/>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="uri"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="index"/> is not between <c>0</c> and <c>65535</c>.
        /// </exception>
        /// <exception cref="FormatException">
        /// <paramref name="uri"/> is not a valid OPC UA URI.
        /// </exception>
        [DebuggerStepThrough]
        public static OpcNamespace Create(Uri uri, int index)
        {
            ArgumentGuard.NotNull(uri, ResourceStringCache.Lookup(414809091), false);
            ArgumentGuard.InRange(index, ResourceStringCache.Lookup(414792160), 0, 65535);

            if (!TryCreate(uri, index, out var nodeNamespace))
                throw new FormatException(ResourceStringCache.Lookup(414781822));

            return nodeNamespace;
        }

        /// <summary>
        /// Constructs a new independent namespace instance from its value.
        /// </summary>
        /// <param name="value">
        /// The value of the namespace.
        /// </param>
        [DebuggerStepThrough]
        public static OpcNamespace Create(string value)
        {
            // Namespaces from these factories are independent and uncached, and they keep index 0
            // until resolved.
            return new OpcNamespace(0, value)
            {
                Scope = OpcNamespaceScope.Independent
            };
        }

        /// <summary>
        /// Constructs a new independent namespace instance from its value and
        /// index.
        /// </summary>
        /// <param name="value">
        /// The value of the namespace.
        /// </param>
        /// <param name="index">
        /// The index of the namespace described by <paramref name="value"/>.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="index"/> is not between <c>0</c> and <c>65535</c>.
        /// </exception>
        [DebuggerStepThrough]
        public static OpcNamespace Create(string value, int index)
        {
            return new OpcNamespace(index, value)
            {
                Scope = OpcNamespaceScope.Independent
            };
        }

        /// <summary>
        /// Gets the name space from a name space index.
        /// </summary>
        /// <remarks>
        /// The look up for the name space uses the cache of name spaces 
        /// which is process wide loaded with all currently known
        /// and resolved name spaces.
        /// When the name space is not yet known,
        /// a new name space is created in the scope of the calling process.
        /// </remarks>
        /// <param name="namespaceIndex">
        /// The name space index used to get a unique resource locator
        /// matching the index defined in the name space array in a server.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="OpcNamespace"/> matching the
        /// <paramref name="namespaceIndex"/> when known and resolved; 
        /// of an instance of a <see cref="OpcNamespace"/> as a default.
        /// </returns>
        public static OpcNamespace Get(int namespaceIndex)
        {
            // Index 0 always returns the shared default instance rather than a cached entry.
            if (namespaceIndex == Default.Index)
                return Default;

            return Get0(namespaceIndex);
        }

        /// <summary>
        /// Gets the name space from a name space index matching a uri.
        /// </summary>
        /// <remarks>
        /// The look up for the name space uses the cache of name spaces 
        /// which is process wide loaded with all currently known
        /// and resolved name spaces.
        /// When the name space is not yet known,
        /// a new name space is created in the scope of the calling process
        /// and assign the corresponding index.
        /// </remarks>
        /// <param name="namespaceIndex">
        /// The name space index used to get a unique resource locator
        /// matching the index defined in the name space array in a server.
        /// </param>
        /// <param name="namespaceValue">
        /// The name space used to get a unique resource indentifier.
        /// The unique resource locator can be defined as an absolute uri
        /// or a string that needs to be resolved with a name space table.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="OpcNamespace"/> matching the
        /// <paramref name="namespaceValue"/> when known and resolved; 
        /// of an instance of a <see cref="OpcNamespace"/> that is newly
        /// created from <paramref name="namespaceValue"/>, however
        /// <I><b>without</b></I> being resolved against a server.
        /// </returns>
        public static OpcNamespace Get(int namespaceIndex, string namespaceValue)
        {
            ArgumentGuard.NotNullOrEmpty(namespaceValue, ResourceStringCache.Lookup(414781726));

            // An absolute URI goes through the URI path so that the index is applied; any other
            // string is looked up by value alone and the index is ignored.
            if (Uri.TryCreate(namespaceValue, UriKind.Absolute, out var namespaceUri))
                return Get(namespaceIndex, namespaceUri);

            return Get(namespaceValue);
        }

        /// <summary>
        /// Gets the name space from a name space index matching a uri.
        /// </summary>
        /// <remarks>
        /// The look up for the name space uses the cache of name spaces 
        /// which is process wide loaded with all currently known
        /// and resolved name spaces.
        /// When the name space is not yet known,
        /// a new name space is created in the scope of the calling process
        /// and assign the corresponding index.
        /// </remarks>
        /// <param name="namespaceIndex">
        /// The name space index used to get a unique resource locator
        /// matching the index defined in the name space array in a server.
        /// </param>
        /// <param name="namespaceUri">
        /// The name space used to get a name space instance.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="OpcNamespace"/> matching the
        /// <paramref name="namespaceUri"/> when known and resolved; 
        /// of an instance of a <see cref="OpcNamespace"/> that is newly
        /// created from <paramref name="namespaceUri"/>, however
        /// <I><b>without</b></I> being resolved against a server.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="namespaceUri"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="FormatException">
        /// <paramref name="namespaceUri"/> is not a valid OPC UA URI.
        /// </exception>
        public static OpcNamespace Get(int namespaceIndex, Uri namespaceUri)
        {
            ArgumentGuard.NotNull(namespaceUri, ResourceStringCache.Lookup(414781699), false);

            var nodeNamespace = Create(namespaceUri, namespaceIndex);
            // A URI that resolves to the index-only host with index 0 is the default namespace,
            // which is never stored in the caches.
            if (nodeNamespace.IsDefault)
                return Default;

            return Get0(nodeNamespace);
        }

        /// <summary>
        /// Gets the name space from a name space uri.
        /// </summary>
        /// <remarks>
        /// The look up for the name space uses the cache of name spaces 
        /// which is process wide loaded with all currently known
        /// and resolved name spaces.
        /// When the name space is not yet known,
        /// a new name space is created in the scope of the calling process
        /// and assign the corresponding index.
        /// </remarks>
        /// <param name="namespaceUriOrValue">
        /// The name space used to get a unique resource indentifier.
        /// The unique resource locator can be defined as an absolute uri
        /// or a string that needs to be resolved with a name space table.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="OpcNamespace"/> matching the
        /// <paramref name="namespaceUriOrValue"/> when known and resolved; 
        /// of an instance of a <see cref="OpcNamespace"/> that is newly
        /// created from <paramref name="namespaceUriOrValue"/>, however
        /// <I><b>without</b></I> being resolved against a server.
        /// </returns>
        public static OpcNamespace Get(string namespaceUriOrValue)
        {
            ArgumentGuard.NotNullOrEmpty(namespaceUriOrValue, ResourceStringCache.Lookup(414781750));

            var nodeNamespace = Parse(namespaceUriOrValue);
            if (nodeNamespace.IsDefault)
                return Default;

            return Get0(nodeNamespace);
        }

        /// <summary>
        /// Gets the name space from a name space uri.
        /// </summary>
        /// <remarks>
        /// The look up for the name space uses the cache of name spaces 
        /// which is process wide loaded with all currently known
        /// and resolved name spaces.
        /// When the name space is not yet known,
        /// a new name space is created in the scope of the calling process
        /// and assign the corresponding index.
        /// </remarks>
        /// <param name="namespaceUri">
        /// The name space used to get a unique resource indentifier.
        /// The unique resource locator must be defined as an absolute uri.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="OpcNamespace"/> matching the
        /// <paramref name="namespaceUri"/> when known and resolved; 
        /// of an instance of a <see cref="OpcNamespace"/> that is newly
        /// created from <paramref name="namespaceUri"/>, however
        /// <I><b>without</b></I> being resolved against a server.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="namespaceUri"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="FormatException">
        /// <paramref name="namespaceUri"/> is not a valid OPC UA URI.
        /// </exception>
        public static OpcNamespace Get(Uri namespaceUri)
        {
            ArgumentGuard.NotNull(namespaceUri, ResourceStringCache.Lookup(414781699), false);

            var nodeNamespace = Create(namespaceUri);
            if (nodeNamespace.IsDefault)
                return Default;

            return Get0(nodeNamespace);
        }

        /// <summary>
        /// Constructs a new namespace instance from its string representation.
        /// </summary>
        /// <param name="value">
        /// The string representation of a namespace.
        /// </param>
        /// <returns>
        /// The instance of a <see cref="OpcNamespace"/> that matches the
        /// <paramref name="value"/>.
        /// </returns>
        /// <exception cref="FormatException">
        /// <paramref name="value"/> is not a valid namespace.
        /// </exception>
        [DebuggerStepThrough]
        public static OpcNamespace Parse(string value)
        {
            if (!TryParse(value, out var nodeNamespace))
                throw new FormatException(ResourceStringCache.Lookup(414781822));

            return nodeNamespace;
        }

        /// <summary>
        /// Creates a corresponding instance of a <see cref="OpcNamespace"/>
        /// from a <see cref="Uri"/>.
        /// </summary>
        /// <param name="uri">
        /// The universal resource identifier that should be used to create a
        /// new instance of a name space.
        /// </param>
        /// <param name="nodeNamespace">
        /// When this method returns, contains the new instance of a
        /// <see cref="OpcNamespace"/> that corresponds to a given URI.
        /// This parameter is passed uninitialized.
        /// </param>
        /// <returns>
        /// <c>true</c> when <paramref name="uri"/> is an acceptable namespace
        /// and <paramref name="nodeNamespace"/> is not <c>null</c>; otherwise
        /// <c>false</c>.
        /// </returns>
        public static bool TryCreate(Uri uri, out OpcNamespace nodeNamespace)
        {
            return TryCreate(uri, 0, out nodeNamespace);
        }

        /// <summary>
        /// Creates a corresponding instance of a <see cref="OpcNamespace"/>
        /// from a <see cref="Uri"/> and index.
        /// </summary>
        /// <param name="uri">
        /// The universal resource identifier that should be used to create a
        /// new instance of a name space.
        /// </param>
        /// <param name="index">
        /// An optional index to the namespace instance that can be used to
        /// replace the default namespace instance.
        /// </param>
        /// <param name="nodeNamespace">
        /// When this method returns, contains the new instance of a
        /// <see cref="OpcNamespace"/> that corresponds to a given URI.
        /// This parameter is passed uninitialized.
        /// </param>
        /// <returns>
        /// <c>true</c> when <paramref name="uri"/> is an acceptable namespace
        /// and <paramref name="nodeNamespace"/> is not <c>null</c>; otherwise
        /// <c>false</c>.
        /// </returns>
        public static bool TryCreate(Uri uri, int index, out OpcNamespace nodeNamespace)
        {
            nodeNamespace = null;

            if (uri != null && uri.IsAbsoluteUri)
            {
                // The port of an index-only URI carries the namespace index, so a default or
                // missing port leaves the index at 0.
                var port = 0;
                // A negative port means the URI has none; only an explicit nonstandard port
                // counts.
                if (!uri.IsDefaultPort && uri.Port > 0)
                    port = uri.Port;

                // An explicit index between 1 and 65534 overrides the port; for example a URI with
                // port 4840 and index 3 gives a namespace with index 3.
                if (index > 0 && index < 65535)
                    port = index;

                // A URI whose host is not the index-only host names a real namespace, so its value
                // is kept and a normalized HTTP form is built for the Uri property.
                if (uri.Host != UriHost)
                {
                    // The normalized form drops port, fragment and query, so two spellings of the
                    // same namespace URI that differ only in these parts yield the same Uri.
                    var httpUri = new UriBuilder(uri);
                    if (uri.Scheme == UriScheme)
                        httpUri.Scheme = Uri.UriSchemeHttp;
                    httpUri.Port = -1;
                    httpUri.Fragment = null;
                    httpUri.Query = null;

                    nodeNamespace = new OpcNamespace(port, uri.OriginalString, httpUri.Uri)
                    {
                        Scope = OpcNamespaceScope.Independent
                    };
                }
                else
                if (port == 0)
                {
                    nodeNamespace = Default;
                }
                else
                {
                    // An index-only URI yields a namespace with an index but no value, which stays
                    // unresolved until a resolver supplies the value.
                    nodeNamespace = new OpcNamespace(port)
                    {
                        Scope = OpcNamespaceScope.Independent
                    };
                }
            }

            return nodeNamespace != null;
        }

        /// <summary>
        /// Constructs a new namespace instance from its string representation.
        /// </summary>
        /// <param name="value">
        /// The string representation of a namespace.
        /// </param>
        /// <param name="nodeNamespace">
        /// When this method returns, contains the instance of the namespace that
        /// matches the value contained by <paramref name="value"/>,
        /// if the parse operation succeeded, or null if the parse operation
        /// failed. The parse operation fails if value is <see langword="null"/>
        /// or is not a valid namespace.
        /// This parameter is passed uninitialized; any value originally supplied
        /// in <paramref name="nodeNamespace"/> will beoverwritten.
        /// </param>
        /// <returns>
        /// A value that is <see langword="true"/> if the parse operation was
        /// successful; otherwise <see langword="false"/>.
        /// </returns>
        public static bool TryParse(string value, out OpcNamespace nodeNamespace)
        {
            nodeNamespace = null;

            // A string that parses as an absolute URI can still fail when it is index-only with no
            // index, or the index guard rejects it; any other non-null string always succeeds as a
            // plain value.
            if (Uri.TryCreate(value, UriKind.Absolute, out var nodeNamespaceUri))
                return TryCreate(nodeNamespaceUri, out nodeNamespace);
            else
            if (value != null)
                nodeNamespace = Create(value);

            return nodeNamespace != null;
        }

        /// <inheritdoc/>
        public int CompareTo(object other)
        {
            return CompareTo(other as OpcNamespace);
        }

        /// <inheritdoc/>
        public int CompareTo(OpcNamespace other)
        {
            if (other is null)
                return 1;

            var thisIndex = Index;
            var otherIndex = other.Index;

            if (thisIndex != otherIndex)
            {
                if (thisIndex > otherIndex)
                    return 1;

                return -1;
            }

            // Namespaces with equal indexes are ordered by value ignoring case, with a null value
            // sorting before any non-null value.
            return string.Compare(Value, other.Value, true);
        }

        /// <inheritdoc/>
        public override bool Equals(object other)
        {
            return Equals(other as OpcNamespace);
        }

        /// <inheritdoc/>
        public bool Equals(OpcNamespace other)
        {
            return CompareTo(other) == 0;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The value hash is case-sensitive while Equals ignores case, so equal namespaces that
            // differ only in case can hash differently.
            var hashCode = Index.GetHashCode();
            var valueHashCode = Value;
            if (valueHashCode != null)
                hashCode ^= valueHashCode.GetHashCode();

            return hashCode;
        }

        /// <summary>
        /// Creates a new node id where the namespace is defined by this
        /// instance and the node identifier by <paramref name="value"/>.
        /// </summary>
        /// <param name="value">
        /// A <see cref="System.Byte"/> array for the value part of an
        /// <see cref="OpcNodeId"/>.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcNodeId"/>.
        /// </returns>
        public OpcNodeId GetId(byte[] value)
        {
            return new OpcNodeId(value, this);
        }

        /// <summary>
        /// Creates a new node id where the namespace is defined by this
        /// instance and the node identifier by <paramref name="value"/>.
        /// </summary>
        /// <param name="value">
        /// A <see cref="System.Int32"/> of an identifier for the value part
        /// of an <see cref="OpcNodeId"/>.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcNodeId"/>.
        /// </returns>
        public OpcNodeId GetId(int value)
        {
            return new OpcNodeId(value, this);
        }

        /// <summary>
        /// Creates a new node id where the namespace is defined by this
        /// instance and the node identifier by <paramref name="value"/>.
        /// </summary>
        /// <param name="value">
        /// A <see cref="System.UInt32"/> of an identifier for the value part
        /// of an <see cref="OpcNodeId"/>.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcNodeId"/>.
        /// </returns>
        public OpcNodeId GetId(uint value)
        {
            return new OpcNodeId(value, this);
        }

        /// <summary>
        /// Creates a new node id where the namespace is defined by this
        /// instance and the node identifier by <paramref name="value"/>.
        /// </summary>
        /// <param name="value">
        /// A <see cref="Guid"/> instance for the value part
        /// of an <see cref="OpcNodeId"/>.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcNodeId"/>.
        /// </returns>
        public OpcNodeId GetId(Guid value)
        {
            return new OpcNodeId(value, this);
        }

        /// <summary>
        /// Creates a new node id where the namespace is defined by this
        /// instance and the node identifier by <paramref name="value"/>.
        /// </summary>
        /// <param name="value">
        /// A <see cref="System.String"/> instance for the value part
        /// of an <see cref="OpcNodeId"/>.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcNodeId"/>.
        /// </returns>
        public OpcNodeId GetId(string value)
        {
            return new OpcNodeId(value, this);
        }

        /// <summary>
        /// Creates a new node id where the namespace is defined by this
        /// instance and the node identifier by <paramref name="path"/>.
        /// </summary>
        /// <param name="value">
        /// A <see cref="System.String"/> instance for the value part
        /// of an <see cref="OpcNodeId"/>.
        /// </param>
        /// <param name="path">
        /// A symbolic path with the value part being separated by a
        /// given path.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcNodeId"/>.
        /// </returns>
        public OpcNodeId GetId(string value, OpcNamePath path)
        {
            return new OpcNodeId(value, this, path);
        }

        /// <summary>
        /// Creates a new node id where the namespace is defined by this
        /// instance and the node identifier by <paramref name="pathElements"/>.
        /// </summary>
        /// <param name="value">
        /// A <see cref="System.String"/> instance for the value part
        /// of an <see cref="OpcNodeId"/>.
        /// </param>
        /// <param name="pathElements">
        /// The elements of a symbolic path for the value part.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcNodeId"/>.
        /// </returns>
        public OpcNodeId GetId(string value, params OpcName[] pathElements)
        {
            return new OpcNodeId(value, this, pathElements);
        }

        /// <summary>
        /// Creates a new node id where the namespace is defined by this
        /// instance and the node identifier by <paramref name="value"/>.
        /// </summary>
        /// <param name="value">
        /// A byte array, <see cref="System.Int32"/>, <see cref="System.UInt32"/>,
        /// <see cref="Guid"/> or <see cref="System.String"/> for the value part
        /// of an <see cref="OpcNodeId"/>.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcNodeId"/>.
        /// </returns>
        public OpcNodeId GetId(object value)
        {
            switch (value)
            {
                case byte[] byteArray:
                    return GetId(byteArray);
                case int intValue:
                    return GetId(intValue);
                case uint uintValue:
                    return GetId(uintValue);
                case Guid guidValue:
                    return GetId(guidValue);
                case string stringValue:
                    return GetId(stringValue);
                default:
                    throw new ArgumentException(ResourceStringCache.Lookup(414781660));
            }
        }

        /// <summary>
        /// Creates a new name using this namespace and <paramref name="name"/>.
        /// </summary>
        /// <param name="name">
        /// A <see cref="System.String"/> instance that represents a symbolic
        /// name for the node.
        /// </param>
        /// <returns>
        /// A new instance of an <see cref="OpcName"/>.
        /// </returns>
        public OpcName GetName(string name)
        {
            return new OpcName(name, this);
        }

        /// <summary>
        /// Resolves the <see cref="OpcNamespace.Value"/> for the namespace
        /// <see cref="OpcNamespace.Index"/> from the specified
        /// <see cref="IOpcNamespaceResolver"/> or vice versa.
        /// </summary>
        /// <param name="resolver">
        /// An instance of an <see cref="IOpcNamespaceResolver"/> to which the
        /// namespace value may be resolved from or to the namespace index.
        /// </param>
        public void Resolve(IOpcNamespaceResolver resolver)
        {
            ArgumentGuard.NotNull(resolver, ResourceStringCache.Lookup(414778339), false);

            // Resolved namespaces are returned at once, so the default namespace and any namespace
            // with both index and value are never looked up again.
            if (IsResolved)
                return;

            lock (_namespaceCacheLock)
            {
                var index = Index;
                var value = Value;

                // Exactly one direction is resolved: an index with no value asks for the value, a
                // value with index 0 asks for the index; a namespace with both or neither is only
                // cached.
                if (index != 0 && value is null)
                {
                    value = resolver.ResolveValue(index);

                    if (value != null)
                    {
                        if (Uri.TryCreate(value, UriKind.Absolute, out var uri))
                            Uri = uri;
                        else
                            Uri = null;

                        Value = value;
                    }
                }
                else
                if (index == 0 && value != null)
                {
                    index = resolver.ResolveIndex(value);

                    // A resolved index of 0 or less is ignored, so the namespace keeps index 0 and
                    // stays unresolved.
                    if (index > 0)
                        Index = index;
                }

                // Only namespaces whose scope is still the default enter the caches; independent,
                // shared and application namespaces are resolved in place without being cached.
                if (Scope == default(OpcNamespaceScope))
                {
                    if (index != 0)
                    {
                        if (_index2namespaceCaches.TryGetValue(index, out var cachedNamespace))
                        {
                            // An index entry that already exists keeps its instance; only a
                            // missing value is completed, and this instance is not added.
                            if (cachedNamespace.Value is null)
                                cachedNamespace.Value = value;
                        }
                        else
                        {
                            _index2namespaceCaches.Add(index, this);
                        }
                    }

                    if (value != null)
                    {
                        if (_value2namespaceCaches.TryGetValue(value, out var cachedNamespace))
                        {
                            // A value entry that already has a nonzero index is left unchanged, so
                            // the first resolution of a value wins.
                            if (cachedNamespace.Index == 0)
                            {
                                cachedNamespace.Index = index;
                                // Returns early because the value entry was the last cache step;
                                // this keeps the early exit from skipping index caching, which
                                // already happened above.
                                return;
                            }
                        }
                        else
                        {
                            _value2namespaceCaches.Add(value, this);
                        }
                    }
                }
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            var index = Index;
            var value = Value;

            // An unresolved namespace with index 0 is written with its value alone between
            // delimiters; all others are formatted with both value and index.
            if (index == 0 && !IsDefault)
                return ResourceStringCache.Lookup(414792434) + value + ResourceStringCache.Lookup(414792434);

            return string.Format(ResourceStringCache.Lookup(414781674), value, index);
        }

        /// <summary>
        /// Gets or creates a new namespace instance from its
        /// <see cref="Index"/> value in the cache of name spaces.
        /// </summary>
        /// <param name="nodeNamespaceIndex">
        /// The value for the name space index of a namespace instance.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="OpcNamespace"/> that has assigned the
        /// <paramref name="nodeNamespaceIndex"/> value.
        /// </returns>
        private static OpcNamespace Get0(int nodeNamespaceIndex)
        {
            var nodeNamespace = Default;

            // Index 0 never creates a cache entry; it always maps to the default namespace.
            if (nodeNamespaceIndex != 0)
            {
                lock (_namespaceCacheLock)
                {
                    if (_index2namespaceCaches.TryGetValue(nodeNamespaceIndex, out var namespaceCache))
                    {
                        return namespaceCache;
                    }

                    // A namespace created here has an index but no value; Resolve or a later Get
                    // with a value fills it in.
                    nodeNamespace = new OpcNamespace(nodeNamespaceIndex)
                    {
                        Scope = OpcNamespaceScope.Shared
                    };

                    _index2namespaceCaches.Add(nodeNamespaceIndex, nodeNamespace);
                }
            }

            return nodeNamespace;
        }

        /// <summary>
        /// Gets or creates a new namespace instance from its
        /// <see cref="Value"/> or <see cref="Index"/> values in the cache of
        /// name spaces.
        /// </summary>
        /// <param name="nodeNamespace">
        /// The value that is to be set and added into the cache.
        /// </param>
        /// <returns>
        /// An instance of a <see cref="OpcNamespace"/> that has assigned the
        /// <paramref name="nodeNamespace"/> values.
        /// </returns>
        private static OpcNamespace Get0(OpcNamespace nodeNamespace)
        {
            // Starts as the default so that the case where both caches hit different instances
            // returns the default namespace rather than either cached one.
            var storedNamespace = Default;
            var namespaceIndex = nodeNamespace.Index;
            var namespaceValue = nodeNamespace.Value;

            lock (_namespaceCacheLock)
            {
                OpcNamespace cachedNamespace1 = null;
                if (namespaceIndex != 0)
                {
                    _index2namespaceCaches.TryGetValue(namespaceIndex, out cachedNamespace1);
                }

                OpcNamespace cachedNamespace2 = null;
                if (namespaceValue != null)
                {
                    _value2namespaceCaches.TryGetValue(namespaceValue, out cachedNamespace2);
                }

                // Four cases follow: a miss in both caches stores the new instance, a hit in one
                // cache completes that entry with the missing key, and a hit in both returns it
                // only when both keys point to the same instance.
                if (cachedNamespace1 is null &&
                    cachedNamespace2 is null)
                {
                    // The caller's instance itself becomes the cached one, so its scope is changed
                    // to shared as a side effect.
                    storedNamespace = nodeNamespace;

                    if (namespaceIndex != 0)
                    {
                        storedNamespace.Scope = OpcNamespaceScope.Shared;
                        _index2namespaceCaches.Add(namespaceIndex, storedNamespace);
                    }

                    if (namespaceValue != null)
                    {
                        storedNamespace.Scope = OpcNamespaceScope.Shared;
                        _value2namespaceCaches.Add(namespaceValue, storedNamespace);
                    }
                }
                else
                if (cachedNamespace1 != null &&
                    cachedNamespace2 is null)
                {
                    storedNamespace = cachedNamespace1;

                    if (namespaceValue != null && storedNamespace.Value is null)
                    {
                        storedNamespace.Scope = OpcNamespaceScope.Shared;
                        // Fills in the value of an index-only entry, so every holder of that
                        // cached instance sees the value from now on.
                        storedNamespace.Value = namespaceValue;
                        storedNamespace.Uri = nodeNamespace.Uri;
                        _value2namespaceCaches.Add(namespaceValue, storedNamespace);
                    }
                }
                else
                if (cachedNamespace1 is null &&
                    cachedNamespace2 != null)
                {
                    storedNamespace = cachedNamespace2;

                    if (namespaceIndex != 0)
                    {
                        storedNamespace.Scope = OpcNamespaceScope.Shared;
                        // Fills in the index of a value-only entry; this mutates an instance other
                        // callers may already hold.
                        storedNamespace.Index = namespaceIndex;
                        _index2namespaceCaches.Add(namespaceIndex, storedNamespace);
                    }
                }
                else
                if (cachedNamespace1 == cachedNamespace2)
                {
                    storedNamespace = cachedNamespace1;
                }
            }

            return storedNamespace;
        }

    }
}

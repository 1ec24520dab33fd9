namespace Opc.DaldaNix
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    #endregion

    /// <summary>
    ///   Specifies OPC UA namespace.
    /// </summary>
    public class OpcNamespace : IEquatable<OpcNamespace>, IComparable, IComparable<OpcNamespace>
    {
        /// <summary>
        /// A URI whose host equals UriHost names a namespace by index only, using the port, not by
        /// an address; TryCreate below relies on this.
        /// </summary>
        public static readonly string UriHost = "identifier";
        public static readonly string UriScheme = "opc.node";

        // ------------------------------------------------------------------
        //
        //  Private Static Read-Only Fields
        //

        private static readonly Dictionary<int, OpcNamespace> indexToNamespaces;

        /// <summary>
        /// One lock guards both static caches. Every read or write of indexToNamespaces and
        /// valueToNamespaces is inside it.
        /// </summary>
        private static readonly object lockObject;
        /// <summary>
        /// URI or value keys match without regard to letter case, the same as CompareTo, which
        /// compares Value case-insensitively.
        /// </summary>
        private static readonly Dictionary<string, OpcNamespace> valueToNamespaces;

        // ------------------------------------------------------------------
        //  Private Fields
        // 

        private OpcNamespaceScope scope;

        private int nameSpaceIndex;

        #region ▌Class Constructor

        // ------------------------------------------------------------------
        //  Class Constructor
        // 

        static OpcNamespace()
        {
            // Built before the caches exist and never added to them. Get and Resolve return it
            // directly when the index is 0 and the value is the standard namespace URI.
            Default = new OpcNamespace(0, "http://opcfoundation.org/UA/")
            {
                scope = OpcNamespaceScope.Shared,
            };

            indexToNamespaces = new Dictionary<int, OpcNamespace>();
            valueToNamespaces = new Dictionary<string, OpcNamespace>(StringComparer.OrdinalIgnoreCase);

            lockObject = new object();
        }

        /// <summary>
        ///   Initializes a new instance of this class using the specified
        ///   parameters.
        /// </summary>
        /// <param name="index">The namespace index.</param>
        private OpcNamespace(int index)
        {
            // Namespace indexes are unsigned 16-bit in OPC UA, so only 0 to 65535 are allowed.
            Guard.ThrowIfOutOfRange(index, nameof(index), 0, 65535);

            this.SetIndex(index);
        }

        /// <summary>
        ///   Initializes a new instance of this class using the specified
        ///   parameters.
        /// </summary>
        /// <param name="index">The namespace index.</param>
        /// <param name="value">
        ///   The absolute or relative namespace value to store.
        /// </param>
        private OpcNamespace(int index, string value)
            : this(index)
        {
            this.SetValue(value);

            // Uri is set only when value is an absolute URI; relative values such as "Windmills"
            // leave Uri null.
            if (Uri.TryCreate(value, UriKind.Absolute, out var uri))
                this.SetUri(uri);
        }

        /// <summary>
        ///   Initializes a new instance of this class using the specified
        ///   parameters.
        /// </summary>
        /// <param name="index">The namespace index.</param>
        /// <param name="value">
        ///   The absolute or relative namespace value to store.
        /// </param>
        /// <param name="uri">The absolute namespace URI to store.</param>
        private OpcNamespace(int index, string value, Uri uri)
            : this(index, value)
        {
            Guard.ThrowIfNullDeep(uri, nameof(uri), false);

            this.SetUri(uri);
        }

        #endregion

        #region ▌Class Properties

        // ------------------------------------------------------------------
        //  Class Properties
        //

        /// <summary>
        ///   Gets the local OPC UA namespace URI (i.e.
        ///   <c>http://opcfoundation.org/UA/</c>).
        /// </summary>
        public static OpcNamespace Default { get; }

        #endregion

        #region ▌Properties

        // ------------------------------------------------------------------
        //  Properties
        // 

        /// <summary>
        /// Gets the absolute namespace indication.
        /// </summary>
        public bool IsAbsolute
        {
            // True whenever Value is set, even when Value is a relative name and Uri is null.
            get { return this.Value != null; }
        }

        /// <summary>
        /// Gets the default namespace indication.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                var index = this.Index;
                var value = this.Value;

                // Ordinal and case-sensitive, unlike the case-insensitive cache lookup and
                // CompareTo.
                return index == 0 && value?.Equals("http://opcfoundation.org/UA/", StringComparison.Ordinal) == true;
            }
        }

        /// <summary>
        ///   Gets the namespace resolution indication.
        /// </summary>
        public bool IsResolved
        {
            // Index 0 with a value, other than the default namespace, is unresolved; so is a
            // nonzero index with no value.
            get { return this.IsDefault || this.Index != 0 && this.Value != null; }
        }

        /// <summary>
        /// Gets the namespace index.
        /// </summary>
        public int Index
        {
            get => this.nameSpaceIndex;
        }

        private void SetIndex(int index)
        {
            this.nameSpaceIndex = index;
        }

        /// <summary>
        /// Gets the scope of namespace exchange.
        /// </summary>
        public OpcNamespaceScope Scope
        {
            get { return this.scope; }
            // Setting it records the scope as SetScope does.
            internal set { this.SetScope(value); }
        }

        internal void SetScope(OpcNamespaceScope scope)
        {
            this.scope = scope;
        }

        /// <summary>
        /// Gets the absolute namespace URI.
        /// </summary>
        /// <example><code>
        /// http://opcfoundation.org/UA/
        /// </code></example>
        public Uri Uri { get; private set; }

        private void SetUri(Uri uri)
        {
            this.Uri = uri;
        }

        /// <summary>
        /// Gets the absolute or relative namespace value.
        /// </summary>
        /// <example><code>
        /// http://mycompany.example/Windmills/
        /// urn:Mycompany:Windmills
        /// Windmills
        /// </code></example>
        public string Value { get; private set; }

        private void SetValue(string value)
        {
            this.Value = value;
        }

        #endregion

        #region ▌Operators

        // ------------------------------------------------------------------
        //  Operators
        // 

        [DebuggerStepThrough]
        public static bool operator <(OpcNamespace left, OpcNamespace right)
            => (object) left != null && (object) right != null && left.CompareTo(right) < 0;

        /// <summary>
        /// Both ordering operators return false when either side is null, so a null never sorts
        /// before or after anything.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator <=(OpcNamespace left, OpcNamespace right)
            => (object) left != null && (object) right != null && !(left.CompareTo(right) > 0);

        [DebuggerStepThrough]
        public static bool operator !=(OpcNamespace left, OpcNamespace right)
            => !(left == right);

        [DebuggerStepThrough]
        public static bool operator ==(OpcNamespace left, OpcNamespace right)
        {
            if ((object) left == null)
                return (object) right == null;

            return left.Equals(right);
        }

        [DebuggerStepThrough]
        public static bool operator >(OpcNamespace left, OpcNamespace right)
            => right < left;

        [DebuggerStepThrough]
        public static bool operator >=(OpcNamespace left, OpcNamespace right)
            => right <= left;

        [DebuggerStepThrough]
        public static implicit operator OpcNamespace(string value)
            => value == null ? null : Parse(value);

        /// <summary>
        /// Any int converts, but the range guard in the constructor throws for values outside 0 to
        /// 65535.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator OpcNamespace(int value)
            => new OpcNamespace(value) { scope = OpcNamespaceScope.Independent };

        #endregion

        #region ▌Methods

        // ------------------------------------------------------------------
        //  Methods
        // 

        /// <summary>
        /// Clears all caches.
        /// </summary>
        public static void Clear()
        {
            // Cached instances already handed out keep their index and value; only the lookup
            // tables are emptied.
            lock (lockObject)
            {
                indexToNamespaces.Clear();
                valueToNamespaces.Clear();
            }
        }

        /// <summary>
        /// Creates a <see cref="OpcNamespace"/> object with the given <see
        /// cref="Uri"/>.
        /// </summary>
        /// <param name="uri">
        /// <para>The absolute namespace URI to store.</para>
        /// </param>
        /// <returns>
        /// The created <see cref="OpcNamespace"/> object that encapsulates the
        /// given <see cref="Uri"/>.
        /// </returns>
        /// <example><code>
        /// http://opcfoundation.org/UA/
        /// http://mycompany.example/Windmills/
        /// </code></example>
        [DebuggerStepThrough]
        public static OpcNamespace Create(Uri uri)
            => Create(uri, 0);

        /// <summary>
        ///   Creates a new <see cref="OpcNamespace"/> object with the given
        ///   <see cref="Uri"/> and index.
        /// </summary>
        /// <param name="uri">
        /// <para>The absolute namespace URI to store.</para>
        /// </param>
        /// <param name="index">The namespace index.</param>
        /// <returns>
        /// The created <see cref="OpcNamespace"/> object that encapsulates the
        /// given <see cref="Uri"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static OpcNamespace Create(Uri uri, int index)
        {
            Guard.ThrowIfNullDeep(uri, nameof(uri), false);
            Guard.ThrowIfOutOfRange(index, nameof(index), 0, 65535);

            // After the guards above, TryCreate fails only for a relative URI, so that is the only
            // case that throws here.
            if (!TryCreate(uri, index, out var nodeNamespace))
                throw new FormatException("Invalid namespace format.");

            return nodeNamespace;
        }

        /// <summary>
        /// Creates a <see cref="OpcNamespace"/> object with the given <see
        /// cref="string"/> value.
        /// </summary>
        /// <param name="value">
        /// <para>The absolute or relative namespace URI value to store.</para>
        /// </param>
        /// <returns>
        /// The created <see cref="OpcNamespace"/> object encapsulates the
        /// given <see cref="string"/> value.
        /// </returns>
        /// <example><code>
        /// OpcNamespace.Create("http://mycompany.example/Windmills/");
        /// OpcNamespace.Create("urn:Mycompany:Windmills");
        /// OpcNamespace.Create("Windmills");
        /// </code></example>
        [DebuggerStepThrough]
        public static OpcNamespace Create(string value)
        {
            // Index 0 marks the value as not yet mapped to a server index until Resolve is called.
            var nodeNamespace = new OpcNamespace(0, value)
            {
                scope = OpcNamespaceScope.Independent
            };

            return nodeNamespace;
        }

        /// <summary>
        /// Creates a <see cref="OpcNamespace"/> object with the given <see
        /// cref="String"/> value and index.
        /// </summary>
        /// <param name="value">
        /// <para>The absolute or relative namespace URI value to store.</para>
        /// </param>
        /// <param name="index">The namespace index.</param>
        /// <returns>
        /// The created <see cref="OpcNamespace"/> object that encapsulates the
        /// given <see cref="String"/> value.
        /// </returns>
        [DebuggerStepThrough]
        public static OpcNamespace Create(string value, int index)
        {
            var nodeNamespace = new OpcNamespace(index, value)
            {
                scope = OpcNamespaceScope.Independent
            };

            return nodeNamespace;
        }

        /// <summary>
        /// Gets the <see cref="OpcNamespace"/> that encapsulates value of the
        /// given index.
        /// </summary>
        /// <param name="namespaceIndex">The namespace index.</param>
        /// <returns>
        /// The acquired or created new <see cref="OpcNamespace"/> object that
        /// encapsulates the given value.
        /// </returns>
        public static OpcNamespace Get(int namespaceIndex)
        {
            // Index 0 always maps to the shared Default, never to a cached entry.
            if (namespaceIndex == Default.Index)
                return Default;

            return GetByIndex(namespaceIndex);
        }

        /// <summary>
        /// Gets the <see cref="OpcNamespace"/> that encapsulates the given
        /// namespace index and <see cref="string"/> value.
        /// </summary>
        /// <param name="namespaceIndex">The namespace index.</param>
        /// <param name="namespaceValue">
        /// The absolute or relative namespace value to store.
        /// </param>
        /// <returns>
        /// The acquired or created new <see cref="OpcNamespace"/> object that
        /// encapsulates the given <see cref="string"/> value.
        /// </returns>
        public static OpcNamespace Get(int namespaceIndex, string namespaceValue)
        {
            Guard.ThrowIfNullOrEmpty(namespaceValue, nameof(namespaceValue));

            // An absolute URI goes through the index-aware overload; any other text keeps
            // namespaceIndex and is resolved against the caches.
            if (Uri.TryCreate(namespaceValue, UriKind.Absolute, out var namespaceUri))
                return Get(namespaceIndex, namespaceUri);

            return Resolve(Create(namespaceValue, namespaceIndex));
        }

        /// <summary>
        ///   Gets the <see cref="OpcNamespace"/> that encapsulates the given
        ///   namespace index and <see cref="Uri"/> value combination.
        /// </summary>
        /// <param name="namespaceIndex">The namespace index.</param>
        /// <param name="namespaceUri">The <see cref="Uri"/> to encapsulate.</param>
        /// <returns>
        ///   The acquired or created new <see cref="OpcNamespace"/> object
        ///   that encapsulates the given <see cref="Uri"/> value.
        /// </returns>
        public static OpcNamespace Get(int namespaceIndex, Uri namespaceUri)
        {
            Guard.ThrowIfNullDeep(namespaceUri, nameof(namespaceUri), false);

            var nodeNamespace = Create(namespaceUri, namespaceIndex);

            // The default namespace is never put in the cache; it is returned as the singleton.
            if (nodeNamespace.IsDefault)
                return Default;

            return Resolve(nodeNamespace);
        }

        /// <summary>
        /// Gets the <see cref="OpcNamespace"/> that encapsulates the given
        /// <see cref="string"/> value.
        /// </summary>
        /// <param name="namespaceUriOrValue">
        /// <para>The absolute or relative namespace URI value to store.</para>
        /// </param>
        /// <returns>
        /// The acquired or created new <see cref="OpcNamespace"/> object that
        /// encapsulates the given <see cref="string"/> value.
        /// </returns>
        /// <example><code language="cs">
        /// OpcNamespace.Get("http://mycompany.example/Windmills/");
        /// OpcNamespace.Get("urn:Mycompany:Windmills");
        /// OpcNamespace.Get("Windmills");
        /// </code></example>
        public static OpcNamespace Get(string namespaceUriOrValue)
        {
            Guard.ThrowIfNullOrEmpty(namespaceUriOrValue, nameof(namespaceUriOrValue));

            var nodeNamespace = Parse(namespaceUriOrValue);

            if (nodeNamespace.IsDefault)
                return Default;

            return Resolve(nodeNamespace);
        }

        /// <summary>
        ///   Gets the <see cref="OpcNamespace"/> that encapsulates the given
        ///   <see cref="Uri"/> value.
        /// </summary>
        /// <param name="namespaceUri">The <see cref="Uri"/> to encapsulate.</param>
        /// <returns>
        ///   The acquired or created new <see cref="OpcNamespace"/> object that
        ///   encapsulates the given <see cref="Uri"/> value.
        /// </returns>
        public static OpcNamespace Get(Uri namespaceUri)
        {
            Guard.ThrowIfNullDeep(namespaceUri, nameof(namespaceUri), false);

            var nodeNamespace = Create(namespaceUri);

            if (nodeNamespace.IsDefault)
                return Default;

            return Resolve(nodeNamespace);
        }

        /// <summary>
        /// Converts the string representation of a OPC node id to its <see
        /// cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="value">
        /// A string that contains a node namespace to convert.
        /// </param>
        /// <returns>
        /// An <see cref="OpcNamespace"/> object if the conversion succeeded, or
        /// throw a format exception when the conversion failed.
        /// </returns>
        /// <exception cref="FormatException">
        /// The node namespace format is invalid.
        /// </exception>
        [DebuggerStepThrough]
        public static OpcNamespace Parse(string value)
        {
            if (!TryParse(value, out var nodeNamespace))
                throw new FormatException("Invalid namespace format.");

            return nodeNamespace;
        }

        /// <summary>
        /// Tries to create a new instance of the <see cref="OpcNamespace"/> class
        /// with the specified <see cref="Uri"/>.
        /// </summary>
        /// <param name="uri">The node namespace to store.</param>
        /// <param name="nodeNamespace">
        /// When this method returns with success, it contains the instance of
        /// <see cref="OpcNamespace"/> created with the specified uri; <c>null</c>
        /// otherwise.
        /// </param>
        /// <returns>
        /// <c>true</c> if the node namespace could be written successfully or
        /// equals the default namespace; otherwise, <c>false</c>.
        /// </returns>
        public static bool TryCreate(
            Uri uri,
            out OpcNamespace nodeNamespace)
                => TryCreate(uri, 0, out nodeNamespace);

        /// <summary>
        /// Tries to create a new instance of the <see cref="OpcNamespace"/> class
        /// with the specified <see cref="Uri"/> and namespace index.
        /// </summary>
        /// <param name="uri">The node namespace to store.</param>
        /// <param name="index">The namespace index.</param>
        /// <param name="nodeNamespace">
        /// When this method returns with success, it contains the instance of
        /// <see cref="OpcNamespace"/> created with the specified uri; <c>null</c>
        /// otherwise.
        /// </param>
        /// <returns>
        /// <c>true</c> if the node namespace could be written successfully or
        /// equals the default namespace; otherwise, <c>false</c>.
        /// </returns>
        public static bool TryCreate(
            Uri uri,
            int index,
            out OpcNamespace nodeNamespace)
        {
            nodeNamespace = null;

            if (uri != null && uri.IsAbsoluteUri)
            {
                var customIndex = 0;

                if (!uri.IsDefaultPort && uri.Port > 0)
                {
                    customIndex = uri.Port;
                }

                if (index > 0 && index < 65535)
                {
                    customIndex = index;
                }

                // With any host other than UriHost the URI is a real namespace name; only its
                // normalised form drops port, query and fragment.
                if (uri.Host != UriHost)
                {
                    var actualUri = new UriBuilder(uri);

                    if (uri.Scheme == UriScheme)
                    {
                        actualUri.Scheme = Uri.UriSchemeHttp;
                    }

                    // The port is cleared because it was used as an index above and is not part of
                    // the namespace name.
                    actualUri.Port = -1;
                    actualUri.Fragment = null;
                    actualUri.Query = null;
                    // Value keeps the URI text exactly as given, while Uri holds the normalised
                    // form, so the two can differ.
                    nodeNamespace = new OpcNamespace(customIndex, uri.OriginalString, actualUri.Uri)
                    {
                        scope = OpcNamespaceScope.Independent
                    };
                }
                else if (customIndex == 0)
                {
                    // The identifier host with no index means the default namespace.
                    nodeNamespace = Default;
                }
                else
                {
                    nodeNamespace = new OpcNamespace(customIndex)
                    {
                        scope = OpcNamespaceScope.Independent
                    };
                }
            }

            return nodeNamespace != null;
        }

        /// <summary>
        /// Tries to convert the string representation of a OPC UA node
        /// namespace to its equivalent <see cref="OpcNamespace"/> representation.
        /// </summary>
        /// <param name="value">
        /// The string representation of a OPC UA node namespace.
        /// </param>
        /// <param name="nodeNamespace">
        /// When this method returns with success, it contains the instance of
        /// <see cref="OpcNamespace"/> parsed from the specified node namespace
        /// value; <c>null</c> otherwise.
        /// </param>
        /// <returns>
        /// <c>true</c> if a node namespace value was converted successfully or
        /// equals the default namespace; otherwise, <c>false</c>.
        /// </returns>
        public static bool TryParse(
            string value,
            out OpcNamespace nodeNamespace)
        {
            nodeNamespace = null;

            // Absolute URIs go through TryCreate; anything else non-null becomes an unresolved
            // value with index 0, so only null fails.
            if (Uri.TryCreate(value, UriKind.Absolute, out var uri))
            {
                return TryCreate(uri, out nodeNamespace);
            }
            else if (value != null)
            {
                nodeNamespace = Create(value);
            }

            return nodeNamespace != null;
        }

        /// <summary>
        /// Compares the value of this object to the <see cref="Value"/> of
        /// another <see cref="OpcNamespace"/> object.
        /// </summary>
        /// <param name="other">
        /// A <see cref="Object"/> to compare with <see cref="OpcNamespace"/>.
        /// </param>
        /// <returns>
        ///   The result of comparing this instance with <paramref name="other"/>
        ///   as <see cref="OpcNamespace"/>.
        /// </returns>
        public int CompareTo(object other) => this.CompareTo(other as OpcNamespace);

        /// <summary>
        /// Compares the value of this object to the <see cref="Value"/> of
        /// another <see cref="OpcNamespace"/> object.
        /// </summary>
        /// <param name="other">
        /// An <see cref="OpcNamespace"/> object to compare with this instance.
        /// </param>
        /// <returns>
        /// An integer less than zero and value is less than the value
        /// <paramref name="other"/> parameter.
        /// <para>Zero and this object is equal to value.</para>
        /// <para>An integer greater than zero and value is greater than
        /// <paramref name="other"/> parameter.</para>
        /// </returns>
        public int CompareTo(OpcNamespace other)
        {
            // Null sorts before every instance, the opposite of OpcNamePath.CompareTo, which
            // returns -1.
            if (other == null)
                return 1;

            var index = this.Index;
            var otherIndex = other.Index;

            if (index != otherIndex)
            {
                if (index > otherIndex)
                    return 1;

                return -1;
            }

            // Ordered by index first, then by value ignoring case; Uri plays no part in equality.
            return string.Compare(this.Value, other.Value, true);
        }

        /// <summary>
        /// Determines whether the given object is <see cref="OpcNamespace"/>
        /// and value is same.
        /// </summary>
        /// <param name="other">
        /// The object to compare to this instance.
        /// </param>
        /// <returns>
        /// A boolean value indicating whether both objects are equals.
        /// </returns>
        public override bool Equals(object other) => this.Equals(other as OpcNamespace);

        /// <summary>
        /// Determines whether value of the given object is same that this
        /// instance.
        /// </summary>
        /// <param name="other">
        /// The object to compare to this instance.
        /// </param>
        /// <returns>
        /// A boolean value indicating whether both objects values are equal.
        /// </returns>
        public bool Equals(OpcNamespace other) => this.CompareTo(other) == 0;

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing
        /// algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            var hashCode = this.Index.GetHashCode();
            var value = this.Value;

            if (value != null)
            {
                // Hashed ignoring case with the current culture, the same way Equals compares.
                hashCode ^= StringComparer.CurrentCultureIgnoreCase.GetHashCode(value);
            }

            return hashCode;
        }

        public OpcNodeId GetId(byte[] value) => new OpcNodeId(value, this);

        public OpcNodeId GetId(int value) => new OpcNodeId(value, this);

        public OpcNodeId GetId(uint value) => new OpcNodeId(value, this);

        public OpcNodeId GetId(Guid value) => new OpcNodeId(value, this);

        public OpcNodeId GetId(string value) => new OpcNodeId(value, this);

        public OpcNodeId GetId(string value, OpcNamePath path) => new OpcNodeId(value, this, path);

        public OpcNodeId GetId(string value, params OpcName[] pathElements) => new OpcNodeId(value, this, pathElements);

        /// <summary>
        /// Only the listed runtime types are accepted; any other type, including long or ushort,
        /// throws ArgumentException.
        /// </summary>
        public OpcNodeId GetId(object value)
        {
            if (value is byte[] bytes)
                return this.GetId(bytes);

            if (value is int int32)
                return this.GetId(int32);

            if (value is uint uint32)
                return this.GetId(uint32);

            if (value is Guid guid)
                return this.GetId(guid);

            if (value is string str)
                return this.GetId(str);

            throw new ArgumentException("The type of value is not supported.");
        }

        public OpcName GetName(string name) => new OpcName(name, this);

        /// <summary>
        /// Resolves index or value unknown to this object.
        /// </summary>
        /// <param name="resolver">
        /// An <see cref="IOpcNamespaceResolver"/> that provides the index or
        /// value to resolve.
        /// </param>
        public void Resolve(IOpcNamespaceResolver resolver)
        {
            Guard.ThrowIfNullDeep(resolver, nameof(resolver), false);

            // Resolved instances return at once. The rest runs under the cache lock because it
            // reads and writes the shared tables and other cached instances.
            if (!this.IsResolved)
            {
                lock (lockObject)
                {
                    var index = this.Index;
                    var value = this.Value;

                    // Only one side is missing here, so the resolver fills either the value or the
                    // index, never both.
                    if (index != 0 && value == null)
                    {
                        value = resolver.ResolveValue(index);

                        if (value != null)
                        {
                            if (Uri.TryCreate(value, UriKind.Absolute, out var uri))
                            {
                                this.SetUri(uri);
                            }
                            else
                            {
                                // Clears any earlier Uri so that Uri always matches a relative
                                // value.
                                this.SetUri(null);
                            }

                            this.SetValue(value);
                        }
                    }
                    else if (index == 0 && value != null)
                    {
                        index = resolver.ResolveIndex(value);

                        // A resolver returns -1 when the value is not found, and 0 is the default
                        // namespace; neither is stored.
                        if (index > 0)
                        {
                            this.SetIndex(index);
                        }
                        else
                        {
                            index = 0;
                        }
                    }

                    // Only Independent instances are entered into the shared caches; Shared and
                    // Application instances just take the resolved fields.
                    if (this.scope == OpcNamespaceScope.Independent)
                    {
                        if (index != 0)
                        {
                            // If the index is already cached, this instance is not added; the
                            // cached entry only takes the value if it had none.
                            if (indexToNamespaces.TryGetValue(index, out var cachedNodeNamespace))
                            {
                                if (cachedNodeNamespace.Value == null)
                                {
                                    cachedNodeNamespace.SetValue(value);
                                }
                            }
                            else
                            {
                                indexToNamespaces.Add(index, this);
                            }
                        }

                        if (value != null)
                        {
                            if (valueToNamespaces.TryGetValue(value, out var cachedNodeNamespace))
                            {
                                // Ends at once after giving the cached entry its index. If the
                                // cached entry already has an index, nothing changes and this
                                // instance is not added.
                                if (cachedNodeNamespace.Index == 0)
                                {
                                    cachedNodeNamespace.SetIndex(index);
                                    return;
                                }
                            }
                            else
                            {
                                valueToNamespaces.Add(value, this);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///   Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            var index = this.Index;
            var value = this.Value;

            // An unresolved value prints without an index, e.g. 'Windmills'.
            if (index == 0 && !this.IsDefault)
            {
                return "'" + value + "'";
            }

            return string.Format("'{0}', Index = {1}", value, index);
        }

        #endregion

        #region ▌Class Methods

        // ------------------------------------------------------------------
        //  Class Methods
        // 

        private static OpcNamespace GetByIndex(int index)
        {
            var nodeNamespace = Default;

            if (index != 0)
            {
                lock (lockObject)
                {
                    if (indexToNamespaces.TryGetValue(index, out var cachedNodeNamespace))
                    {
                        nodeNamespace = cachedNodeNamespace;
                    }
                    else
                    {
                        // An unknown index gets a placeholder with no value, cached at once, so
                        // later lookups of that index return this same instance.
                        nodeNamespace = new OpcNamespace(index)
                        {
                            scope = OpcNamespaceScope.Shared
                        };

                        indexToNamespaces.Add(index, nodeNamespace);
                    }
                }
            }

            return nodeNamespace;
        }

        /// <summary>
        /// Merges a new instance with the cache: a single or matching cached entry wins, and a
        /// missing key is filled in and registered; when the two cached entries differ, the new
        /// instance is returned uncached. Entries become Shared, so later Resolve(resolver) calls do not
        /// cache them again.
        /// </summary>
        private static OpcNamespace Resolve(OpcNamespace nodeNamespace)
        {
            var result = Default;

            var index = nodeNamespace.Index;
            var value = nodeNamespace.Value;

            lock (lockObject)
            {
                OpcNamespace indexNamespace = null;

                if (index != 0)
                {
                    indexToNamespaces.TryGetValue(index, out indexNamespace);
                }

                OpcNamespace valueNamespace = null;

                if (value != null)
                {
                    valueToNamespaces.TryGetValue(value, out valueNamespace);
                }

                // Neither key is known, so the argument itself is stored under each key it has.
                if (indexNamespace == null && valueNamespace == null)
                {
                    result = nodeNamespace;

                    if (index != 0)
                    {
                        result.scope = OpcNamespaceScope.Shared;
                        indexToNamespaces.Add(index, result);
                    }

                    if (value != null)
                    {
                        result.scope = OpcNamespaceScope.Shared;
                        valueToNamespaces.Add(value, result);
                    }
                }
                else if (indexNamespace != null && valueNamespace == null && (value == null || indexNamespace.Value == null))
                {
                    result = indexNamespace;

                    if (value != null)
                    {
                        result.scope = OpcNamespaceScope.Shared;
                        // The index-only entry takes the value and its URI too, so both keys now
                        // point to the same instance. An entry with another value is left as it
                        // is and the argument is returned below.
                        result.SetValue(value);
                        result.SetUri(nodeNamespace.Uri);
                        valueToNamespaces.Add(value, result);
                    }
                }
                else if (indexNamespace == null && valueNamespace != null)
                {
                    result = valueNamespace;

                    if (index != 0)
                    {
                        result.scope = OpcNamespaceScope.Shared;
                        result.SetIndex(index);
                        indexToNamespaces.Add(index, result);
                    }
                }
                else if (indexNamespace == valueNamespace)
                {
                    result = indexNamespace;
                }
                else if (indexNamespace.Value == null)
                {
                    // An index-only entry (made from an id such as "ns=2;s=A" before the namespace
                    // was known) takes the value, so the namespace resolves instead of falling back
                    // to the default one.
                    result = indexNamespace;
                    result.SetValue(value);
                    result.SetUri(nodeNamespace.Uri);
                    valueToNamespaces[value] = result;
                }
                else
                {
                    result = nodeNamespace;
                }
            }

            return result;
        }

        #endregion
    }
}

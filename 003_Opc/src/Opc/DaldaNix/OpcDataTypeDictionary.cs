using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The default implementation of <see cref="IOpcTypeProvider"/> used as
    /// base class for all type providing implementations of the client library
    /// or used to describe a custom data type dictionary for a user-defined type.
    /// </summary>
    public abstract class OpcDataTypeDictionary : IOpcTypeProvider
    {
        /// <summary>
        /// Created lazily by the Empty getter without a lock; volatile makes a published instance
        /// visible to other threads, and a race only builds a second equivalent empty dictionary.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcDataTypeDictionary emptyDictionary;

        /// <summary>
        /// Lazily filled from the default type system; concurrent first calls may each resolve the
        /// type, and the last write wins.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcDataTypeInfo cachedIntType;

        /// <summary>
        /// Keyed by XML qualified name, so two types with the same XmlName cannot both be held.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Dictionary<XmlQualifiedName, OpcDataTypeInfo> cachedTypes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object cachedTypesLock;

        /// <summary>
        /// Types registered through AddKnownType; searched before cachedTypes, so a known type wins
        /// over a cached type with the same lookup key.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Dictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object knownTypesLock;

        private volatile OpcDataTypeInfo emptyTypeInfo;

        /// <summary>
        /// Null means "derive from whether any types are cached"; an explicit true or false
        /// overrides that derivation in HasCachingCompleted.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? cachingCompleted;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string xmlNamespaceCache;

        private readonly OpcByteOrder? byteOrder;
        private readonly OpcName name;
        private readonly OpcNamespace dictionaryNamespace;
        private readonly OpcNodeId nodeId;
        private readonly OpcDataTypeSystem typeSystem;

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeDictionary"/>.
        /// </summary>
        /// <param name="typeSystem">The <see cref="OpcDataTypeSystem"/> used to resolve and create data types.</param>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the type dictionary within the server's address space.</param>
        /// <param name="name">The <see cref="OpcName"/> of the type dictionary.</param>
        internal OpcDataTypeDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
        {
            Guard.ThrowIfNullDeep(typeSystem, "typeSystem", false);
            Guard.ThrowIfNullDeep(nodeId, "nodeId", false);
            Guard.ThrowIfNullDeep(name, "name", false);

            this.typeSystem = typeSystem;
            this.nodeId = nodeId;
            this.name = name;

            // The node ID's namespace takes precedence over the name's namespace; the default
            // namespace is used only when both are default.
            if (nodeId.Namespace.IsDefault && name.Namespace.IsDefault)
                this.dictionaryNamespace = OpcNamespace.Default;
            else if (!nodeId.Namespace.IsDefault)
                this.dictionaryNamespace = nodeId.Namespace;
            else if (!name.Namespace.IsDefault)
                this.dictionaryNamespace = name.Namespace;

            this.cachedTypes = new Dictionary<XmlQualifiedName, OpcDataTypeInfo>();
            this.cachedTypesLock = new object();

            this.knownTypes = new Dictionary<XmlQualifiedName, OpcDataTypeInfo>();
            this.knownTypesLock = new object();
        }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcDataTypeDictionary"/>.
        /// </summary>
        /// <param name="typeSystem">The <see cref="OpcDataTypeSystem"/> used to resolve and create data types.</param>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the type dictionary within the server's address space.</param>
        /// <param name="name">The <see cref="OpcName"/> of the type dictionary.</param>
        /// <param name="namespace">The <see cref="OpcNamespace"/> the type dictionary is defined for.</param>
        internal OpcDataTypeDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace)
            : this(typeSystem, nodeId, name)
        {
            // Overrides whatever namespace the three-argument constructor derived from the node ID
            // or name.
            Guard.ThrowIfNullDeep(@namespace, "namespace", false);

            this.dictionaryNamespace = @namespace;
        }

        /// <summary>
        /// Gets the default empty data dictionary.
        /// </summary>
        public static OpcDataTypeDictionary Empty
        {
            get
            {
                if (emptyDictionary == null)
                    emptyDictionary = new EmptyDataTypeDictionary(OpcDataTypeSystem.Empty);

                return emptyDictionary;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> of the default type system with underlying <see cref="int"/>.
        /// </summary>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for <see cref="int"/>.</returns>
        internal static OpcDataTypeInfo GetIntType()
        {
            if (cachedIntType == null)
                cachedIntType = OpcDataTypeSystem.Default.GetType(typeof(int));

            return cachedIntType;
        }

        /// <summary>
        /// Gets the byte order the values in the data type system are encoded in.
        /// If <see langword="null"/>, the default server byte order is assumed.
        /// </summary>
        public virtual OpcByteOrder? ByteOrder => this.byteOrder;

        /// <summary>
        /// Gets the default documentation of the data dictionary.
        /// </summary>
        /// <value>The default documentation of the data dictionary.</value>
        public virtual string Documentation
        {
            // Uses Name.Value directly, so it relies on the name guarded non-null in the
            // constructor.
            get { return "This dictionary defines the types used by the '" + this.Name.Value + "' type description system."; }
        }

        /// <summary>
        /// Gets the empty type of the <see cref="OpcDataTypeDictionary"/>.
        /// </summary>
        /// <remarks>
        /// The returned type is used as default substitute type to avoid
        /// throwing invalid <see cref="null"/> reference exceptions or simply
        /// to be able to continue the whole type initialization if e.g. a type
        /// of a property could not be resolved but the rest of the type system
        /// should still work.
        /// </remarks>
        public OpcDataTypeInfo EmptyType
        {
            get
            {
                // NOTE: emptyTypeInfo is intentionally not synchronized
                if (this.emptyTypeInfo == null)
                    this.emptyTypeInfo = OpcDataTypeInfo.CreateEmpty(this);

                return this.emptyTypeInfo;
            }
        }

        /// <summary>
        /// Gets the encoding type of values in the data dictionary.
        /// </summary>
        public OpcEncodingType EncodingType
        {
            get { return this.TypeSystem.EncodingType; }
        }

        /// <summary>
        /// Gets a value indicating whether the data type dictionary is empty.
        /// </summary>
        /// <value><see langword="true"/> if the data type dictionary is empty; otherwise, <see langword="false"/>.</value>
        public virtual bool IsEmpty
        {
            get
            {
                // Only a dictionary with a null name, a null node ID and the default namespace
                // counts as empty, unless a subclass overrides this.
                return this.Name.IsNull && this.NodeId.IsNull && this.Namespace.IsDefault;
            }
        }

        /// <summary>
        /// Gets the name of the data type dictionary.
        /// </summary>
        public OpcName Name
        {
            get { return this.name; }
        }

        /// <summary>
        /// Gets the namespace in which the data type system is defined for.
        /// </summary>
        public OpcNamespace Namespace
        {
            get { return this.dictionaryNamespace; }
        }

        /// <summary>
        /// Gets the node ID of the data type dictionary within the server's address space.
        /// </summary>
        public OpcNodeId NodeId
        {
            get { return this.nodeId; }
        }

        /// <summary>
        /// Gets the parent data type system which owns the data type dictionary.
        /// </summary>
        public OpcDataTypeSystem TypeSystem
        {
            get { return this.typeSystem; }
        }

        /// <summary>
        /// Gets the XML namespace where the dictionary takes place.
        /// </summary>
        public virtual string XmlNamespace
        {
            get
            {
                // An empty result is not treated as cached, so a non-absolute namespace is
                // recomputed on every access.
                if (string.IsNullOrEmpty(this.xmlNamespaceCache))
                    this.xmlNamespaceCache = GetXmlNamespace(this.Namespace);

                return this.xmlNamespaceCache ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data type dictionary has cached
        /// its data type representations.
        /// </summary>
        protected bool HasCachedTypes
        {
            get
            {
                // Locks are always taken known-types first, then cached-types; keeping this order
                // everywhere avoids lock-order deadlocks.
                lock (this.knownTypesLock)
                {
                    lock (this.cachedTypesLock)
                    {
                        return this.knownTypes.Count > 0 ||
                               this.cachedTypes.Count > 0;
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether all data types for this type
        /// dictionary instance has been cached.
        /// </summary>
        /// <remarks>
        /// If this property returns <see langword="true"/>, all data types
        /// for this instance are already cached and should not be cached
        /// again. If this returns <see langword="false"/>, the type dictionary
        /// instance can (optionally) cache its elements again.
        /// </remarks>
        protected internal virtual bool HasCachingCompleted
        {
            // Falls back to HasCachedTypes only while cachingCompleted is null, so after
            // AddKnownType sets it to false this returns false even with types present.
            get { return this.cachingCompleted ?? this.HasCachedTypes; }
        }

        /// <summary>
        /// Sets a value indicating whether all data types for this dictionary
        /// have been cached.
        /// </summary>
        /// <param name="value"><see langword="true"/> if all data types have been cached; otherwise, <see langword="false"/> if data type dictionary can (optionally) cache its values.</param>
        /// <remarks>
        /// If <paramref name="value"/> is <see langword="true"/>, all data types
        /// in the type dictionary are already cached; the property <see cref="HasCachingCompleted"/>
        /// returns <see langword="true"/> in this case. Otherwise if <paramref name="value"/>
        /// is  <see langword="false"/>, <see cref="HasCachingCompleted"/> also returns
        /// <see langword="false"/> and the type dictionary can (optionally) cache its values.
        /// </remarks>
        internal virtual void SetCachingCompleted(bool value)
        {
            this.cachingCompleted = value;
        }

        /// <summary>
        /// Gets the namespace of the specified <paramref name="namespace"/> as correct XML namespace
        /// which can be used to select a XML schema via namespace selection.
        /// </summary>
        /// <param name="namespace">The namespace based on the XML namespace.</param>
        /// <returns>
        /// The correct XML namespace which can be used to select a XML schema
        /// via namespace selection or the default string (not the empty string)
        /// if the namespace does not specify an XML namespace.
        /// </returns>
        public static string GetXmlNamespace(OpcNamespace @namespace)
        {

            string xmlNamespace = string.Empty;

            // NOTE: The conversion from an OPC namespace to a XML qualified name
            //       is not dynamic; the OPC namespace is simply interpreted as
            //       XML namespace and used for the namespace selection (even if
            //       the OPC namespace describes a port or similar.

            if ((@namespace != null) && @namespace.IsAbsolute)
                xmlNamespace = @namespace.Value;

            return xmlNamespace;

        }

        /// <summary>
        /// Creates and returns an empty <see cref="OpcDataTypeDictionary"/>.
        /// </summary>
        /// <param name="typeSystem">The data type system the empty type dictionary belongs to.</param>
        /// <returns>An empty <see cref="OpcDataTypeDictionary"/>.</returns>
        internal static OpcDataTypeDictionary Create(OpcDataTypeSystem typeSystem)
        {
            return new EmptyDataTypeDictionary(typeSystem);
        }

        /// <summary>
        /// Creates and returns an empty <see cref="OpcDataTypeDictionary"/>.
        /// </summary>
        /// <param name="typeSystem">The data type system the empty type dictionary belongs to.</param>
        /// <param name="nodeId">The node ID.</param>
        /// <param name="name">The symbolic name.</param>
        /// <returns>An empty <see cref="OpcDataTypeDictionary"/>.</returns>
        internal static OpcDataTypeDictionary CreateWithNodeId(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
        {
            return new EmptyDataTypeDictionary(typeSystem, nodeId, name);
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> from the type system which
        /// uses the specified <paramref name="encoding"/>.
        /// </summary>
        /// <param name="encoding">The encoding of the type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="encoding"/>.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="encoding"/> parameter is <see langword="null"/>.</exception>
        public OpcDataTypeInfo GetType(OpcEncoding encoding)
        {
            Guard.ThrowIfNullDeep(encoding, "encoding", false);

            return this.GetTypeCore(encoding);
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> with the specified
        /// <see cref="string"/> identifier.
        /// </summary>
        /// <param name="name">The string identifier.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified name.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="name"/> parameter is <see langword="null"/>.</exception>
        public OpcDataTypeInfo GetType(string name)
        {
            Guard.ThrowIfNullOrEmpty(name, "name");

            return this.GetTypeCore(name);
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> with the specified
        /// <see cref="OpcName"/> identifier.
        /// </summary>
        /// <param name="name">The <see cref="OpcName"/> identifier.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="name"/>.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="name"/> parameter is <see langword="null"/>.</exception>
        public OpcDataTypeInfo GetType(OpcName name)
        {
            Guard.ThrowIfNullDeep(name, "name", false);

            return this.GetTypeCore(name);
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> with the specified
        /// <see cref="OpcNodeId"/> identifier.
        /// </summary>
        /// <param name="typeId">The <see cref="OpcNodeId"/> identifier.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="typeId"/>.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="typeId"/> parameter is <see langword="null"/>.</exception>
        public OpcDataTypeInfo GetType(OpcNodeId typeId)
        {
            Guard.ThrowIfNullDeep(typeId, "typeId", false);

            return this.GetTypeCore(typeId);
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> bound to the specified
        /// <see cref="Type"/> <paramref name="underlyingType"/>.
        /// </summary>
        /// <param name="underlyingType">The physical <see cref="Type"/> of the data type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="underlyingType"/>.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="underlyingType"/> parameter is <see langword="null"/>.</exception>
        public OpcDataTypeInfo GetType(Type underlyingType)
        {
            Guard.ThrowIfNullDeep(underlyingType, "underlyingType", false);

            // These base types would match too many types, so they are answered with null instead
            // of being looked up.
            if (underlyingType == typeof(object) ||
                underlyingType == typeof(ValueType) ||
                underlyingType == typeof(Enum))
            {
                return null;
            }

            return this.GetTypeCore(underlyingType);
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> from this data type resolver
        /// bound to the specified XML qualified name <paramref name="xmlName"/>.
        /// </summary>
        /// <param name="xmlName">The XML qualified name bound to the data type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="xmlName"/>.</returns>
        /// <exception cref="ArgumentNullException">The <paramref name="xmlName"/> parameter is <see langword="null"/>.</exception>
        public OpcDataTypeInfo GetType(XmlQualifiedName xmlName)
        {
            Guard.ThrowIfNullDeep(xmlName, "xmlName", false);

            return this.GetTypeCore(xmlName);
        }

        #region IOpcTypeProvider Members

        /// <inheritdoc/>
        IOpcType IOpcTypeProvider.GetType(string name)
        {
            return this.GetType(name);
        }

        /// <inheritdoc/>
        IOpcType IOpcTypeProvider.GetType(OpcName name)
        {
            return this.GetType(name);
        }

        /// <inheritdoc/>
        IOpcType IOpcTypeProvider.GetType(OpcNodeId typeId)
        {
            return this.GetType(typeId);
        }

        /// <inheritdoc/>
        IOpcType IOpcTypeProvider.GetType(Type underlyingType)
        {
            return this.GetType(underlyingType);
        }

        #endregion IOpcTypeProvider Members

        #region IOpcTypeProvider Members

        /// <inheritdoc/>
        public OpcDataTypeInfo[] GetTypes()
        {
            // Returns known types first, then cached types; a type present in both sets appears
            // twice.
            return this.EnumerateTypeSets()
                .SelectMany(dictionary => dictionary.Values)
                .ToArray();
        }

        /// <inheritdoc/>
        IOpcType[] IOpcTypeProvider.GetTypes()
        {
            return this.GetTypes();
        }

        #endregion IOpcTypeProvider Members

        /// <summary>
        /// Returns a string that represents the symbolic name of the data type
        /// dictionary and the XML namespace if available as well.
        /// </summary>
        /// <returns>A string that represents the current data type dictionary.</returns>
        public override string ToString()
        {
            OpcName name = this.Name;

            // Without a name the default object text is returned instead of an empty string.
            if (OpcName.IsNullOrEmpty(name))
                return base.ToString();

            string xmlNamespace = this.XmlNamespace;

            if (string.IsNullOrEmpty(xmlNamespace))
                return name.Value;

            return name.Value + ", Namespace=" + xmlNamespace;
        }

        /// <summary>
        /// Caches the specified data type so that it can be resolved more easily.
        /// </summary>
        /// <param name="type">The type which should be cached.</param>
        /// <remarks>Types will be added if they do not already exist.</remarks>
        internal void AddKnownType(OpcDataTypeInfo type)
        {
            Guard.ThrowIfNullDeep(type, "type", false);

            lock (this.knownTypesLock)
            {
                // Duplicates are ignored silently; the first type registered under an XmlName
                // stays.
                if (!this.knownTypes.ContainsKey(type.XmlName))
                {
                    this.knownTypes.Add(type.XmlName, type);
                    // Any new known type marks caching as incomplete so the types can be cached
                    // again.
                    this.cachingCompleted = false;
                }
            }
        }

        /// <summary>
        /// Gets all cached types to allow the basic resolver
        /// methods to operate properly on their underlying data.
        /// </summary>
        /// <returns>An array of <see cref="OpcDataTypeInfo"/> instances.</returns>
        internal OpcDataTypeInfo[] CollectAllTypes()
        {
            var types = new List<OpcDataTypeInfo>();

            lock (this.knownTypesLock)
            {
                types.AddRange(this.knownTypes.Values);
            }

            // The two sets are copied under separate locks, so the snapshot is not atomic across
            // both.
            lock (this.cachedTypesLock)
            {
                types.AddRange(this.cachedTypes.Values);
            }

            return types.ToArray();
        }

        /// <summary>
        /// Removes the specified type from the type cache.
        /// </summary>
        /// <param name="type">The data type which should be removed from the cache.</param>
        internal void RemoveKnownType(OpcDataTypeInfo type)
        {
            Guard.ThrowIfNullDeep(type, "type", false);

            lock (this.knownTypesLock)
            {
                this.knownTypes.Remove(type.XmlName);

                // Called while already holding knownTypesLock; HasCachedTypes re-enters that lock,
                // which is allowed because monitor locks are reentrant.
                if (!this.HasCachedTypes)
                    this.cachingCompleted = null;
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> from the type system which
        /// uses the specified <see cref="OpcEncodingType"/> to encode the type values.
        /// </summary>
        /// <param name="encoding">The encoding of the type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="encoding"/>.</returns>
        protected virtual OpcDataTypeInfo GetTypeCore(OpcEncoding encoding)
        {
            // The enumeration is lazy; each set is locked only while the iterator is positioned on
            // it.
            var typeDictionaries = this.EnumerateTypeSets();

            OpcEncodingType encodingType = encoding.Type;
            OpcNodeId encodingId = encoding.Id;

            foreach (var typeDictionary in typeDictionaries)
            {
                foreach (var type in typeDictionary.Values)
                {
                    foreach (var typeEncoding in type.Encodings)
                    {
                        if (typeEncoding.Type == encodingType &&
                            typeEncoding.Id == encodingId)
                        {
                            // Returning from inside the iterator disposes it, which releases the
                            // lock held for the current set.
                            return type;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> with the specified
        /// <see cref="string"/> identifier.
        /// </summary>
        /// <param name="name">The string identifier of the type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="name"/>.</returns>
        protected virtual OpcDataTypeInfo GetTypeCore(string name)
        {
            var typeDictionaries = this.EnumerateTypeSets();

            foreach (var typeDictionary in typeDictionaries)
            {
                foreach (var type in typeDictionary.Values)
                {
                    // Ordinal comparison: the match is case-sensitive and culture-independent.
                    if (string.Equals(type.Name.Value, name, StringComparison.Ordinal))
                        return type;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> with the specified
        /// <see cref="OpcName"/> identifier.
        /// </summary>
        /// <param name="name">The <see cref="OpcName"/> identifier of the type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="name"/>.</returns>
        protected virtual OpcDataTypeInfo GetTypeCore(OpcName name)
        {
            var typeDictionaries = this.EnumerateTypeSets();

            foreach (var typeDictionary in typeDictionaries)
            {
                foreach (var type in typeDictionary.Values)
                {
                    if (type.Name == name)
                        return type;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> with the specified
        /// <see cref="OpcNodeId"/> identifier.
        /// </summary>
        /// <param name="typeId">The <see cref="OpcNodeId"/> identifier of the type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="typeId"/>.</returns>
        protected virtual OpcDataTypeInfo GetTypeCore(OpcNodeId typeId)
        {
            // Enumerated twice below; each pass re-enters the locks afresh.
            var typeDictionaries = this.EnumerateTypeSets();

            // NOTE: Only compare the node IDs which are identifiers since several
            //       interpretations exists on how to interpret and compare the
            //       namespaces as stream or transport data.

            // First search for the node id as definition, because this would be more logic
            foreach (var typeDictionary in typeDictionaries)
            {
                foreach (var type in typeDictionary.Values)
                {
                    // Type IDs are matched first, so a type whose own ID matches wins over another
                    // type whose encoding ID matches.
                    if (type.TypeId.Equals(typeId, OpcNodeIdComparison.IgnoreNamespaceUri))
                        return type;
                }
            }

            // Second search per encoding in a binary or XML manner
            foreach (var typeDictionary in typeDictionaries)
            {
                foreach (var type in typeDictionary.Values)
                {
                    foreach (OpcEncoding encoding in type.Encodings)
                    {
                        if (encoding.Id.Equals(typeId, OpcNodeIdComparison.IgnoreNamespaceUri))
                            return type;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> bound to the specified
        /// <see cref="Type"/> <paramref name="underlyingType"/>.
        /// </summary>
        /// <param name="underlyingType">The physical <see cref="Type"/> of the data type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="underlyingType"/>.</returns>
        protected virtual OpcDataTypeInfo GetTypeCore(Type underlyingType)
        {
            var typeDictionaries = this.EnumerateTypeSets();

            foreach (var typeDictionary in typeDictionaries)
            {
                foreach (var type in typeDictionary.Values)
                {
                    if (type.UnderlyingType == underlyingType)
                        return type;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="OpcDataTypeInfo"/> from this data type resolver
        /// bound to the specified XML qualified name <paramref name="xmlName"/>.
        /// </summary>
        /// <param name="xmlName">The XML qualified name bound to the data type.</param>
        /// <returns>The <see cref="OpcDataTypeInfo"/> for the specified <paramref name="xmlName"/>.</returns>
        /// <remarks>
        /// Returns <see langword="null"/> if the XML qualified
        /// name is not found in the type cache.
        /// </remarks>
        protected virtual OpcDataTypeInfo GetTypeCore(XmlQualifiedName xmlName)
        {
            var typeDictionaries = this.EnumerateTypeSets();
            OpcDataTypeInfo type = null;

            string namespaceUriAsString = this.XmlNamespace;

            foreach (var typeDictionary in typeDictionaries)
            {
                // Falls back to this dictionary's XML namespace when the requested namespace is a
                // prefix of it; an empty requested namespace is a prefix of every string, so
                // unqualified names resolve here.
                if (!typeDictionary.TryGetValue(xmlName, out type))
                {
                    string xmlNamespace = xmlName.Namespace;
                    // StartsWith(string) without a comparison argument is culture-sensitive.
                    if (namespaceUriAsString.StartsWith(xmlNamespace))
                    {
                        // The requested name stays as given, so the next set is searched with
                        // it too.
                        typeDictionary.TryGetValue(new XmlQualifiedName(xmlName.Name, namespaceUriAsString), out type);
                    }
                }

                if (type != null)
                    return type;
            }

            // Reached only when no set matched, so this is always null.
            return type;
        }

        /// <summary>
        /// Gets the data types dictionary which contains the know type
        /// definitions for the binary encoding of the current data dictionary.
        /// </summary>
        /// <returns>The data type dictionary which contains the know types.</returns>
        protected IDictionary<XmlQualifiedName, OpcDataTypeInfo> RetrieveTypesCore()
        {
            // Hands out the live dictionary without a lock; callers must synchronise with
            // knownTypesLock themselves.
            return this.knownTypes;
        }

        /// <summary>
        /// Retrieves the types bound to this type dictionary.
        /// </summary>
        /// <param name="knownTypes">The type dictionary which already has been cached.</param>
        /// <returns>An enumerator for the bound types of the dictionary.</returns>
        protected virtual IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes)
        {
            yield break;
        }

        /// <summary>
        /// Returns the cached data type definitions.
        /// </summary>
        /// <returns>The cached type dictionaries.</returns>
        private IEnumerable<Dictionary<XmlQualifiedName, OpcDataTypeInfo>> EnumerateTypeSets()
        {
            // The lock is held across the yield, so consumers must not block or take
            // cachedTypesLock then knownTypesLock while iterating.
            lock (this.knownTypesLock)
            {
                yield return this.knownTypes;
            }

            lock (this.cachedTypesLock)
            {
                yield return this.cachedTypes;
            }
        }

        /// <summary>
        /// Represents a data type dictionary without any types.
        /// </summary>
        private sealed class EmptyDataTypeDictionary : OpcDataTypeDictionary
        {
            public EmptyDataTypeDictionary(OpcDataTypeSystem typeSystem)
                : base(typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }

            public EmptyDataTypeDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
                : base(typeSystem, nodeId, name)
            {
            }

            public override bool IsEmpty
            {
                get { return true; }
            }
        }
    }
}

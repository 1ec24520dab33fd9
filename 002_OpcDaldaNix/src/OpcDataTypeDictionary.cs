using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;

namespace Opc.DaldaNix {
    /// <summary>
    /// Stores the type information of the data types within an
    /// <see cref="OpcDataTypeSystem"/> using a dictionary.
    /// <http://reference.opcfoundation.org/Core/Part3/v104/5.2.7/>
    /// </summary>
    public abstract partial class OpcDataTypeDictionary : IOpcTypeProvider {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcDataTypeDictionary emptyInstance;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcDataTypeInfo intTypeInfo;

        /// <summary>
        /// Never written to by the shown code; it is still searched before cachedTypes on every
        /// lookup.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Dictionary<XmlQualifiedName, OpcDataTypeInfo> typesByXmlName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object typesLock;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Dictionary<XmlQualifiedName, OpcDataTypeInfo> cachedTypes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object cachedTypesLock;
        /// <summary>
        /// The lazy initialisers here, like the statics above, may run more than once under a race;
        /// volatile only makes the last assigned instance visible to other threads.
        /// </summary>
        private volatile OpcDataTypeInfo emptyType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? cachingCompleted;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string xmlNamespaceCache;

        private readonly OpcByteOrder? byteOrder;
        private readonly OpcName name;
        private readonly OpcNamespace @namespace;
        private readonly OpcNodeId nodeId;
        private readonly OpcDataTypeSystem typeSystem;

        #region Internal Constructors

        internal OpcDataTypeDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name) {
            ArgumentGuard.NotNull(typeSystem, nameof(typeSystem), false);
            ArgumentGuard.NotNull(nodeId, nameof(nodeId), false);
            ArgumentGuard.NotNull(name, nameof(name), false);
            this.typeSystem = typeSystem;
            this.nodeId = nodeId;
            this.name = name;
            // Picks the namespace: the node id's namespace wins over the name's, and Default is
            // used when both are default.
            if (nodeId.Namespace.IsDefault && name.Namespace.IsDefault) {
                this.@namespace = OpcNamespace.Default;
            } else if (!nodeId.Namespace.IsDefault) {
                this.@namespace = nodeId.Namespace;
            } else if (!name.Namespace.IsDefault) {
                this.@namespace = name.Namespace;
            }
            typesByXmlName = new Dictionary<XmlQualifiedName, OpcDataTypeInfo>();
            typesLock = new object();
            cachedTypes = new Dictionary<XmlQualifiedName, OpcDataTypeInfo>();
            cachedTypesLock = new object();
        }

        internal OpcDataTypeDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name, OpcNamespace @namespace)
            : this(typeSystem, nodeId, name) {
            // Overrides the namespace derived by the chained constructor with the one given
            // explicitly.
            ArgumentGuard.NotNull(@namespace, nameof(@namespace), false);
            this.@namespace = @namespace;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets an empty <see cref="OpcDataTypeDictionary"/>.
        /// </summary>
        /// <value>
        /// An empty <see cref="OpcDataTypeDictionary"/>.
        /// </value>
        public static OpcDataTypeDictionary Empty {
            get {
                if (emptyInstance == null) {
                    emptyInstance = new EmptyTypeDictionary(OpcDataTypeSystem.Empty);
                }
                return emptyInstance;
            }
        }

        internal static OpcDataTypeInfo GetIntTypeInfo() {
            if (intTypeInfo == null) {
                intTypeInfo = OpcDataTypeSystem.Default.GetType(typeof(Int32));
            }
            return intTypeInfo;
        }
        /// <summary>
        /// Gets the byte order of the dictionary.
        /// </summary>
        public virtual OpcByteOrder? ByteOrder {
            get { return byteOrder; }
        }
        /// <inheritDoc />
        public virtual string Documentation {
            // The name is inserted without XML escaping, so quotes or angle brackets in it produce
            // malformed markup.
            get { return @"<description name=""" + Name.Value + @"""/>"; }
        }

        /// <summary>
        /// Gets an empty <see cref="OpcDataTypeInfo"/>.
        /// </summary>
        /// <value>
        /// An empty <see cref="OpcDataTypeInfo"/>.
        /// </value>
        public OpcDataTypeInfo EmptyType {
            get {
                if (emptyType == null) {
                    emptyType = OpcDataTypeInfo.CreateEmptyInfo(this);
                }
                return emptyType;
            }
        }
        /// <summary>
        /// Gets the encoding type of the data type system.
        /// </summary>
        /// <value>
        /// The encoding type of the <see cref="OpcDataTypeSystem"/>.
        /// </value>
        public OpcEncodingType EncodingType {
            get { return TypeSystem.EncodingType; }
        }
        /// <summary>
        /// Gets a value indicating whether the dictionary is empty.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the dictionary is empty;
        /// otherwise, <see langword="false"/>.
        /// </value>
        public virtual bool IsEmpty {
            // Subclasses may override this; EmptyTypeDictionary always reports true even when it
            // has a name and node id.
            get { return Name.IsNull && NodeId.IsNull && Namespace.IsDefault; }
        }
        /// <summary>
        /// Gets the qualified name of the dictionary.
        /// </summary>
        /// <value>
        /// The qualified name of the dictionary.
        /// </value>
        public OpcName Name {
            get { return name; }
        }
        /// <summary>
        /// Gets the URI of the namespace of the dictionary.
        /// </summary>
        /// <value>
        /// The URI of the namespace of the dictionary.
        /// </value>
        public OpcNamespace Namespace {
            get { return @namespace; }
        }
        /// <summary>
        /// Gets the node id of the dictionary.
        /// </summary>
        /// <value>
        /// The <see cref="OpcNodeId"/> of the dictionary.
        /// </value>
        public OpcNodeId NodeId {
            get { return nodeId; }
        }
        /// <summary>
        /// Gets the data type system with the dictionary.
        /// </summary>
        /// <value>
        /// The <see cref="OpcDataTypeSystem"/> containing the dictionary.
        /// </value>
        public OpcDataTypeSystem TypeSystem {
            get { return typeSystem; }
        }

        /// <summary>
        /// Gets the URI of the namespace as XML qualified name.
        /// </summary>
        /// <value>
        /// The URI of the namespace as XML qualified name.
        /// </value>
        public virtual string XmlNamespace {
            get {
                // An empty result is not remembered, so a relative or default namespace is
                // recomputed on every access.
                if (String.IsNullOrEmpty(xmlNamespaceCache)) {
                    xmlNamespaceCache = GetXmlNamespace(Namespace);
                }
                return xmlNamespaceCache ?? String.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the dictionary has cached types.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the dictionary has cached types;
        /// otherwise, <see langword="false"/>.
        /// </value>
        protected bool HasCachedTypes {
            get {
                // Locks are always taken cachedTypesLock first, then typesLock; any other code
                // taking both must keep this order to avoid deadlock.
                lock (cachedTypesLock) {
                    lock (typesLock) {
                        return cachedTypes.Count > 0 ||
                               typesByXmlName.Count > 0;
                    }
                }
            }
        }
        /// <summary>
        /// Gets a value indicating whether caching of <see cref="OpcDataTypeInfo"/> has completed.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if caching of <see cref="OpcDataTypeInfo"/> has completed;
        /// otherwise, <see langword="false"/>.
        /// </value>
        protected internal virtual bool HasCachingCompleted {
            // Falls back to whether any types exist when completion was never set explicitly.
            get { return cachingCompleted ?? HasCachedTypes; }
            // Setting it records the completion as SetCachingCompleted does.
            internal set { SetCachingCompleted(value); }
        }

        internal virtual void SetCachingCompleted(bool complete) {
            cachingCompleted = complete;
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Gets the URI as an XML fragment.
        /// </summary>
        /// <param name="namespace">The namespace to encode as XML.</param>
        /// <returns>
        /// The given URI or an empty string if the given URI is empty.
        /// </returns>
        public static string GetXmlNamespace(OpcNamespace @namespace) {
            var namespaceUri = String.Empty;
            // Only absolute namespaces produce a URI; null or relative namespaces give an empty
            // string.
            if (@namespace != null && @namespace.IsAbsolute) {
                namespaceUri = @namespace.Value;
            }
            return namespaceUri;
        }
        #endregion

        #region Internal Methods

        internal static OpcDataTypeDictionary CreateEmpty(OpcDataTypeSystem typeSystem) {
            return new EmptyTypeDictionary(typeSystem);
        }

        internal static OpcDataTypeDictionary CreateNamed(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name) {
            return new EmptyTypeDictionary(typeSystem, nodeId, name);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the data type information with the specified encoding in the dictionary.
        /// </summary>
        /// <param name="encoding">The encoding to get the data type information for.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> matching the specified encoding in the dictionary
        /// or <see langword="null"/> if no matching type exists in the dictionary.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="encoding"/> is <see langword="null"/>.
        /// </exception>
        public OpcDataTypeInfo GetType(OpcEncoding encoding) {
            ArgumentGuard.NotNull(encoding, nameof(encoding), false);
            return GetTypeCore(encoding);
        }
        /// <summary>
        /// Gets the data type information by its name in the dictionary.
        /// </summary>
        /// <param name="name">The name of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> with the given name in the dictionary
        /// or <see langword="null"/> if no matching type is available for the given name.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> is empty
        /// or contains only white space.
        /// </exception> 
        public OpcDataTypeInfo GetType(string name) {
            ArgumentGuard.NotNullOrWhiteSpace(name, nameof(name));
            return GetTypeCore(name);
        }

        /// <summary>
        /// Gets the data type information by its name in the dictionary.
        /// </summary>
        /// <param name="name">The qualified name of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> with the given name in the dictionary
        /// or <see langword="null"/> if no matching type is available for the given name.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        public OpcDataTypeInfo GetType(OpcName name) {
            ArgumentGuard.NotNull(name, nameof(name), false);
            return GetTypeCore(name);
        }

        /// <summary>
        /// Gets the data type information by its <see cref="OpcNodeId"/> in the dictionary.
        /// </summary>
        /// <param name="typeId">The <see cref="OpcNodeId"/> of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> with the given <see cref="OpcNodeId"/> in the dictionary
        /// or <see langword="null"/> if no matching type is available for the given node id.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="typeId"/> is <see langword="null"/>.
        /// </exception>
        public OpcDataTypeInfo GetType(OpcNodeId typeId) {
            ArgumentGuard.NotNull(typeId, nameof(typeId), false);
            return GetTypeCore(typeId);
        }

        /// <summary>
        /// Gets the data type information by its underlying type in the dictionary.
        /// </summary>
        /// <param name="underlyingType">The underlying type of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> with the given underlying type in the dictionary
        /// or <c>null</c> if no matching type is available for the given underlying type.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="underlyingType"/> is <see langword="null"/>.
        /// </exception> 
        public OpcDataTypeInfo GetType(Type underlyingType) {
            ArgumentGuard.NotNull(underlyingType, nameof(underlyingType), false);
            if (underlyingType == typeof(Object) ||
                underlyingType == typeof(ValueType) ||
                underlyingType == typeof(Enum)) {
                return null;
            }
            return GetTypeCore(underlyingType);
        }

        /// <summary>
        /// Gets the data type information by its XML qualified name in the dictionary.
        /// </summary>
        /// <param name="xmlName">The XML qualified name of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> matching the given XML qualified name
        /// or <see langword="null"/>
        /// if no matching type is available for the given XML qualified name.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="xmlName"/> is <see langword="null"/>.
        /// </exception>
        public OpcDataTypeInfo GetType(XmlQualifiedName xmlName) {
            ArgumentGuard.NotNull(xmlName, nameof(xmlName), false);
            return GetTypeCore(xmlName);
        }

        IOpcType IOpcTypeProvider.GetType(string name) {
            return GetType(name);
        }

        IOpcType IOpcTypeProvider.GetType(OpcName name) {
            return GetType(name);
        }

        IOpcType IOpcTypeProvider.GetType(OpcNodeId typeId) {
            return GetType(typeId);
        }

        IOpcType IOpcTypeProvider.GetType(Type underlyingType) {
            return GetType(underlyingType);
        }

        /// <summary>
        /// Gets all data types in the dictionary.
        /// </summary>
        /// <returns>
        /// The list of <see cref="OpcDataTypeInfo"/> available in the dictionary.
        /// </returns>
        public OpcDataTypeInfo[] GetTypes() {
            // Enumerates both caches; the first call loads the dictionary's types (GetDictionaries).
            return GetDictionaries().SelectMany(knownTypes => knownTypes.Select(type => type.Value)).ToArray();
        }

        IOpcType[] IOpcTypeProvider.GetTypes() {
            var typeInfos = GetTypes();
            return typeInfos;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString() {
            OpcName name = Name;
            if (OpcName.IsNullOrEmpty(name)) {
                return base.ToString();
            }
            string xmlNsp = XmlNamespace;
            if (String.IsNullOrEmpty(xmlNsp)) {
                return name.Value;
            }
            return name.Value + "@" + xmlNsp;
        }
        #endregion

        #region Internal Methods

        internal void AddType(OpcDataTypeInfo info) {
            ArgumentGuard.NotNull(info, nameof(info), false);
            lock (cachedTypesLock) {
                // Duplicate XML names are ignored silently and the first registered info is kept.
                if (!cachedTypes.ContainsKey(info.XmlName)) {
                    cachedTypes.Add(info.XmlName, info);
                    // Any new type marks caching as incomplete again.
                    cachingCompleted = false;
                }
            }
        }

        /// <summary>
        /// Each cache is copied under its own lock, so the result is not a single atomic snapshot
        /// of both caches.
        /// </summary>
        internal OpcDataTypeInfo[] GetCachedTypes() {
            var types = new List<OpcDataTypeInfo>();
            lock (cachedTypesLock) {
                types.AddRange(cachedTypes.Values);
            }
            lock (typesLock) {
                types.AddRange(typesByXmlName.Values);
            }
            return types.ToArray();
        }

        internal void RemoveType(OpcDataTypeInfo info) {
            ArgumentGuard.NotNull(info, nameof(info), false);
            lock (cachedTypesLock) {
                cachedTypes.Remove(info.XmlName);
                // HasCachedTypes locks cachedTypesLock again; this is safe only because C# locks
                // are reentrant on the same thread.
                if (!HasCachedTypes) {
                    // Resets completion to the derived state once both caches are empty.
                    cachingCompleted = null;
                }
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// When implemented in a derived class,
        /// gets the <see cref="OpcDataTypeInfo"/> with the specified encoding in the dictionary.
        /// </summary>
        /// <param name="encoding">The encoding to get the data type information for.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> matching the specified encoding in the dictionary
        /// or <see langword="null"/> if no matching type exists in the dictionary.
        /// </returns>
        protected virtual OpcDataTypeInfo GetTypeCore(OpcEncoding encoding) {
            var allKnownTypes = GetDictionaries();
            var encodingType = encoding.Type;
            var encodingId = encoding.Id;
            foreach (var knownTypes in allKnownTypes) {
                foreach (var typeInfo in knownTypes.Values) {
                    foreach (var typeEncoding in typeInfo.Encodings) {
                        if (typeEncoding.Type == encodingType &&
                            typeEncoding.Id == encodingId) {
                            return typeInfo;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// When implemented in a derived class,
        /// gets the <see cref="OpcDataTypeInfo"/> with the specified name in the dictionary.
        /// </summary>
        /// <param name="name">The name of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> with the given name in the dictionary
        /// or <see langword="null"/> if no matching type is available for the given name.
        /// </returns>
        protected virtual OpcDataTypeInfo GetTypeCore(string name) {
            var allKnownTypes = GetDictionaries();
            foreach (var knownTypes in allKnownTypes) {
                foreach (var typeInfo in knownTypes.Values) {
                    if (String.Equals(typeInfo.Name.Value, name, StringComparison.Ordinal)) {
                        return typeInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// When implemented in a derived class,
        /// gets the <see cref="OpcDataTypeInfo"/> with the specified name in the dictionary.
        /// </summary>
        /// <param name="name">The qualified name of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> with the given name in the dictionary
        /// or <see langword="null"/> if no matching type is available for the given name.
        /// </returns>
        protected virtual OpcDataTypeInfo GetTypeCore(OpcName name) {
            var allKnownTypes = GetDictionaries();
            foreach (var knownTypes in allKnownTypes) {
                foreach (var typeInfo in knownTypes.Values) {
                    if (typeInfo.Name == name) {
                        return typeInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// When implemented in a derived class,
        /// gets the <see cref="OpcDataTypeInfo"/> with the given <see cref="OpcNodeId"/> in the dictionary.
        /// </summary>
        /// <param name="typeId">The <see cref="OpcNodeId"/> of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> with the given <see cref="OpcNodeId"/> in the dictionary
        /// or <see langword="null"/> if no matching type is available for the given node id.
        /// </returns>
        protected virtual OpcDataTypeInfo GetTypeCore(OpcNodeId typeId) {
            var allKnownTypes = GetDictionaries();
            foreach (var knownTypes in allKnownTypes) {
                foreach (var typeInfo in knownTypes.Values) {
                    // Type ids are searched first across both caches, and encoding ids only
                    // afterwards, so a type-id match always wins over an encoding-id match.
                    if (typeInfo.TypeId.Equals(typeId, OpcNodeIdComparison.IgnoreNamespaceUri)) {
                        return typeInfo;
                    }
                }
            }
            foreach (var knownTypes in allKnownTypes) {
                foreach (var typeInfo in knownTypes.Values) {
                    foreach (var encoding in typeInfo.Encodings) {
                        if (encoding.Id.Equals(typeId, OpcNodeIdComparison.IgnoreNamespaceUri)) {
                            return typeInfo;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// When implemented in a derived class,
        /// gets the <see cref="OpcDataTypeInfo"/> with the specified name in the dictionary.
        /// </summary>
        /// <param name="underlyingType">The underlying type of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> with the given underlying type in the dictionary
        /// or <c>null</c> if no matching type is available for the given underlying type.
        /// </returns>
        protected virtual OpcDataTypeInfo GetTypeCore(Type underlyingType) {
            var allKnownTypes = GetDictionaries();
            foreach (var knownTypes in allKnownTypes) {
                foreach (var typeInfo in knownTypes.Values) {
                    // Matches the exact type only; base types and interfaces are not considered.
                    if (typeInfo.UnderlyingType == underlyingType) {
                        return typeInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// When implemented in a derived class,
        /// gets the <see cref="OpcDataTypeInfo"/> with the specified XML qualified name in the dictionary.
        /// </summary>
        /// <param name="xmlName">The XML qualified name of the type.</param>
        /// <returns>
        /// The <see cref="OpcDataTypeInfo"/> matching the given XML qualified name
        /// or <see langword="null"/>
        /// if no matching type is available for the given XML qualified name.
        /// </returns>
        protected virtual OpcDataTypeInfo GetTypeCore(XmlQualifiedName xmlName) {
            OpcDataTypeInfo typeInfo = null;
            var xmlNamespace = XmlNamespace;
            var knownTypes = GetDictionaries();
            foreach (var knownType in knownTypes) {
                // On a miss the name is retried with this dictionary's namespace when the
                // requested namespace is a prefix of it; an empty namespace is a prefix of
                // anything.
                if (!knownType.TryGetValue(xmlName, out typeInfo)) {
                    var xmlNsp = xmlName.Namespace;
                    if (xmlNamespace.StartsWith(xmlNsp)) {
                        // The requested name stays as given, so the next cache is searched with
                        // it too.
                        knownType.TryGetValue(new XmlQualifiedName(xmlName.Name, xmlNamespace), out typeInfo);
                    }
                }
                // The first hit wins, so a miss in cachedTypes cannot overwrite a match already
                // found in typesByXmlName.
                if (typeInfo != null) {
                    return typeInfo;
                }
            }
            return typeInfo;
        }

        /// <summary>
        /// When implemented in a derived class,
        /// gets the data types defined for the dictionary
        /// without activating a data type system.
        /// </summary>
        /// <param name="knownTypes">
        /// The dictionary of <see cref="OpcDataTypeInfo"/>
        /// of the types that are already known by the data type system.
        /// </param>
        /// <returns>
        /// The list of data types.
        /// </returns>
        protected internal virtual IEnumerable<OpcDataTypeInfo> RetrieveTypesCore(IDictionary<XmlQualifiedName, OpcDataTypeInfo> knownTypes) {
            return new OpcDataTypeInfo[0];
        }

        /// <summary>
        /// Gets the cached data types of the dictionary.
        /// </summary>
        /// <returns>
        /// The dictionary of cached data types.
        /// </returns>
        protected IDictionary<XmlQualifiedName, OpcDataTypeInfo> RetrieveTypesCore() {
            // Returns the live dictionary without locking; callers modifying it bypass
            // cachedTypesLock.
            return cachedTypes;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Order matters: typesByXmlName is always searched before cachedTypes by every lookup.
        /// </summary>
        private IEnumerable<Dictionary<XmlQualifiedName, OpcDataTypeInfo>> EnumerateTypeCaches() {
            yield return typesByXmlName;
            yield return cachedTypes;
        }
        #endregion


        /// <summary>
        /// Used for the shared Empty instance and for named placeholders; IsEmpty is always true
        /// whatever name or node id it has.
        /// </summary>
        private sealed class EmptyTypeDictionary : OpcDataTypeDictionary {
            public EmptyTypeDictionary(OpcDataTypeSystem typeSystem)
                : base(typeSystem, OpcNodeId.Null, OpcName.Null) {
            }

            public EmptyTypeDictionary(OpcDataTypeSystem typeSystem, OpcNodeId nodeId, OpcName name)
                : base(typeSystem, nodeId, name) {
            }

            public override bool IsEmpty {
                get { return true; }
            }
        }
    }
}

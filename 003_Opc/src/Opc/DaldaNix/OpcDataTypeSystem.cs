using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an <see cref="OpcTypeSystem" /> for data types.
    /// </summary>
    public abstract partial class OpcDataTypeSystem : OpcTypeSystem<OpcDataTypeInfo>
    {
        #region Private Static Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcAppDomainDataTypeSystem binaryInstance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile BinaryDataTypeSystem defaultInstance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile EmptyDataTypeSystem emptyInstance;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcAppDomainDataTypeSystem xmlInstance;

        #endregion

        #region Private Fields
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<OpcDataTypeDictionary> dictionaries;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object dictionariesLock;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly List<OpcDataTypeDictionary> cachedDictionaries;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly object cachedDictionariesLock;

        private volatile OpcDataTypeDictionary emptyDictionaryCache;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? cachingCompleted;
        private readonly OpcEncodingType encoding;
        private readonly OpcName systemName;
        private readonly OpcNodeId systemNodeId;

        #endregion

        #region Internal Constructors

        internal OpcDataTypeSystem(OpcNodeId nodeId, OpcName name, OpcEncodingType encodingType)
            : this(nodeId, name, encodingType, null)
        {
        }

        /// <summary>
        /// The node id and name must not be null. The empty system passes the Null sentinels of
        /// OpcNodeId and OpcName, which the deep guard's false flag lets through.
        /// </summary>
        internal OpcDataTypeSystem(OpcNodeId nodeId, OpcName name, OpcEncodingType encodingType, OpcDataTypeSystem fallbackTypeSystem)
            : base(OpcTypeSystemScopes.Data, fallbackTypeSystem)
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);
            Guard.ThrowIfNullDeep(name, nameof(name), false);

            this.systemNodeId = nodeId;
            this.systemName = name;
            this.encoding = encodingType;

            this.dictionaries = new List<OpcDataTypeDictionary>();
            this.dictionariesLock = new object();

            this.cachedDictionaries = new List<OpcDataTypeDictionary>();
            this.cachedDictionariesLock = new object();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the default <see cref="OpcDataTypeSystem" />.
        /// </summary>
        public static OpcDataTypeSystem Default =>
            defaultInstance ?? (defaultInstance = new BinaryDataTypeSystem());

        /// <summary>
        /// Gets the binary <see cref="OpcDataTypeSystem" />.
        /// </summary>
        public static OpcDataTypeSystem Binary => GetBinaryInstance();

        /// <summary>
        /// Gets the empty data type system.
        /// </summary>
        public static OpcDataTypeSystem Empty =>
            emptyInstance ?? (emptyInstance = new EmptyDataTypeSystem());

        /// <summary>
        /// Gets the XML <see cref="OpcDataTypeSystem" />.
        /// </summary>
        public static OpcDataTypeSystem Xml => GetXmlInstance();

        #endregion

        #region Internal Static Methods

        /// <summary>
        /// The null check and the assignment are not atomic, so two threads can both call
        /// GetOrCreate. The field keeps whichever result is written last.
        /// </summary>
        internal static OpcAppDomainDataTypeSystem GetBinaryInstance()
        {
            if (binaryInstance == null)
                binaryInstance = OpcAppDomainDataTypeSystem.Create(AppDomain.CurrentDomain, OpcEncodingType.Binary);

            return binaryInstance;
        }

        internal static OpcAppDomainDataTypeSystem GetXmlInstance()
        {
            if (xmlInstance == null)
                xmlInstance = OpcAppDomainDataTypeSystem.Create(AppDomain.CurrentDomain, OpcEncodingType.Xml);

            return xmlInstance;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the empty <see cref="OpcDataTypeDictionary" /> for the current data type system.
        /// </summary>
        public OpcDataTypeDictionary EmptyDictionary =>
            this.emptyDictionaryCache ?? (this.emptyDictionaryCache = OpcDataTypeDictionary.CreateEmpty(this));

        /// <summary>
        /// Gets the <see cref="OpcEncodingType" /> of the current data type system.
        /// </summary>
        public OpcEncodingType EncodingType => this.encoding;

        /// <summary>
        /// Gets the <see cref="OpcName" /> of the current data type system.
        /// </summary>
        public OpcName Name => this.systemName;

        /// <summary>
        /// Gets the <see cref="OpcNodeId" /> of the current data type system.
        /// </summary>
        public OpcNodeId NodeId => this.systemNodeId;

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the value indicating whether dictionaries are cached.
        /// </summary>
        protected bool HasCachedDictionaries
        {
            get
            {
                // Takes dictionariesLock first and cachedDictionariesLock second. Any other path
                // that needs both locks must use the same order, or two threads can deadlock.
                lock (this.dictionariesLock)
                {
                    lock (this.cachedDictionariesLock)
                    {
                        return this.dictionaries.Count != 0 ||
                               this.cachedDictionaries.Count != 0;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the value indicating whether the caching has completed or not.
        /// </summary>
        protected internal virtual bool HasCachingCompleted =>
            this.cachingCompleted ?? HasCachedDictionaries;

        #endregion

        #region Internal Methods

        internal virtual void SetCachingCompleted(bool value)
        {
            this.cachingCompleted = value;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the data type system for given encoding type.
        /// </summary>
        /// <param name="encodingType">The encoding type of the data type system.</param>
        /// <returns>Return the data type system or <see langword="null"/> when no data type system is available for the given encoding type.</returns>
        public static OpcDataTypeSystem Of(OpcEncodingType encodingType)
        {
            if (encodingType == OpcEncodingType.Binary)
                return Binary;

            if (encodingType == OpcEncodingType.Xml)
                return Xml;

            return null;
        }

        /// <summary>
        /// The node id is converted through its Foundation text form into a stack NodeId, so that
        /// it can be compared against the well-known binary and XML schema variable ids.
        /// </summary>
        internal static bool IsSchemaNodeId(OpcNodeId nodeId)
        {
            var id = Opc.Ua.NodeId.Parse(nodeId.ToString(OpcNodeIdFormat.Foundation));

            if (id == Opc.Ua.VariableIds.OpcUa_BinarySchema)
                return true;

            if (id == Opc.Ua.VariableIds.OpcUa_XmlSchema)
                return true;

            return false;
        }

        /// <summary>
        /// Returns an <see cref="OpcDataTypeDictionary" /> for the specified dictionary <see cref="string"/>.
        /// </summary>
        /// <param name="nameOrNamespace">The name or namespace of the dictionary.</param>
        public OpcDataTypeDictionary GetDictionary(string nameOrNamespace)
        {
            Guard.ThrowIfNullOrEmpty(nameOrNamespace, nameof(nameOrNamespace));

            // The local dictionaries are searched first, and the fallback type system is asked
            // only when nothing is found. The result is null when neither has a match or when no
            // fallback of this type exists.
            return GetDictionaryCore(nameOrNamespace) ??
                   ResolveFromFallback2(ts => ts.GetDictionary(nameOrNamespace));
        }

        /// <summary>
        /// Returns an <see cref="OpcDataTypeDictionary" /> for the specified dictionary <see cref="OpcName"/>.
        /// </summary>
        /// <param name="name">The name of the dictionary.</param>
        /// <returns>Return <see langword="null"/> when the dictionary name could not be found in the type system.</returns>
        public OpcDataTypeDictionary GetDictionary(OpcName name)
        {
            Guard.ThrowIfNullDeep(name, nameof(name), false);

            return GetDictionaryCore(name) ??
                   ResolveFromFallback2(ts => ts.GetDictionary(name));
        }

        /// <summary>
        /// Returns an <see cref="OpcDataTypeDictionary" /> for the specified dictionary <see cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="namespace">The namespace of the dictionary.</param>
        /// <returns>Return <see langword="null"/> when the dictionary namespace could not be found in the type system.</returns>
        public OpcDataTypeDictionary GetDictionary(OpcNamespace @namespace)
        {
            Guard.ThrowIfNullDeep(@namespace, nameof(@namespace), false);

            return GetDictionaryCore(@namespace) ??
                   ResolveFromFallback2(ts => ts.GetDictionary(@namespace));
        }

        /// <summary>
        /// Returns an <see cref="OpcDataTypeDictionary" /> for the specified dictionary <see cref="OpcNodeId"/>.
        /// </summary>
        /// <param name="nodeId">Node Id of the dictionary</param>
        public OpcDataTypeDictionary GetDictionary(OpcNodeId nodeId)
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

            return GetDictionaryCore(nodeId) ??
                   ResolveFromFallback2(ts => ts.GetDictionary(nodeId));
        }

        /// <summary>
        /// Returns the complete list of supported dictionaries.
        /// </summary>
        public OpcDataTypeDictionary[] GetDictionaries() =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict)
               .ToArray();

        /// <summary>
        /// Returns an <see cref="OpcDataTypeInfo" /> with the specified <see cref="OpcEncoding"/>.
        /// </summary>
        public OpcDataTypeInfo GetType(OpcEncoding encoding)
        {
            Guard.ThrowIfNullDeep(encoding, nameof(encoding), false);

            return GetTypeCore(encoding) ??
                   InvokeOnFallback<OpcDataTypeSystem>(ts => ts.GetType(encoding));
        }

        /// <summary>
        /// Returns an <see cref="OpcDataTypeInfo" /> with the specified <see cref="XmlQualifiedName"/>.
        /// </summary>
        public OpcDataTypeInfo GetType(XmlQualifiedName xmlName)
        {
            Guard.ThrowIfNullDeep(xmlName, nameof(xmlName), false);

            return GetTypeCore(xmlName) ??
                   InvokeOnFallback<OpcDataTypeSystem>(ts => ts.GetType(xmlName));
        }

        /// <summary>
        /// Returns a <see cref="string" /> that represents the current object.
        /// </summary>
        /// <returns>The name of the current <see cref="OpcDataTypeSystem" />.</returns>
        public override string ToString()
        {
            // When the name is null or empty, the base ToString is used instead of an empty
            // string.
            var name = Name;
            return OpcName.IsNullOrEmpty(name) ? base.ToString() : name.Value;
        }

        #endregion

        #region Internal Methods

        internal void AddDictionary(OpcDataTypeDictionary dictionary)
        {
            Guard.ThrowIfNullDeep(dictionary, nameof(dictionary), false);

            lock (this.dictionariesLock)
            {
                if (!this.dictionaries.Contains(dictionary))
                {
                    this.dictionaries.Add(dictionary);
                    // A new dictionary resets completion to false, so HasCachingCompleted stays
                    // false until SetCachingCompleted is called again. Adding a duplicate leaves
                    // the flag as it was.
                    this.cachingCompleted = false;
                }
            }
        }

        /// <summary>
        /// Copies each list under its own lock, one after the other, so the result is a
        /// point-in-time copy per list but not one atomic view across both.
        /// </summary>
        internal OpcDataTypeDictionary[] SnapshotDictionaries()
        {
            var dictionaries = new List<OpcDataTypeDictionary>();

            lock (this.dictionariesLock)
            {
                dictionaries.AddRange(this.dictionaries);
            }

            lock (this.cachedDictionariesLock)
            {
                dictionaries.AddRange(this.cachedDictionaries);
            }

            return dictionaries.ToArray();
        }

        /// <summary>
        /// Flattens every type from every snapshotted dictionary into a single array detached from
        /// the live lists.
        /// </summary>
        internal OpcDataTypeInfo[] SnapshotTypes() =>
            SnapshotDictionaries()
               .SelectMany(dict => dict.GetTypes(), (dict, type) => type)
               .ToArray();

        internal void RemoveDictionary(OpcDataTypeDictionary dictionary)
        {
            Guard.ThrowIfNullDeep(dictionary, nameof(dictionary), false);

            lock (this.dictionariesLock)
            {
                this.dictionaries.Remove(dictionary);

                // This runs while dictionariesLock is already held and re-enters it through
                // HasCachedDictionaries, which a Monitor lock allows on the same thread. Clearing
                // the flag to null makes HasCachingCompleted depend again on whether any
                // dictionaries remain.
                if (!HasCachedDictionaries)
                    this.cachingCompleted = null;
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Retrieves the dictionary for given name or namesapce.
        /// </summary>
        /// <param name="nameOrNamespace">The name or namesapce.</param>
        /// <returns>The dictionary for given name or namesapce or <see langword="null"/> when no such dictionary.</returns>
        protected virtual OpcDataTypeDictionary GetDictionaryCore(string nameOrNamespace) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Where(pair => string.Equals(pair.found.Name.Value, nameOrNamespace, StringComparison.Ordinal) ||
                              string.Equals(pair.found.Namespace.Value, nameOrNamespace, StringComparison.OrdinalIgnoreCase) ||
                              string.Equals(pair.found.XmlNamespace, nameOrNamespace, StringComparison.OrdinalIgnoreCase))
               .Select(pair => pair.found)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the dictionary for given name or namesapce.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The dictionary for given name or namesapce or <see langword="null"/> when no such dictionary.</returns>
        protected virtual OpcDataTypeDictionary GetDictionaryCore(OpcName name) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Where(pair => pair.found.Name == name)
               .Select(pair => pair.found)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the dictionary for given <see cref="OpcNamespace"/>.
        /// </summary>
        /// <param name="namespace">The namespace.</param>
        /// <returns>The dictionary for given <see cref="OpcNamespace"/> or <see langword="null"/> when no such dictionary.</returns>
        protected virtual OpcDataTypeDictionary GetDictionaryCore(OpcNamespace @namespace) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Where(pair => pair.found.Namespace == @namespace)
               .Select(pair => pair.found)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the dictionary for given <see cref="OpcNodeId"/>.
        /// </summary>
        /// <param name="nodeId">The Node Id.</param>
        /// <returns>The dictionary for given <see cref="OpcNodeId"/> or <see langword="null"/> when no such dictionary.</returns>
        protected virtual OpcDataTypeDictionary GetDictionaryCore(OpcNodeId nodeId) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Where(pair => pair.found.NodeId == nodeId)
               .Select(pair => pair.found)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the type for given encoding.
        /// </summary>
        /// <param name="encoding">The encoding.</param>
        /// <returns>Retrieved object non-<see langword="null"/> or <see langword="null"/> when type not found for given encoding.</returns>
        protected virtual OpcDataTypeInfo GetTypeCore(OpcEncoding encoding) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Select(pair => new { found = pair, type = pair.found.GetType(encoding) })
               .Where(pair => pair.type != null)
               .Select(pair => pair.type)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the type for given name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Retrieved object non-<see langword="null"/> or <see langword="null"/> when type not found.</returns>
        protected override OpcDataTypeInfo GetTypeCore(string name) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Select(pair => new { found = pair, type = pair.found.GetType(name) })
               .Where(pair => pair.type != null)
               .Select(pair => pair.type)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the type for given type name.
        /// </summary>
        /// <param name="name">The type name.</param>
        /// <returns>Retrieved object non-<see langword="null"/> or <see langword="null"/> when type not found.</returns>
        protected override OpcDataTypeInfo GetTypeCore(OpcName name) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Select(pair => new { found = pair, type = pair.found.GetType(name) })
               .Where(pair => pair.type != null)
               .Select(pair => pair.type)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the type for given type <see cref="OpcNodeId"/>.
        /// </summary>
        /// <param name="typeId">The type node Id.</param>
        /// <returns>Retrieved object non-<see langword="null"/> or <see langword="null"/> when type not found.</returns>
        protected override OpcDataTypeInfo GetTypeCore(OpcNodeId typeId) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Select(pair => new { found = pair, type = pair.found.GetType(typeId) })
               .Where(pair => pair.type != null)
               .Select(pair => pair.type)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the underlying type for its known <see cref="Type"/>.
        /// </summary>
        /// <param name="underlyingType">The underlying type.</param>
        protected override OpcDataTypeInfo GetTypeCore(Type underlyingType) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Select(pair => new { found = pair, type = pair.found.GetType(underlyingType) })
               .Where(pair => pair.type != null)
               .Select(pair => pair.type)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves the XML <see cref="OpcDataTypeInfo"/> for its known XML name.
        /// </summary>
        /// <param name="xmlName">The XML name.</param>
        protected virtual OpcDataTypeInfo GetTypeCore(XmlQualifiedName xmlName) =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Select(pair => new { found = pair, type = pair.found.GetType(xmlName) })
               .Where(pair => pair.type != null)
               .Select(pair => pair.type)
               .FirstOrDefault();

        /// <summary>
        /// Retrieves all supported types for type of the data type dictionaries.
        /// </summary>
        protected override OpcDataTypeInfo[] GetTypesCore() =>
            EnumerateDictionaryLists()
               .SelectMany(dict => dict, (dict, found) => new { dict, found })
               .Where(pair => pair.found != null)
               .SelectMany(pair => pair.found.GetTypes(), (pair, found) => found)
               .ToArray();

        /// <summary>
        /// Retrieves the collection of known data type dictionaries.
        /// </summary>
        protected IList<OpcDataTypeDictionary> RetrieveDictionariesCore() =>
            this.dictionaries;

        /// <summary>
        /// Retrieves the collection of known data type dictionaries.
        /// </summary>
        protected internal virtual IEnumerable<OpcDataTypeDictionary> RetrieveDictionariesCore(IList<OpcDataTypeDictionary> knownDictionaries)
        {
            yield break;
        }

        /// <summary>
        /// Copies each list under its lock and yields the copy after the lock is released, so no
        /// lock is held while the caller works on an element, and the two locks are never held
        /// together here.
        /// </summary>
        private IEnumerable<IList<OpcDataTypeDictionary>> EnumerateDictionaryLists()
        {
            IList<OpcDataTypeDictionary> dictionaries;

            lock (this.dictionariesLock)
            {
                // A copy of the registered list is handed out, so it can be read after the lock
                // is released.
                dictionaries = RetrieveDictionariesCore().ToList();
            }

            yield return dictionaries;

            lock (this.cachedDictionariesLock)
            {
                // The override's result is materialized under the lock so that later filtering
                // works on a fixed list and not on a lazy sequence that would run after the lock
                // is released.
                dictionaries = RetrieveDictionariesCore(this.dictionaries).ToList();
            }

            yield return dictionaries;
        }

        /// <summary>
        /// Returns null when FallbackTypeSystem is missing or is not an OpcDataTypeSystem, so
        /// dictionary lookups never reach a fallback of another kind.
        /// </summary>
        private OpcDataTypeDictionary ResolveFromFallback2(Func<OpcDataTypeSystem, OpcDataTypeDictionary> getDictionary)
        {
            OpcDataTypeDictionary dictionary = null;

            if (FallbackTypeSystem is OpcDataTypeSystem fallbackTypeSystem)
            {
                dictionary = getDictionary(fallbackTypeSystem);
            }

            return dictionary;
        }
        #endregion

        #region Private Classes

        /// <summary>
        /// A binary-encoded system with a null node id and null name and no fallback. It reports
        /// IsEmpty, and ToString falls back to the type name because its Name is null.
        /// </summary>
        private sealed class EmptyDataTypeSystem : OpcDataTypeSystem
        {
            public EmptyDataTypeSystem()
                : base(OpcNodeId.Null, OpcName.Null, OpcEncodingType.Binary)
            {
            }

            public override bool IsEmpty => true;
        }

        #endregion
    }
}

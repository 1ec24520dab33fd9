using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Provides the neutral base class for all OPC node type informations.
    /// </summary>
    public abstract partial class OpcNodeTypeInfo : IOpcType, IOpcNodeInfo
    {
        #region Static Fields

        /// <summary>
        /// Lazily created by Empty; the volatile field makes a finished instance visible to other
        /// threads, though two threads may each create one and the last write wins.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcNodeTypeInfo emptyInstance;

        #endregion Static Fields

        #region Fields

        /// <summary>
        /// Filled on first read of UnderlyingType; a null result is not remembered, so
        /// GetUnderlyingType runs again on each read until it yields a type.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Type underlyingTypeCache;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Every argument must be non-null; placeholder types pass OpcNodeId.Null and OpcName.Null
        /// instead of null so that IsEmpty can test them.
        /// </summary>
        private protected OpcNodeTypeInfo(OpcNodeTypeSystem typeSystem, OpcNodeId typeId, OpcName name)
        {
            ArgumentValidator.NotNull(typeSystem, nameof(typeSystem), false);
            ArgumentValidator.NotNull(typeId, nameof(typeId), false);
            ArgumentValidator.NotNull(name, nameof(name), false);

            this.TypeSystem = typeSystem;
            this.TypeId = typeId;
            this.Name = name;
        }

        #endregion Constructors

        #region Static Properties

        /// <summary>
        ///   Gets the empty node type informations instance.
        /// </summary>
        public static OpcNodeTypeInfo Empty
        {
            get
            {
                // Not locked: concurrent first reads may build separate EmptyTypeInfo instances,
                // so callers should test IsEmpty rather than compare against Empty by reference.
                if (emptyInstance == null)
                {
                    emptyInstance = new EmptyTypeInfo(OpcNodeTypeSystem.Empty);
                }

                return emptyInstance;
            }
        }

        #endregion Static Properties

        #region Properties

        /// <summary>
        ///   Gets the node type informations of the base type.
        /// </summary>
        public virtual OpcNodeTypeInfo BaseType { get; }

        /// <summary>
        ///   Gets the node category of the nodes described by this type.
        /// </summary>
        public abstract OpcNodeCategory Category { get; }

        /// <summary>
        /// Maps the type system scope to a type category. The node type system scope combines
        /// Object and Variable, which matches neither single case, so it falls to the default and
        /// reports ObjectType.
        /// </summary>
        OpcTypeCategory IOpcType.Category
        {
            get
            {
                switch (this.TypeSystem.Scope)
                {
                    case OpcTypeSystemScopes.Object: return OpcTypeCategory.ObjectType;
                    case OpcTypeSystemScopes.Variable: return OpcTypeCategory.VariableType;
                    default: return OpcTypeCategory.ObjectType;
                }
            }
        }

        /// <summary>
        /// Takes the first localized text, or the default when Descriptions yields nothing, which
        /// is the base behaviour.
        /// </summary>
        OpcText IOpcNodeInfo.Description => this.Descriptions().FirstOrDefault();

        OpcText IOpcNodeInfo.DisplayName => this.DisplayNames().FirstOrDefault();

        /// <summary>
        ///   Gets the documentation for this type if available.
        /// </summary>
        public virtual String Documentation { get; }

        OpcNodeId IOpcNodeInfo.Id => this.TypeId;

        /// <summary>
        ///   Gets if this type is abstract.
        /// </summary>
        public virtual Boolean IsAbstract { get; }

        /// <summary>
        ///   Gets if no type information is available.
        /// </summary>
        public virtual Boolean IsEmpty => this.Name.IsNull && this.TypeId.IsNull;

        /// <summary>
        ///   Gets if the type information is unknown.
        /// </summary>
        public virtual Boolean IsUnknown => false;

        /// <summary>
        /// Gets the name of the node type.
        /// </summary>
        public OpcName Name { get; }

        /// <summary>
        /// Type informations are roots and never report a parent.
        /// </summary>
        IOpcNodeInfo IOpcNodeInfo.Parent => null;

        /// <summary>
        ///   Gets the symbolic name of this type.
        /// </summary>
        public virtual String SymbolicName { get; }

        public OpcNodeId TypeId { get; }

        public OpcNodeTypeSystem TypeSystem { get; }

        /// <summary>
        ///   Gets the underlying type of the OPC node.
        /// </summary>
        public Type UnderlyingType
        {
            get
            {
                // No lock; two threads may both compute the type, which only costs a repeated
                // lookup.
                if (this.underlyingTypeCache == null)
                {
                    this.underlyingTypeCache = this.GetUnderlyingType();
                }

                return this.underlyingTypeCache;
            }
        }

        /// <summary>
        ///   Gets the user write access restrictions of this node type.
        /// </summary>
        public virtual OpcAttributeWriteAccess UserWriteAccess { get; }

        /// <summary>
        ///   Gets the write access restrictions of this node type.
        /// </summary>
        public virtual OpcAttributeWriteAccess WriteAccess { get; }

        #endregion Properties

        #region Methods

        internal static OpcNodeTypeInfo CreateEmpty(OpcNodeTypeSystem typeSystem)
        {
            return new EmptyTypeInfo(typeSystem);
        }

        internal static OpcNodeTypeInfo CreateUnknown(OpcNodeTypeSystem typeSystem)
        {
            return new UnknownTypeInfo(typeSystem);
        }

        /// <summary>
        /// Produces an unknown type that keeps only the id, for ids the type system could not
        /// resolve.
        /// </summary>
        internal static OpcNodeTypeInfo CreateWithId(OpcNodeTypeSystem typeSystem, OpcNodeId nodeId)
        {
            return new UnknownTypeInfo(typeSystem, nodeId);
        }

        /// <summary>
        /// Produces an unknown type that keeps only the name, for names the type system could not
        /// resolve.
        /// </summary>
        internal static OpcNodeTypeInfo CreateWithName(OpcNodeTypeSystem typeSystem, OpcName name)
        {
            return new UnknownTypeInfo(typeSystem, name);
        }

        /// <summary>
        ///   Returns the value of the specified attribute for this node type.
        /// </summary>
        /// <param name="attribute">
        ///   The <see cref="OpcAttribute"/> value specifying the attribute for
        ///   which the value should be received.
        /// </param>
        /// <returns>
        ///   A <see cref="System.Object"/> object representing the attribute
        ///   value or <see langword="null"/> if the attribute not known by
        ///   this node type.
        /// </returns>
        public virtual Object AttributeValue(OpcAttribute attribute)
        {
            // Attributes not listed here give null, which AttributeValue<T> turns into default(T).
            if (attribute == OpcAttribute.NodeCategory)
            {
                return ((IOpcNodeInfo)this).Category;
            }
            else if (attribute == OpcAttribute.Description)
            {
                return ((IOpcNodeInfo)this).Description;
            }
            else if (attribute == OpcAttribute.DisplayName)
            {
                return ((IOpcNodeInfo)this).DisplayName;
            }
            else if (attribute == OpcAttribute.NodeId)
            {
                return ((IOpcNodeInfo)this).Id;
            }
            else if (attribute == OpcAttribute.BrowseName)
            {
                return this.Name;
            }
            else if (attribute == OpcAttribute.WriteAccess)
            {
                return this.WriteAccess;
            }
            else if (attribute == OpcAttribute.UserWriteAccess)
            {
                return this.UserWriteAccess;
            }

            return null;
        }

        /// <summary>
        ///   Returns the value of the specified attribute for this node type.
        /// </summary>
        /// <typeparam name="T">
        ///   The return type of the operation.
        /// </typeparam>
        /// <param name="attribute">
        ///   The node attribute whose value is to be returned.
        /// </param>
        /// <returns>
        ///   The node attribute value or <see langword="null"/> if the type
        ///   does not support the specified attribute.
        /// </returns>
        public T AttributeValue<T>(OpcAttribute attribute)
        {
            Object value = this.AttributeValue(attribute);

            // A null or wrongly typed value becomes default(T) instead of throwing a cast
            // exception.
            return value is T ? (T)value : default;
        }

        /// <summary>
        ///   Returns the child type information node whose browse name or display name is the
        ///   specified name.
        /// </summary>
        /// <param name="name">
        ///   A <see cref="String"/> object containing the name of the
        ///   child node to return.
        /// </param>
        /// <returns>
        ///   The child node type information node with the specified name or
        ///   <see langword="null"/> if no node with the specified name exists.
        /// </returns>
        public IOpcNodeInfo Child(string name)
        {
            return this.Children().FirstOrDefault(node => node.Name?.Value == name || node.DisplayName?.Value == name);
        }

        /// <summary>
        ///   Returns the child type information node with the specified name.
        /// </summary>
        /// <param name="name">
        ///   A <see cref="String"/> object containing the name of the
        ///   child node to return.
        /// </param>
        /// <returns>
        ///   The child node type information node with the specified name or
        ///   <see langword="null"/> if no node with the specified name exists.
        /// </returns>
        public IOpcNodeInfo Child(OpcName name)
        {
            // A null or empty name finds no child.
            if (OpcName.IsNullOrEmpty(name))
            {
                return null;
            }

            return this.Children().FirstOrDefault(node => node.Name == name);
        }

        /// <summary>
        ///   Returns the child type information node with the specified name path.
        /// </summary>
        /// <param name="namePath">
        ///   An <see cref="OpcNamePath"/> object containing the name path of the
        ///   child node to return.
        /// </param>
        /// <returns>
        ///   The child node type information node with the specified name path or
        ///   <see langword="null"/> if no node with the specified name path exists.
        /// </returns>
        public IOpcNodeInfo Child(OpcNamePath namePath)
        {
            ArgumentValidator.NotNull(namePath, nameof(namePath), false);

            // An empty path returns null rather than this node.
            if (namePath.Length == 0)
            {
                return null;
            }

            IOpcNodeInfo currentNode = ContainerLookup.AsNotNull<IOpcNodeInfo>(this);

            // Walks the path one segment at a time and stops at the first missing segment; for
            // example "A/B/C" returns null as soon as "B" is absent under "A".
            for (Int32 i = 0; i < namePath.Length; i++)
            {
                currentNode = currentNode.Child(namePath[i]);

                if (currentNode == null)
                {
                    return null;
                }
            }

            return currentNode;
        }

        /// <summary>
        ///   Returns the children node type informations.
        /// </summary>
        public virtual IEnumerable<IOpcNodeInfo> Children()
        {
            // Base types have no children, so Child always returns null unless overridden.
            yield break;
        }

        /// <summary>
        ///   Gets the localized description of the node type for the specified culture.
        /// </summary>
        /// <param name="cultureName">
        ///   The name of the culture for which the localized description should be returned.
        /// </param>
        /// <returns>
        ///   The localized type description for the specified culture.
        /// </returns>
        public OpcText Description(String cultureName)
        {
            // Culture names are matched ignoring case; with no match the result is the default
            // value.
            return this.Descriptions().Where(
                description => String.Equals(description.CultureName, cultureName, StringComparison.OrdinalIgnoreCase)
            ).FirstOrDefault();
        }

        /// <summary>
        ///   Gets all localized descriptions of the type.
        /// </summary>
        /// <returns>
        ///   All localized type descriptions.
        /// </returns>
        public virtual IEnumerable<OpcText> Descriptions()
        {
            return Array.Empty<OpcText>();
        }

        /// <summary>
        ///   Gets the localized display name of the node type for the specified culture.
        /// </summary>
        /// <param name="cultureName">
        ///   The name of the culture for which the localized display name should be returned.
        /// </param>
        /// <returns>
        ///   The localized type display name for the specified culture.
        /// </returns>
        public OpcText DisplayName(String cultureName)
        {
            return this.DisplayNames().Where(
                displayName => String.Equals(displayName.CultureName, cultureName, StringComparison.OrdinalIgnoreCase)
            ).FirstOrDefault();
        }

        /// <summary>
        ///   Gets all localized display names for the type.
        /// </summary>
        /// <returns>
        ///   All localized type display names.
        /// </returns>
        public virtual IEnumerable<OpcText> DisplayNames()
        {
            return Array.Empty<OpcText>();
        }

        /// <summary>
        ///   Gets all references of the information node.
        /// </summary>
        /// <returns>
        ///   All referenced child type informations.
        /// </returns>
        public virtual IEnumerable<OpcReference> References()
        {
            yield break;
        }

        /// <summary>
        ///   Returns a <see cref="string"/> that represents the current <see cref="object"/>.
        /// </summary>
        /// <returns>
        ///   A <see cref="string"/> that represents the current <see cref="object"/>.
        /// </returns>
        public override string ToString()
        {
            OpcName name = this.Name;

            // Prefers the browse name, then the underlying CLR type, then the object's default
            // string.
            if (!OpcName.IsNullOrEmpty(name))
            {
                return name.Value;
            }

            Type nodeType = this.UnderlyingType;

            if (nodeType == null)
            {
                return base.ToString();
            }

            return nodeType.ToString();
        }

        internal virtual OpcNodeId AsVariableTypeId(OpcContext context)
        {
            return this.TypeId;
        }

        /// <summary>
        ///   When overridden in a derived class, gets the underlying CLR type
        ///   represented by the type within an OPC application.
        /// </summary>
        /// <returns>
        ///   When overridden in a derived class, the underlying CLR type
        ///   represented by the type within an OPC application.
        /// </returns>
        [SuppressMessage("Microsoft Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "It may take some time to calculate.")]
        protected virtual Type GetUnderlyingType()
        {
            Type nodeType = null;
            // Reads Name.Value directly, so a placeholder built with OpcName.Null must yield a
            // null or empty Value here.
            String nodeName = this.Name.Value;

            if (!String.IsNullOrEmpty(nodeName))
            {
                const String TypeDefinitionSuffix = "Type";

                // Tries three lookups in order and keeps the first hit. For a name "FooType" the
                // candidates are Opc.DaldaNix.FooNode, then Opc.DaldaNix.FooType, then the generated
                // prefix plus FooType.
                if (nodeName.EndsWith(TypeDefinitionSuffix, StringComparison.OrdinalIgnoreCase))
                {
                    var nodeNameWithoutSuffix = nodeName.Substring(0, nodeName.Length - TypeDefinitionSuffix.Length);
                    // Type.GetType returns null instead of throwing when the type is missing,
                    // which lets the next candidate be tried.
                    nodeType = Type.GetType("Opc.DaldaNix." + nodeNameWithoutSuffix + "Node, " + Constants.AssemblyName);
                }

                if (nodeType == null)
                {
                    nodeType = Type.GetType("Opc.DaldaNix." + nodeName + ", " + Constants.AssemblyName);
                }

                if (nodeType == null)
                {
                    nodeType = Type.GetType(Constants.GeneratedPrefix + nodeName + ", " + Constants.AssemblyName);
                }
            }

            // With no matching CLR type, falls back to the generic node class of the category;
            // other categories leave the result null.
            if (nodeType == null)
            {
                OpcTypeCategory category = ((IOpcType)this).Category;

                if (category == OpcTypeCategory.ObjectType)
                {
                    nodeType = typeof(OpcObjectNode);
                }
                else if (category == OpcTypeCategory.VariableType)
                {
                    nodeType = typeof(OpcVariableNode);
                }
            }

            return nodeType;
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        ///   Describes the absence of any type information.
        /// </summary>
        private sealed class EmptyTypeInfo : OpcNodeTypeInfo
        {
            public EmptyTypeInfo(OpcNodeTypeSystem typeSystem)
                : base(typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }

            public override OpcNodeCategory Category => OpcNodeCategory.Unspecified;

            /// <summary>
            /// Always empty, whatever TypeSystem it was created for.
            /// </summary>
            public override Boolean IsEmpty => true;
        }

        /// <summary>
        ///   Describes a type which is not known by the type system.
        /// </summary>
        private sealed class UnknownTypeInfo : OpcNodeTypeInfo
        {
            public UnknownTypeInfo(OpcNodeTypeSystem typeSystem)
                : base(typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }

            public UnknownTypeInfo(OpcNodeTypeSystem typeSystem, OpcNodeId typeId)
                : base(typeSystem, typeId, OpcName.Null)
            {
            }

            public UnknownTypeInfo(OpcNodeTypeSystem typeSystem, OpcName name)
                : base(typeSystem, OpcNodeId.Null, name)
            {
            }

            public override OpcNodeCategory Category => OpcNodeCategory.Unspecified;

            /// <summary>
            /// Forced to false even when both id and name are null, so an unknown type is never
            /// taken for the empty one.
            /// </summary>
            public override Boolean IsEmpty => false;

            public override Boolean IsUnknown => true;

            public override string ToString()
            {
                OpcName name = this.Name;
                Type nodeType = this.UnderlyingType;

                // An unknown type with no name or CLR type would otherwise print its class name.
                if (OpcName.IsNullOrEmpty(name) && nodeType == null)
                {
                    return "Unknown";
                }

                return base.ToString();
            }
        }

        #endregion Nested Types
    }
    /// <summary>
    ///   Provides the neutral base class for all OPC node type systems.
    /// </summary>
    public abstract partial class OpcNodeTypeSystem : OpcTypeSystem<OpcNodeTypeInfo>
    {
        /// <summary>
        /// The scope covers both object and variable types.
        /// </summary>
        private const OpcTypeSystemScopes TypeScope = OpcTypeSystemScopes.Object | OpcTypeSystemScopes.Variable;

        #region Static Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile EmptyTypeSystem s_empty;

        #endregion Static Fields

        #region Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<OpcNodeId, OpcNodeTypeInfo> _cachedTypesById;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Object _cachedTypesByIdLock;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Dictionary<OpcNodeId, OpcNodeTypeInfo> _predefinedTypesById;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Object _predefinedTypesByIdLock;

        #endregion Fields

        #region Constructors

        internal OpcNodeTypeSystem() : this(null) { }

        internal OpcNodeTypeSystem(OpcNodeTypeSystem fallback)
            : base(TypeScope, fallback)
        {
            this._cachedTypesById = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();
            this._cachedTypesByIdLock = new Object();
            this._predefinedTypesById = new Dictionary<OpcNodeId, OpcNodeTypeInfo>();
            this._predefinedTypesByIdLock = new Object();
        }

        #endregion Constructors

        #region Static Properties

        /// <summary>
        ///   Gets the empty node type system instance.
        /// </summary>
        public static OpcNodeTypeSystem Empty
        {
            get
            {
                // Same unlocked lazy pattern as OpcNodeTypeInfo.Empty; an extra instance may be
                // created under a race.
                if (s_empty == null)
                {
                    s_empty = new EmptyTypeSystem();
                }

                return s_empty;
            }
        }

        #endregion Static Properties

        #region Properties

        /// <summary>
        ///   Gets if the browse names of type informations are cached in memory.
        /// </summary>
        protected Boolean HasCachedTypes
        {
            get
            {
                // Locks are taken in the order predefined then cached; any code holding both must
                // use the same order to avoid a deadlock.
                lock (this._predefinedTypesByIdLock)
                {
                    lock (this._cachedTypesByIdLock)
                    {
                        return (this._predefinedTypesById.Count + this._cachedTypesById.Count) > 0;
                    }
                }
            }
        }

        /// <summary>
        ///   Gets if the caching of the type informations has completed.
        /// </summary>
        protected internal virtual Boolean HasCachingCompleted
        {
            // An explicit value from SetHasCachingCompleted wins; until one is set, completion
            // means any type is cached.
            get => this._hasCachingCompleted ?? this.HasCachedTypes;
        }

        #endregion Properties

        #region Methods

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean? _hasCachingCompleted;

        internal virtual void SetHasCachingCompleted(Boolean value)
        {
            this._hasCachingCompleted = value;
        }

        /// <summary>
        /// Returns a snapshot; each dictionary is copied under its own lock, so the two halves may
        /// come from different moments.
        /// </summary>
        internal OpcNodeTypeInfo[] GetAllTypes()
        {
            var cachedNodes = new List<OpcNodeTypeInfo>();

            lock (this._predefinedTypesByIdLock)
            {
                cachedNodes.AddRange(this._predefinedTypesById.Values);
            }

            lock (this._cachedTypesByIdLock)
            {
                cachedNodes.AddRange(this._cachedTypesById.Values);
            }

            return cachedNodes.ToArray();
        }

        /// <summary>
        ///   Returns the type information with the specified name.
        /// </summary>
        /// <param name="name">
        ///   A <see cref="String"/> object containing the nmae of the type
        ///   information to return.
        /// </param>
        /// <returns>
        ///   The type information with the specified name or <see langword="null"/>
        ///   if no type information with the specified name exists.
        /// </returns>
        protected override OpcNodeTypeInfo GetTypeCore(String name)
        {
            // Searches predefined types before cached ones, so a predefined type wins over a
            // cached type with the same name. Matching is ordinal and case-sensitive.
            return this._TypeSystems()
                .SelectMany(typeSystem => typeSystem.Values, (typeSystem, type) => new { TypeSystem = typeSystem, Value = type })
                .Where(type => String.Equals(type.Value.Name.Value, name, StringComparison.Ordinal))
                .Select(type => type.Value)
                .FirstOrDefault();
        }

        /// <summary>
        ///   Returns the type information specified by its name.
        /// </summary>
        /// <param name="name">
        ///   An <see cref="OpcName"/> object containing the name of the type
        ///   to return.
        /// </param>
        /// <returns>
        ///   The type information with the specified name or <see langword="null"/>
        ///   if no type information with the specified name exists.
        /// </returns>
        protected override OpcNodeTypeInfo GetTypeCore(OpcName name)
        {
            return this._TypeSystems()
                .SelectMany(typeSystem => typeSystem.Values, (typeSystem, type) => new { TypeSystem = typeSystem, Value = type })
                .Where(type => type.Value.Name == name)
                .Select(type => type.Value)
                .FirstOrDefault();
        }

        /// <summary>
        ///   Returns the type information with the specified type identifier.
        /// </summary>
        /// <param name="typeId">
        ///   An <see cref="OpcNodeId"/> object containing the type identifier
        ///   of the type information to return.
        /// </param>
        /// <returns>
        ///   The type information with the specified name or <see langword="null"/>
        ///   if no type information with the specified name exists.
        /// </returns>
        protected override OpcNodeTypeInfo GetTypeCore(OpcNodeId typeId)
        {
            foreach (var typeSystem in this._TypeSystems())
            {
                foreach (var type in typeSystem.Values)
                {
                    // Ids match even when their namespace URIs differ.
                    if (type.TypeId.Equals(typeId, OpcNodeIdComparison.IgnoreNamespaceUri))
                    {
                        return type;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the type information specified by its underlying type.
        /// </summary>
        /// <param name="underlyingType">
        ///   A <see cref="Type" /> object that defines the underlying type of the type
        ///   to return.
        /// </param>
        /// <returns>
        ///   The type information with the specified underlying type or <see langword="null"/>
        ///   if no type information with the specified underlying type exists.
        /// </returns>
        protected override OpcNodeTypeInfo GetTypeCore(Type underlyingType)
        {
            // Reading UnderlyingType may trigger the reflection lookup for each type visited.
            return this._TypeSystems()
                .SelectMany(typeSystem => typeSystem.Values, (typeSystem, type) => new { TypeSystem = typeSystem, Value = type })
                .Where(type => type.Value.UnderlyingType == underlyingType)
                .Select(type => type.Value)
                .FirstOrDefault();
        }

        /// <summary>
        ///   Returns all type informations defined in this type system.
        /// </summary>
        /// <returns>
        ///   A <see cref="IEnumerable{OpcNodeTypeInfo}"/> object containing all
        ///   type infomations defined in this type system.
        /// </returns>
        protected override OpcNodeTypeInfo[] GetTypesCore()
        {
            return this._TypeSystems()
                .SelectMany(typeSystem => typeSystem.Select(c => c.Value))
                .ToArray();
        }

        /// <summary>
        /// Gets the already predefined or cached node type information.
        /// </summary>
        /// <returns>
        /// The already cached type information as dictionaries
        /// mapped to the node ids from the remote server.
        /// </returns>
        [SuppressMessage("Microsoft Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Collections should never be properties.")]
        protected IDictionary<OpcNodeId, OpcNodeTypeInfo> RetrieveTypesCore()
        {
            // Returns the live cached dictionary without a lock or copy, so callers share the
            // instance guarded by the cache lock.
            return _cachedTypesById;
        }

        /// <summary>
        /// Gets the cached node type information as dictionary.
        /// </summary>
        /// <param name="knownTypes">
        /// The predefined and already browsed type information.
        /// </param>
        /// <returns>
        /// The cached type information as dictionaries
        /// mapped to the node ids from the remote server.
        /// </returns>
        [SuppressMessage("Microsoft Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Collections should never be properties.")]
        protected virtual IEnumerable<OpcNodeTypeInfo> RetrieveTypesCore(IDictionary<OpcNodeId, OpcNodeTypeInfo> knownTypes)
        {
            yield break;
        }

        /// <summary>
        /// Yields the predefined types first so every lookup gives them priority.
        /// </summary>
        private IEnumerable<Dictionary<OpcNodeId, OpcNodeTypeInfo>> _TypeSystems()
        {
            yield return _predefinedTypesById;

            // The types of the derived system are retrieved once, on the first lookup that reaches
            // the cached types; when two share a TypeId, the first one wins.
            lock (this._cachedTypesByIdLock)
            {
                if (this._hasCachingCompleted != true && this._cachedTypesById.Count == 0)
                {
                    // Marked first, so a lookup made while the types are retrieved does not
                    // retrieve them again.
                    this._hasCachingCompleted = true;

                    foreach (var type in this.RetrieveTypesCore(this._predefinedTypesById) ?? Array.Empty<OpcNodeTypeInfo>())
                    {
                        if (type != null && !this._cachedTypesById.ContainsKey(type.TypeId))
                            this._cachedTypesById.Add(type.TypeId, type);
                    }
                }
            }

            yield return _cachedTypesById;
        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        ///   Describes a type system without any type informations.
        /// </summary>
        private sealed class EmptyTypeSystem : OpcNodeTypeSystem
        {
            public EmptyTypeSystem()
            {
            }

            public override Boolean IsEmpty => true;
        }

        #endregion Nested Types
    }
}

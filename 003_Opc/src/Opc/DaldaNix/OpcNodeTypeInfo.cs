/*
 * Describes one node type of an OPC type system to callers that read node information. Each
 * instance keeps a type id, a browse name and its owning type system, and answers attribute,
 * child, reference and localized-text queries through virtual members, which subclasses override
 * to supply real data. The CLR type behind a node type is found by name through reflection on
 * first use and then cached. Two private subclasses act as null objects: an empty type, and an
 * unknown type that may still carry an id or a name.
 */
namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Opc.DaldaNix;

    /// <summary>
    /// Provides type info about a node type.
    /// </summary>
    public abstract class OpcNodeTypeInfo : IOpcType, IOpcNodeInfo
    {
        #region Private Fields

        /// <summary>
        /// Shared empty instance. It is built on the first read of Empty and reused afterwards.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static volatile OpcNodeTypeInfo DefaultEmpty;

        /// <summary>
        /// Set on the first successful read of UnderlyingType. While it stays null, every read
        /// repeats the reflection lookup.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Type cachedUnderlyingType;

        private readonly OpcNodeTypeInfo baseType;
        private readonly string documentation;
        private readonly bool isAbstract;
        private readonly OpcName name;
        private readonly OpcNodeId typeId;
        private readonly OpcNodeTypeSystem typeSystem;
        private readonly OpcAttributeWriteAccess userWriteAccess;
        private readonly OpcAttributeWriteAccess writeAccess;
        private readonly string symbolicName;

        #endregion Private Fields

        #region Protected Constructors

        /// <summary>
        /// All three arguments are checked before any field is set. The Empty and Unknown variants
        /// pass OpcNodeId.Null and OpcName.Null here, so those values must get through these checks
        /// for the variants to be built.
        /// </summary>
        private protected OpcNodeTypeInfo(
            OpcNodeTypeSystem typeSystem,
            OpcNodeId typeId, OpcName name)
        {
            Guard.ThrowIfNullDeep(typeSystem, "typeSystem", false);
            Guard.ThrowIfNullDeep(typeId, "typeId", false);
            Guard.ThrowIfNullDeep(name, "name", false);

            this.typeSystem = typeSystem;

            this.typeId = typeId;
            this.name = name;
        }

        #endregion Protected Constructors

        #region Public Properties

        /// <summary>
        /// The shared empty type belongs to OpcNodeTypeSystem.Empty. CreateEmpty gives an empty
        /// type that belongs to a given system instead.
        /// </summary>
        public static OpcNodeTypeInfo Empty
        {
            get
            {
                if (DefaultEmpty == null)
                {
                    DefaultEmpty = new EmptyNodeTypeInfo(OpcNodeTypeSystem.Empty);
                }

                return DefaultEmpty;
            }
        }

        public virtual OpcNodeTypeInfo BaseType { get { return this.baseType; } }

        public abstract OpcNodeCategory Category { get; }

        /// <summary>
        /// Maps the scope of the owning type system to a type category. Object scope gives
        /// ObjectType and Variable scope gives VariableType. Any other scope also falls back to
        /// ObjectType.
        /// </summary>
        OpcTypeCategory IOpcType.Category
        {
            get
            {
                OpcTypeSystemScopes scope = this.TypeSystem.Scope;

                if (scope == OpcTypeSystemScopes.Object) { return OpcTypeCategory.ObjectType; }
                if (scope == OpcTypeSystemScopes.Variable) { return OpcTypeCategory.VariableType; }

                return OpcTypeCategory.ObjectType;
            }
        }

        /// <summary>
        /// Takes the first of Descriptions(). The base version of Descriptions() is empty, so this
        /// yields the default OpcText unless a subclass supplies texts.
        /// </summary>
        OpcText IOpcNodeInfo.Description { get { return this.Descriptions().FirstOrDefault(); } }

        OpcText IOpcNodeInfo.DisplayName { get { return this.DisplayNames().FirstOrDefault(); } }

        public virtual string Documentation { get { return this.documentation; } }

        OpcNodeId IOpcNodeInfo.Id { get { return this.TypeId; } }

        public virtual bool IsAbstract { get { return this.isAbstract; } }

        /// <summary>
        /// True only when both the name and the id are null. EmptyNodeTypeInfo always reports true
        /// and UnknownNodeTypeInfo always reports false, whatever they hold.
        /// </summary>
        public virtual bool IsEmpty
        {
            get { return this.Name.IsNull && this.TypeId.IsNull; }
        }

        public virtual bool IsUnknown
        {
            get { return false; }
        }

        public OpcName Name { get { return this.name; } }

        /// <summary>
        /// A type info has no parent node, so it is always the root of a Child path walk.
        /// </summary>
        IOpcNodeInfo IOpcNodeInfo.Parent { get { return null; } }

        public virtual string SymbolicName
        {
            get { return symbolicName; }
        }

        public OpcNodeId TypeId { get { return this.typeId; } }

        public OpcNodeTypeSystem TypeSystem { get { return this.typeSystem; } }

        /// <summary>
        /// Lazily resolved through GetUnderlyingType. A null result is not cached, so ToString may
        /// run the lookup on each call.
        /// </summary>
        public Type UnderlyingType
        {
            get
            {
                if (this.cachedUnderlyingType == null)
                {
                    this.cachedUnderlyingType = this.GetUnderlyingType();
                }

                return this.cachedUnderlyingType;
            }
        }

        public virtual OpcAttributeWriteAccess UserWriteAccess
        {
            get { return this.userWriteAccess; }
        }

        public virtual OpcAttributeWriteAccess WriteAccess
        {
            get { return this.writeAccess; }
        }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// Unlike Empty, this builds a new empty type bound to the given type system each time.
        /// </summary>
        internal static OpcNodeTypeInfo CreateEmpty(OpcNodeTypeSystem typeSystem)
        {
            return new EmptyNodeTypeInfo(typeSystem);
        }

        internal static OpcNodeTypeInfo CreateUnknown(OpcNodeTypeSystem typeSystem)
        {
            return new UnknownNodeTypeInfo(typeSystem);
        }

        /// <summary>
        /// Builds an unknown type that knows only its id. Its name is OpcName.Null.
        /// </summary>
        internal static OpcNodeTypeInfo CreateWithId(OpcNodeTypeSystem typeSystem, OpcNodeId typeId)
        {
            return new UnknownNodeTypeInfo(typeSystem, typeId);
        }

        /// <summary>
        /// Builds an unknown type that knows only its name. Its id is OpcNodeId.Null.
        /// </summary>
        internal static OpcNodeTypeInfo CreateWithName(OpcNodeTypeSystem typeSystem, OpcName name)
        {
            return new UnknownNodeTypeInfo(typeSystem, name);
        }

        /// <summary>
        /// The base version ignores the context and returns the stored id.
        /// </summary>
        internal virtual OpcNodeId ResolveTypeId(OpcContext context)
        {
            return this.TypeId;
        }

        #endregion Internal Methods

        #region Public Methods

        /// <summary>
        /// Only these seven attributes are answered, and any other attribute returns null.
        /// Subclasses extend the mapping by overriding this method.
        /// </summary>
        public virtual object AttributeValue(OpcAttribute attribute)
        {
            if (attribute == OpcAttribute.NodeCategory) { return ((IOpcNodeInfo)this).Category; }
            if (attribute == OpcAttribute.Description) { return ((IOpcNodeInfo)this).Description; }
            if (attribute == OpcAttribute.DisplayName) { return ((IOpcNodeInfo)this).DisplayName; }
            if (attribute == OpcAttribute.NodeId) { return ((IOpcNodeInfo)this).Id; }
            if (attribute == OpcAttribute.BrowseName) { return this.Name; }
            if (attribute == OpcAttribute.WriteAccess) { return this.WriteAccess; }
            if (attribute == OpcAttribute.UserWriteAccess) { return this.UserWriteAccess; }
            return null;
        }

        /// <summary>
        /// A value whose runtime type is not T, and a null value, both yield default(T). For
        /// example, asking for a string on NodeId returns null instead of throwing.
        /// </summary>
        public T AttributeValue<T>(OpcAttribute attribute)
        {
            object attributeValue = this.AttributeValue(attribute);

            if (attributeValue is T)
            {
                return (T)attributeValue;
            }

            return default(T);
        }

        /// <summary>
        /// A null or empty name returns null without enumerating. Otherwise Children() is scanned
        /// in order and the first child whose name is equal wins.
        /// </summary>
        public IOpcNodeInfo Child(OpcName name)
        {
            if (OpcName.IsNullOrEmpty(name))
            {
                return null;
            }

            return this.Children().Where(child => child.Name == name).FirstOrDefault();
        }

        /// <summary>
        /// Walks the path one segment at a time from this node. For the path A/B it calls Child(A)
        /// and then Child(B) on that result, returning null as soon as a segment is missing. An
        /// empty path returns null, not this node.
        /// </summary>
        public IOpcNodeInfo Child(OpcNamePath namePath)
        {
            Guard.ThrowIfNullDeep(namePath, "namePath", false);

            if (namePath.Length == 0)
            {
                return null;
            }

            IOpcNodeInfo current = ObjectExtensions.Identity<IOpcNodeInfo>(this);

            for (int index = 0; index < namePath.Length; index++)
            {
                current = current.Child(namePath[index]);
                if (current == null)
                {
                    return null;
                }
            }

            return current;
        }

        /// <summary>
        /// Empty in the base class, so both Child overloads return null unless a subclass yields
        /// children.
        /// </summary>
        public virtual IEnumerable<IOpcNodeInfo> Children()
        {
            yield break;
        }

        /// <summary>
        /// Culture names are compared with ordinal ignore-case, so "en-US" matches "EN-us". A null
        /// culture name matches only texts whose CultureName is also null.
        /// </summary>
        public OpcText Description(string cultureName)
        {
            return this.Descriptions().Where(text =>
            {
                return string.Equals(text.CultureName, cultureName, StringComparison.OrdinalIgnoreCase);
            })
            .FirstOrDefault();
        }

        public virtual IEnumerable<OpcText> Descriptions()
        {
            return Array.Empty<OpcText>();
        }

        public OpcText DisplayName(string cultureName)
        {
            return this.DisplayNames().Where(text =>
            {
                return string.Equals(text.CultureName, cultureName, StringComparison.OrdinalIgnoreCase);
            })
            .FirstOrDefault();
        }

        public virtual IEnumerable<OpcText> DisplayNames()
        {
            return Array.Empty<OpcText>();
        }

        public virtual IEnumerable<OpcReference> References()
        {
            yield break;
        }

        /// <summary>
        /// Prefers the browse name, then the full name of the resolved CLR type, then the default
        /// object text.
        /// </summary>
        public override string ToString()
        {
            OpcName name = this.Name;
            if (!OpcName.IsNullOrEmpty(name)) { return name.Value; }

            Type type = this.UnderlyingType;
            if (type == null) { return base.ToString(); }

            return type.ToString();
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Tries three names in turn. For the name "FolderType" these are
        /// "Opc.DaldaNix.OpcFolderNodeType", "Opc.DaldaNix.OpcFolderTypeNode" and "Opc.Ua.FolderTypeState".
        /// Type.GetType with a name that is not assembly-qualified only searches the calling
        /// assembly and the core library, so types in other assemblies are not found.
        /// </summary>
        protected virtual Type GetUnderlyingType()
        {
            Type underlyingType = null;

            // An empty name skips all three lookups and returns null.
            string name = this.Name.Value;
            if (!string.IsNullOrEmpty(name))
            {
                // The suffix test ignores case, so a name ending in "TYPE" also has its last four
                // characters removed. Names without the suffix start at the second candidate.
                if (name.EndsWith("Type", StringComparison.OrdinalIgnoreCase))
                {
                    string substitute = name.Substring(0, name.Length - "Type".Length);
                    underlyingType = Type.GetType("Opc.DaldaNix.Opc" + substitute + "NodeType");
                }

                if (underlyingType == null)
                {
                    underlyingType = Type.GetType("Opc.DaldaNix.Opc" + name + "Node");
                }

                if (underlyingType == null)
                {
                    underlyingType = Type.GetType("Opc.Ua." + name + "State");
                }
            }

            return underlyingType;
        }

        /// <summary>
        /// Null object for "no type": its category is Unspecified and it always reports IsEmpty.
        /// </summary>
        private sealed class EmptyNodeTypeInfo : OpcNodeTypeInfo
        {
            public EmptyNodeTypeInfo(OpcNodeTypeSystem typeSystem) : base(typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }

            public override OpcNodeCategory Category
            {
                get { return OpcNodeCategory.Unspecified; }
            }

            public override bool IsEmpty
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Placeholder for a type that could not be resolved. It may still hold an id or a name,
        /// and it always reports IsUnknown and never IsEmpty.
        /// </summary>
        private sealed class UnknownNodeTypeInfo : OpcNodeTypeInfo
        {
            public UnknownNodeTypeInfo(OpcNodeTypeSystem typeSystem) : base(typeSystem, OpcNodeId.Null, OpcName.Null)
            {
            }

            public UnknownNodeTypeInfo(OpcNodeTypeSystem typeSystem, OpcNodeId typeId) : base(typeSystem, typeId, OpcName.Null)
            {
            }

            public UnknownNodeTypeInfo(OpcNodeTypeSystem typeSystem, OpcName name) : base(typeSystem, OpcNodeId.Null, name)
            {
            }

            public override OpcNodeCategory Category
            {
                get { return OpcNodeCategory.Unspecified; }
            }

            public override bool IsEmpty
            {
                get { return false; }
            }

            public override bool IsUnknown
            {
                get { return true; }
            }

            /// <summary>
            /// Without a name or a resolved type, the base ToString would fall back to the object
            /// text. "Unknown" is returned instead in that case.
            /// </summary>
            public override string ToString()
            {
                OpcName name = this.Name;
                Type type = this.UnderlyingType;

                if (OpcName.IsNullOrEmpty(name) && type == null)
                {
                    return "Unknown";
                }

                return base.ToString();
            }
        }

        #endregion Protected Methods
    }
}

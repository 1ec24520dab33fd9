/*
 * Represents one node reached while browsing an OPC address space and answers queries about its
 * attributes, children and parents from cached lists or from browse sequences. A root node holds
 * the browse context itself, and a node built from a parent finds the context by walking up its
 * chain of parent nodes. Children() and Parents() read from the cached lists only after the
 * internal loaded flags are set. Until then, they return sequence objects built over this node.
 * The internal Ensure, Set and Get members expose these caches and flags. Every read of the
 * caches, and Reset, runs under a lock on the shared context object.
 */
namespace Opc.DaldaNix.Client
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;

    [DebuggerDisplay("{Category}, Name = {Name}")]
    public partial class OpcNodeInfo
        : IOpcNodeInfo
    {
        /// <summary>
        /// Cached result of IOpcNodeInfo.Parent. The getter fills it lazily, and SetCachedParent
        /// can also set it from outside.
        /// </summary>
        IOpcNodeInfo parent;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        readonly OpcBrowseNodeContext context;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<OpcAttributeInfo> childrenAttributes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<OpcNodeInfo> childrenChildren;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        List<OpcNodeInfo> childrenParents;
        readonly OpcReferenceDescription reference;
        /// <summary>
        /// These flags, not whether the lists exist, decide whether Children() and Parents() answer
        /// from the cached lists.
        /// </summary>
        bool IsChildrenChildrenReferenced;
        bool IsChildrenParentsReferenced;
        /// <summary>
        /// Set only by the parent-based constructor. It stays null for a root node, so
        /// GetParentNode returns null there.
        /// </summary>
        readonly OpcNodeInfo PrivateParent;

        /// <summary>
        /// Root constructor: the node keeps the context directly and has no parent node.
        /// </summary>
        internal OpcNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
        {
            ArgumentGuard.a(context, StringResources.a(414793879), false);
            ArgumentGuard.a(reference, StringResources.a(414796558), false);

            this.context = context;
            this.reference = reference;
        }

        /// <summary>
        /// Child constructor: the context field stays null, so Context is resolved through the
        /// parent.
        /// </summary>
        internal OpcNodeInfo(OpcNodeInfo parent, OpcReferenceDescription reference)
        {
            ArgumentGuard.a(parent, StringResources.a(414796606), false);
            ArgumentGuard.a(reference, StringResources.a(414796558), false);

            this.PrivateParent = parent;
            this.reference = reference;
        }

        public OpcNodeCategory Category => this.Reference.Category;

        /// <summary>
        /// Recurses upward until a node holding a context is found. For example, a grandchild asks
        /// its child, which asks the root, and gets the root's context.
        /// </summary>
        public OpcBrowseNodeContext Context => 
            this.context ?? this.GetParentNode().Context;

        public OpcText DisplayName => this.Reference.DisplayName;

        OpcNodeId IOpcNodeInfo.Id => this.NodeId;

        /// <summary>
        /// Yields null when the Description attribute is missing or has no value.
        /// </summary>
        OpcText IOpcNodeInfo.Description => 
            this.Attribute(OpcAttribute.Description)
            ?.Value
            ?.As<OpcText>(null);

        public OpcName Name => this.Reference.Name;

        public OpcNodeId NodeId => this.Reference.NodeId;

        IOpcNodeInfo IOpcNodeInfo.Parent
        {
            get
            {
                // A parent is derived only for parent-to-child references. For other directions,
                // only a value stored through SetCachedParent is returned. If GetParentNode gives
                // null, the field stays null and is looked up again on the next call.
                if (this.parent == null && this.Reference.Direction == OpcReferenceDirection.ParentToChild)
                {
                    this.parent = this.GetParentNode();
                }

                return this.parent;
            }
        }

        public OpcReferenceDescription Reference => this.reference;

        string IOpcNodeInfo.SymbolicName => null;

        /// <summary>
        /// Falls back to the enum's default value when the attribute or its value is absent.
        /// WriteAccess below works the same way.
        /// </summary>
        OpcAttributeWriteAccess IOpcNodeInfo.UserWriteAccess =>
            this.Attribute(OpcAttribute.UserWriteAccess)?.Value?.As<OpcAttributeWriteAccess>() ?? default;

        OpcAttributeWriteAccess IOpcNodeInfo.WriteAccess =>
            this.Attribute(OpcAttribute.WriteAccess)?.Value?.As<OpcAttributeWriteAccess>() ?? default;

        /// <summary>
        /// Creates the list on first use and then always returns that same instance, so callers add
        /// entries straight into the cache. EnsureChildren and EnsureParents follow the same
        /// pattern.
        /// </summary>
        internal List<OpcAttributeInfo> EnsureAttributes()
        {
            if (this.childrenAttributes == null)
            {
                this.childrenAttributes = new List<OpcAttributeInfo>();
            }

            return this.childrenAttributes;
        }

        internal List<OpcNodeInfo> EnsureChildren()
        {
            if (this.childrenChildren == null)
            {
                this.childrenChildren = new List<OpcNodeInfo>();
            }

            return this.childrenChildren;
        }

        /// <summary>
        /// Reports only the flag. A non-empty children list does not make this true.
        /// </summary>
        internal bool AreChildrenLoaded() => this.IsChildrenChildrenReferenced;

        internal void SetChildrenLoaded(bool value) => this.IsChildrenChildrenReferenced = value;

        internal IOpcNodeInfo GetCachedParent() => this.parent;

        internal void SetCachedParent(IOpcNodeInfo value) => this.parent = value;

        internal List<OpcNodeInfo> EnsureParents()
        {
            if (this.childrenParents == null)
            {
                this.childrenParents = new List<OpcNodeInfo>();
            }

            return this.childrenParents;
        }

        internal bool AreParentsLoaded() => this.IsChildrenParentsReferenced;

        internal void SetParentsLoaded(bool value) => this.IsChildrenParentsReferenced = value;

        internal OpcNodeInfo GetParentNode() => this.PrivateParent;

        /// <summary>
        /// Returns the first matching attribute, or null when none matches.
        /// </summary>
        public OpcAttributeInfo Attribute(OpcAttribute attribute) => 
            this.Attributes(attribute).FirstOrDefault();

        public OpcAttributeInfo Attribute(string browseName)
        {
            ArgumentGuard.a(browseName, "browseName");

            return this.Attributes(browseName)
                    .FirstOrDefault();
        }

        public IEnumerable<OpcAttributeInfo> Attributes()
        {
            // The context object is shared by every node under it, so this lock also keeps Reset
            // from clearing the list while a source is chosen.
            lock (this.Context)
            {
                if (this.childrenAttributes == null)
                {
                    // With no cached attribute list yet, callers get an enumerable built over this
                    // node instead.
                    return new OpcAttributeInfoEnumerable(this);
                }

                // A read-only view over the live list, not a copy, so later additions to the cache
                // show through it.
                return new ReadOnlyCollection<OpcAttributeInfo>(
                    this.childrenAttributes
                );
            }
        }

        public IEnumerable<OpcAttributeInfo> Attributes(IEnumerable<OpcAttribute> attributes)
        {
            ArgumentGuard.a(attributes, "attributes", false);

            // Materialized once so the caller's sequence is enumerated a single time rather than
            // once per attribute checked.
            var identifiers = attributes.ToList();

            // ToList runs the filter immediately, so the returned collection is a snapshot of the
            // matches.
            return new ReadOnlyCollection<OpcAttributeInfo>(
                this.Attributes()
                    .Where(a => identifiers.Contains(a.Identifier))
                    .ToList()
            ); 
        }

        public IEnumerable<OpcAttributeInfo> Attributes(params OpcAttribute[] attributes)
        {
            ArgumentGuard.a(attributes, "attributes", false);

            return this.Attributes((IEnumerable<OpcAttribute>)attributes);
        }

        public IEnumerable<OpcAttributeInfo> Attributes(IEnumerable<string> browseNames)
        {
            ArgumentGuard.a(browseNames, "browseNames", false);

            var names = browseNames.ToList();

            // Browse names match case-insensitively: "displayname" finds an attribute named
            // "DisplayName".
            return new ReadOnlyCollection<OpcAttributeInfo>(
                this.Attributes()
                    .Where(a => names.Contains(a.Name, StringComparer.OrdinalIgnoreCase))
                    .ToList()
            );
        }

        public IEnumerable<OpcAttributeInfo> Attributes(params string[] browseNames)
        {
            ArgumentGuard.a(browseNames, "browseNames", false);

            return this.Attributes((IEnumerable<string>)browseNames);
        }

        public object AttributeValue(OpcAttribute attribute) => 
            this.Attribute(attribute)
            ?.Value
            ?.Value;

        public T AttributeValue<T>(OpcAttribute attribute)
        {
            var value = this.Attribute(attribute)
                            ?.Value
                            ?.Value;
            var result = default(T);

            // The type test fails for null and for values of another type, with no conversion. So
            // a missing attribute, or AttributeValue<int> on a string value, returns default(T),
            // here 0.
            if (value is T)
            {
                result = (T)value;
            }

            return result;
        }

        IOpcNodeInfo IOpcNodeInfo.Child(OpcName name) => 
            this.Child(name);

        IOpcNodeInfo IOpcNodeInfo.Child(OpcNamePath namePath) => 
            this.Child(namePath);

        IOpcNodeInfo IOpcNodeInfo.Child(string name) => 
            this.Child(name);

        IEnumerable<IOpcNodeInfo> IOpcNodeInfo.Children() => 
            this.Children();

        /// <summary>
        /// Each child becomes a reference carrying that child's node id, reference direction and
        /// reference type id.
        /// </summary>
        IEnumerable<OpcReference> IOpcNodeInfo.References() => 
            this.Children().Select(child => new OpcReference(child.NodeId, child.Reference.Direction, child.Reference.ReferenceTypeId));

        public OpcNodeInfo Child(string name)
        {
            ArgumentGuard.a(name, "name", false);

            // A child matches when its name value equals the string or its display name equals the
            // string converted to OpcText. The first match in browse order wins.
            return
                (from child in this.Children()
                 let childName = child.Name.Value
                 let childDisplayName = child.DisplayName
                 where 
                    childName != null && childName == name
                    || childDisplayName != null && childDisplayName == (OpcText)name
                 select child)
                .FirstOrDefault();
        }

        public OpcNodeInfo Child(OpcName name)
        {
            ArgumentGuard.a(name, "name", false);

            return
                (from child in this.Children()
                 let childName = child.Name
                 where
                    !ReferenceEquals(childName, null) && childName == name
                 select child)
                .FirstOrDefault();
        }

        public OpcNodeInfo Child(OpcNamePath namePath)
        {
            ArgumentGuard.a(namePath, "namePath", false);

            // An empty path yields null rather than this node.
            if (namePath.Length == 0)
            {
                return null;
            }

            var current = this;

            for (int i = 0; i < namePath.Length; i++)
            {
                // Each segment is looked up under the previous result, and the walk stops at the
                // first miss. With a three-segment path whose second segment is absent, two
                // lookups run and null is returned.
                current = current.Child(namePath[i]);

                if (current == null)
                {
                    return null;
                }
            }

            return current;
        }

        public IEnumerable<OpcNodeInfo> Children()
        {
            lock (this.Context)
            {
                // Before children are marked loaded, a forward browse sequence over this node is
                // returned. After that, a read-only view of the cached list is returned.
                if (!this.AreChildrenLoaded())
                {
                    return new NodeBrowseSequence(
                        this,
                        OpcBrowseDirection.Forward
                    );
                }

                return new ReadOnlyCollection<OpcNodeInfo>(
                    this.EnsureChildren()
                );
            }
        }

        public IEnumerable<OpcNodeInfo> Children(OpcNodeCategory category)
        {
            // HasFlag tests the child's category against the given category, so a combined
            // category keeps children of any category it includes.
            return this.Children()
                        .Where(c => category.HasFlag(c.Category));
        }

        public IEnumerable<OpcNodeInfo> Children(OpcReferenceType referenceType)
        {
            var context = this.Context;
            var referenceTypeId = OpcReferenceTypes.GetNodeId(referenceType);

            // If the context's browse already covered this reference type, the known children are
            // filtered locally. Otherwise the server is browsed again for just this reference
            // type.
            if (context.ReferenceTypeIds.Contains(referenceTypeId))
            {
                return
                    (from child in this.Children()
                     let childReference = child.Reference
                     where
                        !ContainerUnwrapper.a<Opc.Ua.ReferenceDescription>(childReference).NodeId.IsAbsolute
                     let childReferenceTypeId = childReference.ReferenceTypeId
                     where
                        childReferenceTypeId == referenceTypeId
                     select child)
                    .ToArray();
            }

            // The new browse uses this node's id and the context's Degree. Its children come from
            // a separate node tree, not from this node's cache.
            var browseNode = new OpcBrowseNode(this.NodeId, context.Degree, referenceType);

            return
                (from child in context.Client.BrowseNode(browseNode).Children()
                 let childReference = child.Reference
                 where 
                    !ContainerUnwrapper.a<Opc.Ua.ReferenceDescription>(childReference).NodeId.IsAbsolute
                 select child)
                 .ToArray();
        }

        /// <summary>
        /// Same matching rule as Child(string), applied to Parents() instead of children.
        /// </summary>
        public OpcNodeInfo Parent(string name)
        {
            ArgumentGuard.a(name, "name", false);

            return
                (from parent in this.Parents()
                 let parentName = parent.Name.Value
                 let parentDisplayName = parent.DisplayName
                 where
                    parentName != null && parentName == name
                    || parentDisplayName != null && parentDisplayName == (OpcText)name
                 select parent)
                .FirstOrDefault();
        }

        public IEnumerable<OpcNodeInfo> Parents()
        {
            lock (this.Context)
            {
                // Unloaded parents are produced by an inverse browse sequence over this node.
                if (!this.AreParentsLoaded())
                {
                    return new NodeBrowseSequence(
                        this,
                        OpcBrowseDirection.Inverse
                    );
                }

                return new ReadOnlyCollection<OpcNodeInfo>(
                    this.EnsureParents()
                );
            }
        }

        public IEnumerable<OpcNodeInfo> Parents(OpcNodeCategory category)
        {
            return this.Parents()
                        .Where(c => category.HasFlag(c.Category));
        }

        public IEnumerable<OpcNodeInfo> Parents(OpcReferenceType referenceType)
        {
            var context = this.Context;
            var referenceTypeId = OpcReferenceTypes.GetNodeId(referenceType);

            // Mirrors Children(OpcReferenceType), using inverse browsing and Parents() on the
            // fresh browse result.
            if (context.ReferenceTypeIds.Contains(referenceTypeId))
            {
                return
                    (from parent in this.Parents()
                     let parentReference = parent.Reference
                     where
                        !ContainerUnwrapper.a<Opc.Ua.ReferenceDescription>(parentReference).NodeId.IsAbsolute
                     let parentReferenceTypeId = parentReference.ReferenceTypeId
                     where
                        parentReferenceTypeId == referenceTypeId
                     select parent)
                    .ToArray();
            }

            var browseNode = new OpcBrowseNode(this.NodeId, context.Degree, referenceType);

            return
                (from parent in context.Client.BrowseNode(browseNode).Parents()
                 let parentReference = parent.Reference
                 where
                    !ContainerUnwrapper.a<Opc.Ua.ReferenceDescription>(parentReference).NodeId.IsAbsolute
                 select parent)
                 .ToArray();
        }

        /// <summary>
        /// Resets cached children first so the whole cached subtree forgets its state, then drops
        /// this node's children. Parents and attributes are cleared without recursion, and the
        /// cached parent field is kept. When no children list exists, the children-loaded flag is
        /// left untouched.
        /// </summary>
        void Reset()
        {
            var references = this.childrenChildren;

            if (references != null)
            {
                foreach (var reference in references)
                {
                    reference.Reset();
                }

                this.childrenChildren = null;
                this.IsChildrenChildrenReferenced = false;
            }

            this.childrenParents = null;
            this.IsChildrenParentsReferenced = false;
            this.childrenAttributes = null;
        }

        /// <summary>
        /// Takes the context lock so that clearing the caches cannot interleave with Attributes(),
        /// Children() or Parents() choosing their source.
        /// </summary>
        void HandleReset(object sender, EventArgs e)
        {
            lock (this.Context)
            {
                this.Reset();
            }
        }
    }
}

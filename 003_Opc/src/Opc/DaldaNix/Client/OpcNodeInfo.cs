using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Contains information about an OPC UA address space node, including values of the node attributes and the
    /// references to related nodes.
    /// </summary>
    [DebuggerDisplay("{Category}, Name = {Name}")]
    public class OpcNodeInfo : IOpcNodeInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly OpcBrowseNodeContext context;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<OpcAttributeInfo> attributeCache;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<OpcNodeInfo> childCache;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<OpcNodeInfo> parentCache;
        private readonly OpcReferenceDescription reference;
        private Boolean childrenLoaded;
        private Boolean parentsLoaded;
        private IOpcNodeInfo parentNode;
        private readonly OpcNodeInfo sourceNode;

        internal OpcNodeInfo(OpcBrowseNodeContext context, OpcReferenceDescription reference)
        {
            Guard.ThrowIfNullDeep(context, nameof(context), false);
            Guard.ThrowIfNullDeep(reference, nameof(reference), false);

            this.context = context;
            this.reference = reference;
        }

        internal OpcNodeInfo(OpcNodeInfo source, OpcReferenceDescription reference)
        {
            Guard.ThrowIfNullDeep(source, nameof(source), false);
            Guard.ThrowIfNullDeep(reference, nameof(reference), false);

            this.sourceNode = source;
            this.reference = reference;
        }

        /// <summary>
        /// Gets the node category that represents the formal semantic of the node using flags semantic to
        /// intuitively check membership without an explicit comparison.
        /// </summary>
        /// <returns>A bit mask where multiple values can be combined to filter nodes that fall into one or more category.</returns>
        /// <seealso cref="OpcBrowseNode.Category"/>
        public OpcNodeCategory Category => Reference.Category;
        /// <summary>
        /// Gets the context of the browse session that created the browse result with children and parents.
        /// </summary>
        /// <returns>The browse session.</returns>
        public OpcBrowseNodeContext Context => context ?? sourceNode.Context;
        /// <summary>
        /// Gets the localized name of the node.
        /// <para>
        /// The localized name (<see cref="Attribute(OpcAttribute)"/>) is often identical to the display name
        /// (<see cref="Name"/>) which is also contained in the node references (<see cref="Reference"/>).
        /// </para>
        /// </summary>
        /// <returns>The localized value of the node attribute at the <see cref="OpcAttribute.DisplayName"/> identifier.</returns>
        /// <seealso cref="Name"/>
        public OpcText DisplayName => Reference.DisplayName;
        /// <summary>
        /// Gets the node identifier of the OPC UA address space node to which the node information relates.
        /// </summary>
        /// <returns>The node identifier.</returns>
        OpcNodeId IOpcNodeInfo.Id => NodeId;
        /// <summary>
        /// Gets the localized description of the node.
        /// </summary>
        /// <returns>The localized value of the node attribute at the <see cref="OpcAttribute.Description"/> identifier.</returns>
        OpcText IOpcNodeInfo.Description => Attribute(OpcAttribute.Description)?.Value?.As<OpcText>(null);
        /// <summary>
        /// Gets the formal OPC UA address space browse name of the node with a namespace.
        /// <para>
        /// The browse name should be used to identify the node in code since it is an internal and globally unique
        /// identifier that is used to resolve and correlate references, such as <see cref="Reference"/> or
        /// <see cref="NodeId"/>. To support usage cases where the browse name should not be localized, it is
        /// recommended to use the browse name as a fallback identifier, when browsing nodes that are expected to
        /// have a browse name that is identical to their <see cref="DisplayName"/>.
        /// </para>
        /// </summary>
        /// <returns>The browse name of the node.</returns>
        /// <seealso cref="DisplayName"/>
        /// <seealso cref="Reference"/>
        /// <seealso cref="NodeId"/>
        public OpcName Name => Reference.Name;
        /// <summary>
        /// Gets the node identifier of the OPC UA address space node to which the node information relates.
        /// </summary>
        /// <returns>The node identifier.</returns>
        public OpcNodeId NodeId => Reference.NodeId;
        IOpcNodeInfo IOpcNodeInfo.Parent
        {
            get
            {
                // The result is cached in parentNode, so a parent assigned through SetParent takes
                // precedence and is never replaced by the source node.
                if ((parentNode == null) && (Reference.Direction == OpcReferenceDirection.Forward))
                {
                    parentNode = GetSourceNode();
                }
                return parentNode;
            }
        }
        /// <summary>
        /// Gets the browse response reference description of the OPC UA address space node to which the node
        /// information relates.
        /// </summary>
        /// <returns>The browse response reference description.</returns>
        public OpcReferenceDescription Reference => reference;
        String IOpcNodeInfo.SymbolicName => null;
        /// <summary>
        /// Gets the attribute information of the OPC UA address space node to which the node information relates
        /// using the specified attribute.
        /// </summary>
        /// <param name="attribute">The attribute identifier to get attribute information for.</param>
        /// <returns>The attribute information that matches the specified attribute; or <see langword="null" /> if
        /// the OPC UA address space node to which the node information information is unavailable.</returns>
        public OpcAttributeInfo Attribute(OpcAttribute attribute) => Attributes(attribute).FirstOrDefault();
        /// <summary>
        /// Gets the attribute information of the OPC UA address space node to which the node information relates
        /// using the specified browse name.
        /// </summary>
        /// <param name="browseName">The browse name of the attribute to get attribute information for.</param>
        /// <returns>The attribute information that matches the specified attribute; or <see langword="null" /> if
        /// the OPC UA address space node to which the node information information is unavailable.</returns>
        /// <exception cref="OpcEmptyValueArgumentException"><paramref name="browseName"/> is empty or <see langword="null" />.</exception>
        public OpcAttributeInfo Attribute(String browseName)
        {
            Guard.ThrowIfNullOrEmpty(browseName, nameof(browseName));
            return Attributes(browseName).FirstOrDefault();
        }
        /// <summary>
        /// Gets the collection of known attribute information of the OPC UA address space node to which the node
        /// information information relates.
        /// </summary>
        /// <returns>An enumerable set of attribute information of the OPC UA address space node to which the node
        /// information information relates.</returns>
        public IEnumerable<OpcAttributeInfo> Attributes()
        {
            // The shared context is the lock for the whole browse tree, so cache reads here and
            // cache clearing in any node of the tree cannot interleave.
            lock (Context)
            {
                // Until the cache has been created, the returned collection reads the attributes
                // lazily; afterwards a read-only wrapper over the live cache list is returned, so
                // later additions to that list show through it.
                if (attributeCache == null)
                    return new AttributeInfoCollection(this);
                return new ReadOnlyCollection<OpcAttributeInfo>(attributeCache);
            }
        }
        /// <summary>
        /// Gets the collection of known attribute information of the OPC UA address space node to which the node
        /// information relates using the specified attributes.
        /// </summary>
        /// <param name="attributes">An enumerable set of attribute identifiers to get attribute information for.</param>
        /// <returns>An enumerable set of attribute information of the OPC UA address space node to which the node
        /// information information relates.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="attributes"/> is <see langword="null"/>.</exception>
        public IEnumerable<OpcAttributeInfo> Attributes(IEnumerable<OpcAttribute> attributes)
        {
            Guard.ThrowIfNullDeep(attributes, nameof(attributes), false);
            // The identifiers are materialized once so a lazily evaluated argument is enumerated
            // only once rather than once per attribute.
            var identifiers = attributes.ToList();
            return new ReadOnlyCollection<OpcAttributeInfo>(Attributes().Where(a => identifiers.Contains(a.Identifier)).ToList());
        }
        /// <summary>
        /// Gets the collection of known attribute information of the OPC UA address space node to which the node
        /// information relates using the specified attributes.
        /// </summary>
        /// <param name="attributes">An array of attribute identifiers to get attribute information for.</param>
        /// <returns>An enumerable set of attribute information of the OPC UA address space node to which the node
        /// information information relates.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="attributes"/> is <see langword="null"/>.</exception>
        public IEnumerable<OpcAttributeInfo> Attributes(params OpcAttribute[] attributes)
        {
            Guard.ThrowIfNullDeep(attributes, nameof(attributes), false);
            return Attributes((IEnumerable<OpcAttribute>)attributes);
        }
        /// <summary>
        /// Gets the collection of known attribute information of the OPC UA address space node to which the node
        /// information relates using the specified attributes.
        /// </summary>
        /// <param name="browseNames">An enumerable set of attribute browse names to get attribute information for.</param>
        /// <returns>An enumerable set of attribute information of the OPC UA address space node to which the node
        /// information information relates.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="browseNames"/> is <see langword="null"/>.</exception>
        public IEnumerable<OpcAttributeInfo> Attributes(IEnumerable<String> browseNames)
        {
            Guard.ThrowIfNullDeep(browseNames, nameof(browseNames), false);
            var names = browseNames.ToList();
            // Attribute names are compared case-insensitively, unlike child names, which are
            // compared exactly.
            return new ReadOnlyCollection<OpcAttributeInfo>(Attributes().Where(a => names.Contains(a.Name, StringComparer.OrdinalIgnoreCase)).ToList());
        }
        /// <summary>
        /// Gets the collection of known attribute information of the OPC UA address space node to which the node
        /// information relates using the specified attributes.
        /// </summary>
        /// <param name="browseNames">An array of attribute browse names to get attribute information for.</param>
        /// <returns>An enumerable set of attribute information of the OPC UA address space node to which the node
        /// information information relates.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="browseNames"/> is <see langword="null"/>.</exception>
        public IEnumerable<OpcAttributeInfo> Attributes(params String[] browseNames)
        {
            Guard.ThrowIfNullDeep(browseNames, nameof(browseNames), false);
            return Attributes((IEnumerable<String>)browseNames);
        }
        /// <summary>
        /// Gets the value of an attribute of the OPC UA address space node to which the node information relates
        /// using the specified attribute.
        /// </summary>
        /// <param name="attribute">The attribute identifier to get attribute information for.</param>
        /// <returns>The value of the attribute; or <see langword="null" /> if the value is unavailable.</returns>
        public Object AttributeValue(OpcAttribute attribute) => Attribute(attribute)?.Value?.Value;
        /// <summary>
        /// Gets the typed value of an attribute of the OPC UA address space node to which the node information
        /// relates using the specified attribute.
        /// </summary>
        /// <typeparam name="T">The type of the expected attribute value.</typeparam>
        /// <param name="attribute">The attribute identifier to get attribute information for.</param>
        /// <returns>The typed value of the attribute; or <c>default</c> if the value is unavailable or the type does
        /// not match.</returns>
        public T AttributeValue<T>(OpcAttribute attribute) => Attribute(attribute)?.Value?.Value is T v ? v : default;
        IOpcNodeInfo IOpcNodeInfo.Child(OpcName name) => Child(name);
        IOpcNodeInfo IOpcNodeInfo.Child(OpcNamePath namePath) => Child(namePath);
        IEnumerable<IOpcNodeInfo> IOpcNodeInfo.Children()
        {
            foreach (var child in Children())
                yield return child;
        }
        /// <summary>
        /// Gets the child node with the specified name of the OPC UA address space node to which the node
        /// information relates.
        /// <para>
        /// A child matches if either its browse name (<see cref="Name"/>) or its localized display name
        /// (<see cref="DisplayName"/>) equals the specified name.
        /// </para>
        /// </summary>
        /// <param name="name">The child node browse name to get child node information for.</param>
        /// <returns>The child OPC UA address space node to which the node information relates that matches the
        /// specified name; otherwise <see langword="null" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
        public OpcNodeInfo Child(String name)
        {
            Guard.ThrowIfNullDeep(name, nameof(name), false);
            // A child matches on either its browse name text or its display name; the first match
            // in browse order wins, so a child whose display name equals another child's browse
            // name can shadow it.
            return Children().Select(a => new { Item = a, Name = a.Name.Value })
                             .Select(a => new { a.Item, a.Name, DisplayName = a.Item.DisplayName })
                             .Where(a => ((a.Name != null) && (a.Name == name)) || ((a.DisplayName != null) && (a.DisplayName == (OpcText)name)))
                             .Select(a => a.Item).FirstOrDefault();
        }
        /// <summary>
        /// Gets the child node with the specified browse name of the OPC UA address space node to which the node
        /// information relates.
        /// </summary>
        /// <param name="name">The child node browse name to get child node information for.</param>
        /// <returns>The child OPC UA address space node to which the node information relates that matches the
        /// specified name; otherwise <see langword="null" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="name"/> is <see langword="null"/>.</exception>
        public OpcNodeInfo Child(OpcName name)
        {
            Guard.ThrowIfNullDeep(name, nameof(name), false);
            // Unlike the string overload, this matches only the browse name, including its
            // namespace, and ignores the display name.
            return Children()
                .Select(a => new { Item = a, Name = a.Name })
                .Where(a => (a.Name != null) && (a.Name == name))
                .Select(a => a.Item).FirstOrDefault();
        }
        /// <summary>
        /// Gets the descendant node at the specified browse name path of the OPC UA address space node to which
        /// the node information relates.
        /// </summary>
        /// <param name="namePath">The child node path to get child node information for.</param>
        /// <returns>The child OPC UA address space node to which the node information relates that matches the
        /// specified name path; otherwise <see langword="null" />.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="namePath"/> is <see langword="null"/>.</exception>
        public OpcNodeInfo Child(OpcNamePath namePath)
        {
            Guard.ThrowIfNullDeep(namePath, nameof(namePath), false);
            // An empty path yields null rather than this node itself.
            if (namePath.Length == 0)
                return null;
            var child = this;
            // Each segment is resolved against the previous result, so every level may trigger a
            // browse; the walk stops at the first missing segment. For the path "A/B/C" with no
            // "B" under "A", the result is null after two lookups.
            for (int i = 0; i < namePath.Length; i++)
            {
                child = child.Child(namePath[i]);
                if (child == null)
                    return null;
            }
            return child;
        }

        /// <summary>
        /// Gets the complete collection of child nodes of the node.
        /// </summary>
        /// <returns>The collection of child nodes.</returns>
        public IEnumerable<OpcNodeInfo> Children()
        {
            lock (Context)
            {
                // Before the first full load the children are browsed lazily by an enumerator;
                // once loaded, a read-only view of the shared cache list is returned.
                if (childrenLoaded == false)
                    return new BrowseNodeEnumerator(this, OpcBrowseDirection.Forward);
                return new ReadOnlyCollection<OpcNodeInfo>(EnsureChildren());
            }
        }
        /// <summary>
        /// Gets the subset of child nodes which fall into the specified semantical category of the OPC UA address
        /// space node.
        /// <para>
        /// Type definition nodes of <see cref="OpcNodeClass.ReferenceType"/>, <see cref="OpcNodeClass.DataType"/>,
        /// <see cref="OpcNodeClass.ObjectType"/> and <see cref="OpcNodeClass.ObjectType"/> always share the same
        /// full categoty value <see cref="OpcNodeCategory.Type"/>, use the more detailed <see cref="Children(OpcReferenceType)"/>
        /// method overload instead to filter by particular node type.
        /// </para>
        /// </summary>
        /// <param name="category">A bit mask of semantical node categories.</param>
        /// <returns>The collection of child nodes.</returns>
        /// <seealso cref="Category"/>
        /// <seealso cref="OpcBrowseNode.Category"/>
        /// <seealso cref="Children(OpcReferenceType)"/>
        /// <seealso cref="Parents(OpcNodeCategory)"/>
        public IEnumerable<OpcNodeInfo> Children(OpcNodeCategory category)
        {
            // The filter keeps a node when its category is contained in the requested mask, so a
            // mask combining several categories returns nodes of any of them.
            return Children().Where(n => category.HasFlag(n.Category));
        }
        /// <summary>
        /// Gets the specified subset of child nodes of the node.
        /// </summary>
        /// <param name="referenceType">The reference type node to filter which subset of child nodes to return.</param>
        /// <returns>The collection of child nodes.</returns>
        public IEnumerable<OpcNodeInfo> Children(OpcReferenceType referenceType)
        {
            var context = Context;
            var referenceTypeId = OpcReferenceTypes.GetNodeId(referenceType);
            // If the context already browsed this reference type, the children are filtered
            // locally from the cached browse; otherwise a new browse restricted to that reference
            // type is sent to the server.
            if (context.ReferenceTypeIds.Contains(referenceTypeId))
            {
                // Nodes referenced by an absolute node id live on another server and are excluded
                // here, as in the server-side branch below.
                return (from r in Children()
                        where !ContainerExtensions.GetContent<ReferenceDescription>(r.Reference).NodeId.IsAbsolute
                        select new { Item = r, ReferenceTypeId = r.Reference.ReferenceTypeId }
                        into r
                        where r.ReferenceTypeId == referenceTypeId
                        select r.Item).ToArray();
            }
            // The new browse keeps the context's degree so the result has the same depth of detail
            // as the original browse.
            var browseNode = new OpcBrowseNode(NodeId, context.Degree, referenceType);
            return (context.Client.BrowseNode(browseNode)
                .Children()
                .Select(r => new { Item = r, Reference = r.Reference })
                .Where(a => !ContainerExtensions.GetContent<ReferenceDescription>(a.Reference).NodeId.IsAbsolute)
                .Select(a => a.Item))
                .ToArray();
        }
        /// <summary>
        /// Gets the complete collection of parent nodes of the node.
        /// </summary>
        /// <returns>The collection of parent node of the node.</returns>
        public IEnumerable<OpcNodeInfo> Parents()
        {
            lock (Context)
            {
                // Mirrors Children(): lazy inverse browse until loaded, then a read-only view of
                // the cache.
                if (parentsLoaded == false)
                    return new BrowseNodeEnumerator(this, OpcBrowseDirection.Inverse);
                return new ReadOnlyCollection<OpcNodeInfo>(EnsureParents());
            }
        }
        /// <summary>
        /// Gets the subset of parent nodes which fall into the specified semantical category of the OPC UA address
        /// space node.
        /// <para>
        /// Type definition nodes of <see cref="OpcNodeClass.ReferenceType"/>, <see cref="OpcNodeClass.DataType"/>,
        /// <see cref="OpcNodeClass.ObjectType"/> and <see cref="OpcNodeClass.ObjectType"/> always share the same
        /// full categoty value <see cref="OpcNodeCategory.Type"/>, use the more detailed <see cref="Parents(OpcReferenceType)"/>
        /// method overload instead to filter by particular node type.
        /// </para>
        /// </summary>
        /// <param name="category">A bit mask of semantical node categories.</param>
        /// <returns>The collection of parent nodes.</returns>
        /// <seealso cref="Category"/>
        /// <seealso cref="OpcBrowseNode.Category"/>
        /// <seealso cref="Parents(OpcReferenceType)"/>
        /// <seealso cref="Children(OpcNodeCategory)"/>
        public IEnumerable<OpcNodeInfo> Parents(OpcNodeCategory category)
        {
            return Parents().Where(n => category.HasFlag(n.Category));
        }
        /// <summary>
        /// Gets the specified subset of parent nodes of the node.
        /// </summary>
        /// <param name="referenceType">The reference type node to filter which subset of parent nodes to return.</param>
        /// <returns>The collection of parent nodes.</returns>
        public IEnumerable<OpcNodeInfo> Parents(OpcReferenceType referenceType)
        {
            var context = Context;
            var referenceTypeId = OpcReferenceTypes.GetNodeId(referenceType);
            // Same local-or-server strategy as Children(OpcReferenceType), using the inverse
            // browse results.
            if (context.ReferenceTypeIds.Contains(referenceTypeId))
            {
                return (from r in Parents()
                        where !ContainerExtensions.GetContent<ReferenceDescription>(r.Reference).NodeId.IsAbsolute
                        select new { Item = r, ReferenceTypeId = r.Reference.ReferenceTypeId }
                        into r
                        where r.ReferenceTypeId == referenceTypeId
                        select r.Item).ToArray();
            }
            var browseNode = new OpcBrowseNode(NodeId, context.Degree, referenceType);
            return (context.Client.BrowseNode(browseNode)
                .Parents()
                .Select(r => new { Item = r, Reference = r.Reference })
                .Where(a => !ContainerExtensions.GetContent<ReferenceDescription>(a.Reference).NodeId.IsAbsolute)
                .Select(a => a.Item))
                .ToArray();
        }
        /// <summary>
        /// Gets the parent node with the specified name of the OPC UA address space node to
        /// which the node information relates.
        /// <para>
        /// A parent matches if either its browse name (<see cref="Name"/>) or its localized display name
        /// (<see cref="DisplayName"/>) equals the specified name.
        /// </para>
        /// </summary>
        /// <param name="name">The parent node browse name to filter which node to return.</param>
        /// <returns>The parent node that matches the specified name; otherwise <see langword="null" />.</returns>
        public OpcNodeInfo Parent(String name)
        {
            Guard.ThrowIfNullDeep(name, nameof(name), false);
            return Parents().Select(a => new { Item = a, Name = a.Name.Value })
                            .Select(a => new { a.Item, a.Name, DisplayName = a.Item.DisplayName })
                            .Where(a => ((a.Name != null) && (a.Name == name)) || ((a.DisplayName != null) && (a.DisplayName == (OpcText)name)))
                            .Select(a => a.Item).FirstOrDefault();
        }

        /// <summary>
        /// Raised when the references of the address space change; clearing under the shared lock
        /// keeps enumerators of other nodes in the tree from reading half-cleared caches.
        /// </summary>
        private void HandleReferencesChanged(Object s, EventArgs e)
        {
            lock (Context)
            {
                ClearCaches();
            }
        }
        /// <summary>
        /// Callers must hold the context lock. Child caches are cleared recursively before the own
        /// list is dropped, because dropping the list first would lose the only references to the
        /// children to reset.
        /// </summary>
        private void ClearCaches()
        {
            var cachedChildren = childCache;
            if (cachedChildren != null)
            {
                foreach (var child in cachedChildren)
                {
                    child.ClearCaches();
                }
                // The loaded flag is reset only together with an existing child list; a node
                // without a child cache keeps its flag unchanged.
                childCache = null;
                SetChildrenLoaded(false);
            }
            parentCache = null;
            SetParentsLoaded(false);
            attributeCache = null;
        }

        /// <summary>
        /// Creates the cache list on first use; the loader fills this list in place, so any
        /// read-only view returned earlier shares it.
        /// </summary>
        internal List<OpcAttributeInfo> EnsureAttributes()
        {
            if (attributeCache == null)
                attributeCache = new List<OpcAttributeInfo>();
            return attributeCache;
        }
        /// <summary>
        /// Same lazy creation for the child cache; callers are expected to hold the context lock.
        /// </summary>
        internal List<OpcNodeInfo> EnsureChildren()
        {
            if (childCache == null)
                childCache = new List<OpcNodeInfo>();
            return childCache;
        }
        internal Boolean AreChildrenLoaded() => childrenLoaded;
        internal void SetChildrenLoaded(Boolean value) => childrenLoaded = value;
        internal IOpcNodeInfo GetParent() => parentNode;
        internal void SetParent(IOpcNodeInfo value) => parentNode = value;

        internal List<OpcNodeInfo> EnsureParents()
        {
            if (parentCache == null)
                parentCache = new List<OpcNodeInfo>();
            return parentCache;
        }
        internal Boolean AreParentsLoaded() => parentsLoaded;
        internal void SetParentsLoaded(Boolean value) => parentsLoaded = value;

        internal OpcNodeInfo GetSourceNode() => sourceNode;
    }
}

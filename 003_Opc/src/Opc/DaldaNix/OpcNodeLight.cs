/*
 * Wraps one NodeState and exposes it as an IOpcNodeInfo, reading attributes straight from the node
 * instead of from a typed model. The description, display name, id, browse name and parent
 * wrappers are cached in fields, and each is rebuilt on read once the node's current value no
 * longer matches it. Create is the factory behind Parent, Children and Child(OpcName), and it
 * picks the variable subclass for variable nodes, so navigation mostly yields further light
 * wrappers. Modelling rule and optional flags come from the ModellingRuleId of instance nodes.
 */
using Opc.Ua;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A light node info about a node without further structured node meta info.
    /// </summary>
    /// <remarks>
    /// With <see cref="OpcNodeLight"/> you can retrieve node information about
    /// a node in the address space, but you can only use the absolutely required
    /// node attributes. You should not directly instantiate this type. Depending on
    /// the node class this may return an inherited instance type. This type
    /// is used on every node class that does not provide structured meta data.
    /// The inherited type <see cref="OpcVariableNodeLight"/> provides information
    /// about the variable value if the node class is a variable node type.
    /// </remarks>
    [DebuggerDisplay("{Category}, Name = {DisplayName}")]
    internal class OpcNodeLight : IOpcNodeInfo, IOpcNodeModellingOrder,
        IOpcNodeContainer<NodeState>, IOpcContainer<NodeState>, IOpcContainer
    {
        /// <summary>
        /// The node that every member reads from; the guarded constructor keeps it non-null.
        /// </summary>
        private readonly NodeState content;
        /// <summary>
        /// Cached wrappers start null and are filled or replaced by their getters, so they reflect
        /// changes made to the node after this object was created.
        /// </summary>
        private OpcText description;
        private OpcText displayName;
        private OpcNodeId id;
        private OpcName name;
        private IOpcNodeInfo parent;

        /// <summary>
        /// Initializes an instance of <see cref="OpcNodeLight"/>.
        /// </summary>
        /// <param name="content">The node this node info is associated with.</param>
        protected OpcNodeLight(NodeState content)
        {
            Guard.NotNull(content, nameof(content), false);

            this.content = content;
        }

        #region IOpcNodeDetails Members

        public OpcNodeCategory Category
        {
            get { return (OpcNodeCategory)content.NodeClass; }
        }

        #endregion

        #region IOpcContainer Members

        NodeState IOpcContainer<NodeState>.Content
        {
            get { return content; }
        }

        object IOpcContainer.Content
        {
            get { return content; }
        }

        #endregion

        #region IOpcNodeInfo Members

        public OpcText Description
        {
            get
            {
                // The wrapper is rebuilt only when the LocalizedText it holds differs from the
                // node's current Description, so repeated reads reuse one object.
                if (((IOpcContainer<LocalizedText>)description).GetContent() != content.Description)
                    description = (OpcText)content.Description;

                return description;
            }
        }

        public OpcText DisplayName
        {
            get
            {
                if (((IOpcContainer<LocalizedText>)displayName).GetContent() != content.DisplayName)
                    displayName = (OpcText)content.DisplayName;

                return displayName;
            }
        }

        public OpcNodeId Id
        {
            get
            {
                // The id is exposed in presenter form, and it is re-wrapped whenever the node is
                // given a different NodeId.
                if (((IOpcContainer)id).GetContent() != content.NodeId)
                    id = content.NodeId.AsPresenter();

                return id;
            }
        }

        bool IOpcNodeModellingOrder.IsOptional
        {
            // Only instance nodes carry a ModellingRuleId; for any other node the cast yields
            // null, and that null is what gets compared with the Optional rule id.
            get { return (content as BaseInstanceState)?.ModellingRuleId == ObjectIds.ModellingRule_Optional; }
        }

        public OpcName Name
        {
            get
            {
                if (((IOpcContainer<QualifiedName>)name).GetContent() != content.BrowseName)
                    name = (OpcName)content.BrowseName;

                return name;
            }
        }

        public IOpcNodeInfo Parent
        {
            get
            {
                // Only instance nodes have a parent. When the state's Parent is null, whatever was
                // cached before, possibly null, is returned unchanged.
                var state = content as BaseInstanceState;

                if (state != null)
                {
                    var newParent = state.Parent;

                    if (newParent != null)
                    {
                        if (parent == null) {
                            parent = Create(newParent);
                        }
                        else
                        {
                            var parentNode = parent as OpcNodeLight;

                            // The cached parent is replaced only when it wraps a different
                            // NodeState than the one the node now points to.
                            if (parentNode != null && ((IOpcContainer<NodeState>)parentNode).GetContent() != newParent)
                                parent = Create(newParent);
                        }
                    }
                }

                return parent;
            }
        }

        OpcModellingRule? IOpcNodeModellingOrder.Rule
        {
            // For non-instance nodes a null rule id is converted and handed to OpcModellingRules
            // for the lookup.
            get { return OpcModellingRules.GetModellingRule((OpcNodeId)((content as BaseInstanceState)?.ModellingRuleId)); }
        }

        public String SymbolicName
        {
            get { return content.SymbolicName;  }
        }

        public OpcAttributeWriteAccess UserWriteAccess
        {
            get { return (OpcAttributeWriteAccess)content.UserWriteMask; }
        }

        public OpcAttributeWriteAccess WriteAccess
        {
            get { return (OpcAttributeWriteAccess)content.WriteMask; }
        }

        /// <summary>
        /// Variable nodes get OpcVariableNodeLight so their value information is available. Every
        /// other node class gets the plain wrapper.
        /// </summary>
        internal static OpcNodeLight Create(NodeState node)
        {
            if (node == null) { return null; }

            var variable = node as BaseVariableState;

            if (variable != null) {
                return new OpcVariableNodeLight(variable);
            }
            else {
                return new OpcNodeLight(node);
            }
        }

        public object AttributeValue(OpcAttribute attribute)
        {
            var dataValue = new DataValue();

            // The OpcAttribute value is passed directly as the numeric attribute id. The read uses
            // an empty context, no index range and a null data encoding, and fills a fresh
            // DataValue.
            content.ReadAttribute(OpcContext.Empty.GetContent(), (uint)attribute, NumericRange.Empty, null, dataValue);
            return new OpcValue(dataValue).Value;
        }

        public T AttributeValue<T>(OpcAttribute attribute)
        {
            var dataValue = new DataValue();

            content.ReadAttribute(OpcContext.Empty.GetContent(), (uint)attribute, NumericRange.Empty, null, dataValue);
            // Same read as above; OpcValue.As<T> then converts the value to the requested type.
            return new OpcValue(dataValue).As<T>();
        }

        public IOpcNodeInfo Child(string name)
        {
            Guard.NotNull(name, nameof(name), false);

            // A child matches when the name part of its browse name or its display-name text
            // equals the string exactly. For example, a child browsed as Temperature and displayed
            // as Temp is found by either string. The first match in GetChildren order wins.
            return content
                .GetChildren()
                .Select(child => new { Node = child, Name = child.BrowseName.Name })
                .Select(child => new { Child =child, DisplayName = child.Node.DisplayName.Text })
                .Where(ar => {
                    if (ar.Child.Name != null && ar.Child.Name == name) return true;
                    if (ar.DisplayName != null && ar.DisplayName == name) return true;
                    return false;
                })
                .Select(ar => (ar.Child.Node.GetNode() as IOpcNodeInfo) ?? OpcNodeLight.Create(ar.Child.Node))
                .FirstOrDefault();
        }

        public IOpcNodeInfo Child(OpcName name)
        {
            Guard.NotNull(name, nameof(name), false);

            // Unlike the string overload, the full qualified name is compared, so the same name in
            // another namespace does not match, and display names are ignored.
            var uaName = ((IOpcContainer<QualifiedName>)name).GetContent();

            foreach (var child in content.GetChildren())
            {
                if (child.BrowseName == uaName)
                    return Create(child);
            }

            return null;
        }

        public IOpcNodeInfo Child(OpcNamePath namePath)
        {
            Guard.NotNull(namePath, nameof(namePath), false);

            // An empty path yields null, not this node.
            if (namePath.Length == 0)
                return null;

            // start by using this node
            IOpcNodeInfo node = this;

            // loop through the browse path as long as we find nodes by using the names
            for (int i = 0; i < namePath.Length; i++)
            {
                // Each step searches only the children of the node found by the previous step. A
                // three-name path walks three levels and stops with null at the first name that is
                // not found.
                node = node.Child(namePath[i]);

                // unable to find the node with the name specified in namePath[i]
                if (node == null)
                    return null;
            }

            return node;
        }

        public IEnumerable<IOpcNodeInfo> Children()
        {
            // Enumeration is deferred, and each pass builds new wrappers rather than reusing
            // earlier ones.
            foreach (var child in content.GetChildren())
            {
                yield return Create(child);
            }
        }

        public IEnumerable<OpcReference> References()
        {
            foreach (IReference reference in content.GetReferences())
            {
                // References are wrapped lazily, one by one, as the sequence is enumerated.
                yield return new OpcReference(reference);
            }
        }

        #endregion
    }
}

using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides methods to create new <see cref="OpcNodeId"/> objects for <see cref="OpcNode"/> objects.
    /// </summary>
    public class OpcNominalNodeIdFactory : OpcNodeIdFactory
    {
        /// <summary>
        /// The separator is read only when an id is built under a parent, so a change affects only
        /// ids created afterwards.
        /// </summary>
        private Char m_separator;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNominalNodeIdFactory"/> class.
        /// </summary>
        public OpcNominalNodeIdFactory()
        {
            this.m_separator = OpcNodeId.DefaultSeparator;
        }

        /// <summary>
        /// Gets or sets the default <see cref="Char" /> used to separate string-based node identifiers.
        /// </summary>
        /// <value>
        /// The default <see cref="Char" /> used to separate string-based node identifiers.
        /// </value>
        public Char Separator
        {
            get => this.m_separator;
            set => this.m_separator = value;
        }

        /// <inheritdoc/>
        public override OpcNodeId Create(OpcContext context)
        {
            // With no node to name, the id falls back to a random Guid in the default namespace.
            return new OpcNodeId(Guid.NewGuid(), OpcNamespace.Default);
        }

        /// <inheritdoc/>
        public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace)
        {
            // A null namespace falls back to the default, as in the overload above.
            return new OpcNodeId(Guid.NewGuid(), nodeNamespace ?? OpcNamespace.Default);
        }

        /// <inheritdoc/>
        public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace, IOpcNodeInfo node)
        {
            // The node's own name is passed along; a derived factory can override the
            // four-argument overload and supply a different name.
            return this.Create(context, nodeNamespace, node, node?.Name);
        }

        /// <summary>
        /// Creates a new node id using the specified namespace and node name. If namespace is null, OpcNamespace.Default is used.
        /// </summary>
        protected virtual OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace, IOpcNodeInfo node, OpcName nodeName)
        {
            // There is nothing to name, so no id is produced, unlike the Guid-based overloads.
            if (node == null)
            {
                return null;
            }

            // A null name argument falls back to the node's own name.
            var nodeLocalName = nodeName ?? node.Name;

            // A node without a name keeps whatever id it already has instead of receiving a
            // generated one.
            if (OpcName.IsNullOrEmpty(nodeLocalName))
            {
                return node.Id;
            }

            var nodeParent = node.Parent;

            // From here on the namespace is never null.
            if (nodeNamespace == null) { nodeNamespace = OpcNamespace.Default; }

            // With the default namespace the child takes its parent's namespace, so it shares that
            // namespace; a root node keeps the namespace of its name.
            if (nodeNamespace.IsDefault)
            {
                if (nodeParent != null)
                {
                    nodeLocalName = new OpcName(nodeLocalName.Value, nodeParent.Id.Namespace);
                }
            }
            else if (nodeLocalName.Namespace != nodeNamespace)
            {
                nodeLocalName = new OpcName(nodeLocalName.Value, nodeNamespace);
            }

            // A root node is identified by its name alone; a child's id is built from its name,
            // the parent's id and the separator.
            return nodeParent == null
                 ? OpcNodeId.Of(nodeLocalName)
                 : OpcNodeId.Of(nodeLocalName, nodeParent.Id, this.m_separator);
        }

    }
}

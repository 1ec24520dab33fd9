using System;

namespace Opc.DaldaNix {
    /// <summary>
    /// Provides a factory that creates nominal OPC UA node identifier.
    /// </summary>
    public class OpcNominalNodeIdFactory : OpcNodeIdFactory {
        char nominalSeparator;

        /// <summary>Initializes a new instance of the <see cref="OpcNominalNodeIdFactory"/> class.</summary>
        public OpcNominalNodeIdFactory() {
            this.nominalSeparator = OpcNodeId.DefaultSeparator;
        }

        /// <summary>Gets or sets the character that is used to separate the parent node identifier and the node name for building a nominal node identifier.</summary>
        public char Separator {
            get => this.nominalSeparator;
            set => this.nominalSeparator = value;
        }


        /// <summary>Creates a node identifier within the given context.</summary>
        /// <param name="context">The context in which the node identifier is created or resolved.</param>
        /// <returns>The newly generated node identifier, or <c>null</c> if the node identifier could not be created.</returns>
        public override OpcNodeId Create(OpcContext context) => 
            new OpcNodeId(Guid.NewGuid(), OpcNamespace.Default);

        /// <summary>Creates a node identifier for the specified node namespace within the given context.</summary>
        /// <param name="context">The context in which the node identifier is created or resolved.</param>
        /// <param name="nodeNamespace">The namespace of the node being added.</param>
        /// <returns>The newly generated node identifier, or <c>null</c> if the node identifier could not be created.</returns>
        public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace) => 
            new OpcNodeId(Guid.NewGuid(), nodeNamespace ?? OpcNamespace.Default);

        /// <summary>Creates a node identifier for the specified node within the given context.</summary>
        /// <param name="context">The context in which the node identifier is created or resolved.</param>
        /// <param name="nodeNamespace">The namespace of the node being added.</param>
        /// <param name="node">The node data to use to create the identifier.</param>
        /// <returns>The newly generated node identifier, or <c>null</c> if the node identifier could not be created.</returns>
        public override OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace, IOpcNodeInfo node) {
            return Create(context, nodeNamespace, node, node?.Name);
        }

        /// <summary>Creates a node identifier for the specified node and its name within the given context.</summary>
        /// <param name="context">The context in which the node identifier is created or resolved.</param>
        /// <param name="nodeNamespace">The namespace of the node being added.</param>
        /// <param name="node">The node data to use to create the identifier.</param>
        /// <param name="nodeName">The name of the node to create the identifier for. May differ from name of the node data.</param>
        /// <returns>The newly generated node identifier, or <c>null</c> if the node identifier could not be created.</returns>
        protected virtual OpcNodeId Create(OpcContext context, OpcNamespace nodeNamespace, IOpcNodeInfo node, OpcName nodeName) {
            // Without node data there is nothing to name or fall back on, so the factory reports
            // failure with null.
            if (node == null) return null;

            // An explicit name wins over the node's own name, so a caller can give an identifier
            // that differs from the display name.
            var name = nodeName ?? node.Name;
            // With no usable name the node keeps the identifier it already has, which may itself
            // be null.
            if (OpcName.IsNullOrEmpty(name))
                return node.Id;

            // A null namespace is read as the default, so the branch below only has to handle two
            // cases.
            var parentNode = node.Parent;
            if (nodeNamespace == null)
                nodeNamespace = OpcNamespace.Default;

            // there is no indication of a specific namespace thus the namespace of the parent node is used for the name
            if (nodeNamespace.IsDefault) {
                // A root node under the default namespace keeps the name's own namespace
                // unchanged.
                if (parentNode != null)
                    name = new OpcName(name.Value, parentNode.Id.Namespace);
            }
            // the specified namespace differs from the namespace of the name thus the namespace must be explicitly used for the name
            else if (name.Namespace != nodeNamespace)
                name = new OpcName(name.Value, nodeNamespace);

            // A parent's identifier becomes a prefix joined by the separator, so the result
            // depends on the parent's id; a node without a parent is named by its name alone.
            return parentNode != null 
                ? OpcNodeId.Of(name, parentNode.Id, this.nominalSeparator)
                : OpcNodeId.Of(name);
        }
    }
}

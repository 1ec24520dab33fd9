namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// A builder for creating node references.
    /// </summary>
    public class OpcNodeReferenceSource
    {
        #region Construction / Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReferenceSource"/> class.
        /// </summary>
        public OpcNodeReferenceSource(IOpcNode node)
        {
            // The node and nodeId constructors each set one field; NodeId falls back to node.Id
            // when only the node is given.
            Guard.ThrowIfNullDeep(node, nameof(node), false);
            this.node = node;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReferenceSource"/> class.
        /// </summary>
        public OpcNodeReferenceSource(OpcNodeId nodeId)
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);
            this.nodeId = nodeId;
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the source node.
        /// </summary>
        public IOpcNode Node => this.node;

        /// <summary>
        /// Gets the source node ID.
        /// </summary>
        public OpcNodeId NodeId => this.nodeId ?? this.node?.Id;

        #endregion
        #region Non-Public Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object NodeDebugInfo => $"'{this.NodeId.ToString(OpcNodeIdFormat.Foundation)}'";

        #endregion
        #region Public Methods

        /// <summary>
        /// Adds a collection of references with optional type information to targets.
        /// </summary>
        public OpcNodeReference To(IEnumerable<OpcReference> references)
        {
            // The node form is preferred when present, so the resulting reference keeps the node
            // object instead of just its ID.
            return this.Node != null
                ? new OpcNodeReference(this.Node, references)
                : new OpcNodeReference(this.NodeId, references);
        }

        /// <summary>
        /// Adds a collection of references with optional type information to targets.
        /// </summary>
        public OpcNodeReference To(params OpcReference[] references)
        {
            return this.To((IEnumerable<OpcReference>)references);
        }

        /// <summary>
        /// Adds a bidirectional reference to the specified target node.
        /// </summary>
        public OpcNodeReferenceSet To(IOpcNode targetNode)
        {
            return this.To(targetNode, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Adds a bidirectional reference to the specified target node.
        /// </summary>
        public OpcNodeReferenceSet To(IOpcNode targetNode, OpcReferenceType referenceType)
        {
            return this.To(targetNode, OpcReferenceTypes.GetNodeId(referenceType));
        }

        /// <summary>
        /// Adds a bidirectional reference to the specified target node.
        /// </summary>
        public OpcNodeReferenceSet To(IOpcNode targetNode, OpcNodeId referenceTypeId)
        {
            // The bidirectional reference is asked for its entries for this source; the source
            // side of the pair comes from there.
            var reference = OpcNodeReference.To(targetNode, referenceTypeId);
            IEnumerable<OpcNodeReference> references = null;

            if (this.Node != null) {
                // The node overload is used when a node is present, so matching can depend on the
                // node rather than only its ID.
                references = reference.GetReferences(this.Node);
            }
            else {
                references = reference.GetReferences(this.NodeId);
            }

            return new OpcNodeReferenceSet(references);
        }

        /// <summary>
        /// Adds a bidirectional reference to the specified target node.
        /// </summary>
        public OpcNodeReferenceSet To(OpcNodeId targetNodeId)
        {
            return this.To(targetNodeId, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Adds a bidirectional reference to the specified target node.
        /// </summary>
        public OpcNodeReferenceSet To(OpcNodeId targetNodeId, OpcReferenceType referenceType)
        {
            return this.To(targetNodeId, OpcReferenceTypes.GetNodeId(referenceType));
        }

        /// <summary>
        /// Adds a bidirectional reference to the specified target node.
        /// </summary>
        public OpcNodeReferenceSet To(OpcNodeId targetNodeId, OpcNodeId referenceTypeId)
        {
            // This mirrors the node-target overload above, with the target given by ID.
            var reference = OpcNodeReference.To(targetNodeId, referenceTypeId);
            IEnumerable<OpcNodeReference> references = null;

            if (this.Node != null) {
                references = reference.GetReferences(this.Node);
            }
            else {
                references = reference.GetReferences(this.NodeId);
            }

            return new OpcNodeReferenceSet(references);
        }

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToChild(IOpcNode targetNode)
        {
            return this.ToChild(targetNode, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToChild(IOpcNode targetNode, OpcReferenceType referenceType)
        {
            // Each ToChild/ToParent call wraps one typed reference into a new OpcNodeReference
            // from this source; separate calls do not combine.
            var reference = OpcNodeReference.ToChild(targetNode, referenceType);
            return this.To(reference);
        }

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToChild(IOpcNode targetNode, OpcNodeId referenceTypeId)
        {
            var reference = OpcNodeReference.ToChild(targetNode, referenceTypeId);
            return this.To(reference);
        }

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToChild(OpcNodeId targetNodeId)
        {
            return this.ToChild(targetNodeId, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToChild(OpcNodeId targetNodeId, OpcReferenceType referenceType)
        {
            var reference = OpcNodeReference.ToChild(targetNodeId, referenceType);
            return this.To(reference);
        }

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToChild(OpcNodeId targetNodeId, OpcNodeId referenceTypeId)
        {
            var reference = OpcNodeReference.ToChild(targetNodeId, referenceTypeId);
            return this.To(reference);
        }

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToParent(IOpcNode targetNode)
        {
            return this.ToParent(targetNode, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToParent(IOpcNode targetNode, OpcReferenceType referenceType)
        {
            var reference = OpcNodeReference.ToParent(targetNode, referenceType);
            return this.To(reference);
        }

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToParent(IOpcNode targetNode, OpcNodeId referenceTypeId)
        {
            var reference = OpcNodeReference.ToParent(targetNode, referenceTypeId);
            return this.To(reference);
        }

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToParent(OpcNodeId targetNodeId)
        {
            return this.ToParent(targetNodeId, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToParent(OpcNodeId targetNodeId, OpcReferenceType referenceType)
        {
            var reference = OpcNodeReference.ToParent(targetNodeId, referenceType);
            return this.To(reference);
        }

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public OpcNodeReference ToParent(OpcNodeId targetNodeId, OpcNodeId referenceTypeId)
        {
            var reference = OpcNodeReference.ToParent(targetNodeId, referenceTypeId);
            return this.To(reference);
        }

        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // Throws through NodeDebugInfo if neither a node ID nor a node with an Id is present.
            return $"Reference from {this.NodeDebugInfo}";
        }

        #endregion
        #region Non-Public Members

        private readonly OpcNodeId nodeId;
        private readonly IOpcNode node;

        #endregion
    }
}

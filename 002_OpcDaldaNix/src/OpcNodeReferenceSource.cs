using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix {
    /// <summary>
    /// Allows to reference one node to another node or a specific node identifier.
    /// </summary>
    public class OpcNodeReferenceSource {

        /// <summary>
        /// Exactly one of these two fields is set, depending on which constructor was used.
        /// </summary>
        readonly OpcNodeId nodeId;
        readonly IOpcNode node;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReferenceSource"/> class.
        /// </summary>
        /// <param name="node">The node whose references are sourced from.</param>
        public OpcNodeReferenceSource(IOpcNode node) {
            // A null node is rejected, so Node is non-null for instances built from a node.
            ArgumentValidator.ThrowIfNull(node, nameof(node), false);

            this.node = node;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReferenceSource"/> class.
        /// </summary>
        /// <param name="nodeId">The identifier of the node whose references are sourced from.</param>
        public OpcNodeReferenceSource(OpcNodeId nodeId) {
            // A null identifier is rejected, so NodeId is non-null for instances built from an
            // identifier.
            ArgumentValidator.ThrowIfNull(nodeId, nameof(nodeId), false);
            
            this.nodeId = nodeId;
        }

        /// <summary>
        /// Gets the node this instance refers to.
        /// </summary>
        public IOpcNode Node => this.node;

        /// <summary>
        /// Gets the identifier of the node this instance refers to.
        /// </summary>
        public OpcNodeId NodeId => this.nodeId ?? this.Node?.Id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object NodeDebugInfo => ";" + this.NodeId.ToString(OpcNodeIdFormat.Foundation) + ";";

        /// <summary>
        /// Creates a new node reference of this instance using the references specified.
        /// </summary>
        /// <param name="references">The references to connect this instance.</param>
        /// <returns>
        /// A node reference of this instance using the <paramref name="references"/>.
        /// </returns>
        public OpcNodeReference To(IEnumerable<OpcReference> references) {
            // A node-backed source keeps the node object. Only an identifier-only source builds
            // the reference from NodeId.
            if (this.Node == null)
                return new OpcNodeReference(this.NodeId, references);
            else
                return new OpcNodeReference(this.Node, references);
        }

        /// <summary>
        /// Creates a new node reference of this instance using the references specified.
        /// </summary>
        /// <param name="references">The references to connect this instance.</param>
        /// <returns>
        /// A node reference of this instance using the <paramref name="references"/>.
        /// </returns>
        public OpcNodeReference To(params OpcReference[] references) {
            // The cast selects the IEnumerable overload. Without it, this call would bind back to
            // itself.
            return this.To((IEnumerable<OpcReference>)references);
        }

        /// <summary>
        /// Creates a new set of references that references each other directly
        /// using the type <see cref="OpcReferenceType.Organizes"/>.
        /// </summary>
        /// <param name="targetNode">The target node to connect this instance.</param>
        /// <returns>
        /// A set of node references containing the source reference and all additional
        /// reference to connect it.
        /// </returns>
        public OpcNodeReferenceSet To(IOpcNode targetNode) {
            // With no reference type given, Organizes is used.
            return this.To(targetNode, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a new set of references that references each other directly
        /// using the type <paramref name="referenceType"/>.
        /// </summary>
        /// <param name="targetNode">The target node to connect this instance.</param>
        /// <param name="referenceType">The reference type to connect this instance with the target.</param>
        /// <returns>
        /// A set of node references containing the source reference and all additional
        /// reference to connect it.
        /// </returns>
        public OpcNodeReferenceSet To(IOpcNode targetNode, OpcReferenceType referenceType) {
            // Converts the enum member to its node identifier so that all typed overloads share
            // the identifier-based path.
            return this.To(targetNode, OpcReferenceTypes.GetNodeId(referenceType));
        }

        /// <summary>
        /// Creates a new set of references that references each other directly
        /// using the type <paramref name="referenceTypeId"/>.
        /// </summary>
        /// <param name="targetNode">The target node to connect this instance.</param>
        /// <param name="referenceTypeId">The identifier of the reference type to connect this instance with the target.</param>
        /// <returns>
        /// A set of node references containing the source reference and all additional
        /// reference to connect it.
        /// </returns>
        public OpcNodeReferenceSet To(IOpcNode targetNode, OpcNodeId referenceTypeId) {
            // The reference is first built toward the target. The set is then taken from the
            // references it reports for this source.
            var reference = OpcNodeReference.To(targetNode, referenceTypeId);

            IEnumerable<OpcNodeReference> references = null;
            // Uses the identifier overload only when no node object exists, which matches the
            // lookup rule in OpcNodeReferenceSet.
            if (this.Node == null) {
                references = reference.GetReferences(this.NodeId);
            }
            else {
                references = reference.GetReferences(this.Node);
            }

            // The set wraps whatever sequence was returned, without copying it.
            return new OpcNodeReferenceSet(references);
        }

        /// <summary>
        /// Creates a new set of references that references each other directly
        /// using the type <see cref="OpcReferenceType.Organizes"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to connect this instance.</param>
        /// <returns>
        /// A set of node references containing the source reference and all additional
        /// reference to connect it.
        /// </returns>
        public OpcNodeReferenceSet To(OpcNodeId targetNodeId) {
            // With no reference type given, Organizes is used, the same default as the node-based
            // overload.
            return this.To(targetNodeId, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a new set of references that references each other directly
        /// using the type <paramref name="referenceType"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to connect this instance.</param>
        /// <param name="referenceType">The reference type to connect this instance with the target.</param>
        /// <returns>
        /// A set of node references containing the source reference and all additional
        /// reference to connect it.
        /// </returns>
        public OpcNodeReferenceSet To(OpcNodeId targetNodeId, OpcReferenceType referenceType) {
            return this.To(targetNodeId, OpcReferenceTypes.GetNodeId(referenceType));
        }

        /// <summary>
        /// Creates a new set of references that references each other directly
        /// using the type <paramref name="referenceTypeId"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to connect this instance.</param>
        /// <param name="referenceTypeId">The identifier of the reference type to connect this instance with the target.</param>
        /// <returns>
        /// A set of node references containing the source reference and all additional
        /// reference to connect it.
        /// </returns>
        public OpcNodeReferenceSet To(OpcNodeId targetNodeId, OpcNodeId referenceTypeId) {
            // Same steps as the node-target overload, but the target is known only by its
            // identifier.
            var reference = OpcNodeReference.To(targetNodeId, referenceTypeId);

            IEnumerable<OpcNodeReference> references = null;
            // The source is looked up by node when one exists and by identifier otherwise.
            if (this.Node == null) {
                references = reference.GetReferences(this.NodeId);
            }
            else {
                references = reference.GetReferences(this.Node);
            }

            return new OpcNodeReferenceSet(references);
        }
        #region Children

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNode"/>
        /// using the type <see cref="OpcReferenceType.Organizes"/>.
        /// </summary>
        /// <param name="targetNode">The target node to add as subordinated to this instance.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNode"/>.
        /// </returns>
        public OpcNodeReference ToChild(IOpcNode targetNode) {
            // Organizes is the default type for child links.
            return this.ToChild(targetNode, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNode"/>
        /// using the type <paramref name="referenceType"/>.
        /// </summary>
        /// <param name="targetNode">The target node to add as subordinated to this instance.</param>
        /// <param name="referenceType">The reference type to connect this instance with the target.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNode"/>.
        /// </returns>
        public OpcNodeReference ToChild(IOpcNode targetNode, OpcReferenceType referenceType) {
            // The child reference is built first and then attached to this source as a
            // single-element params array.
            return this.To(OpcNodeReference.ToChild(targetNode, referenceType));
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNode"/>
        /// using the type <paramref name="referenceTypeId"/>.
        /// </summary>
        /// <param name="targetNode">The target node to add as subordinated to this instance.</param>
        /// <param name="referenceTypeId">The identifier of the reference type to connect this instance with the target.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNode"/>.
        /// </returns>
        public OpcNodeReference ToChild(IOpcNode targetNode, OpcNodeId referenceTypeId) {
            return this.To(OpcNodeReference.ToChild(targetNode, referenceTypeId));
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNodeId"/>
        /// using the type <see cref="OpcReferenceType.Organizes"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to add as subordinated to this instance.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNodeId"/>.
        /// </returns>
        public OpcNodeReference ToChild(OpcNodeId targetNodeId) {
            // Organizes is the default type for child links to an identifier.
            return this.ToChild(targetNodeId, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNodeId"/>
        /// using the type <paramref name="referenceType"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to add as subordinated to this instance.</param>
        /// <param name="referenceType">The reference type to connect this instance with the target.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNodeId"/>.
        /// </returns>
        public OpcNodeReference ToChild(OpcNodeId targetNodeId, OpcReferenceType referenceType) {
            // Builds the child reference for the identifier and attaches it to this source.
            return this.To(OpcNodeReference.ToChild(targetNodeId, referenceType));
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNodeId"/>
        /// using the type <paramref name="referenceTypeId"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to add as subordinated to this instance.</param>
        /// <param name="referenceTypeId">The identifier of the reference type to connect this instance with the target.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNodeId"/>.
        /// </returns>
        public OpcNodeReference ToChild(OpcNodeId targetNodeId, OpcNodeId referenceTypeId) {
            return this.To(OpcNodeReference.ToChild(targetNodeId, referenceTypeId));
        }

        #endregion
        #region Parents

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNode"/>
        /// using the type <see cref="OpcReferenceType.Organizes"/>.
        /// </summary>
        /// <param name="targetNode">The target node to add as a parent to this instance.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNode"/>.
        /// </returns>
        public OpcNodeReference ToParent(IOpcNode targetNode) {
            // Organizes is the default type for parent links as well.
            return this.ToParent(targetNode, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNode"/>
        /// using the type <paramref name="referenceType"/>.
        /// </summary>
        /// <param name="targetNode">The target node to add as a parent to this instance.</param>
        /// <param name="referenceType">The reference type to connect this instance with the target.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNode"/>.
        /// </returns>
        public OpcNodeReference ToParent(IOpcNode targetNode, OpcReferenceType referenceType) {
            // Builds the parent reference for the target node and attaches it to this source.
            return this.To(OpcNodeReference.ToParent(targetNode, referenceType));
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNode"/>
        /// using the type <paramref name="referenceTypeId"/>.
        /// </summary>
        /// <param name="targetNode">The target node to add as a parent to this instance.</param>
        /// <param name="referenceTypeId">The identifier of the reference type to connect this instance with the target.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNode"/>.
        /// </returns>
        public OpcNodeReference ToParent(IOpcNode targetNode, OpcNodeId referenceTypeId) {
            return this.To(OpcNodeReference.ToParent(targetNode, referenceTypeId));
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNodeId"/>
        /// using the type <see cref="OpcReferenceType.Organizes"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to add as a parent to this instance.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNodeId"/>.
        /// </returns>
        public OpcNodeReference ToParent(OpcNodeId targetNodeId) {
            // Organizes is the default type for parent links to an identifier.
            return this.ToParent(targetNodeId, OpcReferenceType.Organizes);
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNodeId"/>
        /// using the type <paramref name="referenceType"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to add as a parent to this instance.</param>
        /// <param name="referenceType">The reference type to connect this instance with the target.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNodeId"/>.
        /// </returns>
        public OpcNodeReference ToParent(OpcNodeId targetNodeId, OpcReferenceType referenceType) {
            // Builds the parent reference for the identifier and attaches it to this source.
            return this.To(OpcNodeReference.ToParent(targetNodeId, referenceType));
        }

        /// <summary>
        /// Creates a reference referring the node to <paramref name="targetNodeId"/>
        /// using the type <paramref name="referenceTypeId"/>.
        /// </summary>
        /// <param name="targetNodeId">The target node identifier to add as a parent to this instance.</param>
        /// <param name="referenceTypeId">The identifier of the reference type to connect this instance with the target.</param>
        /// <returns>
        /// A node reference containing the source reference referring this instance
        /// to the target <paramref name="targetNodeId"/>.
        /// </returns>
        public OpcNodeReference ToParent(OpcNodeId targetNodeId, OpcNodeId referenceTypeId) {
            return this.To(OpcNodeReference.ToParent(targetNodeId, referenceTypeId));
        }
        #endregion

        /// <inheritdoc/>
        public override string ToString() {
            return string.Format("", this.NodeDebugInfo);
        }
    }
}

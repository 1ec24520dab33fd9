namespace Opc.DaldaNix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// A reference from the node to another node.
    /// </summary>
    public class OpcNodeReference
    : IOpcNodeReferenceAware
    {
        #region Construction / Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReference"/> class.
        /// </summary>
        public OpcNodeReference(IOpcNode node)
        : this(node, Array.Empty<OpcReference>())
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReference"/> class.
        /// </summary>
        public OpcNodeReference(IOpcNode node, IEnumerable<OpcReference> references)
        {
            // Exactly one of node and nodeId is set per instance; NodeId falls back to the node's
            // Id when the direct ID is absent.
            Guard.ThrowIfNullDeep(node, nameof(node), false);
            Guard.ThrowIfNullDeep(references, nameof(references), false);

            this.node = node;
            // The references are copied into a list here, so a lazy sequence is evaluated once and
            // later changes to the source do not show up.
            this.references = new OpcReferenceCollection(references.ToList());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReference"/> class.
        /// </summary>
        public OpcNodeReference(IOpcNode node, params OpcReference[] references)
        : this(node, (IEnumerable<OpcReference>)references)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReference"/> class.
        /// </summary>
        public OpcNodeReference(OpcNodeId nodeId)
        : this(nodeId, Array.Empty<OpcReference>())
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReference"/> class.
        /// </summary>
        public OpcNodeReference(OpcNodeId nodeId, IEnumerable<OpcReference> references)
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);
            Guard.ThrowIfNullDeep(references, nameof(references), false);

            this.nodeId = nodeId;
            // As with the node form, the input is materialised now rather than enumerated again
            // later.
            this.references = new OpcReferenceCollection(references.ToList());
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeReference"/> class.
        /// </summary>
        public OpcNodeReference(OpcNodeId nodeId, params OpcReference[] references)
        : this(nodeId, (IEnumerable<OpcReference>)references)
        { }

        #endregion
        #region Public Properties

        /// <summary>
        /// Gets the target node.
        /// </summary>
        public IOpcNode Node => this.node;

        /// <summary>
        /// Gets the target node ID.
        /// </summary>
        public OpcNodeId NodeId => this.nodeId ?? this.Node?.Id;

        /// <summary>
        /// Gets the collection of references with optional type information to other nodes.
        /// </summary>
        public OpcReferenceCollection References => this.references;

        #endregion
        #region Non-Public Properties

        /// <summary>
        /// Throws if neither a node ID nor a node with an Id is present, since ToString is called
        /// on a null NodeId.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string NodeDebugInfo => $"'{this.NodeId.ToString(OpcNodeIdFormat.Foundation)}'";

        #endregion
        #region Factory Methods

        /// <summary>
        /// Starts a fluent API declaration of a new node reference using the specified top node ID.
        /// </summary>
        public static OpcNodeReferenceSource From(OpcNodeId nodeId) =>
            new OpcNodeReferenceSource(nodeId);

        /// <summary>
        /// Starts a fluent API declaration of a new node reference using the specified top node.
        /// </summary>
        public static OpcNodeReferenceSource From(IOpcNode node) =>
            new OpcNodeReferenceSource(node);

        /// <summary>
        /// Starts a fluent API declaration of a new bidirectional reference to the specified target node.
        /// </summary>
        public static OpcBidirectionalReference To(IOpcNode targetNode) =>
            OpcNodeReference.To(targetNode, OpcReferenceType.Organizes);

        /// <summary>
        /// Starts a fluent API declaration of a new bidirectional reference to the specified target node.
        /// </summary>
        public static OpcBidirectionalReference To(IOpcNode targetNode, OpcReferenceType referenceType)
        {
            // The enum overloads resolve to a reference type node ID and then share one code path;
            // overloads without a type default to Organizes.
            return OpcNodeReference.To(targetNode, OpcReferenceTypes.GetNodeId(referenceType));
        }

        /// <summary>
        /// Starts a fluent API declaration of a new bidirectional reference to the specified target node.
        /// </summary>
        public static OpcBidirectionalReference To(IOpcNode targetNode, OpcNodeId referenceTypeId) =>
            new OpcBidirectionalReference(targetNode, referenceTypeId);

        /// <summary>
        /// Starts a fluent API declaration of a new bidirectional reference to the specified target node.
        /// </summary>
        public static OpcBidirectionalReference To(OpcNodeId targetNodeId) =>
            OpcNodeReference.To(targetNodeId, OpcReferenceType.Organizes);

        /// <summary>
        /// Starts a fluent API declaration of a new bidirectional reference to the specified target node.
        /// </summary>
        public static OpcBidirectionalReference To(OpcNodeId targetNodeId, OpcReferenceType referenceType)
        {
            return OpcNodeReference.To(targetNodeId, OpcReferenceTypes.GetNodeId(referenceType));
        }

        /// <summary>
        /// Starts a fluent API declaration of a new bidirectional reference to the specified target node.
        /// </summary>
        public static OpcBidirectionalReference To(OpcNodeId targetNodeId, OpcNodeId referenceTypeId) =>
            new OpcBidirectionalReference(targetNodeId, referenceTypeId);

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public static OpcReference ToChild(IOpcNode targetNode) =>
            OpcNodeReference.ToChild(targetNode, OpcReferenceType.Organizes);

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public static OpcReference ToChild(IOpcNode targetNode, OpcReferenceType referenceType) =>
            new OpcReference(targetNode, OpcReferenceDirection.ParentToChild, referenceType);

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public static OpcReference ToChild(IOpcNode targetNode, OpcNodeId referenceTypeId) =>
            new OpcReference(targetNode, OpcReferenceDirection.ParentToChild, referenceTypeId);

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public static OpcReference ToChild(OpcNodeId targetNodeId) =>
            OpcNodeReference.ToChild(targetNodeId, OpcReferenceType.Organizes);

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node.
        /// </summary>
        public static OpcReference ToChild(OpcNodeId targetNodeId, OpcReferenceType referenceType) =>
            new OpcReference(targetNodeId, OpcReferenceDirection.ParentToChild, referenceType);

        /// <summary>
        /// Creates a new parent-to-child reference to the specified target node ID.
        /// </summary>
        public static OpcReference ToChild(OpcNodeId targetNodeId, OpcNodeId referenceTypeId) =>
            new OpcReference(targetNodeId, OpcReferenceDirection.ParentToChild, referenceTypeId);

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public static OpcReference ToParent(IOpcNode targetNode) =>
            OpcNodeReference.ToParent(targetNode, OpcReferenceType.Organizes);

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public static OpcReference ToParent(IOpcNode targetNode, OpcReferenceType referenceType) =>
            new OpcReference(targetNode, OpcReferenceDirection.ChildToParent, referenceType);

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public static OpcReference ToParent(IOpcNode targetNode, OpcNodeId referenceTypeId) =>
            new OpcReference(targetNode, OpcReferenceDirection.ChildToParent, referenceTypeId);

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public static OpcReference ToParent(OpcNodeId targetNodeId) =>
            OpcNodeReference.ToParent(targetNodeId, OpcReferenceType.Organizes);

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node.
        /// </summary>
        public static OpcReference ToParent(OpcNodeId targetNodeId, OpcReferenceType referenceType) =>
            new OpcReference(targetNodeId, OpcReferenceDirection.ChildToParent, referenceType);

        /// <summary>
        /// Creates a new child-to-parent reference to the specified target node ID.
        /// </summary>
        public static OpcReference ToParent(OpcNodeId targetNodeId, OpcNodeId referenceTypeId) =>
            new OpcReference(targetNodeId, OpcReferenceDirection.ChildToParent, referenceTypeId);

        #endregion
        #region Interface: IOpcNodeReferenceAware

        /// <summary>
        /// A single node reference is its own only universal entry, so it merges into a map like
        /// any other set.
        /// </summary>
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferences()
        {
            yield return this;
        }

        /// <summary>
        /// Nothing is returned for a given node or ID, so this type adds nothing to node-specific
        /// lookups in BuildReferenceMap.
        /// </summary>
        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferences(IOpcNode node)
        {
            yield break;
        }

        IEnumerable<OpcNodeReference> IOpcNodeReferenceAware.GetReferences(OpcNodeId nodeId)
        {
            yield break;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Returns a string that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // The wording depends on the count: zero, one with its type and target, or just the
            // number for more.
            OpcReferenceCollection references = this.References;

            if (references.Count == 0) {
                return $"Reference from {this.NodeDebugInfo} to no references";
            }

            if (references.Count == 1) {
                var reference = references[0];
                return $"{reference.TypeDebugInfo}-Reference from {this.NodeDebugInfo} to {reference.TargetDebugInfo}";
            }

            return $"Reference from {this.NodeDebugInfo} to {references.Count} references";
        }

        #endregion
        #region Non-Public Members

        private readonly OpcNodeId nodeId;
        private readonly IOpcNode node;
        private readonly OpcReferenceCollection references;

        /// <summary>
        /// Returns the same map shape that the reference collection builds: stack node ID to a list
        /// of stack references.
        /// </summary>
        internal delegate IDictionary<Opc.Ua.NodeId, IList<Opc.Ua.IReference>> ReferenceMapFactory();

        #endregion
    }
}

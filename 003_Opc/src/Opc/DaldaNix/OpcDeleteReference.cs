using System.Diagnostics;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an operation to delete an existing reference between two
    /// OPC server nodes.
    /// </summary>
    [DebuggerDisplay("Delete.Reference: {NodeId} <- {ReferenceType} -> {TargetNodeId}")]
    public class OpcDeleteReference :
        OpcNodeServiceCommand
    {
        /// <summary>
        /// Null means both directions, which maps to a bidirectional delete.
        /// </summary>
        private readonly OpcReferenceDirection? _direction;
        private readonly OpcNodeId _referenceTypeId;
        private readonly OpcNodeId _targetNodeId;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReference"/>
        /// class, with the identifier of the node to relate to the target as
        /// well as the identifier of the target.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the source
        /// node to relate to the target node.</param>
        /// <param name="targetNodeId">The <see cref="OpcNodeId"/> of the
        /// target node for which to remove the reference.</param>
        public OpcDeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId) :
            this(nodeId, targetNodeId, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReference"/>
        /// class, with the identifier of the node to relate to the target,
        /// the identifier of the target, and the direction of the relation.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the source
        /// node to relate to the target node.</param>
        /// <param name="targetNodeId">An <see cref="OpcNodeId"/> of the target
        /// node for which to remove the reference.</param>
        /// <param name="direction">An <see cref="OpcReferenceDirection"/>
        /// value specifying the direction for the reference between the
        /// source and target nodes." /></param>
        public OpcDeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction) :
            this(nodeId, targetNodeId, direction, OpcReferenceType.Organizes)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReference"/>
        /// class, with the identifier of the node to relate to the target,
        /// the identifier of the target, and the direction of the relation.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the source
        /// node to relate to the target node.</param>
        /// <param name="targetNodeId">An <see cref="OpcNodeId"/> of the target
        /// node for which to remove the reference.</param>
        /// <param name="referenceType">An <see cref="OpcReferenceType"/> value
        /// specifying the type of the reference between the source and target
        /// nodes.</param>
        /// <param name="direction">An <see cref="OpcReferenceDirection"/>
        /// value specifying the direction for the reference between the
        /// source and target nodes." /></param>
        public OpcDeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcReferenceType referenceType) :
            this(nodeId, targetNodeId, direction, OpcReferenceTypes.GetNodeId(referenceType))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReference"/>
        /// class, with the identifier of the node to relate to the target,
        /// the identifier of the target, and the direction of the relation.
        /// </summary>
        /// <param name="nodeId">The <see cref="OpcNodeId"/> of the source
        /// node to relate to the target node.</param>
        /// <param name="targetNodeId">An <see cref="OpcNodeId"/> of the target
        /// node for which to remove the reference.</param>
        /// <param name="referenceTypeId">An <see cref="OpcNodeId"/> specifying
        /// the identifier for the type of the reference between the source and
        /// target nodes.</param>
        /// <param name="direction">An <see cref="OpcReferenceDirection"/>
        /// value specifying the direction for the reference between the
        /// source and target nodes." /></param>
        public OpcDeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcNodeId referenceTypeId) :
            base(nodeId)
        {
            // Null and null-identifier checks apply to the target and the reference type; the
            // source node is left to the base class.
            Guard.ThrowIfNullDeep(targetNodeId, "targetNodeId", false);
            Guard.ThrowIfNullDeep(referenceTypeId, "referenceTypeId", false);

            this.DenyNullIdentifier(targetNodeId, "targetNodeId");
            this.DenyNullIdentifier(referenceTypeId, "referenceTypeId");

            // Setup attribute properties.
            _targetNodeId   = targetNodeId;
            _direction      = direction;
            _referenceTypeId = referenceTypeId;
        }

        /// <summary>
        /// Gets the direction for the reference between the source and target
        /// nodes.
        /// </summary>
        public OpcReferenceDirection? Direction
        {
            get { return _direction; }
        }

        /// <summary>
        /// Gets the <see cref="OpcReferenceType"/> type for the reference
        /// between the source and target nodes.
        /// </summary>
        public OpcReferenceType ReferenceType
        {
            get
            {
                // A type identifier that is not a known reference type falls back to the enum's
                // default member.
                OpcReferenceType? type = OpcReferenceTypes.GetReferenceType(this.ReferenceTypeId);
                return type.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> of the
        /// <see cref="OpcReferenceType"/> type for the reference between the
        /// source and target nodes.
        /// </summary>
        public OpcNodeId ReferenceTypeId
        {
            get { return _referenceTypeId; }
        }

        /// <summary>
        /// Gets the <see cref="OpcNodeId"/> of the target node.
        /// </summary>
        public OpcNodeId TargetNodeId
        {
            get { return _targetNodeId; }
        }

        // Internal API:

        internal DeleteReferencesItem CreateDeleteReferencesItem(IOpcNamespaceResolver resolver)
        {
            DeleteReferencesItem deleteReferencesItem = new DeleteReferencesItem();
            // Null direction deletes both the forward and the inverse reference.
            deleteReferencesItem.DeleteBidirectional = (this.Direction == null);
            // IsForward is true for bidirectional and ParentToChild, and false only for
            // ChildToParent.
            deleteReferencesItem.IsForward           =
                (this.Direction == null) ||
                (this.Direction == OpcReferenceDirection.ParentToChild);
            // Source and target are resolved against the namespace resolver, but the reference
            // type identifier is passed through as is.
            deleteReferencesItem.SourceNodeId        = ((IOpcContainer<Opc.Ua.NodeId>)(this.NodeId?.Resolve(resolver)))?.Content;
            deleteReferencesItem.TargetNodeId        = ((IOpcContainer<Opc.Ua.NodeId>)(this.TargetNodeId?.Resolve(resolver)))?.Content;
            deleteReferencesItem.ReferenceTypeId     = ((IOpcContainer<Opc.Ua.NodeId>)this.ReferenceTypeId)?.Content;
            return deleteReferencesItem;
        }
    }
}

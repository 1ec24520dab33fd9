using System;
using System.Diagnostics;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA command item composing a reference between two nodes
    /// that should be deleted.
    /// </summary>
    [DebuggerDisplay("Delete.Reference: {NodeId} <- {ReferenceType} -> {TargetNodeId}")]
    public class OpcDeleteReference
        : OpcNodeServiceCommand
    {
        private readonly OpcReferenceDirection? direction;
        private readonly OpcNodeId referenceTypeId;
        private readonly OpcNodeId targetNodeId;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReference" /> class using it's node,
        /// target node above the references to add and the name of the reference to use.
        /// A 'Organizes' reference type will be used with this constructor.
        /// </summary>
        /// <param name="nodeId">The source node to delete the reference to.</param>
        /// <param name="targetNodeId">The target node to delete the reference to.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="targetNodeId" /> cannot be <c>null</c>.
        /// </exception>
        public OpcDeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId)
            : this(nodeId, targetNodeId, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReference" /> class using it's source node,
        /// target node, the direction of the reference between the nodes, and the reference type.
        /// A 'Organizes' reference type is used with this constructor.
        /// </summary>
        /// <param name="nodeId">The source node to delete the reference to.</param>
        /// <param name="targetNodeId">The target node to delete the reference to.</param>
        /// <param name="direction">The relative direction of the source and target node.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="targetNodeId" /> cannot be <c>null</c>.
        /// </exception>
        public OpcDeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction)
            : this(nodeId, targetNodeId, direction, OpcReferenceType.Organizes)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReference" /> class using it's source node,
        /// target node, the direction of the reference between the nodes, and the reference type.
        /// </summary>
        /// <param name="nodeId">The source node to delete the reference to.</param>
        /// <param name="targetNodeId">The target node to delete the reference to.</param>
        /// <param name="direction">The relative direction of the source and target node.</param>
        /// <param name="referenceType">The reference type to use.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="targetNodeId" /> cannot be <c>null</c>.
        /// </exception>
        public OpcDeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcReferenceType referenceType)
            // Delegate to next constructor.
            : this(nodeId, targetNodeId, direction, OpcReferenceTypes.GetNodeId(referenceType))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReference" /> class using it's source node,
        /// target node, the direction of the reference between the nodes, and the reference type.
        /// </summary>
        /// <param name="nodeId">The source node to delete the reference to.</param>
        /// <param name="targetNodeId">The target node to delete the reference to.</param>
        /// <param name="direction">The relative direction of the source and target node.</param>
        /// <param name="referenceTypeId">The reference type to use.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="targetNodeId" /> cannot be <c>null</c>.
        /// </exception>
        public OpcDeleteReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection? direction, OpcNodeId referenceTypeId)
            : base(nodeId)
        {
            // Both identifiers must be non-null and must not have a null identifier value. The
            // source node id is checked only by the base.
            ArgumentGuard.NotNull(targetNodeId, ResourceStringCache.Lookup(414792052), false);
            ArgumentGuard.NotNull(referenceTypeId, ResourceStringCache.Lookup(414791351), false);
            
            DenyNullIdentifier(targetNodeId, ResourceStringCache.Lookup(414792052));
            DenyNullIdentifier(referenceTypeId, ResourceStringCache.Lookup(414791351));

            this.targetNodeId = targetNodeId;
            this.direction = direction;
            this.referenceTypeId = referenceTypeId;
        }

        /// <summary>
        /// Gets the relative direction of the source and target nodes.
        /// </summary>
        public OpcReferenceDirection? Direction
        {
            get { return direction; }
        }

        /// <summary>
        /// Gets a value that represents the name of the delete references.
        /// </summary>
        /// <remarks>
        /// The reference type is a built-in foundation reference type such as an OPC 10000-3 reference type.
        /// </remarks>
        public OpcReferenceType ReferenceType
        {
            // Get the built-in reference type from the node identifier.
            get { return OpcReferenceTypes.GetReferenceType(ReferenceTypeId).GetValueOrDefault(); }
        }

        /// <summary>
        /// Gets a value that represents the name of the delete references.
        /// </summary>
        /// <remarks>
        /// The reference type is a built-in foundation reference type such as an OPC 10000-3 reference type.
        /// </remarks>
        public OpcNodeId ReferenceTypeId
        {
            get { return referenceTypeId; }
        }

        /// <summary>
        /// Gets the target node of the reference to update.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcNodeId" /> that identifies the target node of the reference.
        /// </returns>
        public OpcNodeId TargetNodeId
        {
            get { return targetNodeId; }
        }

        /// <summary>
        /// Converts the reference to delete to an internal OPC UA structure.
        /// </summary>
        /// <returns>The internal reference to delete.</returns>
        internal Opc.Ua.DeleteReferencesItem ToDeleteReferencesItem(IOpcNamespaceResolver resolver)
        {
            var result = new Opc.Ua.DeleteReferencesItem();
            // A null direction means both directions are deleted. In that case IsForward is set to
            // true.
            result.DeleteBidirectional = Direction == null;
            result.IsForward = Direction == null || Direction == OpcReferenceDirection.ParentToChild;

            var sourceId = NodeId;
            result.SourceNodeId = (object)sourceId == null
                ? null
                : ContainerUnwrapper.Unwrap((IOpcContainer<Opc.Ua.NodeId>)sourceId.Resolve(resolver))?.Content;

            var targetId = TargetNodeId;
            result.TargetNodeId = (object)targetId == null
                ? null
                : ContainerUnwrapper.Unwrap((IOpcContainer<Opc.Ua.NodeId>)targetId.Resolve(resolver))?.Content;

            // The reference type id is resolved like the source and target, so a custom type given
            // by namespace URI gets the server's index.
            result.ReferenceTypeId = ContainerUnwrapper.Unwrap((IOpcContainer<Opc.Ua.NodeId>)ReferenceTypeId.Resolve(resolver))?.Content;
            return result;
        }
    }
}

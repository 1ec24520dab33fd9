using System;
using System.Diagnostics;
using Opc.Ua;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix {
    /// <summary>
    /// This class represents the parameter of a 'AddReferences' request.
    /// This is used by the <see cref="OpcClient.AddReferences(OpcAddReference[])" /> method.
    /// </summary>
    [DebuggerDisplay("Add.Reference: {NodeId} <- {ReferenceType} -> {TargetNodeId}")]
    public class OpcAddReference : OpcNodeServiceCommand {
        OpcReferenceDirection direction;
        OpcNodeId referenceTypeId;
        OpcNodeCategory targetCategory;
        OpcNodeId targetId;
        Uri targetServerUri;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddReference"/> class.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="targetNodeCategory">Specify the category of the node to link to.</param>
        public OpcAddReference(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcNodeCategory targetNodeCategory)
            : this(nodeId, targetNodeId, targetNodeCategory, OpcReferenceDirection.ParentToChild) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddReference" /> class.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="targetNodeCategory">Specify the category of the node to link to.</param>
        /// <param name="direction">Specify the direction of reference from the parent/owner node.</param>
        public OpcAddReference(
            OpcNodeId nodeId,
            OpcNodeId targetNodeId,
            OpcNodeCategory targetNodeCategory,
            OpcReferenceDirection direction)
            : this(nodeId, targetNodeId, targetNodeCategory, direction, OpcReferenceType.Organizes) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddReference" /> class.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="targetNodeCategory">Specify the category of the node to link to.</param>
        /// <param name="direction">Specify the reference direction.</param>
        /// <param name="referenceType">Specify the reference type.</param>
        public OpcAddReference(
            OpcNodeId nodeId,
            OpcNodeId targetNodeId,
            OpcNodeCategory targetNodeCategory,
            OpcReferenceDirection direction,
            OpcReferenceType referenceType)
            : this(nodeId, targetNodeId, targetNodeCategory, direction, OpcReferenceTypes.GetNodeId(referenceType)) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAddReference" /> class.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="targetNodeCategory">Specify the category of the node to link to.</param>
        /// <param name="direction">Specify the reference direction.</param>
        /// <param name="referenceTypeId">Specify the ID of the reference type.</param>
        public OpcAddReference(
            OpcNodeId nodeId,
            OpcNodeId targetNodeId,
            OpcNodeCategory targetNodeCategory,
            OpcReferenceDirection direction,
            OpcNodeId referenceTypeId)
            : base(nodeId) {
            // A null target or reference type ID is rejected here so that the conversion to the
            // wire item never has to handle a missing target or reference type.
            ArgumentChecker.ThrowIfNullDeep(targetNodeId, nameof(targetNodeId), false);
            ArgumentChecker.ThrowIfNullDeep(referenceTypeId, nameof(referenceTypeId), false);
            // Both IDs must also carry a real identifier, because an ID that is present but empty
            // would reach the server as a link to no node.
            DenyNullIdentifier(targetNodeId, nameof(targetNodeId));
            DenyNullIdentifier(referenceTypeId, nameof(referenceTypeId));

            // The target server URI is not a constructor argument. It stays null, meaning a local
            // target, until the property is set.
            targetId = targetNodeId;
            targetCategory = targetNodeCategory;
            this.direction = direction;
            this.referenceTypeId = referenceTypeId;
        }

        /// <summary>
        /// Determines the reference direction.
        /// </summary>
        public OpcReferenceDirection Direction => direction;

        /// <summary>
        /// Gets the reference type.
        /// </summary>
        public OpcReferenceType ReferenceType => OpcReferenceTypes.GetReferenceType(ReferenceTypeId) ?? default;

        /// <summary>
        /// Gets the ID of the reference type.
        /// </summary>
        public OpcNodeId ReferenceTypeId => referenceTypeId;

        /// <summary>
        /// Gets the target node category.
        /// </summary>
        public OpcNodeCategory TargetNodeCategory
            => targetCategory;

        /// <summary>
        /// Determines the target node ID.
        /// </summary>
        public OpcNodeId TargetNodeId => targetId;

        /// <summary>
        /// URI of the target server when the target is remote node instead of local node.
        /// </summary>
        public Uri TargetServerUri {
            // A null value means the target is a node on the same server. Any other URI is sent as
            // its string form.
            get { return targetServerUri; }
            set { targetServerUri = value; }
        }

        /// <summary>
        /// Create an <see cref="OpcAddReference" /> object to link the nodes.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        public static OpcAddReference ToObject(OpcNodeId nodeId, OpcNodeId targetNodeId) {
            // These factory methods differ from the constructors only by fixing the target
            // category. They use Organizes and ParentToChild unless the caller passes a direction
            // or reference type.
            return new OpcAddReference(nodeId, targetNodeId, OpcNodeCategory.Object);
        }

        /// <summary>
        /// Create an <see cref="OpcAddReference" /> object to link the nodes.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="direction">Specify the direction of reference from the parent/owner node.</param>
        public static OpcAddReference ToObject(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection direction) {
            return new OpcAddReference(nodeId, targetNodeId, OpcNodeCategory.Object, direction);
        }

        /// <summary>
        /// Create an <see cref="OpcAddReference" /> object to link the nodes.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="direction">Specify the reference direction.</param>
        /// <param name="referenceType">Specify the reference type.</param>
        public static OpcAddReference ToObject(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection direction, OpcReferenceType referenceType) {
            return new OpcAddReference(nodeId, targetNodeId, OpcNodeCategory.Object, direction, referenceType);
        }

        /// <summary>
        /// Create an <see cref="OpcAddReference" /> object to link the nodes.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="direction">Specify the reference direction.</param>
        /// <param name="referenceTypeId">Specify the ID of the reference type.</param>
        public static OpcAddReference ToObject(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection direction, OpcNodeId referenceTypeId) {
            return new OpcAddReference(nodeId, targetNodeId, OpcNodeCategory.Object, direction, referenceTypeId);
        }

        /// <summary>
        /// Create an <see cref="OpcAddReference" /> object to link the nodes.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        public static OpcAddReference ToVariable(OpcNodeId nodeId, OpcNodeId targetNodeId) {
            return new OpcAddReference(nodeId, targetNodeId, OpcNodeCategory.Variable);
        }

        /// <summary>
        /// Create an <see cref="OpcAddReference" /> object to link the nodes.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="direction">Specify the direction of reference from the parent/owner node.</param>
        public static OpcAddReference ToVariable(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection direction) {
            return new OpcAddReference(nodeId, targetNodeId, OpcNodeCategory.Variable, direction);
        }

        /// <summary>
        /// Create an <see cref="OpcAddReference" /> object to link the nodes.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="direction">Specify the reference direction.</param>
        /// <param name="referenceType">Specify the reference type.</param>
        public static OpcAddReference ToVariable(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection direction, OpcReferenceType referenceType) {
            return new OpcAddReference(nodeId, targetNodeId, OpcNodeCategory.Variable, direction, referenceType);
        }

        /// <summary>
        /// Create an <see cref="OpcAddReference" /> object to link the nodes.
        /// </summary>
        /// <param name="nodeId">Specify the ID of the node to apply the add operation.</param>
        /// <param name="targetNodeId">Specify the ID of the node to link to.</param>
        /// <param name="direction">Specify the reference direction.</param>
        /// <param name="referenceTypeId">Specify the ID of the reference type.</param>
        public static OpcAddReference ToVariable(OpcNodeId nodeId, OpcNodeId targetNodeId, OpcReferenceDirection direction, OpcNodeId referenceTypeId) {
            return new OpcAddReference(nodeId, targetNodeId, OpcNodeCategory.Variable, direction, referenceTypeId);
        }

        /// <summary>
        /// Converts this request into the stack's AddReferencesItem. Source and target IDs are
        /// resolved against the namespace resolver so that namespace URIs become server indices.
        /// The reference type ID is resolved the same way.
        /// </summary>
        internal AddReferencesItem ToReferencesItem(IOpcNamespaceResolver namespaceResolver) {
            // IsForward is true only for ParentToChild. Every other direction is sent as an
            // inverse reference. The target category is cast directly to NodeClass, so the two
            // enums must keep the same numeric values.
            return new AddReferencesItem {
                IsForward = Direction == OpcReferenceDirection.ParentToChild,
                SourceNodeId = NodeId is null ? null : ObjectExtensions.Identity<IOpcContainer<NodeId>>(NodeId.Resolve(namespaceResolver))?.Content,
                TargetNodeId = TargetNodeId is null ? null : ObjectExtensions.Identity<IOpcContainer<NodeId>>(TargetNodeId.Resolve(namespaceResolver))?.Content,
                ReferenceTypeId = ReferenceTypeId is null ? null : ObjectExtensions.Identity<IOpcContainer<NodeId>>(ReferenceTypeId.Resolve(namespaceResolver))?.Content,
                TargetNodeClass = (NodeClass)TargetNodeCategory,
                TargetServerUri = TargetServerUri?.ToString(),
            };
        }
    }
}

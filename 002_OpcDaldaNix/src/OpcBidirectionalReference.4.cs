/*
 * Expands one stored reference into two node references: one on the source side pointing to the
 * target, and one on the target side pointing back. Together they record the link from both ends.
 * The target is addressed by its node object when TargetNode is set, and by TargetNodeId
 * otherwise.
 */
namespace Opc.DaldaNix {
    using System.Collections;
    using System.Collections.Generic;
    using Opc.Ua;

    /// <summary>
    /// Represents a bidirectional OPC node reference between a source node and a target node.
    /// </summary>
    public partial class OpcBidirectionalReference : IOpcNodeReferenceAware {

        /// <summary>
        /// Returns an empty sequence, for callers that need no references.
        /// </summary>
        internal IEnumerable<OpcNodeReference> GetEmptyReferences() {
            yield break;
        }

        /// <summary>
        /// Because this is an iterator, the null guard fires when enumeration starts, not when the
        /// method is called.
        /// </summary>
        internal IEnumerable<OpcNodeReference> GetReferences(OpcNodeId sourceNodeId) {
            ArgumentGuard.NotNull(sourceNodeId, nameof(sourceNodeId));

            OpcReference referenceToTarget;
            if (this.TargetNode == null) {
                // Falls back to the id when no target node object is attached.
                referenceToTarget = new OpcReference(this.TargetNodeId, OpcReferenceDirection.ChildToParent, this.TypeId);
            } else {
                referenceToTarget = new OpcReference(this.TargetNode, OpcReferenceDirection.ChildToParent, this.TypeId);
            }
            // The first item is source-side, marked ChildToParent.
            yield return new OpcNodeReference(sourceNodeId, referenceToTarget);

            // The reverse half reuses TypeId with the opposite direction, ParentToChild, so the
            // two entries mirror each other.
            OpcReference referenceToSource = new OpcReference(sourceNodeId, OpcReferenceDirection.ParentToChild, this.TypeId);
            if (this.TargetNode == null) {
                yield return new OpcNodeReference(this.TargetNodeId, referenceToSource);
            } else {
                yield return new OpcNodeReference(this.TargetNode, referenceToSource);
            }
        }

        /// <summary>
        /// Yields the same two-item sequence as the id overload, but refers to the source through
        /// its node object.
        /// </summary>
        internal IEnumerable<OpcNodeReference> GetReferences(OpcNode sourceNode) {
            ArgumentGuard.NotNull(sourceNode, nameof(sourceNode));

            OpcReference referenceToTarget;
            if (this.TargetNode == null) {
                referenceToTarget = new OpcReference(this.TargetNodeId, OpcReferenceDirection.ChildToParent, this.TypeId);
            } else {
                referenceToTarget = new OpcReference(this.TargetNode, OpcReferenceDirection.ChildToParent, this.TypeId);
            }
            yield return new OpcNodeReference(sourceNode, referenceToTarget);

            // The source node object, not an id, is what the target-side entry points back to.
            OpcReference referenceToSource = new OpcReference(sourceNode, OpcReferenceDirection.ParentToChild, this.TypeId);
            if (this.TargetNode == null) {
                yield return new OpcNodeReference(this.TargetNodeId, referenceToSource);
            } else {
                yield return new OpcNodeReference(this.TargetNode, referenceToSource);
            }
        }

    }

}

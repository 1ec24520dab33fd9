/*
 * Builds the two references that link a node and this reference's target in both directions.
 * LoadReferences starts from a node object and LoadReferenceIds from a node id; otherwise they
 * work the same way. Each yields two items in a fixed order: first the given node's
 * child-to-parent reference to the target, then the target's parent-to-child reference back to the
 * node. Both use TypeId. The target is TargetNode when it is set, and TargetNodeId otherwise.
 */
using System.Collections.Generic;
using Opc.DaldaNix;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the bidirectional reference between two OPC UA nodes.
    /// </summary>
    public partial class OpcBidirectionalReference : IOpcNodeReferenceAware
    {
        /// <summary>
        /// Because this is an iterator, the null guard runs on the first MoveNext, not when the
        /// method is called.
        /// </summary>
        private IEnumerable<OpcNodeReference> LoadReferences(OpcNode node)
        {
            Guard.ThrowIfNullDeep(node, nameof(node), false);

            var parentReference = default(OpcReference);

            // A resolved TargetNode takes precedence over TargetNodeId.
            if (this.TargetNode == null)
            {
                parentReference = new OpcReference(
                    this.TargetNodeId,
                    OpcReferenceDirection.ChildToParent,
                    this.TypeId);
            }
            else
            {
                parentReference = new OpcReference(
                    this.TargetNode,
                    OpcReferenceDirection.ChildToParent,
                    this.TypeId);
            }

            // The first element holds the given node pointing up to the target.
            yield return new OpcNodeReference(node, parentReference);

            var childReference = new OpcReference(
                node,
                OpcReferenceDirection.ParentToChild,
                this.TypeId);

            // The second element attaches the downward reference to the target, resolved the same
            // way as above.
            if (this.TargetNode == null)
            {
                yield return new OpcNodeReference(this.TargetNodeId, childReference);
            }
            else
            {
                yield return new OpcNodeReference(this.TargetNode, childReference);
            }
        }

        /// <summary>
        /// Mirrors LoadReferences, but the node is known only by id.
        /// </summary>
        private IEnumerable<OpcNodeReference> LoadReferenceIds(OpcNodeId nodeId)
        {
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

            var parentReference = default(OpcReference);

            if (this.TargetNode == null)
            {
                parentReference = new OpcReference(
                    this.TargetNodeId,
                    OpcReferenceDirection.ChildToParent,
                    this.TypeId);
            }
            else
            {
                parentReference = new OpcReference(
                    this.TargetNode,
                    OpcReferenceDirection.ChildToParent,
                    this.TypeId);
            }

            yield return new OpcNodeReference(nodeId, parentReference);

            var childReference = new OpcReference(
                nodeId,
                OpcReferenceDirection.ParentToChild,
                this.TypeId);

            if (this.TargetNode == null)
            {
                yield return new OpcNodeReference(this.TargetNodeId, childReference);
            }
            else
            {
                yield return new OpcNodeReference(this.TargetNode, childReference);
            }
        }
    }
}

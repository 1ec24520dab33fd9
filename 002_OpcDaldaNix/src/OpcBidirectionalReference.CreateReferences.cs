/*
 * Builds the pair of node references that one bidirectional reference needs, one at each end. Each
 * target overload first yields a child-to-parent reference placed on the given node and pointing
 * at TargetNode, or at TargetNodeId when no node object is set. It then yields a parent-to-child
 * reference placed on that same end and pointing back at the given node. The source side yields
 * nothing.
 */
using Opc.Ua;
using System.Collections.Generic;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA bidirectional reference.
    /// </summary>
    public partial class OpcBidirectionalReference : IOpcNodeReferenceAware
    {
        /// <summary>
        /// Yields nothing, so this type produces references only through the target overloads.
        /// </summary>
        IEnumerable<OpcNodeReference> CreateReferencesFromSource(OpcNodeId sourceNode)
        {
            yield break;
        }

        IEnumerable<OpcNodeReference> CreateReferencesFromTarget(OpcNodeId targetNode)
        {
            // Inside an iterator this check runs on the first MoveNext, not when the method is
            // called.
            ArgumentGuard.AssertNotNull(targetNode, nameof(targetNode), false);

            OpcReference targetReferenceSource;
            // The node object is preferred over the id when it is set, and the same choice is made
            // again for where the second reference is placed.
            if (TargetNode == null)
            {
                targetReferenceSource = new OpcReference(
                    targetNodeId: TargetNodeId,
                    direction: OpcReferenceDirection.ChildToParent,
                    typeId: TypeId);
            }
            else
            {
                targetReferenceSource = new OpcReference(
                    targetNode: TargetNode,
                    direction: OpcReferenceDirection.ChildToParent,
                    typeId: TypeId);
            }
            yield return new OpcNodeReference(targetNode, targetReferenceSource);

            // The reverse direction is built from the given id, so the second reference points
            // back at the given node.
            OpcReference sourceReferenceTarget = new OpcReference(
                    targetNodeId: targetNode,
                    direction: OpcReferenceDirection.ParentToChild,
                    typeId: TypeId);

            OpcNodeReference sourceNodeReference;
            if (TargetNode == null)
            {
                sourceNodeReference = new OpcNodeReference(
                    TargetNodeId,
                    sourceReferenceTarget);
            }
            else
            {
                sourceNodeReference = new OpcNodeReference(
                    TargetNode,
                    sourceReferenceTarget);
            }
            yield return sourceNodeReference;
        }

        IEnumerable<OpcNodeReference> CreateReferencesFromTarget(OpcNode targetNode)
        {
            ArgumentGuard.AssertNotNull(targetNode, nameof(targetNode), false);

            OpcReference targetReferenceSource;
            if (TargetNode == null)
            {
                targetReferenceSource = new OpcReference(
                    targetNodeId: TargetNodeId,
                    direction: OpcReferenceDirection.ChildToParent,
                    typeId: TypeId);
            }
            else
            {
                targetReferenceSource = new OpcReference(
                    targetNode: TargetNode,
                    direction: OpcReferenceDirection.ChildToParent,
                    typeId: TypeId);
            }
            yield return new OpcNodeReference(targetNode, targetReferenceSource);

            // Unlike the id overload, this one builds the reverse reference from the node object
            // itself.
            OpcReference sourceReferenceTarget = new OpcReference(
                    targetNode: targetNode,
                    direction: OpcReferenceDirection.ParentToChild,
                    typeId: TypeId);

            OpcNodeReference sourceNodeReference;
            if (TargetNode == null)
            {
                sourceNodeReference = new OpcNodeReference(
                    TargetNodeId,
                    sourceReferenceTarget);
            }
            else
            {
                sourceNodeReference = new OpcNodeReference(
                    TargetNode,
                    sourceReferenceTarget);
            }
            yield return sourceNodeReference;
        }
    }

}

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a reference to another node, ensuring that both the reference and its
    ///   inverse reference are automatically created.
    /// </summary>
    public partial class OpcBidirectionalReference : IOpcNodeReferenceAware
    {
        /// <summary>
        ///   An empty <see cref="IEnumerable{T}"/> of node references.
        /// </summary>
        private IEnumerable<OpcNodeReference> EnumerateNoReferences()
        {
            // Used where a reference yields nothing, so callers can always enumerate instead of
            // checking for null.
            yield break;
        }

        /// <summary>
        ///   An <see cref="IEnumerable{T}"/> containing the link between the specified node
        ///   and the <see cref="TargetNode"/> or <see cref="TargetNodeId"/> in both directions.
        /// </summary>
        private IEnumerable<OpcNodeReference> EnumerateReferences(OpcNode node)
        {
            // Validation runs only when enumeration starts, because this is an iterator method; a
            // null node throws on the first MoveNext, not at call time.
            ArgumentValidator.ValidateRequired(node, nameof(node), false);

            // The forward reference points from the node to the target, preferring the explicit
            // TargetNode and falling back to TargetNodeId.
            var reference = TargetNode == null
                    ? new OpcReference(TargetNodeId, OpcReferenceDirection.ChildToParent, TypeId)
                    : new OpcReference(TargetNode, OpcReferenceDirection.ChildToParent, TypeId);
            yield return new OpcNodeReference(node, new[] { reference });

            // Setup and return a node reference anchored inversely at the target node, dependent
            // on a target node having set explicitly or its identifier only.
            var inverseReference = new OpcReference(node, OpcReferenceDirection.ParentToChild, TypeId);
            // The inverse reference must be anchored at whatever identifies the target, so it uses
            // the same TargetNode or TargetNodeId choice as the forward reference.
            if (TargetNode == null)
            {
                yield return new OpcNodeReference(TargetNodeId, new[] { inverseReference });
            }
            else
            {
                yield return new OpcNodeReference(TargetNode, new[] { inverseReference });
            }
        }

        /// <summary>
        ///   An <see cref="IEnumerable{T}"/> containing the link between the node with the specified
        ///   identifier and the <see cref="TargetNode"/> or <see cref="TargetNodeId"/> in both directions.
        /// </summary>
        private IEnumerable<OpcNodeReference> EnumerateReferences(OpcNodeId nodeId)
        {
            // As with the node overload, the identifier is only checked once enumeration begins.
            ArgumentValidator.ValidateRequired(nodeId, nameof(nodeId), false);

            var reference = TargetNode == null
                    ? new OpcReference(TargetNodeId, OpcReferenceDirection.ChildToParent, TypeId)
                    : new OpcReference(TargetNode, OpcReferenceDirection.ChildToParent, TypeId);
            // The first yielded item is always the forward link and the second always the inverse
            // link.
            yield return new OpcNodeReference(nodeId, new[] { reference });

            // Setup and return a node reference anchored inversely at the target node, dependent
            // on a target node having set explicitly or its identifier only.
            var inverseReference = new OpcReference(nodeId, OpcReferenceDirection.ParentToChild, TypeId);
            if (TargetNode == null)
            {
                yield return new OpcNodeReference(TargetNodeId, new[] { inverseReference });
            }
            else
            {
                yield return new OpcNodeReference(TargetNode, new[] { inverseReference });
            }
        }
    }
}

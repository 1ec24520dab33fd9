using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("{Category}, Name = {DisplayName}")]
    public partial class OpcNode:
        IOpcNode,
        IOpcNodeInfo,
        INodeDisplayNameProvider,
        INodeDescriptionProvider,
        INodeUserWriteMaskProvider,
        INodeWriteMaskProvider,
        INodeConditionRefreshProvider,
        INodeChangeMaskObserver,
        IOpcContainer<NodeState>
    {
        /// <summary>
        ///     Gets the child nodes selected from <paramref name="nodes" /> or,
        ///     if there are none, the resolved children of the underlying node.
        /// </summary>
        /// <param name="nodes">
        ///     The nodes to select the children from.
        /// </param>
        /// <returns>
        ///     The child nodes.
        /// </returns>
        internal IEnumerable<IOpcNode> GetChildNodes(IEnumerable<IOpcNode> nodes)
        {
            // Because this is an iterator, the null check only runs when enumeration starts, not
            // when the method is called.
            ArgumentGuard.ThrowIfArgumentNull(nodes, nameof(nodes), false);
            // The filtered result is enumerated twice, once by Any and once by foreach, so it must
            // yield the same items each time.
            var children = this.FilterNodes(nodes);
            if (children.Any())
            {
                foreach (var child in children)
                    yield return child;
            }
            else
            {
                // The underlying node's children are used only when the filter selects nothing
                // from the given nodes.
                foreach (var child in this.nodeState.GetChildren())
                {
                    var node = NodeResolver.ToOpcNode(child);
                    // Children that the resolver cannot map to an IOpcNode are left out.
                    if (node != null)
                        yield return node;
                }
            }
        }

        /// <summary>
        ///     Gets no nodes.
        /// </summary>
        /// <param name="nodes">
        ///     The nodes, which are ignored.
        /// </param>
        /// <returns>
        ///     An empty sequence.
        /// </returns>
        internal IEnumerable<IOpcNode> GetEmptyNodes(IEnumerable<IOpcNode> nodes)
        {
            // The argument is neither validated nor read, so null is accepted here.
            yield break;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Opc.Ua;

#nullable enable

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node in the address space.
    /// </summary>
    [DebuggerDisplay("{Category}, Name = {DisplayName}")]
    public partial class OpcNode : IOpcNode, IOpcNodeInfo, INodeStateHolder<NodeState>, IOpcContainer<NodeState>, IOpcContainer, INodeDisplayNameProvider, INodeDescriptionProvider, INodeUserWriteMaskProvider, INodeWriteMaskProvider, INodeConditionRefreshProvider, INodeChangeMaskObserver
    {
        /// <summary>
        /// Returns an enumerable that iterates over all child nodes of the
        /// specified parent node.
        /// </summary>
        /// <param name="nodeState">
        /// The node state represents a node in the address space used by adapter's
        /// internal data representation.
        /// Pass a <see cref="NodeState"/> instance, the parent node state to traverse
        /// over to get all its children nodes.
        /// </param>
        /// <returns>
        /// Returns <see cref="IEnumerable{IOpcNode}"/> instance which allows iterating
        /// over all found child nodes below the specified parent node.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="nodeState"/> is <see langword="null"/>.
        /// </exception>
        IEnumerable<IOpcNode> EnumerateChildren(NodeState nodeState)
        {
            // Because this is an iterator, the null check runs only when enumeration starts, not
            // when the method is called.
            ArgumentValidator.NotNull(nodeState, nameof(nodeState), false);

            IEnumerable<IOpcNode> nodeStateNodes = GetNodes(nodeState);
            // Any() starts an enumeration of its own, so GetNodes' result is enumerated twice when
            // it has nodes.
            bool hasNodeStateNodes = nodeStateNodes.Any();
            // The two sources are exclusive: node state children win, and _nodeInfo children are
            // used only when the node state gives none.
            if (hasNodeStateNodes)
            {
                // Manual enumerator with try/finally so it is disposed even if the caller stops
                // iterating early.
                var nodeStateNodesEnumerator = nodeStateNodes.GetEnumerator();
                try
                {
                    while (nodeStateNodesEnumerator.MoveNext())
                    {
                        IOpcNode node = nodeStateNodesEnumerator.Current;
                        yield return node;
                    }
                }
                finally
                {
                    nodeStateNodesEnumerator.Dispose();
                }
            }
            else
            {
                var genStateNodes = _nodeInfo.GetChildren();
                var nodeInfoEnumerator = genStateNodes.GetEnumerator();
                try
                {
                    while (nodeInfoEnumerator.MoveNext())
                    {
                        // Entries that Wrap turns into null are skipped, so fewer nodes can be
                        // returned than _nodeInfo yields.
                        IOpcNode? genStateNode = NodeWrapperFactory.Wrap(nodeInfoEnumerator.Current);
                        if (genStateNode != null)
                        {
                            yield return genStateNode;
                        }
                    }
                }
                finally
                {
                    nodeInfoEnumerator.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns an empty sequence of child nodes for the specified node state.
        /// </summary>
        /// <param name="nodeState">
        /// The node state whose child nodes are requested.
        /// </param>
        /// <returns>
        /// An empty <see cref="IEnumerable{IOpcNode}"/> instance.
        /// </returns>
        IEnumerable<IOpcNode> EnumerateNoChildren(NodeState nodeState)
        {
            // The parameter is ignored; this always produces an empty sequence, even for null.
            yield break;
        }
    }
}

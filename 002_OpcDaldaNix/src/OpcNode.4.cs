using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("{Category}, Name = {DisplayName}")]
    public partial class OpcNode : IOpcNode, IOpcNodeInfo, IOpcStateReadable<NodeState>, IOpcContainer<NodeState>, IOpcContainer,
        INodeDisplayNameProvider, INodeDescriptionProvider, INodeUserWriteMaskProvider, INodeWriteMaskProvider,
        INodeConditionRefreshProvider, INodeChangeMaskObserver
    {
        /// <summary>
        /// Gets the child nodes of the current node.
        /// </summary>
        /// <returns>The child nodes of the current node.</returns>
        protected virtual IEnumerable<IOpcNode> GetChildren()
        {
            // Base nodes have no children of their own, so derived nodes override this to supply
            // them.
            yield break;
        }

        /// <summary>
        /// Gets the child nodes provided for the specified node <paramref name="rootNode"/>; if there
        /// are none, the nodes created from the child states of this node are returned.
        /// </summary>
        /// <param name="rootNode">The node to get the child nodes for.</param>
        /// <returns>The child nodes found.</returns>
        protected virtual IEnumerable<IOpcNode> GetChildrenFrom(IOpcNode rootNode)
        {
            // Iterator blocks defer their body, so this null check runs on the first MoveNext, not
            // when the method is called.
            ArgumentCheck.NotNull(rootNode, ResourceStrings.Get(231889574), false);

            IEnumerable<IOpcNode> children = this.GetChildNodes(rootNode);
            // Any() starts enumerating the provided children once, and the loop below walks them
            // again from the start.
            if (children.Any())
            {
                using (var childIter = children.GetEnumerator())
                    while (childIter.MoveNext())
                        yield return childIter.Current;
            }
            else
            {
                // The fallback is used only when the provided sequence is empty, never merged with
                // it.
                using (var childIter = this.nodeState.GetChildren().GetEnumerator())
                    while (childIter.MoveNext())
                    {
                        IOpcNode node = NodeIdHelper.ToNode(childIter.Current);
                        // Child states that yield no node are skipped rather than returned as
                        // null.
                        if (node != null)
                            yield return node;
                    }
            }
        }
    }
}

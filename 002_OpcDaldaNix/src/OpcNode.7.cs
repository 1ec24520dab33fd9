/*
 * Enumerates the child nodes for a browse name. It yields the matches from FindChildNodes when
 * there are any. Otherwise it yields every child of the underlying node state that NodeIdConverter
 * can turn into a node.
 */
namespace Opc.DaldaNix
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Opc.Ua;

    /// <summary>
    ///   Defines the properties and methods of an OPC UA address node.
    /// </summary>
    [DebuggerDisplay("{Category}, Name = {DisplayName}")]
    public partial class OpcNode : IOpcNode, IOpcNodeInfo, INodeHolder<NodeState>, IOpcContainer<NodeState>, IOpcContainer,
                                   INodeDescriptionProvider, INodeUserWriteMaskProvider, INodeWriteMaskProvider,
                                   INodeConditionRefreshProvider, INodeChangeMaskObserver
    {
        private IEnumerable<IOpcNode> GetChildNodes(IOpcQualifiedName browseName)
        {
            ArgumentGuard.NotNull(browseName, nameof(browseName), allowNull: false);

            IEnumerable<IOpcNode> nodes = this.FindChildNodes(browseName);

            // Any() and the foreach enumerate the same sequence, so FindChildNodes' result is
            // walked twice.
            if (nodes.Any())
            {
                foreach (var node in nodes)
                {
                    yield return node;
                }
            }
            else
            {
                // This fallback yields all children, whatever their browse name.
                foreach (NodeState childState in this._nodeState.GetChildren())
                {
                    IOpcNode childNode = NodeIdConverter.ToNode(childState);

                    // Children that NodeIdConverter turns into null are skipped.
                    if (childNode == null)
                    {
                        continue;
                    }

                    yield return childNode;
                }
            }
        }

        /// <summary>
        /// Yields an empty sequence.
        /// </summary>
        private IEnumerable<IOpcNode> GetNoChildNodes()
        {
            yield break;
        }
    }
}

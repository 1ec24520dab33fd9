/*
 * Lists a node's child nodes by preferring what EnumerateChildNodes returns. Only when that is
 * empty does it fall back to the underlying node state's children, converted through
 * NodeStateBinder. A separate helper supplies an always-empty sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("{Category}, Name = {DisplayName}")]
    public partial class OpcNode :
        IOpcNode,
        IOpcNodeInfo,
        IStateBacked<NodeState>,
        IOpcContainer<NodeState>,
        IOpcContainer,
        INodeDisplayNameProvider,
        INodeDescriptionProvider,
        INodeUserWriteMaskProvider,
        INodeWriteMaskProvider,
        INodeConditionRefreshProvider,
        INodeChangeMaskObserver
    {
        private IEnumerable<IOpcNode> GetSubNodes(OpcContext context)
        {
            // Because this is an iterator, a null context throws on the first MoveNext, not when
            // the method is called.
            ArgumentValidator.ThrowIfArgumentNull(context, StringTable.Lookup(414793879), false);
            var nodes = this.EnumerateChildNodes(context);

            // Any enumerates nodes once, and the final loop enumerates it again, so a non-empty
            // result is walked twice.
            if (Enumerable.Any(nodes) == false)
            {
                foreach (var state in this.nodeState.GetChildren())
                {
                    var node = NodeStateBinder.ToOpcNode(state);
                    // Child states that convert to null are left out.
                    if (node == null) continue;
                    yield return node;
                }
                yield break;
            }

            foreach (var value in nodes) yield return value;
        }

        private static IEnumerable<IOpcNode> GetEmptyNodes()
        {
            yield break;
        }
    }
}

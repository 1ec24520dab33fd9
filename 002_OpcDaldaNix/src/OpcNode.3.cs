/*
 * Yields a node's children. Nodes from GetCustomChildNodes replace the referenced children
 * whenever that sequence has any items. Otherwise each child in childReferences is converted by
 * NodeConverter.ToNode, and children that convert to null are skipped.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
	[DebuggerDisplay("{Category}, Name = {DisplayName}")]
	public partial class OpcNode : IOpcNode, IOpcNodeInfo, IOpcUaWrapper<NodeState>, IOpcContainer<NodeState>, IOpcContainer, INodeDisplayNameProvider, INodeDescriptionProvider, INodeUserWriteMaskProvider, INodeWriteMaskProvider, INodeConditionRefreshProvider, INodeChangeMaskObserver
	{
		private IEnumerable<IOpcNode> EnumerateChildNodes(OpcContext context)
		{
			// Being inside an iterator, this null check on context runs at the first MoveNext, not
			// when the method is called.
			ArgumentGuard.NotNull(context, StringResolver.Resolve(471134158), false);
			IEnumerable<IOpcNode> enumerable = this.GetCustomChildNodes(context);
			// The custom sequence is enumerated twice, once by Any and again by the foreach.
			if (enumerable.Any())
			{
				foreach (IOpcNode current in enumerable)
				{
					yield return current;
				}
			}
			else
			{
				foreach (var child in this.childReferences.GetChildren())
				{
					IOpcNode opcNode = NodeConverter.ToNode(child);
					if (opcNode != null)
					{
						yield return opcNode;
					}
				}
			}
		}

		private IEnumerable<IOpcNode> EnumerateNoNodes()
		{
			yield break;
		}
	}
}

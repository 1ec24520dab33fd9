using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix
{
	public partial class OpcReadOnlyNodeCollection
	{
		#region Private Fields

		private static OpcReadOnlyNodeCollection emptyCollection;

		/// <summary>
		/// The nodes in list mode; null in map mode.
		/// </summary>
		private readonly IList<NodeState> nodes;

		/// <summary>
		/// The nodes by id in map mode.
		/// </summary>
		private readonly IDictionary<NodeId, NodeState> nodeMap;

		#endregion
	}
}

using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// Provides the response that contains the results of an 
	/// <see cref="OpcClient.UnregisterNodes(IEnumerable{OpcNodeId})"/> operation.
	/// </summary>
	/// 
	[CLSCompliant(false)]
	public class OpcUnregisterNodesResponse : OpcServiceResponse
	{
		/// <summary>
		/// Retrieves the results of the operation.
		/// </summary>
		/// 
		public override IEnumerable<OpcResult> GetResults()
		{
			// Unregistering returns no per-node outcomes, so callers always get an empty sequence
			// and no exceptions.
			yield break;
		}
	}
}

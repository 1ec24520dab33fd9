using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// Provides the response that contains the results of an 
	/// <see cref="OpcClient.WriteNodes(IEnumerable{OpcWriteNode})"/> operation.
	/// </summary>
	/// 
	[CLSCompliant(false)]
	public class OpcWriteNodesResponse : OpcServiceResponse<OpcStatusCollection>
	{
		/// <summary>
		/// Retrieves the results of the operation.
		/// </summary>
		/// 
		public override IEnumerable<OpcResult> GetResults()
		{
			// One result per write status, in request order, tagged as a write so failures can be
			// told apart.
			foreach (var status in this.Results)
			{
				yield return new OpcResult(
					status.Code,
					ServiceId.Write);
			}
		}
	}
}

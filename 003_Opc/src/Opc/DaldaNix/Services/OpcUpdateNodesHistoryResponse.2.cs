using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// Provides the response that contains the results of an 
	/// <see cref="OpcClient.UpdateNodesHistory(IEnumerable{OpcUpdateNodesHistoryItem})"/> operation.
	/// </summary>
	/// 
	[CLSCompliant(false)]
	public class OpcUpdateNodesHistoryResponse : OpcServiceResponse<HistoryUpdateResultCollection>
	{
		/// <summary>
		/// Retrieves the results of the operation.
		/// </summary>
		/// 
		public override IEnumerable<OpcResult> GetResults()
		{
			// Each update entry yields exactly one result tagged as a history update, keeping the
			// order of the request items.
			foreach (var result in this.Results)
			{
				yield return new OpcResult(
					result.StatusCode,
					ServiceId.HistoryUpdate);
			}
		}
	}
}

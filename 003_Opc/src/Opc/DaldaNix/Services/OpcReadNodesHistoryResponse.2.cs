using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// Provides the response that contains the results of an 
	/// <see cref="OpcClient.ReadNodesHistory(IEnumerable{OpcReadNodesHistoryItem})"/> operation.
	/// </summary>
	/// 
	[CLSCompliant(false)]
	public class OpcReadNodesHistoryResponse : OpcServiceResponse<HistoryReadResultCollection>
	{
		/// <summary>
		/// Retrieves the results of the operation.
		/// </summary>
		/// 
		public override IEnumerable<OpcResult> GetResults()
		{
			// One result per history read entry, in the same order, tagged so errors can be traced
			// back to a history read.
			foreach (var result in this.Results)
			{
				yield return new OpcResult(
					result.StatusCode,
					ServiceId.HistoryRead);
			}
		}
	}
}

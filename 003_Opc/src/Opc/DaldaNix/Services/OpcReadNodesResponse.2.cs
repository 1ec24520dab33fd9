using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// Provides the response that contains the results of an 
	/// <see cref="OpcClient.ReadNodes(IEnumerable{OpcReadNode})"/> operation.
	/// </summary>
	/// 
	[CLSCompliant(false)]
	public class OpcReadNodesResponse : OpcServiceResponse<OpcValueCollection>
	{
		/// <summary>
		/// Retrieves the results of the operation.
		/// </summary>
		/// 
		public override IEnumerable<OpcResult> GetResults()
		{
			// Each read value carries its own status; only that status code is kept here, the
			// value itself is not part of the result.
			foreach (var value in this.Results)
			{
				yield return new OpcResult(
					value.Status.Code,
					ServiceId.Read);
			}
		}
	}
}

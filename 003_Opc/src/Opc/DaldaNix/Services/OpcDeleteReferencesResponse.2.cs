using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// Provides the response that contains the results of an 
	/// <see cref="OpcClient.DeleteReferences(IEnumerable{OpcDeleteReferenceItem})"/> operation.
	/// </summary>
	/// 
	[CLSCompliant(false)]
	public class OpcDeleteReferencesResponse : OpcServiceResponse<OpcStatusCollection>
	{
		/// <summary>
		/// Retrieves the results of the operation.
		/// </summary>
		/// 
		public override IEnumerable<OpcResult> GetResults()
		{
			// Each status becomes one result tagged as a reference deletion, so results keep the
			// order and count of the status collection.
			foreach (var status in this.Results)
			{
				yield return new OpcResult(
					status.Code,
					ServiceId.DeleteReferences);
			}
		}
	}
}

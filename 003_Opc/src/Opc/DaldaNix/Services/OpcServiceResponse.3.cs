using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// A non-generic base class for <see cref="IOpcServiceResponse"/> implementations.
	/// </summary>
	/// 
	public abstract partial class OpcServiceResponse : IOpcServiceResponse, IOpcContainer<IServiceResponse>, IOpcContainer
	{
		/// <summary>
		/// Retrieves an exception for each bad result of the operation.
		/// </summary>
		/// 
		internal IEnumerable<OpcException> GetExceptions()
		{
			// Lazily walks the derived results, so exceptions reflect whatever the results hold at
			// enumeration time.
			foreach (var result in this.GetResults())
			{
				// Only bad results become exceptions; good and uncertain ones are skipped, so an
				// empty sequence means nothing failed.
				if (result.IsBad)
					yield return new OpcException(result);
			}
		}

		/// <summary>
		/// A service response without any results.
		/// </summary>
		/// 
		internal sealed class EmptyServiceResponse : OpcServiceResponse
		{
			/// <summary>
			/// Retrieves the results of the operation.
			/// </summary>
			/// 
			public override IEnumerable<OpcResult> GetResults()
			{
				// Used where a response object is needed but no results exist; enumerating it
				// yields nothing.
				yield break;
			}
		}
	}
}

/*
 * Typed response of the history update service, whose results stay in the stack's
 * HistoryUpdateResultCollection without wrapping. Because no conversion is needed, results and
 * diagnostics move unchanged between the stack response and this object in both directions.
 * CreateContent only has to unwrap the header.
 */
namespace Opc.DaldaNix.Services
{
	using System.Collections.Generic;
	using Opc.Ua;

	[System.CLSCompliant(false)]
	public partial class OpcUpdateNodesHistoryResponse : OpcServiceResponse<HistoryUpdateResultCollection>
	{
		[System.CLSCompliant(false)]
		public OpcUpdateNodesHistoryResponse(IOpcServiceResponseHeader header) : this(header, null)
		{
		}

		[System.CLSCompliant(false)]
		public OpcUpdateNodesHistoryResponse(IOpcServiceResponseHeader header, HistoryUpdateResultCollection results) : this(header, results, null)
		{
		}

		[System.CLSCompliant(false)]
		public OpcUpdateNodesHistoryResponse(IOpcServiceResponseHeader header, HistoryUpdateResultCollection results, DiagnosticInfoCollection diagnosticInfos) : base(header, results, diagnosticInfos)
		{
		}

		internal OpcUpdateNodesHistoryResponse(HistoryUpdateResponse response) : base(response)
		{
			// Set unconditionally, so a response without results leaves Results null rather than
			// an empty collection.
			this.Results = response.Results;
			this.DiagnosticInfos = response.DiagnosticInfos;
		}

		internal OpcUpdateNodesHistoryResponse(ResponseHeader header, HistoryUpdateResultCollection results, DiagnosticInfoCollection diagnosticInfos) : this(new HistoryUpdateResponse()
		{
			ResponseHeader = header,
			Results = results,
			DiagnosticInfos = diagnosticInfos
		})
		{
		}

		public override IEnumerable<OpcResult> GetResults()
		{
			// The enumerator reads this response through owner, which is set here to the instance
			// being enumerated.
			return new HistoryResultEnumerator(-2)
			{
				owner = this
			};
		}

		/// <summary>
		/// Results and diagnostics are handed back as the same collections, not copies.
		/// </summary>
		private protected override IServiceResponse CreateContent()
		{
			return new HistoryUpdateResponse()
			{
				ResponseHeader = ContainerUnwrapper.Unwrap<ResponseHeader>(this.Header as OpcServiceResponseHeader),
				Results = Results,
				DiagnosticInfos = DiagnosticInfos
			};
		}
	}
}

using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Represents the response to <see cref="OpcClient.ReadNodesHistory(OpcReadNodesHistoryRequest)"/>.
	/// </summary>
	[CLSCompliant(false)]
	public class OpcReadNodesHistoryResponse : OpcServiceResponse<Opc.Ua.HistoryReadResultCollection> {

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesHistoryResponse"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcReadNodesHistoryResponse(IOpcServiceResponseHeader header)
		: this(header, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesHistoryResponse"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcReadNodesHistoryResponse(IOpcServiceResponseHeader header, Opc.Ua.HistoryReadResultCollection results)
		: this(header, results, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesHistoryResponse"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcReadNodesHistoryResponse(IOpcServiceResponseHeader header, Opc.Ua.HistoryReadResultCollection results, Opc.Ua.DiagnosticInfoCollection diagnosticInfos)
		: base(header, results, diagnosticInfos) {
		}

		/// <summary>
		/// Results and diagnostics are taken as they are from the stack response. A null Results
		/// makes GetResults throw when it is enumerated.
		/// </summary>
		internal OpcReadNodesHistoryResponse(Opc.Ua.HistoryReadResponse response) : base(response) {
			this.Results = response.Results;
			this.DiagnosticInfos = response.DiagnosticInfos;
		}
		
		internal OpcReadNodesHistoryResponse(Opc.Ua.ResponseHeader header, Opc.Ua.HistoryReadResultCollection results,
		                                     Opc.Ua.DiagnosticInfoCollection diagnosticInfos)
		: this(new Opc.Ua.HistoryReadResponse() {
			ResponseHeader = header,
			Results = results,
			DiagnosticInfos = diagnosticInfos
		}) {
		}

		/// <summary>
		/// One OpcResult for each history result, carrying only its status code and in the same
		/// order as the requested nodes.
		/// </summary>
		public override IEnumerable<OpcResult> GetResults() {
			foreach (var result in this.Results) {
				yield return new OpcResult(result.StatusCode);
			}
		}

		/// <summary>
		/// Uses the header's own stack ResponseHeader so the message and the wrapper keep sharing
		/// one header instance.
		/// </summary>
		private protected override Opc.Ua.IServiceResponse CreateContent() {
			return new Opc.Ua.HistoryReadResponse() {
				ResponseHeader = ContainerExtensions.GetContent<Opc.Ua.ResponseHeader>(this.Header as OpcServiceResponseHeader),
				Results = this.Results,
				DiagnosticInfos = this.DiagnosticInfos
			};
		}
	}
}

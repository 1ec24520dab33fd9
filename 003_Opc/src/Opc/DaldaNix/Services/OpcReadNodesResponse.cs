using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Represents the response to <see cref="OpcClient.ReadNodes(OpcReadNodesRequest)"/>.
	/// </summary>
	[CLSCompliant(false)]
	public class OpcReadNodesResponse : OpcServiceResponse<OpcValueCollection> {

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesResponse"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcReadNodesResponse(IOpcServiceResponseHeader header)
		: this(header, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesResponse"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcReadNodesResponse(IOpcServiceResponseHeader header, OpcValueCollection results)
		: this(header, results, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesResponse"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcReadNodesResponse(IOpcServiceResponseHeader header, OpcValueCollection results, Opc.Ua.DiagnosticInfoCollection diagnosticInfos)
		: base(header, results, diagnosticInfos) {
		}

		/// <summary>
		/// Results remain null when the server sent none; GetResults then yields nothing.
		/// </summary>
		internal OpcReadNodesResponse(Opc.Ua.ReadResponse response) : base(response) {
			var results = response.Results;

			if (results != null) {
				this.Results = new OpcValueCollection(results, ServiceId.Read);
			}
			this.DiagnosticInfos = response.DiagnosticInfos;
		}

		internal OpcReadNodesResponse(Opc.Ua.ResponseHeader header, Opc.Ua.DataValueCollection results,
		                              Opc.Ua.DiagnosticInfoCollection diagnosticInfos)
		: this(new Opc.Ua.ReadResponse() {
			ResponseHeader = header,
			Results = results,
			DiagnosticInfos = diagnosticInfos
		}) {
		}

		/// <summary>
		/// Each value yields an OpcResult of its status code, tagged as a read.
		/// </summary>
		public override IEnumerable<OpcResult> GetResults() {
			if (this.Results == null)
				yield break;

			foreach (var value in this.Results) {
				yield return new OpcResult(value.Status.Code, ServiceKind.Read);
			}
		}

		/// <summary>
		/// Converts the value collection back to the stack DataValueCollection so the message
		/// mirrors the current Results.
		/// </summary>
		private protected override Opc.Ua.IServiceResponse CreateContent() {
			return new Opc.Ua.ReadResponse() {
				ResponseHeader = ContainerExtensions.GetContent<Opc.Ua.ResponseHeader>(this.Header as OpcServiceResponseHeader),
				Results = ContainerExtensions.GetContent<Opc.Ua.DataValueCollection>(this.Results),
				DiagnosticInfos = this.DiagnosticInfos
			};
		}
	}
}

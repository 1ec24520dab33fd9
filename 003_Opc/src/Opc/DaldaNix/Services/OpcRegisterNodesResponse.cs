using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Represents the response to <see cref="OpcClient.RegisterNodes(OpcRegisterNodesRequest)"/>.
	/// </summary>
	[CLSCompliant(false)]
	public class OpcRegisterNodesResponse : OpcServiceResponse<OpcNodeIdCollection> {

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcRegisterNodesResponse"/> class.
		/// </summary>
		public OpcRegisterNodesResponse(IOpcServiceResponseHeader header)
		: this(header, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcRegisterNodesResponse"/> class.
		/// </summary>
		public OpcRegisterNodesResponse(IOpcServiceResponseHeader header, OpcNodeIdCollection results)
		: this(header, results, null) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcRegisterNodesResponse"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcRegisterNodesResponse(IOpcServiceResponseHeader header, OpcNodeIdCollection results, Opc.Ua.DiagnosticInfoCollection diagnosticInfos)
		: base(header, results, diagnosticInfos) {
		}

		/// <summary>
		/// Only RegisteredNodeIds are taken. This constructor never reads diagnostic infos, so
		/// DiagnosticInfos stays null here.
		/// </summary>
		internal OpcRegisterNodesResponse(Opc.Ua.RegisterNodesResponse response) : base(response) {
			var results = response.RegisteredNodeIds;

			if (results != null) {
				this.Results = new OpcNodeIdCollection(results);
			}
		}

		internal OpcRegisterNodesResponse(Opc.Ua.ResponseHeader header, Opc.Ua.NodeIdCollection results)
		: this(new Opc.Ua.RegisterNodesResponse() {
			ResponseHeader = header,
			RegisteredNodeIds = results
		}) {
		}

		/// <summary>
		/// The register response has no status codes for each node, so every registered id counts
		/// as Good. Three ids give three Good results; a null Results gives none.
		/// </summary>
		public override IEnumerable<OpcResult> GetResults() {
			return Enumerable.Repeat(new OpcResult(OpcStatusCode.Good, ServiceId.RegisterNodes), this.Results?.Count ?? 0);
		}

		/// <summary>
		/// Rebuilds the stack message from Results, sharing the header's ResponseHeader.
		/// </summary>
		private protected override Opc.Ua.IServiceResponse CreateContent() {
			return new Opc.Ua.RegisterNodesResponse() {
				ResponseHeader = ContainerExtensions.GetContent<Opc.Ua.ResponseHeader>(this.Header as OpcServiceResponseHeader),
				RegisteredNodeIds = ContainerExtensions.GetContent<Opc.Ua.NodeIdCollection>(this.Results)
			};
		}
	}
}

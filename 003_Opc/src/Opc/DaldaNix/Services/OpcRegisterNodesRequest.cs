using System.Collections.Generic;

namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Represents a request to register one or more nodes in a server.
	/// </summary>
	public class OpcRegisterNodesRequest : OpcServiceRequest<OpcRegisterNode, OpcRegisterNodeCollection> {

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcRegisterNodesRequest"/> class.
		/// </summary>
		/// <param name="commands">
		/// An enumerable collection of register commands.
		/// </param>
		public OpcRegisterNodesRequest(IEnumerable<OpcRegisterNode> commands)
		: this(new OpcServiceRequestHeader(), commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcRegisterNodesRequest"/> class.
		/// </summary>
		/// <param name="commands">
		/// An array of register commands.
		/// </param>
		public OpcRegisterNodesRequest(params OpcRegisterNode[] commands)
		: this((IEnumerable<OpcRegisterNode>)commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcRegisterNodesRequest"/> class.
		/// </summary>
		public OpcRegisterNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcRegisterNode> commands)
		: base(header, commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcRegisterNodesRequest"/> class.
		/// </summary>
		public OpcRegisterNodesRequest(IOpcServiceRequestHeader header, params OpcRegisterNode[] commands)
		: this(header, (IEnumerable<OpcRegisterNode>)commands) {
		}


		/// <summary>
		/// Commands are only set when the message has NodesToRegister, so a message without nodes
		/// leaves Commands null.
		/// </summary>
		internal OpcRegisterNodesRequest(Opc.Ua.RegisterNodesRequest request)
		: base(request) {
			var commands = request.NodesToRegister;

			if (commands != null) {
				this.Commands = new OpcRegisterNodeCollection(commands);
			}
		}

		/// <summary>
		/// Builds a RegisterNodesRequest from its parts and passes it to the message-based
		/// constructor.
		/// </summary>
		internal OpcRegisterNodesRequest(Opc.Ua.RequestHeader header, Opc.Ua.NodeIdCollection nodeIds)
		: this(new Opc.Ua.RegisterNodesRequest() {
			RequestHeader = header,
			NodesToRegister = nodeIds
		}) {
		}

		/// <summary>
		/// The template has no extra settings. The base gives it a request header when it has none.
		/// </summary>
		private protected override Opc.Ua.IServiceRequest CreateContentTemplate() {
			return new Opc.Ua.RegisterNodesRequest();
		}

		private protected override OpcServiceResponse WrapResponse(Opc.Ua.IServiceResponse content) {
			if (content is Opc.Ua.RegisterNodesResponse response) {
				return new OpcRegisterNodesResponse(response);
			}
			return base.WrapResponse(content);
		}
	}
}

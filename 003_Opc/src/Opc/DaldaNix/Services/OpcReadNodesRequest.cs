using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Represents a request to read one or more nodes in a server.
	/// </summary>
	[CLSCompliant(false)]
	public class OpcReadNodesRequest : OpcServiceRequest<OpcReadNode, OpcReadNodeCollection> {

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesRequest"/> class.
		/// </summary>
		/// <param name="commands">
		/// An enumerable collection of read commands.
		/// </param>
		public OpcReadNodesRequest(IEnumerable<OpcReadNode> commands)
		: this(new OpcServiceRequestHeader(), commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesRequest"/> class.
		/// </summary>
		/// <param name="commands">
		/// An array of read commands.
		/// </param>
		public OpcReadNodesRequest(params OpcReadNode[] commands)
		: this((IEnumerable<OpcReadNode>)commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesRequest"/> class.
		/// </summary>
		public OpcReadNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcReadNode> commands)
		: base(header, commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesRequest"/> class.
		/// </summary>
		public OpcReadNodesRequest(IOpcServiceRequestHeader header, params OpcReadNode[] commands)
		: this(header, (IEnumerable<OpcReadNode>)commands) {
		}

		
		/// <summary>
		/// Commands are only replaced when the message has NodesToRead. Otherwise they stay at
		/// whatever the base left, which is null for this path.
		/// </summary>
		internal OpcReadNodesRequest(Opc.Ua.ReadRequest request)
		: base(request) {
			var commands = request.NodesToRead;

			if (commands != null) {
				this.Commands = new OpcReadNodeCollection(commands);
			}
		}

		/// <summary>
		/// Builds a ReadRequest from its parts so the message-based constructor handles wrapping in
		/// one place.
		/// </summary>
		internal OpcReadNodesRequest(Opc.Ua.RequestHeader header, Opc.Ua.ReadValueIdCollection readValueIds)
		: this(new Opc.Ua.ReadRequest() {
			RequestHeader = header,
			NodesToRead = readValueIds
		}) {
		}


		/// <summary>
		/// Gets or sets the maximum age that the value could be retrieved from the server.
		/// </summary>
		public double MaxAge {
			// MaxAge is passed through unchanged to the ReadRequest content.
			get { return this.GetContent<Opc.Ua.ReadRequest>().MaxAge; }
			set { this.GetContent<Opc.Ua.ReadRequest>().MaxAge = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating which <see cref="Opc.Ua.DateTime"/> values are requested for the requested <see cref="Opc.Ua.Variant"/>.
		/// </summary>
		public OpcTimestampsToReturn TimestampsToReturn {
			get { return (OpcTimestampsToReturn)this.GetContent<Opc.Ua.ReadRequest>().TimestampsToReturn; }
			set { this.GetContent<Opc.Ua.ReadRequest>().TimestampsToReturn = (Opc.Ua.TimestampsToReturn)value; }
		}

		/// <summary>
		/// Returning Both here means a new read request asks for source and server timestamps
		/// unless the caller changes it.
		/// </summary>
		private protected override Opc.Ua.IServiceRequest CreateContentTemplate() {
			return new Opc.Ua.ReadRequest() {
				TimestampsToReturn = Opc.Ua.TimestampsToReturn.Both
			};
		}

		/// <summary>
		/// Only a ReadResponse becomes a typed OpcReadNodesResponse. Anything else becomes an empty
		/// response.
		/// </summary>
		private protected override OpcServiceResponse WrapResponse(Opc.Ua.IServiceResponse content) {
			if (content is Opc.Ua.ReadResponse response) {
				return new OpcReadNodesResponse(response);
			}
			return base.WrapResponse(content);
		}
	}
}

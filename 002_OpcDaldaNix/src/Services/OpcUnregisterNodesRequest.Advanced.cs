/*
 * Request that asks a server to unregister a batch of nodes. It is built either from wrapper
 * commands or from the stack's UnregisterNodesRequest. CreateResponse maps a matching
 * UnregisterNodesResponse to OpcUnregisterNodesResponse.
 */
namespace Opc.DaldaNix.Services
{
	using System.Collections.Generic;
	using Opc.Ua;

	public class OpcUnregisterNodesRequest : OpcServiceRequest<OpcUnregisterNode, OpcUnregisterNodeCollection>
	{
		public OpcUnregisterNodesRequest(IEnumerable<OpcUnregisterNode> commands) : this((IOpcServiceRequestHeader)new OpcServiceRequestHeader(), commands)
		{
		}

		public OpcUnregisterNodesRequest(params OpcUnregisterNode[] commands) : this((IEnumerable<OpcUnregisterNode>)commands)
		{
		}

		public OpcUnregisterNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcUnregisterNode> commands) : base(header, commands)
		{
		}

		public OpcUnregisterNodesRequest(IOpcServiceRequestHeader header, params OpcUnregisterNode[] commands) : this(header, (IEnumerable<OpcUnregisterNode>)commands)
		{
		}

		/// <summary>
		/// Rebuilds the commands from the node ids of a received stack request.
		/// </summary>
		internal OpcUnregisterNodesRequest(UnregisterNodesRequest request) : base(request)
		{
			NodeIdCollection nodesToUnregister = request.NodesToUnregister;
           
			// Without a node list, Commands keeps the value set by the base constructor.
			if (nodesToUnregister != null)
			{
				this.Commands = new OpcUnregisterNodeCollection(nodesToUnregister);
            }
		}

		/// <summary>
		/// Packs a raw header and node ids into a stack request, so the constructor above does the
		/// conversion.
		/// </summary>
		internal OpcUnregisterNodesRequest(RequestHeader header, NodeIdCollection nodesToUnregister) : this(new UnregisterNodesRequest()
		{
			RequestHeader = header,
			NodesToUnregister = nodesToUnregister
		})
		{
		}

		/// <summary>
		/// Supplies the blank stack request for this service.
		/// </summary>
		private protected override IServiceRequest CreateEmptyRequest()
		{
			return new UnregisterNodesRequest();
		}

		/// <summary>
		/// Only an UnregisterNodesResponse becomes the typed response. Other types fall back to the
		/// base conversion.
		/// </summary>
		private protected override OpcServiceResponse CreateResponse(IServiceResponse response)
		{
			UnregisterNodesResponse node = response as UnregisterNodesResponse;
			
			if (node != null)
			{
				return new OpcUnregisterNodesResponse(node);
			}
			
			return base.CreateResponse(response);
		}
	}
}

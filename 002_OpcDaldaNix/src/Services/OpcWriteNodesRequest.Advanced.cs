/*
 * Request for the write service, carrying wrapper write commands. These are built from caller
 * objects or rebuilt from a stack WriteRequest. CreateResponse turns a WriteResponse reply into
 * OpcWriteNodesResponse.
 */
namespace Opc.DaldaNix.Services
{
	using System.Collections.Generic;
	using Opc.Ua;

	[System.CLSCompliant(false)]
	public class OpcWriteNodesRequest : OpcServiceRequest<OpcWriteNode, OpcWriteNodeCollection>
	{
		public OpcWriteNodesRequest(IEnumerable<OpcWriteNode> commands) : this((IOpcServiceRequestHeader)new OpcServiceRequestHeader(), commands)
		{
		}

		public OpcWriteNodesRequest(params OpcWriteNode[] commands) : this((IEnumerable<OpcWriteNode>)commands)
		{
		}

		public OpcWriteNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcWriteNode> commands) : base(header, commands)
		{
		}

		public OpcWriteNodesRequest(IOpcServiceRequestHeader header, params OpcWriteNode[] commands) : this(header, (IEnumerable<OpcWriteNode>)commands)
		{
		}

		internal OpcWriteNodesRequest(WriteRequest request) : base(request)
		{
			WriteValueCollection nodesToWrite = request.NodesToWrite;
           
			// Without values to write, Commands keeps the value set by the base constructor.
			if (nodesToWrite != null)
			{
				this.Commands = new OpcWriteNodeCollection(nodesToWrite);
            }
		}

		/// <summary>
		/// Packs a raw header and write values into a stack request, so the constructor above does
		/// the conversion.
		/// </summary>
		internal OpcWriteNodesRequest(RequestHeader header, WriteValueCollection nodesToWrite) : this(new WriteRequest()
		{
			RequestHeader = header,
			NodesToWrite = nodesToWrite
		})
		{
		}

		/// <summary>
		/// Supplies the blank stack request for this service.
		/// </summary>
		private protected override IServiceRequest CreateEmptyRequest()
		{
			return new WriteRequest();
		}

		/// <summary>
		/// Only a WriteResponse becomes the typed response. Other types go to the base conversion.
		/// </summary>
		private protected override OpcServiceResponse CreateResponse(IServiceResponse response)
		{
			WriteResponse node = response as WriteResponse;
			
			if (node != null)
			{
				return new OpcWriteNodesResponse(node);
			}
			
			return base.CreateResponse(response);
		}
	}
}

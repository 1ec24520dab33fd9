/*
 * Response to unregistering nodes, which carries only a header. There is no per-node result list
 * to convert, so CreateContent rebuilds a stack response from the header alone.
 */
namespace Opc.DaldaNix.Services
{
	using System.Collections.Generic;
	using Opc.Ua;

	[System.CLSCompliant(false)]
	public partial class OpcUnregisterNodesResponse : OpcServiceResponse
	{
		public OpcUnregisterNodesResponse(IOpcServiceResponseHeader header) : base(header)
		{
		}

		internal OpcUnregisterNodesResponse(UnregisterNodesResponse response) : base(response)
		{
        }

		/// <summary>
		/// Wraps a bare header in a stack response, so it goes through the constructor above.
		/// </summary>
		internal OpcUnregisterNodesResponse(ResponseHeader header) : this(new UnregisterNodesResponse()
		{
			ResponseHeader = header
		})
		{
		}

		public override IEnumerable<OpcResult> GetResults()
		{
			return new UnregisterNodesResultIterator(-2);
		}

		private protected override IServiceResponse CreateContent()
		{
			return new UnregisterNodesResponse()
			{
				ResponseHeader = ContainerUnwrapper.Unwrap<ResponseHeader>(this.Header as OpcServiceResponseHeader)
			};
		}
	}
}

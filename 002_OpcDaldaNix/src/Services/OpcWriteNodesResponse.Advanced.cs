/*
 * Typed response of the write service, holding one status per written node as an
 * OpcStatusCollection. Received StatusCodes are wrapped on the way in. CreateContent unwraps them
 * back into a StatusCodeCollection for the stack response.
 */
namespace Opc.DaldaNix.Services
{
	using System.Collections.Generic;
	using System.Linq;
	using Opc.Ua;

	[System.CLSCompliant(false)]
	public partial class OpcWriteNodesResponse : OpcServiceResponse<OpcStatusCollection>
	{
		[System.CLSCompliant(false)]
		public OpcWriteNodesResponse(IOpcServiceResponseHeader header) : this(header, null)
		{
		}

		[System.CLSCompliant(false)]
		public OpcWriteNodesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results) : this(header, results, null)
		{
		}

		[System.CLSCompliant(false)]
		public OpcWriteNodesResponse(IOpcServiceResponseHeader header, OpcStatusCollection results, DiagnosticInfoCollection diagnosticInfos) : base(header, results, diagnosticInfos)
		{
		}

		internal OpcWriteNodesResponse(WriteResponse response) : base(response)
		{
			StatusCodeCollection results = response.Results;
			
			if (results != null)
			{
				// Each status is tagged with ServiceKind.Write. A missing results list leaves
				// Results null, since the base constructor taking a stack response creates no
				// empty collection.
				this.Results = new OpcStatusCollection(results, new ServiceKind?(ServiceKind.Write));
			}

			this.DiagnosticInfos = response.DiagnosticInfos;
		}

		/// <summary>
		/// Wraps raw header, status codes and diagnostics in a stack response, so they go through
		/// the constructor above.
		/// </summary>
		internal OpcWriteNodesResponse(ResponseHeader header, StatusCodeCollection results, DiagnosticInfoCollection diagnosticInfos) : this(new WriteResponse()
		{
			ResponseHeader = header,
			Results = results,
			DiagnosticInfos = diagnosticInfos
		})
		{
		}

		public override IEnumerable<OpcResult> GetResults()
		{
			// The iterator reads this response through owner, set here to the current instance.
			return new WriteNodesResultIterator(-2)
			{
				owner = this
			};
		}

		private protected override IServiceResponse CreateContent()
		{
			// Stays null when Results is null, so the stack response then carries no results list.
			StatusCodeCollection statusCodeCollection = null;
			OpcStatusCollection results = this.Results;
			
			if (results != null)
			{
				// Select keeps the order, so the status at each index stays at the same index
				// after unwrapping.
				statusCodeCollection = new StatusCodeCollection(results.Select<OpcStatus, StatusCode>((OpcStatus result) => ContainerUnwrapper.Unwrap<StatusCode>(result)));
			}

			return new WriteResponse()
			{
				ResponseHeader = ContainerUnwrapper.Unwrap<ResponseHeader>(this.Header as OpcServiceResponseHeader),
				Results = statusCodeCollection,
				DiagnosticInfos = this.DiagnosticInfos
			};
		}
	}
}

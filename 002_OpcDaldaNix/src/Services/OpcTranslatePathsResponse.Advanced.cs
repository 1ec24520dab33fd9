/*
 * Typed result for browse-path translation that converts between the stack's
 * TranslateBrowsePathsToNodeIdsResponse and wrapper path results in both directions. Public
 * constructors build it from a header plus optional results and diagnostics. The internal ones
 * build it from a received stack response. ToServiceResponse unwraps the header and results back
 * into a stack response.
 */
namespace Opc.DaldaNix.Services
{
	using System.Collections.Generic;
	using System.Linq;
	using Opc.Ua;

	[System.CLSCompliant(false)]
	public class OpcTranslatePathsResponse : OpcServiceResponse<OpcTranslatePathResultCollection>
	{
		[System.CLSCompliant(false)]
		public OpcTranslatePathsResponse(IOpcServiceResponseHeader header) : this(header, (OpcTranslatePathResultCollection)null)
		{
		}

		[System.CLSCompliant(false)]
		public OpcTranslatePathsResponse(IOpcServiceResponseHeader header, OpcTranslatePathResultCollection results) : this(header, results, (DiagnosticInfoCollection)null)
		{
		}

		[System.CLSCompliant(false)]
		public OpcTranslatePathsResponse(IOpcServiceResponseHeader header, OpcTranslatePathResultCollection results, DiagnosticInfoCollection diagnosticInfos) : base(header, results, diagnosticInfos)
		{
		}

		/// <summary>
		/// The base constructor that takes a stack response does not create an empty results
		/// collection, so Results stays null when the response carries none.
		/// </summary>
		internal OpcTranslatePathsResponse(TranslateBrowsePathsToNodeIdsResponse response) : base(response)
		{
			BrowsePathResultCollection results = response.Results;
			
			if (results != null)
			{
				this.Results = new OpcTranslatePathResultCollection(results);
            }

			this.DiagnosticInfos = response.DiagnosticInfos;
        }

		/// <summary>
		/// Wraps raw header, results and diagnostics in a stack response, so they go through the
		/// constructor above.
		/// </summary>
		internal OpcTranslatePathsResponse(ResponseHeader header, BrowsePathResultCollection results, DiagnosticInfoCollection diagnosticInfos) : this(new TranslateBrowsePathsToNodeIdsResponse()
		{
			ResponseHeader = header,
			Results = results,
			DiagnosticInfos = diagnosticInfos
		})
		{
		}

		public override IEnumerable<OpcResult> GetResults()
		{
			// Yields the results as OpcResult items, with null entries dropped by OfType. When
			// Results is null, it yields an empty sequence.
			return Results?.OfType<OpcResult>() ?? Enumerable.Empty<OpcResult>();
		}

		/// <summary>
		/// The header is unwrapped only through the OpcServiceResponseHeader type. Diagnostics are
		/// passed through unchanged.
		/// </summary>
		private protected override IServiceResponse ToServiceResponse()
		{
			return new TranslateBrowsePathsToNodeIdsResponse()
			{
				ResponseHeader = ContainerUnwrapper.Unwrap<ResponseHeader>((IOpcContainer<ResponseHeader>)(this.Header as OpcServiceResponseHeader)),
				Results = ContainerUnwrapper.Unwrap<BrowsePathResultCollection>((IOpcContainer<BrowsePathResultCollection>)this.Results),
				DiagnosticInfos = this.DiagnosticInfos
			};
		}
	}
}

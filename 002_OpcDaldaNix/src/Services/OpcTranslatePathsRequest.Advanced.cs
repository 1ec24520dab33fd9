/*
 * Wraps a batch of browse-path translations as a request. Public constructors take wrapper
 * commands, and internal ones rebuild them from the stack's TranslateBrowsePathsToNodeIdsRequest.
 * When the reply arrives, CreateResponse turns it into a typed response and hands each result the
 * command it answers, matched by position.
 */
namespace Opc.DaldaNix.Services
{
	using System.Collections.Generic;
	using Opc.Ua;

	public class OpcTranslatePathsRequest : OpcServiceRequest<OpcTranslatePath, OpcTranslatePathCollection>
	{
		public OpcTranslatePathsRequest(IEnumerable<OpcTranslatePath> commands) : this((IOpcServiceRequestHeader)new OpcServiceRequestHeader(), commands)
		{
		}

		public OpcTranslatePathsRequest(params OpcTranslatePath[] commands) : this((IEnumerable<OpcTranslatePath>)commands)
		{
		}

		public OpcTranslatePathsRequest(IOpcServiceRequestHeader header, IEnumerable<OpcTranslatePath> commands) : base(header, commands)
		{
		}

		public OpcTranslatePathsRequest(IOpcServiceRequestHeader header, params OpcTranslatePath[] commands) : this(header, (IEnumerable<OpcTranslatePath>)commands)
		{
		}

		internal OpcTranslatePathsRequest(TranslateBrowsePathsToNodeIdsRequest request) : base(request)
		{
			BrowsePathCollection browsePaths = request.BrowsePaths;
           
			// If the incoming request has no browse paths, Commands keeps whatever the base
			// constructor set.
			if (browsePaths != null)
			{
				this.Commands = new OpcTranslatePathCollection(browsePaths);
            }
		}

		/// <summary>
		/// Packs a raw header and path list into a stack request, so the conversion runs through
		/// the constructor above.
		/// </summary>
		internal OpcTranslatePathsRequest(RequestHeader header, BrowsePathCollection browsePaths) : this(new TranslateBrowsePathsToNodeIdsRequest()
		{
			RequestHeader = header,
			BrowsePaths = browsePaths
		})
		{
		}

		/// <summary>
		/// Supplies the blank stack request object for this service.
		/// </summary>
		private protected override IServiceRequest CreateEmptyRequest()
		{
			return new TranslateBrowsePathsToNodeIdsRequest();
		}

		private protected override OpcServiceResponse CreateResponse(IServiceResponse response)
		{
			TranslateBrowsePathsToNodeIdsResponse node = response as TranslateBrowsePathsToNodeIdsResponse;
			
			if (node != null)
			{
				OpcTranslatePathsResponse opcTranslatePathsResponse = new OpcTranslatePathsResponse(node);
				OpcTranslatePathCollection opcTranslatePathCollection = this.Commands;
				OpcTranslatePathResultCollection opcTranslatePathResultCollection = opcTranslatePathsResponse.Results;
				
				// Results are paired by index, and only when the counts match. With three commands
				// and three results, result 0 gets command 0, result 1 gets command 1, and so on.
				// On a count mismatch or with no results, no result receives a path.
				if (opcTranslatePathResultCollection != null && opcTranslatePathCollection.Count == opcTranslatePathResultCollection.Count)
				{
					for (int i = 0; i < opcTranslatePathResultCollection.Count; i++)
					{
						opcTranslatePathResultCollection[i].SetPath(opcTranslatePathCollection[i]);
					}
                }
				
				return opcTranslatePathsResponse;
			}
			
			// Any other response type is left to the base conversion.
			return base.CreateResponse(response);
		}
	}
}

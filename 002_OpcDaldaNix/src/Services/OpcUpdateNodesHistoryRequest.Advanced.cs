/*
 * Request for the history update service, whose details travel as ExtensionObject bodies. The
 * internal constructor unpacks each body into the matching wrapper detail type. The stack-facing
 * overloads first wrap HistoryUpdateDetails into ExtensionObjects and then reuse that unpacking.
 * CreateResponse maps a HistoryUpdateResponse to OpcUpdateNodesHistoryResponse.
 */
namespace Opc.DaldaNix.Services
{
	using System.Collections.Generic;
	using System.Linq;
	using Opc.Ua;

	[System.CLSCompliant(false)]
	public class OpcUpdateNodesHistoryRequest : OpcServiceRequest<OpcUpdateNodeHistoryDetails, OpcUpdateNodeHistoryDetailsCollection>
	{
		public OpcUpdateNodesHistoryRequest(IEnumerable<OpcUpdateNodeHistoryDetails> commands) : this((IOpcServiceRequestHeader)new OpcServiceRequestHeader(), commands)
		{
		}

		[System.CLSCompliant(false)]
		public OpcUpdateNodesHistoryRequest(params OpcUpdateNodeHistoryDetails[] commands) : this((IEnumerable<OpcUpdateNodeHistoryDetails>)commands)
		{
		}

		[System.CLSCompliant(false)]
		public OpcUpdateNodesHistoryRequest(IOpcServiceRequestHeader header, IEnumerable<OpcUpdateNodeHistoryDetails> commands) : base(header, commands)
		{
		}

		[System.CLSCompliant(false)]
		public OpcUpdateNodesHistoryRequest(IOpcServiceRequestHeader header, params OpcUpdateNodeHistoryDetails[] commands) : this(header, (IEnumerable<OpcUpdateNodeHistoryDetails>)commands)
		{
		}

		internal OpcUpdateNodesHistoryRequest(HistoryUpdateRequest request) : base(request)
		{
			ExtensionObjectCollection historyUpdateDetails = request.HistoryUpdateDetails;
           
			// Without a details list, Commands keeps the value set by the base constructor.
			if (historyUpdateDetails != null)
			{
				OpcUpdateNodeHistoryDetailsCollection opcUpdateNodeHistoryDetailsCollection = new OpcUpdateNodeHistoryDetailsCollection();
				
				foreach (ExtensionObject extensionObject in historyUpdateDetails)
				{
					// Null extension objects and those with no body are skipped, so they add no
					// entry.
					object obj = extensionObject?.Body;
					
					if (obj != null)
					{
						OpcUpdateNodeHistoryDetails opcUpdateNodeHistoryDetail = null;
						DeleteRawModifiedDetails deleteRawModifiedDetail = obj as DeleteRawModifiedDetails;
						
						if (deleteRawModifiedDetail != null)
						{
							// One stack type covers both delete kinds, and IsDeleteModified
							// chooses between the modified and raw wrappers.
							if (deleteRawModifiedDetail.IsDeleteModified)
							{
								opcUpdateNodeHistoryDetail = new OpcDeleteNodeHistoryModifiedDetails(deleteRawModifiedDetail);
							}
							else
							{
								opcUpdateNodeHistoryDetail = new OpcDeleteNodeHistoryRawDetails(deleteRawModifiedDetail);
							}
						}
						else
						{
							// The remaining known bodies are tried in turn: delete at time, update
							// data, then update structure data.
							DeleteAtTimeDetails deleteAtTimeDetail = obj as DeleteAtTimeDetails;
							
							if (deleteAtTimeDetail != null)
							{
								opcUpdateNodeHistoryDetail = new OpcDeleteNodeHistoryAtTimeDetails(deleteAtTimeDetail);
							}
							else
							{
								UpdateDataDetails updateDataDetail = obj as UpdateDataDetails;
								
								if (updateDataDetail != null)
								{
									opcUpdateNodeHistoryDetail = new OpcUpdateNodeHistoryDataDetails(updateDataDetail);
								}
								else
								{
									UpdateStructureDataDetails updateStructureDataDetail = obj as UpdateStructureDataDetails;
									
									if (updateStructureDataDetail != null)
									{
										opcUpdateNodeHistoryDetail = new OpcUpdateNodeHistoryStructureDataDetails(updateStructureDataDetail);
									}
								}
							}
						}

						// A body of any other type leaves the detail null, and that null is still
						// added. For bodies null, DeleteAtTimeDetails and an unrecognised type,
						// the collection holds two entries: an at-time detail, then null.
						opcUpdateNodeHistoryDetailsCollection.Add(opcUpdateNodeHistoryDetail);
					}
				}
				
				// The new collection replaces Commands as a whole.
				this.Commands = opcUpdateNodeHistoryDetailsCollection;
            }
		}

		/// <summary>
		/// Each detail is wrapped in its own ExtensionObject before the constructor above unpacks
		/// it again. Select throws ArgumentNullException if commands is null.
		/// </summary>
		internal OpcUpdateNodesHistoryRequest(RequestHeader header, IEnumerable<HistoryUpdateDetails> commands) : this(new HistoryUpdateRequest()
		{
			RequestHeader = header,
			HistoryUpdateDetails = new ExtensionObjectCollection(commands.Select<HistoryUpdateDetails, ExtensionObject>((HistoryUpdateDetails request) => new ExtensionObject(request)))
		})
		{
		}

		/// <summary>
		/// Params overload forwarding to the enumerable version.
		/// </summary>
		internal OpcUpdateNodesHistoryRequest(RequestHeader header, params HistoryUpdateDetails[] commands) : this(header, (IEnumerable<HistoryUpdateDetails>)commands)
		{
		}

		/// <summary>
		/// Supplies the blank stack request for this service.
		/// </summary>
		private protected override IServiceRequest CreateEmptyRequest()
		{
			return new HistoryUpdateRequest();
        }

		/// <summary>
		/// Only a HistoryUpdateResponse becomes the typed response. Other types go to the base
		/// conversion.
		/// </summary>
		private protected override OpcServiceResponse CreateResponse(IServiceResponse response)
		{
			HistoryUpdateResponse node = response as HistoryUpdateResponse;
			
			if (node != null)
			{
				return new OpcUpdateNodesHistoryResponse(node);
			}
			
			return base.CreateResponse(response);
		}
	}
}

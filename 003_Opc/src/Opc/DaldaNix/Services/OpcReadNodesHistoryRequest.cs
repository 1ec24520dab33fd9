using System;
using System.Collections.Generic;

namespace Opc.DaldaNix.Services {
	/// <summary>
	/// Represents a request to get historical values for one or more specific nodes.
	/// </summary>
	/// <remarks>
	/// The time range and other parameters for reading historical values are the same for all values. 
	/// The time parameters can be specified as start and end time parameters, 
	/// a start time and a number of values or an end time and a number of values.
	/// In all cases a start time and an end time are determined.
	/// </remarks>
	[CLSCompliant(false)]
	public class OpcReadNodesHistoryRequest : OpcServiceRequest<Opc.Ua.HistoryReadValueId, Opc.Ua.HistoryReadValueIdCollection> {

		private readonly OpcReadHistoryDetails completeDetails;

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesHistoryRequest"/> class.
		/// </summary>
		/// <param name="details">
		/// The history details that are applied for all specified commands of this request.
		/// </param>
		/// <param name="commands">
		/// An enumerable collection of history commands that specifies which historical values to read.
		/// </param>
		[CLSCompliant(false)]
		public OpcReadNodesHistoryRequest(OpcReadHistoryDetails details, IEnumerable<Opc.Ua.HistoryReadValueId> commands)
		: this(new OpcServiceRequestHeader() { TimeoutHint = 10000 }, details, commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesHistoryRequest"/> class.
		/// </summary>
		/// <param name="details">
		/// The history details that are applied for all specified commands of this request.
		/// </param>
		/// <param name="commands">
		/// An array of history commands that specifies which historical values to read.
		/// </param>
		[CLSCompliant(false)]
		public OpcReadNodesHistoryRequest(OpcReadHistoryDetails details, params Opc.Ua.HistoryReadValueId[] commands)
		: this(details, (IEnumerable<Opc.Ua.HistoryReadValueId>)commands) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesHistoryRequest"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcReadNodesHistoryRequest(IOpcServiceRequestHeader header, OpcReadHistoryDetails details, IEnumerable<Opc.Ua.HistoryReadValueId> commands)
		: base(header, commands) {
			// TimestampsToReturn writes through to the content message, so it only works after the
			// base constructor has created that content.
			completeDetails = details;
			this.TimestampsToReturn = OpcTimestampsToReturn.Both;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OpcReadNodesHistoryRequest"/> class.
		/// </summary>
		[CLSCompliant(false)]
		public OpcReadNodesHistoryRequest(IOpcServiceRequestHeader header, OpcReadHistoryDetails details, params Opc.Ua.HistoryReadValueId[] commands)
		: this(header, details, (IEnumerable<Opc.Ua.HistoryReadValueId>)commands) {
		}

		/// <summary>
		/// Wraps an existing stack request, so the base keeps that message as content and builds
		/// the header from its RequestHeader instead of making a new template.
		/// </summary>
		internal OpcReadNodesHistoryRequest(Opc.Ua.HistoryReadRequest request)
		: base(request) {
			var details = request.HistoryReadDetails?.Body;
			// The order of the cases matters: a ReadRawModifiedDetails with IsReadModified false
			// becomes raw details, and only the remaining ReadRawModifiedDetails fall through to
			// modified details. Any other details type, or a missing body, leaves completeDetails
			// null.
			switch (details) {
				case Opc.Ua.ReadRawModifiedDetails rawDetails when !rawDetails.IsReadModified:
					completeDetails = new OpcReadNodeHistoryRawDetails(rawDetails);
					break;

				case Opc.Ua.ReadAtTimeDetails timeDetails:
					completeDetails = new OpcReadNodeHistoryAtTimeDetails(timeDetails);
					break;

				case Opc.Ua.ReadProcessedDetails processingDetails:
					completeDetails = new OpcReadNodeHistoryProcessedDetails(processingDetails);
					break;

				case Opc.Ua.ReadRawModifiedDetails modifyDetails:
					completeDetails = new OpcReadNodeHistoryModifiedDetails(modifyDetails);
					break;
			}
			// Commands refer to the same NodesToRead collection as the message, not a copy, and
			// can be null when the message has none.
			this.Commands = request.NodesToRead;
		}

		/// <summary>
		/// Builds a HistoryReadRequest from its parts and passes it to the message-based
		/// constructor, so the details get mapped in the same way.
		/// </summary>
		internal OpcReadNodesHistoryRequest(Opc.Ua.RequestHeader header, Opc.Ua.HistoryReadDetails details,
		                                    Opc.Ua.HistoryReadValueIdCollection readValueIds)
		: this(new Opc.Ua.HistoryReadRequest() {
			RequestHeader = header,
			HistoryReadDetails = new Opc.Ua.ExtensionObject(details),	
			NodesToRead = readValueIds
		}) {
		}

		/// <summary>
		/// Gets the details that are applied for requested history values.
		/// </summary>
		public OpcReadHistoryDetails Details {
			get { return this.completeDetails; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether continuation points are released.
		/// </summary>
		public bool ReleaseContinuationPoints {
			// This reads and writes the underlying HistoryReadRequest directly, so the wrapper
			// keeps no state of its own for this flag.
			get { return this.GetContent<Opc.Ua.HistoryReadRequest>().ReleaseContinuationPoints; }
			set { this.GetContent<Opc.Ua.HistoryReadRequest>().ReleaseContinuationPoints = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating which <see cref="Opc.Ua.DateTime"/> values are requested for the requested <see cref="Opc.Ua.Variant"/>.
		/// </summary>
		public OpcTimestampsToReturn TimestampsToReturn {
			get { return (OpcTimestampsToReturn)this.GetContent<Opc.Ua.HistoryReadRequest>().TimestampsToReturn; }
			set { this.GetContent<Opc.Ua.HistoryReadRequest>().TimestampsToReturn = (Opc.Ua.TimestampsToReturn)value; }
		}

		/// <summary>
		/// Called from the base constructors before the derived constructor body runs, so it must
		/// not depend on fields of this class.
		/// </summary>
		private protected override Opc.Ua.IServiceRequest CreateContentTemplate() {
			return new Opc.Ua.HistoryReadRequest() {
				ReleaseContinuationPoints = false,
				TimestampsToReturn = Opc.Ua.TimestampsToReturn.Both
			};
		}

		/// <summary>
		/// A response of any other type falls back to the base wrapping, which yields an empty
		/// response with no results.
		/// </summary>
		private protected override OpcServiceResponse WrapResponse(Opc.Ua.IServiceResponse content) {
			if (content is Opc.Ua.HistoryReadResponse response) {
				return new OpcReadNodesHistoryResponse(response);
			}
			return base.WrapResponse(content);
		}
	}
}

/*
 * Wraps the OPC UA BrowseNext service, which continues an earlier browse from server-issued
 * continuation points given as byte arrays. Unlike the command-based requests, this request keeps
 * no command list. The continuation points and the ReleaseContinuationPoints flag live only on the
 * stack BrowseNextRequest reached through GetRequest, so each property reads and writes that
 * message directly. WrapServiceResponse turns a BrowseNextResponse into an OpcBrowseNextResponse.
 * That response keeps its results in the stack BrowseResultCollection type and passes them through
 * unchanged in both directions.
 */
using System;
using System.Collections.Generic;

using Opc.Ua;


namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request body of an OPC UA "BrowseNext" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcBrowseNextRequest : OpcServiceRequest
    {
        /// <summary>
        /// Starts from a fresh default header, so only the points are needed.
        /// </summary>
        public OpcBrowseNextRequest(IEnumerable<byte[]> continuationPoints)
            : this(new OpcServiceRequestHeader(), continuationPoints)
        {
            
        }
        /// <summary>
        /// Casting to IEnumerable selects the overload above instead of this params constructor
        /// again.
        /// </summary>
        public OpcBrowseNextRequest(params byte[][] continuationPoints)
            : this(continuationPoints: (IEnumerable<byte[]>)continuationPoints)
        {
            
        }
        /// <summary>
        /// The null check runs before the points are copied into a ByteStringCollection and stored
        /// on the stack message.
        /// </summary>
        public OpcBrowseNextRequest(IOpcServiceRequestHeader header, IEnumerable<byte[]> continuationPoints)
            : base(header)
        {
            ArgumentGuard.ThrowIfNull(continuationPoints, ResourceStringCache.Lookup(414794579), false);
            SetContinuationPoints(new ByteStringCollection(continuationPoints));
        }
        public OpcBrowseNextRequest(IOpcServiceRequestHeader header, params byte[][] continuationPoints)
            : this(header, continuationPoints: (IEnumerable<byte[]>)continuationPoints)
        {
            
        }

        /// <summary>
        /// Adopts the stack message as is. Nothing is checked or copied here, and the properties
        /// read the given message directly.
        /// </summary>
        internal OpcBrowseNextRequest(BrowseNextRequest request)
            : base(request) { }
        internal OpcBrowseNextRequest(RequestHeader header, ByteStringCollection continuationPoints)
            : this(new BrowseNextRequest
            {
                RequestHeader = header,
                ContinuationPoints = continuationPoints,
            }) { }

        public ByteStringCollection ContinuationPoints
        {
            get
            {
                return base.GetRequest<BrowseNextRequest>().ContinuationPoints;
            }
        }
        /// <summary>
        /// Private, so the points can only be set at construction; the public property has no
        /// setter.
        /// </summary>
        private void SetContinuationPoints(ByteStringCollection value)
        {
            base.GetRequest<BrowseNextRequest>().ContinuationPoints = value;
        }

        public bool ReleaseContinuationPoints
        {
            get
            {
                return base.GetRequest<BrowseNextRequest>().ReleaseContinuationPoints;
            }
            set
            {
                base.GetRequest<BrowseNextRequest>().ReleaseContinuationPoints = value;
            }
        }

        /// <summary>
        /// ReleaseContinuationPoints starts false, so a plain request asks for the next results.
        /// Set to true, the OPC UA BrowseNext service frees the points instead and returns no
        /// results.
        /// </summary>
        private protected override IServiceRequest CreateServiceRequest()
        {
            return new BrowseNextRequest
            {
                ReleaseContinuationPoints = false
            };
        }
        private protected override OpcServiceResponse WrapServiceResponse(IServiceResponse response)
        {
            BrowseNextResponse browseNextResponse = response as BrowseNextResponse;
            if (browseNextResponse != null)
            {
                return new OpcBrowseNextResponse(browseNextResponse);
            }

            return base.WrapServiceResponse(response);
        }
    }

    /// <summary>
    /// Represents the response body of an OPC UA "BrowseNext" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class OpcBrowseNextResponse : OpcServiceResponse<BrowseResultCollection>
    {
        [System.CLSCompliant(false)]
        public OpcBrowseNextResponse(IOpcServiceResponseHeader header)
            : this(header, results: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcBrowseNextResponse(IOpcServiceResponseHeader header, BrowseResultCollection results)
            : this(header, results, diagnosticInfos: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcBrowseNextResponse(IOpcServiceResponseHeader header, BrowseResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {

        }

        /// <summary>
        /// Results and diagnostic infos are taken straight from the stack reply, with no wrapping
        /// and no null test.
        /// </summary>
        internal OpcBrowseNextResponse(BrowseNextResponse response)
            : base(response)
        {
            Results = response.Results;
            DiagnosticInfos = response.DiagnosticInfos;
        }
        internal OpcBrowseNextResponse(ResponseHeader header, BrowseResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new BrowseNextResponse
            {
                ResponseHeader = header,
                Results = results,
                DiagnosticInfos = diagnosticInfos
            }) { }

        /// <summary>
        /// The enumerator is tied to this response through owner.
        /// </summary>
        public override IEnumerable<OpcResult> GetResults()
        {
            return new BrowseNextResultEnumerator(-2) { owner = this };
        }

        /// <summary>
        /// Only the header needs unwrapping, because Results is already the stack collection.
        /// </summary>
        private protected override IServiceResponse CreateUaResponse()
        {
            return new BrowseNextResponse
            {
                ResponseHeader = OpcContainerExtensions.ContentOrDefault<ResponseHeader>((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)),
                Results = Results,
                DiagnosticInfos = DiagnosticInfos,
            };
        }
    }
}

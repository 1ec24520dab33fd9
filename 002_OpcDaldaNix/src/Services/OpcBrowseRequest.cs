/*
 * Wraps the OPC UA Browse service. The request carries OpcBrowseNode commands plus an optional
 * view and a per-node reference limit, and the response carries the stack BrowseResultCollection.
 * The view is held twice: as an OpcViewDescription wrapper in a field, and as the unwrapped
 * ViewDescription on the stack BrowseRequest. The View setter keeps both copies in step, while
 * RequestedMaxReferencesPerNode lives only on the stack message. Stack messages coming in are
 * rebuilt through the internal constructor. WrapServiceResponse and CreateUaResponse convert
 * replies between the stack BrowseResponse and OpcBrowseResponse.
 */
using System.Collections.Generic;

using Opc.Ua;


namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request body of an OPC UA "Browse" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public class OpcBrowseRequest : OpcServiceRequest<OpcBrowseNode, OpcBrowseNodeCollection>
    {
        /// <summary>
        /// Wrapper copy of the view. The stack message holds the unwrapped form, so writes must go
        /// through View to keep the two matching.
        /// </summary>
        private OpcViewDescription view;

        /// <summary>
        /// Passes a null view, which binds to the (view, commands) overload and gets a fresh header
        /// there.
        /// </summary>
        public OpcBrowseRequest(IEnumerable<OpcBrowseNode> commands)
            : this(null, commands)
        {

        }
        public OpcBrowseRequest(params OpcBrowseNode[] commands)
            : this(commands: (IEnumerable<OpcBrowseNode>)commands)
        {

        }
        /// <summary>
        /// Creates the default header here; every public path ends in the header, view, commands
        /// constructor.
        /// </summary>
        public OpcBrowseRequest(OpcViewDescription view, IEnumerable<OpcBrowseNode> commands)
            : this(new OpcServiceRequestHeader(), view, commands)
        {

        }
        public OpcBrowseRequest(OpcViewDescription view, params OpcBrowseNode[] commands)
            : this(view, commands: (IEnumerable<OpcBrowseNode>)commands)
        {

        }
        /// <summary>
        /// View is assigned only after the base constructor has run, because its setter writes into
        /// the stack request through GetRequest.
        /// </summary>
        public OpcBrowseRequest(IOpcServiceRequestHeader header, OpcViewDescription view, IEnumerable<OpcBrowseNode> commands)
            : base(header, commands)
        {
            View = view;
        }
        public OpcBrowseRequest(IOpcServiceRequestHeader header, OpcViewDescription view, params OpcBrowseNode[] commands)
            : this(header, view, commands: (IEnumerable<OpcBrowseNode>)commands)
        {
            
        }

        /// <summary>
        /// The commands and the view are rebuilt from the stack message.
        /// </summary>
        internal OpcBrowseRequest(BrowseRequest request)
            : base(request)
        {
            BrowseDescriptionCollection nodesToBrowse = request.NodesToBrowse;
            if (nodesToBrowse != null)
            {
                Commands = new OpcBrowseNodeCollection(nodesToBrowse);
            }

            // The field is set directly rather than through View, because the stack message
            // already holds this ViewDescription; a null View leaves the field null.
            if (request.View != null)
            {
                this.view = new OpcViewDescription(request.View);
            }
        }
        /// <summary>
        /// Builds the stack message first so the view and nodes are unpacked by the message
        /// constructor.
        /// </summary>
        internal OpcBrowseRequest(RequestHeader header, ViewDescription view, BrowseDescriptionCollection nodesToBrowse)
            : this(new BrowseRequest
            {
                RequestHeader = header,
                View = view,
                NodesToBrowse = nodesToBrowse,
            }) { }

        /// <summary>
        /// Read and written straight on the stack request, with no wrapper copy. In OPC UA, 0 means
        /// the client sets no per-node limit.
        /// </summary>
        public uint RequestedMaxReferencesPerNode
        {
            get
            {
                return base.GetRequest<BrowseRequest>().RequestedMaxReferencesPerNode;
            }
            set
            {
                base.GetRequest<BrowseRequest>().RequestedMaxReferencesPerNode = value;
            }
        }

        public OpcViewDescription View
        {
            get
            {
                return this.view;
            }
            set
            {
                // The wrapper is stored first, then the ViewDescription from ContentOrDefault is
                // placed on the stack request.
                this.view = value;
                base.GetRequest<BrowseRequest>().View = OpcContainerExtensions.ContentOrDefault<ViewDescription>((IOpcContainer<ViewDescription>)value);
            }
        }

        private protected override IServiceRequest CreateServiceRequest()
        {
            return new BrowseRequest();
        }

        /// <summary>
        /// Wraps only a BrowseResponse and hands any other reply type to the base.
        /// </summary>
        private protected override OpcServiceResponse WrapServiceResponse(IServiceResponse response)
        {
            BrowseResponse browseResponse = response as BrowseResponse;
            if (browseResponse != null)
            {
                return new OpcBrowseResponse(browseResponse);
            }

            return base.WrapServiceResponse(response);
        }
    }

    /// <summary>
    /// Represents the response body of an OPC UA "Browse" service attempt.
    /// </summary>
    [System.CLSCompliant(false)]
    public partial class OpcBrowseResponse : OpcServiceResponse<BrowseResultCollection>
    {
        [System.CLSCompliant(false)]
        public OpcBrowseResponse(IOpcServiceResponseHeader header)
            : this(header, results: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcBrowseResponse(IOpcServiceResponseHeader header, BrowseResultCollection results)
            : this(header, results, diagnosticInfos: null)
        {

        }

        [System.CLSCompliant(false)]
        public OpcBrowseResponse(IOpcServiceResponseHeader header, BrowseResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : base(header, results, diagnosticInfos)
        {

        }

        /// <summary>
        /// Results stay in the stack collection type and are taken over without conversion.
        /// </summary>
        internal OpcBrowseResponse(BrowseResponse response)
            : base(response)
        {
            Results = response.Results;
            DiagnosticInfos = response.DiagnosticInfos;
        }
        internal OpcBrowseResponse(ResponseHeader header, BrowseResultCollection results, DiagnosticInfoCollection diagnosticInfos)
            : this(new BrowseResponse
            {
                ResponseHeader = header,
                Results = results,
                DiagnosticInfos = diagnosticInfos,
            }) { }

        public override IEnumerable<OpcResult> GetResults()
        {
            return new BrowseResultEnumerator(-2) { owner = this };
        }

        /// <summary>
        /// The header is unwrapped through an as cast; Results and diagnostic infos pass through
        /// unchanged.
        /// </summary>
        private protected override IServiceResponse CreateUaResponse()
        {
            return new BrowseResponse
            {
                ResponseHeader = OpcContainerExtensions.ContentOrDefault<ResponseHeader>((IOpcContainer<ResponseHeader>)(Header as OpcServiceResponseHeader)),
                Results = Results,
                DiagnosticInfos = DiagnosticInfos,
            };
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request that discovers the references of a specified node.
    /// The browse operation can be limited to a specified number of references and to references of a
    /// specific type or from a specific starting point in the hierarchy.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcBrowseRequest : OpcServiceRequest<OpcBrowseNode, OpcBrowseNodeCollection>
    {
        /// <summary>
        /// Kept alongside the message's own view so the getter returns the same wrapper object the
        /// caller set.
        /// </summary>
        OpcViewDescription _view;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseRequest" /> class.
        /// </summary>
        /// <param name="commands">The collection of browse commands.</param>
        public OpcBrowseRequest(IEnumerable<OpcBrowseNode> commands)
            : this(view: null, commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseRequest" /> class.
        /// </summary>
        /// <param name="commands">The collection of browse commands.</param>
        public OpcBrowseRequest(params OpcBrowseNode[] commands)
            : this((IEnumerable<OpcBrowseNode>)commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseRequest" /> class.
        /// </summary>
        /// <param name="view">The view description to apply to the browse operation.</param>
        /// <param name="commands">The collection of browse commands.</param>
        public OpcBrowseRequest(OpcViewDescription view, IEnumerable<OpcBrowseNode> commands)
            : this(new OpcServiceRequestHeader(), view, commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseRequest" /> class.
        /// </summary>
        /// <param name="view">The view description to apply to the browse operation.</param>
        /// <param name="commands">The collection of browse commands.</param>
        public OpcBrowseRequest(OpcViewDescription view, params OpcBrowseNode[] commands)
            : this(view, (IEnumerable<OpcBrowseNode>)commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseRequest" /> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="view">The view description to apply to the browse operation.</param>
        /// <param name="commands">The collection of browse commands.</param>
        public OpcBrowseRequest(IOpcServiceRequestHeader header, OpcViewDescription view, IEnumerable<OpcBrowseNode> commands)
            : base(header, commands)
        {
            // Goes through the setter so the view is also written into the underlying message.
            View = view;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcBrowseRequest" /> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="view">The view description to apply to the browse operation.</param>
        /// <param name="commands">The collection of browse commands.</param>
        public OpcBrowseRequest(IOpcServiceRequestHeader header, OpcViewDescription view, params OpcBrowseNode[] commands)
            : this(header, view, (IEnumerable<OpcBrowseNode>)commands)
        {
        }

        /// <summary>
        /// Commands are only wrapped when the stack request carries a node list; otherwise they
        /// stay as set by the base.
        /// </summary>
        internal OpcBrowseRequest(BrowseRequest request)
            : base(request)
        {
            var commands = request.NodesToBrowse;
            if (commands != null)
                Commands = new OpcBrowseNodeCollection(commands);

            if (request.View != null)
                _view = new OpcViewDescription(request.View);
        }

        /// <summary>
        /// Builds a stack request from its parts and routes it through the wrapping constructor.
        /// </summary>
        internal OpcBrowseRequest(RequestHeader header, ViewDescription view, BrowseDescriptionCollection commands)
            : this(new BrowseRequest() { RequestHeader = header, View = view, NodesToBrowse = commands })
        {
        }

        /// <summary>
        /// Gets or sets the maximum number of references of each node to return with the browse operation. Zero means no limit.
        /// </summary>
        public uint RequestedMaxReferencesPerNode
        {
            // Stored on the underlying message; zero asks for no limit per node.
            get { return GetContent<BrowseRequest>().RequestedMaxReferencesPerNode; }
            set { GetContent<BrowseRequest>().RequestedMaxReferencesPerNode = value; }
        }

        /// <summary>
        /// Gets or sets the view description to apply to the browse operation.
        /// </summary>
        public OpcViewDescription View
        {
            get { return _view; }
            set
            {
                // The field and the message are updated together so both always describe the same
                // view; a null value clears both.
                _view = value;
                GetContent<BrowseRequest>().View = ContainerExtensions.GetContent<ViewDescription>(value);
            }
        }

        /// <summary>
        /// The template carries no preset values, so every setting comes from the constructors or
        /// properties.
        /// </summary>
        private protected override IServiceRequest CreateContentTemplate()
        {
            return new BrowseRequest();
        }

        /// <summary>
        /// Only a BrowseResponse gets the typed wrapper; other replies fall back to the base class.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is BrowseResponse browseResponse)
            {
                return new OpcBrowseResponse(browseResponse);
            }

            return base.WrapResponse(response);
        }
    }
}

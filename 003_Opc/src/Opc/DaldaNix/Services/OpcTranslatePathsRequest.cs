namespace Opc.DaldaNix.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    ///   The class that defines the OPC service call to translate path objects
    ///   into node identifiers.
    /// </summary>
    public class OpcTranslatePathsRequest
        : OpcServiceRequest<OpcTranslatePath, OpcTranslatePathCollection>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcTranslatePathsRequest"/> class using the specified
        ///   request commands.
        /// </summary>
        /// <param name="commands">The request commands.</param>
        public OpcTranslatePathsRequest(IEnumerable<OpcTranslatePath> commands)
            : this(new OpcServiceRequestHeader(), commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcTranslatePathsRequest"/> class using the specified
        ///   request commands.
        /// </summary>
        /// <param name="commands">The request commands.</param>
        public OpcTranslatePathsRequest(params OpcTranslatePath[] commands)
            : this((IEnumerable<OpcTranslatePath>)commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcTranslatePathsRequest"/> class using the specified
        ///   request header and commands.
        /// </summary>
        /// <param name="header">The service request header.</param>
        /// <param name="commands">The request commands.</param>
        public OpcTranslatePathsRequest(IOpcServiceRequestHeader header, IEnumerable<OpcTranslatePath> commands)
            : base(header, commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcTranslatePathsRequest"/> class using the specified
        ///   request header and commands.
        /// </summary>
        /// <param name="header">The service request header.</param>
        /// <param name="commands">The request commands.</param>
        public OpcTranslatePathsRequest(IOpcServiceRequestHeader header, params OpcTranslatePath[] commands)
            : this(header, (IEnumerable<OpcTranslatePath>)commands)
        { }

        internal OpcTranslatePathsRequest(TranslateBrowsePathsToNodeIdsRequest request)
            : base(request)
        {
            // A request without browse paths leaves Commands as the base class built them.
            var commands = request.BrowsePaths;
            if (commands != null)
            {
                this.Commands = new OpcTranslatePathCollection(commands);
            }
        }

        internal OpcTranslatePathsRequest(RequestHeader requestHeader, BrowsePathCollection browsePaths)
            : this(new TranslateBrowsePathsToNodeIdsRequest()
            {
                RequestHeader = requestHeader,
                BrowsePaths = browsePaths
            })
        { }

        private protected override IServiceRequest CreateContentTemplate()
        {
            return new TranslateBrowsePathsToNodeIdsRequest();
        }

        /// <summary>
        /// Each result is linked to the path that produced it by position, which relies on the
        /// server answering in request order.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is TranslateBrowsePathsToNodeIdsResponse concreteResponse)
            {
                var opcResponse = new OpcTranslatePathsResponse(concreteResponse);

                var commands = this.Commands;
                var results = opcResponse.Results;

                // If counts differ, no result gets its command, because pairing by index would
                // attach wrong paths.
                if (results != null && commands.Count == results.Count)
                {
                    for (int i = 0; i < results.Count; i++)
                    {
                        results[i].SetCommand(commands[i]);
                    }
                }

                return opcResponse;
            }

            return base.WrapResponse(response);
        }
    }
}

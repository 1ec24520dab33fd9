namespace Opc.DaldaNix.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using Opc.Ua;
    using Opc.DaldaNix;

    /// <summary>
    ///   The class that defines the OPC service call to update node history details.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcUpdateNodesHistoryRequest
        : OpcServiceRequest<OpcUpdateNodeHistoryDetails, OpcUpdateNodeHistoryDetailsCollection>
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUpdateNodesHistoryRequest"/> class using the specified
        ///   request commands.
        /// </summary>
        /// <param name="commands">The request commands.</param>
        public OpcUpdateNodesHistoryRequest(IEnumerable<OpcUpdateNodeHistoryDetails> commands)
            : this(new OpcServiceRequestHeader(), commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUpdateNodesHistoryRequest"/> class using the specified
        ///   request commands.
        /// </summary>
        /// <param name="commands">The request commands.</param>
        [CLSCompliant(false)]
        public OpcUpdateNodesHistoryRequest(params OpcUpdateNodeHistoryDetails[] commands)
            : this((IEnumerable<OpcUpdateNodeHistoryDetails>)commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUpdateNodesHistoryRequest"/> class using the specified
        ///   request header and commands.
        /// </summary>
        /// <param name="header">The service request header.</param>
        /// <param name="commands">The request commands.</param>
        [CLSCompliant(false)]
        public OpcUpdateNodesHistoryRequest(IOpcServiceRequestHeader header, IEnumerable<OpcUpdateNodeHistoryDetails> commands)
            : base(header, commands)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcUpdateNodesHistoryRequest"/> class using the specified
        ///   request header and commands.
        /// </summary>
        /// <param name="header">The service request header.</param>
        /// <param name="commands">The request commands.</param>
        [CLSCompliant(false)]
        public OpcUpdateNodesHistoryRequest(IOpcServiceRequestHeader header, params OpcUpdateNodeHistoryDetails[] commands)
            : this(header, (IEnumerable<OpcUpdateNodeHistoryDetails>)commands)
        { }

        internal OpcUpdateNodesHistoryRequest(HistoryUpdateRequest request)
            : base(request)
        {
            // Each update detail arrives as an extension object whose body decides which wrapper
            // type is created.
            var commands = request.HistoryUpdateDetails;
            if (commands != null)
            {
                var newCommands = new OpcUpdateNodeHistoryDetailsCollection();
                foreach (var command in commands)
                {
                    // Null entries and entries without a body are skipped, so the command count
                    // can be smaller than the incoming count.
                    var body = command?.Body;
                    if (body != null)
                    {
                        OpcUpdateNodeHistoryDetails newCommand = null;
                        if (body is DeleteRawModifiedDetails raw)
                        {
                            // The same stack type serves both deleting raw and deleting modified
                            // values; the flag selects the wrapper.
                            if (raw.IsDeleteModified)
                            {
                                newCommand = new OpcDeleteNodeHistoryModifiedDetails(raw);
                            }
                            else
                            {
                                newCommand = new OpcDeleteNodeHistoryRawDetails(raw);
                            }
                        }
                        else if (body is DeleteAtTimeDetails atTime)
                        {
                            newCommand = new OpcDeleteNodeHistoryAtTimeDetails(atTime);
                        }
                        else if (body is UpdateDataDetails data)
                        {
                            newCommand = new OpcUpdateNodeHistoryDataDetails(data);
                        }
                        else if (body is UpdateStructureDataDetails structureData)
                        {
                            newCommand = new OpcUpdateNodeHistoryStructureDataDetails(structureData);
                        }

                        // A body of any type not matched above adds a null command, keeping its
                        // position in the list.
                        newCommands.Add(newCommand);
                    }
                }

                // Commands is replaced only when the request carried a detail list.
                this.Commands = newCommands;
            }
        }

        /// <summary>
        /// Each detail is boxed as an extension object to match the stack request layout; a null
        /// sequence throws in Select.
        /// </summary>
        internal OpcUpdateNodesHistoryRequest(RequestHeader requestHeader, IEnumerable<HistoryUpdateDetails> historyUpdateDetails)
            : this(new HistoryUpdateRequest()
            {
                RequestHeader = requestHeader,
                HistoryUpdateDetails = new ExtensionObjectCollection(historyUpdateDetails.Select(x => new ExtensionObject(x)))
            })
        { }

        internal OpcUpdateNodesHistoryRequest(RequestHeader requestHeader, params HistoryUpdateDetails[] historyUpdateDetails)
            : this(requestHeader, (IEnumerable<HistoryUpdateDetails>)historyUpdateDetails)
        { }

        private protected override IServiceRequest CreateContentTemplate()
        {
            return new HistoryUpdateRequest();
        }

        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is HistoryUpdateResponse concreteResponse)
            {
                return new OpcUpdateNodesHistoryResponse(concreteResponse);
            }

            return base.WrapResponse(response);
        }
    }
}

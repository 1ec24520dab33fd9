using System;
using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request that contains a collection of method calls to be made.
    /// </summary>
    [CLSCompliant(false)]
    public class OpcCallMethodsRequest : OpcServiceRequest<OpcCallMethod, OpcCallMethodCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodsRequest"/> class.
        /// </summary>
        /// <param name="commands">The collection of method call commands.</param>
        public OpcCallMethodsRequest(IEnumerable<OpcCallMethod> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodsRequest"/> class.
        /// </summary>
        /// <param name="commands">The collection of method call commands.</param>
        public OpcCallMethodsRequest(params OpcCallMethod[] commands)
            : this((IEnumerable<OpcCallMethod>)commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodsRequest"/> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="commands">The collection of method call commands.</param>
        public OpcCallMethodsRequest(IOpcServiceRequestHeader header, IEnumerable<OpcCallMethod> commands)
            : base(header, commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcCallMethodsRequest"/> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="commands">The collection of method call commands.</param>
        public OpcCallMethodsRequest(IOpcServiceRequestHeader header, params OpcCallMethod[] commands)
            : this(header, (IEnumerable<OpcCallMethod>)commands)
        {
        }

        /// <summary>
        /// Commands are only wrapped when the stack request carries a method list; otherwise they
        /// stay as set by the base.
        /// </summary>
        internal OpcCallMethodsRequest(CallRequest request)
            : base(request)
        {
            var commands = request.MethodsToCall;
            if (commands != null)
                Commands = new OpcCallMethodCollection(commands);
        }

        /// <summary>
        /// Builds a stack request from its parts and routes it through the wrapping constructor.
        /// </summary>
        internal OpcCallMethodsRequest(RequestHeader header, CallMethodRequestCollection commands)
            : this(new CallRequest() { RequestHeader = header, MethodsToCall = commands })
        {
        }

        /// <summary>
        /// The template carries no preset values; the calls come from the command collection.
        /// </summary>
        private protected override IServiceRequest CreateContentTemplate()
        {
            return new CallRequest();
        }

        /// <summary>
        /// Only a CallResponse gets the typed wrapper; other replies fall back to the base class.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is CallResponse callResponse)
            {
                return new OpcCallMethodsResponse(callResponse);
            }

            return base.WrapResponse(response);
        }
    }
}

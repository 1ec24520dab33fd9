/*
 * Wraps the stack's RegisterNodesRequest. Public constructors take OpcRegisterNode commands with a
 * default header. The internal constructor turns the stack's NodeIdCollection into an
 * OpcRegisterNodeCollection when one is present. WrapResponse maps a RegisterNodesResponse to
 * OpcRegisterNodesResponse.
 */
using System.Collections.Generic;

using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    public class OpcRegisterNodesRequest : OpcServiceRequest<OpcRegisterNode, OpcRegisterNodeCollection>
    {
        public OpcRegisterNodesRequest(IEnumerable<OpcRegisterNode> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {
        }

        public OpcRegisterNodesRequest(params OpcRegisterNode[] commands)
            : this((IEnumerable<OpcRegisterNode>)commands)
        {
        }

        public OpcRegisterNodesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcRegisterNode> commands)
            : base(header, commands)
        {
        }

        public OpcRegisterNodesRequest(IOpcServiceRequestHeader header, params OpcRegisterNode[] commands)
            : this(header, (IEnumerable<OpcRegisterNode>)commands)
        {
        }

        internal OpcRegisterNodesRequest(RegisterNodesRequest request)
            : base(request)
        {
            NodeIdCollection commands = request.NodesToRegister;

            // A null NodesToRegister leaves Commands as the base constructor set it.
            if (commands != null)
                Commands = new OpcRegisterNodeCollection(commands);
        }

        internal OpcRegisterNodesRequest(RequestHeader header, NodeIdCollection commands)
            : this(new RegisterNodesRequest { RequestHeader = header, NodesToRegister = commands })
        {
        }

        private protected override IServiceRequest CreateEmptyRequest()
        {
            // A register request needs no option defaults, so it starts empty.
            return new RegisterNodesRequest();
        }

        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            // Only a RegisterNodesResponse gets the specific wrapper; any other type is passed to
            // the base implementation.
            var coreResponse = response as RegisterNodesResponse;

            if (coreResponse != null)
                return new OpcRegisterNodesResponse(coreResponse);

            return base.WrapResponse(response);
        }
    }
}

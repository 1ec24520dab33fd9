using System.Collections.Generic;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>The OPC UA AddReferences service request.</summary>
    public class OpcAddReferencesRequest : OpcServiceRequest<OpcAddReference, OpcAddReferenceCollection>
    {
        /// <summary>The initializes a new instance of the <see cref="T:Opc.DaldaNix.Services.OpcAddReferencesRequest" /> class.</summary>
        /// <exception cref="T:System.InvalidOperationException">A service request cannot contain another request.</exception>
        public OpcAddReferencesRequest(IEnumerable<OpcAddReference> commands) : this(new OpcServiceRequestHeader(), commands)
        {
        }
        /// <summary>The initializes a new instance of the <see cref="T:Opc.DaldaNix.Services.OpcAddReferencesRequest" /> class.</summary>
        /// <exception cref="T:System.InvalidOperationException">A service request cannot contain another request.</exception>
        public OpcAddReferencesRequest(params OpcAddReference[] commands) : this((IEnumerable<OpcAddReference>)commands)
        {
        }
        /// <summary>The initializes a new instance of the <see cref="T:Opc.DaldaNix.Services.OpcAddReferencesRequest" /> class.</summary>
        /// <exception cref="T:System.InvalidOperationException">A service request cannot contain another request.</exception>
        public OpcAddReferencesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcAddReference> commands) : base(header, commands)
        {
        }
        /// <summary>The initializes a new instance of the <see cref="T:Opc.DaldaNix.Services.OpcAddReferencesRequest" /> class.</summary>
        /// <exception cref="T:System.InvalidOperationException">A service request cannot contain another request.</exception>
        public OpcAddReferencesRequest(IOpcServiceRequestHeader header, params OpcAddReference[] commands) : this(header, (IEnumerable<OpcAddReference>)commands)
        {
        }
        internal OpcAddReferencesRequest(AddReferencesRequest request) : base(request)
        {
            // As with AddNodes, Commands is replaced only when the incoming request carries
            // ReferencesToAdd.
            AddReferencesItemCollection referencesToAdd = request.ReferencesToAdd;
            if (referencesToAdd != null) {
                base.Commands = new OpcAddReferenceCollection(referencesToAdd);
            }
        }
        internal OpcAddReferencesRequest(RequestHeader header, AddReferencesItemCollection referencesToAdd) : this(new AddReferencesRequest
        {
            RequestHeader = header,
            ReferencesToAdd = referencesToAdd
        })
        {
        }
        private protected override IServiceRequest CreateContentTemplate()
        {
            return new AddReferencesRequest();
        }
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            // Unlike AddNodes, the results are not paired with their commands here; only the
            // response type is wrapped.
            if (response is AddReferencesResponse addReferencesResponse) {
                return new OpcAddReferencesResponse(addReferencesResponse);
            }
            return base.WrapResponse(response);
        }
    }
}

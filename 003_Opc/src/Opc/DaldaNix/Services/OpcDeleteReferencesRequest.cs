using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Represents the request that contains a collection of reference to delete from the server's address space.
    /// </summary>
    public class OpcDeleteReferencesRequest : OpcServiceRequest<OpcDeleteReference, OpcDeleteReferenceCollection>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReferencesRequest"/> class.
        /// </summary>
        /// <param name="commands">The collection of delete reference commands.</param>
        public OpcDeleteReferencesRequest(IEnumerable<OpcDeleteReference> commands)
            : this(new OpcServiceRequestHeader(), commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReferencesRequest"/> class.
        /// </summary>
        /// <param name="commands">The collection of delete reference commands.</param>
        public OpcDeleteReferencesRequest(params OpcDeleteReference[] commands)
            : this((IEnumerable<OpcDeleteReference>)commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReferencesRequest"/> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="commands">The collection of delete reference commands.</param>
        public OpcDeleteReferencesRequest(IOpcServiceRequestHeader header, IEnumerable<OpcDeleteReference> commands)
            : base(header, commands)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDeleteReferencesRequest"/> class.
        /// </summary>
        /// <param name="header">The header of the request.</param>
        /// <param name="commands">The collection of delete reference commands.</param>
        public OpcDeleteReferencesRequest(IOpcServiceRequestHeader header, params OpcDeleteReference[] commands)
            : this(header, (IEnumerable<OpcDeleteReference>)commands)
        {
        }

        /// <summary>
        /// Commands are only wrapped when the stack request carries a reference list; otherwise
        /// they stay as set by the base.
        /// </summary>
        internal OpcDeleteReferencesRequest(DeleteReferencesRequest request)
            : base(request)
        {
            var commands = request.ReferencesToDelete;
            if (commands != null)
                Commands = new OpcDeleteReferenceCollection(commands);
        }

        /// <summary>
        /// Builds a stack request from its parts and routes it through the wrapping constructor.
        /// </summary>
        internal OpcDeleteReferencesRequest(RequestHeader header, DeleteReferencesItemCollection commands)
            : this(new DeleteReferencesRequest() { RequestHeader = header, ReferencesToDelete = commands })
        {
        }

        /// <summary>
        /// The template carries no preset values; the references to delete come from the command
        /// collection.
        /// </summary>
        private protected override IServiceRequest CreateContentTemplate()
        {
            return new DeleteReferencesRequest();
        }

        /// <summary>
        /// Only a DeleteReferencesResponse gets the typed wrapper; other replies fall back to the
        /// base class.
        /// </summary>
        private protected override OpcServiceResponse WrapResponse(IServiceResponse response)
        {
            if (response is DeleteReferencesResponse deleteResponse)
            {
                return new OpcDeleteReferencesResponse(deleteResponse);
            }

            return base.WrapResponse(response);
        }
    }
}

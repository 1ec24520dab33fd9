namespace Opc.DaldaNix.Services
{
    using System;
    using System.Diagnostics;

    using Opc.Ua;

    /// <summary>
    ///   The structure defines the result as well as meta information for an OPC UA
    ///   service response.
    /// </summary>
    [DebuggerDisplay("{Timestamp} - {Result.Code}")]
    public class OpcServiceResponseHeader
        : IOpcServiceResponseHeader, IOpcContainer<ResponseHeader>, IOpcContainer
    {
        /// <summary>
        /// The wrapped stack header is the single store; Result and Timestamp read and write
        /// through to it, so no state is duplicated here.
        /// </summary>
        private readonly ResponseHeader responseHeader;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcServiceResponseHeader"/> class.
        /// </summary>
        public OpcServiceResponseHeader()
            : this(new ResponseHeader())
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcServiceResponseHeader"/> class with
        ///   a specified content.
        /// </summary>
        /// <param name="header">
        ///   A <see cref="ResponseHeader"/> object to use as a content.
        /// </param>
        internal OpcServiceResponseHeader(ResponseHeader header)
        {
            // A null header is rejected here, so every member below may dereference the field
            // without checks.
            Guard.ThrowIfNullDeep(header, "content", false);

            this.responseHeader = header;
        }

        ResponseHeader IOpcContainer<ResponseHeader>.Content => this.responseHeader;

        object IOpcContainer.Content => this.responseHeader;

        /// <summary>
        ///   Gets or sets the service result for the OPC service opperation.
        /// </summary>
        /// <value>
        ///   The service result for the OPC service opperation.
        /// </value>
        public OpcResult Result
        {
            get => this.responseHeader.ServiceResult;
            set
            {
                Guard.ThrowIfNullDeep(value, nameof(value), false);
                // Only the status code is carried over; any other detail held by the assigned
                // result is not kept in the header.
                this.responseHeader.ServiceResult = ContainerExtensions.GetContent<ServiceResult>(value).StatusCode;
            }
        }

        /// <summary>
        ///   Gets or sets the the timestamp at which the OPC service host sent the response.
        /// </summary>
        /// <value>
        ///   A <see cref="DateTime"/> value for the the timestamp at which the OPC service host sent the response.
        /// </value>
        public DateTime Timestamp
        {
            get => this.responseHeader.Timestamp;
            set => this.responseHeader.Timestamp = value;
        }

        #region Internal Methods
        internal OpcContext GetContext()
        {
            // Context, request and response links exist only when the stack header implements the
            // holder interface; for a plain header the getters return null and the setters do
            // nothing.
            if (this.responseHeader is IHeaderRequestResponseHolder container)
            {
                // The holder is cast to the contextual header type, so a holder that is not of
                // that type throws here instead of returning null.
                return container.GetContext();
            }

            return null;
        }

        internal void SetContext(OpcContext context)
        {
            if (this.responseHeader is IHeaderRequestResponseHolder container)
            {
                container.SetContext(context);
            }
        }

        internal OpcServiceRequest GetRequest()
        {
            if (this.responseHeader is IHeaderRequestResponseHolder container)
            {
                return container.GetRequest();
            }

            return null;
        }

        internal void SetRequest(OpcServiceRequest request)
        {
            if (this.responseHeader is IHeaderRequestResponseHolder container)
            {
                container.SetRequest(request);
            }
        }

        internal OpcServiceResponse GetResponse()
        {
            if (this.responseHeader is IHeaderRequestResponseHolder container)
            {
                return container.GetResponse();
            }

            return null;
        }

        internal void SetResponse(OpcServiceResponse response)
        {
            if (this.responseHeader is IHeaderRequestResponseHolder container)
            {
                container.SetResponse(response);
            }
        }
        #endregion
    }
}

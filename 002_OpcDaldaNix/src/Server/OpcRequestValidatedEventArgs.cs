using System;
using System.Collections.Concurrent;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides data for the <see cref="OpcNamespace.RequestValidated"/> event.
    /// </summary>
    public class OpcRequestValidatedEventArgs : EventArgs
    {
        private readonly OpcContext iContext;
        private readonly IOpcServiceRequest iRequest;
        private readonly OpcRequestType iRequestType;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRequestValidatedEventArgs"/> class with the
        /// specified <paramref name="context"/>, <paramref name="request"/> and <paramref name="requestType"/>.
        /// </summary>
        /// 
        /// <param name="context">
        /// Additional information about the current address space operation.
        /// </param>
        /// <param name="request">
        /// The service request that will be processed.
        /// </param>
        /// <param name="requestType">
        /// The service request type on which the validation is performed.
        /// </param>
        public OpcRequestValidatedEventArgs(OpcContext context, IOpcServiceRequest request, OpcRequestType requestType) {
            // The request type is an enum and is not validated; whatever value the caller passes
            // is stored as is.
            ArgumentValidator.a(context, "context");
            ArgumentValidator.a(request, "request");

            iContext = context;
            iRequest = request;
            iRequestType = requestType;
        }

        /// <summary>
        /// Gets the additional information about the current address space operation.
        /// </summary>
        /// 
        /// <value>
        /// Additional information about the current address space operation.
        /// </value>
        public OpcContext Context => iContext;

        /// <summary>
        /// Gets the service request that will be processed.
        /// </summary>
        /// 
        /// <value>
        /// The service request that will be processed.
        /// </value>
        public IOpcServiceRequest Request => iRequest;

        /// <summary>
        /// Gets the service request type on which the validation is performed.
        /// </summary>
        /// 
        /// <value>
        /// The service request type on which the validation is performed.
        /// </value>
        public OpcRequestType RequestType => iRequestType;
    }
}

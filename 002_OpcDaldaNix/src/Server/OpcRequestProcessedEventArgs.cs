using System;
using System.Collections.Concurrent;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides data for the <see cref="OpcNamespace.RequestProcessed"/> event.
    /// </summary>
    public class OpcRequestProcessedEventArgs : EventArgs
    {
        private readonly OpcContext iContext;
        private readonly Exception iException;
        private readonly IOpcServiceRequest iRequest;
        private readonly IOpcServiceResponse iResponse;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRequestProcessedEventArgs"/> class with the
        /// specified <paramref name="context"/>, <paramref name="request"/>, <paramref name="response"/> and
        /// <paramref name="exception"/>.
        /// </summary>
        /// 
        /// <param name="context">
        /// Additional information about the current address space operation.
        /// </param>
        /// <param name="request">
        /// The service request that will be processed.
        /// </param>
        /// <param name="response">
        /// The result of the service request.
        /// </param>
        /// <param name="exception">
        /// The exception object that occurred during the service request processing
        /// or <c>null</c> if no exception occurred.
        /// </param>
        public OpcRequestProcessedEventArgs(OpcContext context, IOpcServiceRequest request, IOpcServiceResponse response, Exception exception) {
            // Context, request and response are always set. Only the exception is optional and
            // stays null when processing succeeded.
            ArgumentValidator.a(context, "context");
            ArgumentValidator.a(request, "request");
            ArgumentValidator.a(response, "response");

            iContext = context;
            iRequest = request;
            iResponse = response;
            // Null means processing finished without an exception; the Response is present in both
            // cases.
            iException = exception;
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
        /// Gets the exception object that occurred during the service request processing.
        /// </summary>
        /// 
        /// <value>
        /// The exception object that occurred during the service request processing
        /// or <c>null</c> if no exception occurred.
        /// </value>
        public Exception Exception => iException;

        /// <summary>
        /// Gets the service request that will be processed.
        /// </summary>
        /// 
        /// <value>
        /// The service request that will be processed.
        /// </value>
        public IOpcServiceRequest Request => iRequest;

        /// <summary>
        /// Gets the result of the service request.
        /// </summary>
        /// 
        /// <value>
        /// The result of the service request.
        /// </value>
        public IOpcServiceResponse Response => iResponse;
    }
}

using System;
using System.Collections.Concurrent;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides data for the <see cref="OpcNamespace.RequestProcessing"/> event.
    /// </summary>
    public class OpcRequestProcessingEventArgs : EventArgs
    {
        private readonly OpcContext iContext;
        private readonly IOpcServiceRequest iRequest;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRequestProcessingEventArgs"/> class with the
        /// specified <paramref name="context"/> and <paramref name="request"/>.
        /// </summary>
        /// 
        /// <param name="context">
        /// Additional information about the current address space operation.
        /// </param>
        /// <param name="request">
        /// The service request that will be processed.
        /// </param>
        public OpcRequestProcessingEventArgs(OpcContext context, IOpcServiceRequest request) {
            // Both values are required, so handlers of RequestProcessing can read Context and
            // Request without checking for null.
            ArgumentValidator.a(context, "context");
            ArgumentValidator.a(request, "request");

            iContext = context;
            iRequest = request;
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
    }
}

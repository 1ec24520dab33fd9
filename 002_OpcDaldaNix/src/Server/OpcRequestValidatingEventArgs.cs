using System;
using System.Collections.Concurrent;
using Opc.DaldaNix.Services;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides data for the <see cref="OpcNamespace.RequestValidating"/> event.
    /// </summary>
    public class OpcRequestValidatingEventArgs : EventArgs
    {
        private Boolean iCancel;
        private OpcResult iResult;

        private readonly OpcContext iContext;
        private readonly IOpcServiceRequest iRequest;
        private readonly OpcRequestType iRequestType;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcRequestValidatingEventArgs"/> class with the
        /// specified <paramref name="context"/>, <paramref name="request"/>, <paramref name="requestType"/>
        /// and <paramref name="result" />.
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
        /// <param name="result">
        /// The service result of the service request.
        /// </param>
        public OpcRequestValidatingEventArgs(OpcContext context, IOpcServiceRequest request, OpcRequestType requestType, OpcResult result) {
            ArgumentValidator.a(context, "context");
            ArgumentValidator.a(request, "request");

            ArgumentValidator.a(result, "result");

            iContext = context;
            iRequest = request;
            iRequestType = requestType;
            iResult = result;

            // Cancel starts out true when the incoming result is already bad, so the Cancel and
            // Result flags begin in agreement.
            iCancel = result.IsBad;
        }

        /// <summary>
        /// Gets or sets a value whether the service request should be cancelled.
        /// </summary>
        /// 
        /// <remarks><para>
        /// If set to <c>true</c> while the <see cref="Result"/> is good, the <see cref="Result"/>
        /// will be set to a bad result.
        /// </para></remarks>
        /// 
        /// <value>
        /// <c>true</c> if the service request should be cancelled.
        /// </value>
        public Boolean Cancel {
            get { return iCancel; }
            set {
                iCancel = value;

                // Cancelling a good result replaces it with BadNotSupported, so a cancelled
                // request never reports success. A result that is already bad is kept. Setting
                // Cancel back to false does not restore the earlier good result.
                if (iCancel && iResult.IsGood) {
                    iResult = new OpcResult(OpcStatusCode.BadNotSupported);
                }
            }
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

        /// <summary>
        /// Gets the result of the service request.
        /// </summary>
        /// 
        /// <value>
        /// The result of the service request.
        /// </value>
        public OpcResult Result {
            get { return iResult; }
            set {
                ArgumentValidator.a(value, "value");

                iResult = value;
                // Setting a bad result also sets Cancel. Setting a good result leaves Cancel as it
                // was, so a request that was cancelled before can end up with Cancel true and a
                // good result.
                if (iResult.IsBad) {
                    iCancel = true;
                }
            }
        }
    }
}

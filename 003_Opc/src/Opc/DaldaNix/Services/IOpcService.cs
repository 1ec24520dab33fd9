/*
 * Generic contract in which one request object yields one response object. The typed service
 * interfaces extend it.
 */
using System;

namespace Opc.DaldaNix.Services
{
    [CLSCompliant(false)]
    public interface IOpcService<TResponse, TRequest>
        where TResponse : IOpcServiceResponse
        where TRequest : IOpcServiceRequest
    {
        TResponse Invoke(TRequest request);
    }
}

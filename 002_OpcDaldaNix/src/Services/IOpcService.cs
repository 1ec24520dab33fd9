namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Defines the contract for most services of the OPC UA specification.
    /// </summary>
    /// <typeparam name="TResponse">
    /// Defines the type of the response used by the service.
    /// </typeparam>
    /// <typeparam name="TRequest">
    /// Defines the type of the request used by the service.
    /// </typeparam>
    [System.CLSCompliant(false)]
    public interface IOpcService<
        TResponse, TRequest>
        where TResponse : IOpcServiceResponse
        where TRequest : IOpcServiceRequest
    {
        /// <summary>
        /// Invokes the service with the specified service <paramref name="request"/>.
        /// </summary>
        /// <param name="request">
        /// The service <typeparamref name="TRequest"/> providing nescessary parameter values to be used when invoking the service.
        /// </param>
        /// <returns>
        /// A service <typeparamref name="TResponse"/> containing information about the result of the service execution.
        /// </returns>
        TResponse Invoke(TRequest request);
    }
}

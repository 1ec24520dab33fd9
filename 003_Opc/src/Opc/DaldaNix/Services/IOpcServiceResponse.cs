/*
 * Service responses expose a header and a Success flag.
 */
namespace Opc.DaldaNix.Services
{
    public interface IOpcServiceResponse
    {
        IOpcServiceResponseHeader Header { get; }

        bool Success { get; }
    }
}

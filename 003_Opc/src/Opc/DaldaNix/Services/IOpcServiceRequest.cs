/*
 * Service requests expose a header.
 */
namespace Opc.DaldaNix.Services
{
    public interface IOpcServiceRequest
    {
        IOpcServiceRequestHeader Header { get; }
    }
}

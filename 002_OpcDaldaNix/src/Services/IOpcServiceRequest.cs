/*
 * Service requests expose their header through this read-only property.
 */
namespace Opc.DaldaNix.Services
{
    public interface IOpcServiceRequest
    {
        IOpcServiceRequestHeader Header { get; }
    }
}

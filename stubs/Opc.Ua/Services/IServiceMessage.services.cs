// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.

namespace Opc.Ua
{
    /// <summary>A service request: an encodeable structure with a request header.</summary>
    public partial interface IServiceRequest : IEncodeable
    {
        RequestHeader RequestHeader { get; set; }
    }

    /// <summary>A service response: an encodeable structure with a response header.</summary>
    public partial interface IServiceResponse : IEncodeable
    {
        ResponseHeader ResponseHeader { get; set; }
    }
}

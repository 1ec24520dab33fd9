/*
 * Adds a request header and a settable service request to the shared header members.
 */
namespace Opc.DaldaNix.Services
{
	internal interface IOpcServiceRequestDedicatedHeader
		: IOpcServiceDedicatedHeader
	{
		Opc.Ua.RequestHeader Header
		{ get; }

		OpcServiceRequest Request
		{ get; set; }
	}
}

/*
 * Adds a response header plus a settable request and response to the shared header members.
 */
namespace Opc.DaldaNix.Services
{
	internal interface IOpcServiceResponseDedicatedHeader
		: IOpcServiceDedicatedHeader
	{
		Opc.Ua.ResponseHeader Header
		{ get; }

		OpcServiceRequest Request
		{ get; set; }

		OpcServiceResponse Response
		{ get; set; }
	}
}

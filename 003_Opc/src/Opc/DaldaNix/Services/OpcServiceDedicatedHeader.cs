/*
 * Three internal interfaces layer header data for each service call: a base with the context and
 * the local and remote endpoints, then request and response variants.
 */
using Opc.Ua;
using System.Net;

namespace Opc.DaldaNix.Services
{
    interface IOpcServiceDedicatedHeader
    {
        OpcContext Context { get; set; }
        EndPoint LocalEndpoint { get; }
        EndPoint RemoteEndpoint { get; }
    }

    interface IOpcServiceRequestDedicatedHeader : IOpcServiceDedicatedHeader
    {
        RequestHeader Header { get; }
        OpcServiceRequest Request { get; set; }
    }

    interface IOpcServiceResponseDedicatedHeader : IOpcServiceDedicatedHeader
    {
        ResponseHeader Header { get; }
        /// <summary>
        /// The response view keeps the request next to its response, and both can be set.
        /// </summary>
        OpcServiceRequest Request { get; set; }
        OpcServiceResponse Response { get; set; }
    }
}

using System.Net;

namespace Opc.DaldaNix.Services
{
	/// <summary>
	/// Defines the dedicated header of an OPC UA service message.
	/// </summary>
	internal interface IOpcServiceDedicatedHeader
	{
		/// <summary>
		/// Gets or sets the context of the service message.
		/// </summary>
		OpcContext Context
		{ get; set; }

		/// <summary>
		/// Gets the local endpoint.
		/// </summary>
		EndPoint LocalEndpoint
		{ get; }

		/// <summary>
		/// Gets the remote endpoint.
		/// </summary>
		EndPoint RemoteEndpoint
		{ get; }
	}
}

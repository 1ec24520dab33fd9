using System.Security.Cryptography.X509Certificates;

using Opc.Ua;
using Opc.Ua.Server;
using Opc.DaldaNix.Server;

/// <summary>
/// Event manager.
/// </summary>
/// <seealso cref="Opc.Ua.Server.EventManager" />
internal sealed class OpcEventManager : EventManager
{
	/// <summary>
	/// Set once in the constructor and returned by GetServer.
	/// </summary>
	private OpcServer server;

	/// <summary>
	/// Initializes a new instance of the <see cref="OpcEventManager" /> class.
	/// </summary>
	/// <param name="server">The server.</param>
	public OpcEventManager(OpcServer server)
		: base(server.ValidateLicense().ezj(), (uint)server.ValidateLicense().ezi().ServerConfiguration.MaxEventQueueSize)
		=> this.server = server;

	/// <summary>
	/// Gets the server.
	/// </summary>
	/// <returns>The server.</returns>
	public OpcServer GetServer()
		=> server;
}

using System.Net;

namespace Opc.DaldaNix;

/// <summary>
/// Specifies the local and remote IP endpoints of a network socket.
/// </summary>
public class OpcSocketIdentity
{
    private readonly EndPoint localEndpoint;
    private readonly EndPoint remoteEndpoint;

    /// <summary>
    /// Initializes a new instance of the <see cref="OpcSocketIdentity"/> class.
    /// </summary>
    /// <param name="localEndpoint">
    /// The local endpoint of the socket.
    /// </param>
    /// <param name="remoteEndpoint">
    /// The remote endpoint of the socket.
    /// </param>
    public OpcSocketIdentity(EndPoint localEndpoint, EndPoint remoteEndpoint)
    {
        // Both endpoints are required, so ToString never prints an empty side.
        ArgumentGuard.AssertNotNull(localEndpoint, nameof(localEndpoint), false);
        ArgumentGuard.AssertNotNull(remoteEndpoint, nameof(remoteEndpoint), false);

        this.localEndpoint = localEndpoint;
        this.remoteEndpoint = remoteEndpoint;
    }

    /// <summary>
    /// Gets the local endpoint of the socket.
    /// </summary>
    public EndPoint LocalEndpoint => localEndpoint;

    /// <summary>
    /// Gets the remote endpoint of the socket.
    /// </summary>
    public EndPoint RemoteEndpoint => remoteEndpoint;

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>
    /// A string that represents the current object.
    /// </returns>
    public override string ToString()
    {
        return $"Local:{LocalEndpoint}, Remote:{RemoteEndpoint}";
    }
}

using System;
using Opc.Ua;
using Opc.DaldaNix.Server;

/// <summary>
/// Defines an OPC node manager to implement namespaces, nodes, methods, 
/// variables, and objects within an OPC server.
/// </summary>
internal class ServerNodeManager : OpcNodeManager
{
    /// <summary>
    /// The namespace URI is built before the base constructor runs, so it must come from a static
    /// helper.
    /// </summary>
    public ServerNodeManager(Uri resolvedUrl)
        : base(GetNamespaceUris(resolvedUrl))
    {
    }

    private static string GetNamespaceUris(Uri resolvedUrl)
    {
        ArgumentGuard.NotNull(resolvedUrl, nameof(resolvedUrl));

        // Only scheme, host and path are kept, so port, query and user info from the resolved
        // address are dropped. For example, a path of "/srv/" becomes "srv/UA/DaldaNix".
        var urlBuilder = new UriBuilder
        {
            Scheme = Utils.UriSchemeOpcTcp,
            Host = resolvedUrl.Host,
            // NOTE: Remove trailing slashes from URL path
            Path = resolvedUrl.LocalPath.Trim('/') + "/UA/DaldaNix"
        };

        return urlBuilder.ToString();
    }
}

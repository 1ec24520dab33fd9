using System;
using System.Collections.Generic;
using System.IO;

namespace Opc.DaldaNix
{
    public partial class OpcFileNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcFileNode"/> class for the file specified.
        /// </summary>
        public OpcFileNode(IOpcNode parent, OpcName name, OpcNodeId id, FileInfo fileInfo)
            : this(parent, name, id, new OpcFileInfo(fileInfo))
        {
        }
    }
}

/// <summary>
/// Provides the numbers handed out as file handles.
/// </summary>
internal static partial class FlagSource
{
    private static readonly Random random = new Random();

    /// <summary>
    /// Gets the next non-negative number.
    /// </summary>
    internal static int Next()
    {
        lock (random)
            return random.Next();
    }
}

/// <summary>
/// Keeps the resources opened within a session until they are closed.
/// </summary>
internal static class SessionResources
{
    private static readonly Dictionary<Opc.DaldaNix.OpcNodeId, List<ClosableResource>> resources =
        new Dictionary<Opc.DaldaNix.OpcNodeId, List<ClosableResource>>();

    /// <summary>
    /// Registers the resource with the session; it is removed again once it is closed.
    /// </summary>
    internal static void Register(Opc.DaldaNix.OpcNodeId sessionId, ClosableResource resource)
    {
        lock (resources)
        {
            if (!resources.TryGetValue(sessionId, out var list))
                resources.Add(sessionId, list = new List<ClosableResource>());

            list.Add(resource);
        }

        resource.AddDataChangeListener((sender, e) => {
            lock (resources)
            {
                if (resources.TryGetValue(sessionId, out var list) && list.Remove(resource) && list.Count == 0)
                    resources.Remove(sessionId);
            }
        });
    }
}

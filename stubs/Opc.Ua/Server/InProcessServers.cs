// Stand-in of the OPC UA stack, written from this project's callers (no wire protocol:
// a client session opened on a registered URL calls the server's service methods directly).
using System;
using System.Collections.Generic;

namespace Opc.Ua
{
    /// <summary>
    /// The in-process endpoint registry: a server that starts registers each of its endpoint URLs here.
    /// </summary>
    public static partial class InProcessServers
    {
        private static readonly Dictionary<string, SessionServerBase> servers = new Dictionary<string, SessionServerBase>(StringComparer.OrdinalIgnoreCase);

        private static string Key(string url)
        {
            return (url ?? string.Empty).Trim().TrimEnd('/');
        }

        public static void Register(string url, SessionServerBase server)
        {
            lock (servers) {
                servers[Key(url)] = server;
            }
        }

        public static void Unregister(SessionServerBase server)
        {
            lock (servers) {
                foreach (var key in new List<string>(servers.Keys)) {
                    if (servers[key] == server)
                        servers.Remove(key);
                }
            }
        }

        public static SessionServerBase Find(string url)
        {
            lock (servers) {
                SessionServerBase server;
                return servers.TryGetValue(Key(url), out server) ? server : null;
            }
        }
    }
}

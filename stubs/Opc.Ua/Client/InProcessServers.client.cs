// Stand-in of the OPC UA stack, written from this project's callers: how a client's endpoint URL finds
// the in-process server that registered it (the URL may name this machine another way, or carry a
// query or fragment).
using System;
using System.Net;

namespace Opc.Ua
{
    public static partial class InProcessServers
    {
        /// <summary>
        /// The server registered under the URL; else the one registered under the same scheme, port and
        /// path on a name of this machine (localhost, loopback addresses, host name); null when none.
        /// </summary>
        public static SessionServerBase FindForClient(string url)
        {
            var server = Find(url);

            if (server != null || !Uri.TryCreate(url, UriKind.Absolute, out Uri wanted))
                return server;

            lock (servers)
            {
                foreach (var entry in servers)
                {
                    if (Uri.TryCreate(entry.Key, UriKind.Absolute, out Uri registered) &&
                        string.Equals(registered.Scheme, wanted.Scheme, StringComparison.OrdinalIgnoreCase) &&
                        registered.Port == wanted.Port &&
                        string.Equals(registered.AbsolutePath.TrimEnd('/'), wanted.AbsolutePath.TrimEnd('/'), StringComparison.OrdinalIgnoreCase) &&
                        SameHost(registered.DnsSafeHost, wanted.DnsSafeHost))
                    {
                        return entry.Value;
                    }
                }
            }

            return null;
        }

        private static bool SameHost(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase) || (IsLocal(a) && IsLocal(b));
        }

        private static bool IsLocal(string host)
        {
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase) ||
                string.Equals(host, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return IPAddress.TryParse(host, out IPAddress address) && IPAddress.IsLoopback(address);
        }
    }
}

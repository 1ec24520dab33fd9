/*
 * Resolves host names and addresses through DNS. When DNS reports host-not-found, it falls back to
 * an ICMP ping and builds an IPHostEntry from the replying address. TryGetHostName likewise falls
 * back to the machine name. Other socket errors give a false result, while exceptions of other
 * types from Dns reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Opc.Ua;

namespace Opc.DaldaNix
{
    static class DnsHelper
    {
        public static bool TryGetHostEntry(string hostNameOrAddress, out IPHostEntry entry)
        {
            entry = null;
            
            try
            {
                entry = Dns.GetHostEntry(hostNameOrAddress);
            }
            catch (SocketException ex)
            {
                if (ex.SocketErrorCode == SocketError.HostNotFound)
                {
                    // The ping waits up to 5000 ms, and only a successful reply produces an entry.
                    if (TrySendPing(hostNameOrAddress, out var address))
                    {
                        entry = CreateHostEntry(hostNameOrAddress, address);
                    }
                }
            }
            
            return entry != null;
        }

        public static bool TryGetHostName(out string hostName)
        {
            hostName = null;
            
            try
            {
                hostName = Dns.GetHostName();
            }
            catch (SocketException ex)
            {
                if (ex.SocketErrorCode == SocketError.HostNotFound)
                {
                    hostName = Environment.MachineName;
                }
            }
            
            return hostName != null;
        }

        static IPHostEntry CreateHostEntry(string hostNameOrAddress, IPAddress address)
        {
            var entry = new IPHostEntry();
            entry.Aliases = Array.Empty<string>();
            
            var isLocalhost = hostNameOrAddress.Equals(ExpandedNodeId.LocalHost, StringComparison.OrdinalIgnoreCase);
            // The address list starts with the address that answered the ping. If
            // hostNameOrAddress is itself an IP literal that differs from that address, the
            // literal is appended.
            var addresses = new List<IPAddress>(2) { address };
            
            bool statusCodeBad = false;
            bool isLoopback = false;
            
            if (IPAddress.TryParse(hostNameOrAddress, out address))
            {
                statusCodeBad = true;
                if (!isLocalhost)
                {
                    isLoopback = IPAddress.IsLoopback(address);
                }

                if (!addresses.Contains(address))
                {
                    addresses.Add(address);
                }
            }
            
            entry.AddressList = addresses.ToArray();

            if (isLocalhost || isLoopback)
            {
                if (TryGetHostName(out string hostName))
                    entry.HostName = hostName;
            }
            else if (!isLocalhost && !statusCodeBad)
            {
                entry.HostName = hostNameOrAddress;
            }
            
            return entry;
        }
        
        static bool TrySendPing(string hostNameOrAddress, out IPAddress address)
        {
            address = null;
            
            var ping = new Ping();
            // Any exception from Send, such as one for a name that cannot be resolved, is
            // swallowed and reported as false.
            try
            {
                var pingReply = ping.Send(hostNameOrAddress, 5000);
                if (pingReply.Status == IPStatus.Success)
                {
                    address = pingReply.Address;
                }
            }
            catch
            {
            }
            
            return address != null;
        }
    }
}

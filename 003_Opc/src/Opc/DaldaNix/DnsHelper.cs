/*
 * Resolves a host name or address with DNS and, when DNS reports the host as not found, falls back
 * to an ICMP ping to learn an address. From that address it builds a host entry. Looking up the
 * local host name likewise falls back to the machine name when DNS reports the host as not found.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Opc.DaldaNix
{
    internal static class DnsHelper
    {
        #region Public Methods

        /// <summary>
        /// Only a SocketException with HostNotFound triggers the ping fallback. Other socket errors
        /// return false, and other exception types are not caught here.
        /// </summary>
        public static Boolean TryGetHostEntry(String hostNameOrAddress, out IPHostEntry entry)
        {
            entry = null;

            try
            {
                entry = Dns.GetHostEntry(hostNameOrAddress);
            }
            catch (SocketException socketException)
            {
                if (socketException.SocketErrorCode == SocketError.HostNotFound &&
                    TrySendPing(hostNameOrAddress, out var address))
                {
                    entry = CreateHostEntry(hostNameOrAddress, address);
                }
            }

            return entry != null;
        }

        /// <summary>
        /// Dns.GetHostName failures other than HostNotFound leave hostName null and return false.
        /// </summary>
        public static Boolean TryGetHostName(out String hostName)
        {
            hostName = null;

            try
            {
                hostName = Dns.GetHostName();
            }
            catch (SocketException socketException)
            {
                if (socketException.SocketErrorCode == SocketError.HostNotFound)
                {
                    hostName = Environment.MachineName;
                }
            }

            return hostName != null;
        }

        #endregion

        #region Private Methods

        private static IPHostEntry CreateHostEntry(String hostNameOrAddress, IPAddress address)
        {
            var entry = new IPHostEntry();

            entry.Aliases = Array.Empty<String>();

            var isLocalhost = hostNameOrAddress.Equals("localhost", StringComparison.OrdinalIgnoreCase);
            var isIPAddress = false;
            var isLoopback = false;

            var addressList = new List<IPAddress>(2) { address };
            // TryParse overwrites the address parameter, which is safe here because the ping
            // address was already copied into addressList.
            if (IPAddress.TryParse(hostNameOrAddress, out address))
            {
                isIPAddress = true;
                if (!isLocalhost)
                {
                    isLoopback = IPAddress.IsLoopback(address);
                }

                if (!addressList.Contains(address))
                {
                    addressList.Add(address);
                }
            }

            entry.AddressList = addressList.ToArray();

            if ((isLocalhost || isLoopback) && TryGetHostName(out var hostName))
            {
                entry.HostName = hostName;
            }
            else if (!isLocalhost && !isIPAddress)
            {
                entry.HostName = hostNameOrAddress;
            }

            return entry;
        }

        /// <summary>
        /// Waits up to 5000 ms for a reply. Only a successful reply yields an address, and any
        /// exception from the ping is treated as no answer.
        /// </summary>
        private static Boolean TrySendPing(String hostNameOrAddress, out IPAddress address)
        {
            address = null;

            var pinger = new Ping();
            try
            {
                var pingReply = pinger.Send(hostNameOrAddress, 5000);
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

        #endregion
    }
}

/*
 * Resolves a host name or address to an IPHostEntry through DNS, and pings the name when DNS
 * reports the host as unknown. TryResolve drives the flow: on a HostNotFound socket error it takes
 * the ping reply address from TryGetIPAddress and builds an entry with CreateHostEntry.
 * CreateHostEntry calls TryGetHostName to name entries for the local machine, and TryGetHostName
 * falls back to Environment.MachineName when DNS cannot supply a name.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

internal static class HostResolver
{
    public static bool TryResolve(string nameOrAddress, out IPHostEntry hostEntry)
    {
        hostEntry = null;

        try {
            hostEntry = Dns.GetHostEntry(nameOrAddress);
        }
        catch (SocketException e) {
            // Only HostNotFound triggers the ping fallback. Other socket errors leave the entry
            // null so the method returns false, and exceptions that are not socket exceptions
            // propagate.
            if (e.SocketErrorCode == SocketError.HostNotFound && TryGetIPAddress(nameOrAddress, out var ipAddress)) {
                hostEntry = CreateHostEntry(nameOrAddress, ipAddress);
            }
        }

        return hostEntry != null;
    }

    public static bool TryGetHostName(out string hostName)
    {
        hostName = null;

        try {
            hostName = Dns.GetHostName();
        }
        catch (SocketException e) {
            if (e.SocketErrorCode == SocketError.HostNotFound) {
                hostName = Environment.MachineName;
            }
        }

        return hostName != null;
    }

    private static IPHostEntry CreateHostEntry(string nameOrAddress, IPAddress ipAddress)
    {
        var hostEntry = new IPHostEntry {
            Aliases = Array.Empty<string>()
        };

        var isLocalHost = nameOrAddress.Equals(ResourceStringCache.Lookup(415067675), StringComparison.OrdinalIgnoreCase);
        var isIpAddress = false;
        var isLoopbackInterface = false;

        var ipAddresses = new List<IPAddress>(2) { ipAddress };

        if (IPAddress.TryParse(nameOrAddress, out ipAddress)) {
            isIpAddress = true;

            if (!isLocalHost) {
                isLoopbackInterface = IPAddress.IsLoopback(ipAddress);
            }

            if (!ipAddresses.Contains(ipAddress)) {
                ipAddresses.Add(ipAddress);
            }
        }

        hostEntry.AddressList = ipAddresses.ToArray();

        // HostName becomes the machine name for the isLocalHost or loopback case and the given
        // text for a plain name. It stays null for a non-loopback address literal, or when no
        // machine name is found.
        if ((isLocalHost || isLoopbackInterface) && TryGetHostName(out var hostName)) {
            hostEntry.HostName = hostName;
        }
        else if (!isLocalHost) {
            if (!isIpAddress) {
                hostEntry.HostName = nameOrAddress;
            }
        }

        return hostEntry;
    }

    private static bool TryGetIPAddress(string hostNameOrAddress, out IPAddress ipAddress)
    {
        ipAddress = null;

        var ping = new Ping();

        try {
            // Waits at most 5000 ms. Any exception or a non-success status leaves ipAddress null.
            var pingReply = ping.Send(hostNameOrAddress, 5000);

            if (pingReply.Status == IPStatus.Success) {
                ipAddress = pingReply.Address;
            }
        }
        catch {
            // Catch all exceptions from pinging.
        }

        return ipAddress != null;
    }
}

using System;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Specifies the kinds of IP addresses a server binds to.
    /// </summary>
    [Flags]
    public enum OpcAddressScope
    {
        /// <summary>
        /// IPv4 addresses.
        /// </summary>
        IPv4 = 1 << 0,
        /// <summary>
        /// IPv6 addresses.
        /// </summary>
        IPv6 = 1 << 1,
        /// <summary>
        /// IPv4 and IPv6 addresses.
        /// </summary>
        IPvX = IPv4 | IPv6
    }
}

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides a collection of IP addresses.
    /// </summary>
    public class IPAddressCollection : Collection<IPAddress>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IPAddressCollection"/> class.
        /// </summary>
        public IPAddressCollection()
        { }
        /// <summary>
        /// Initializes a new instance of the <see cref="IPAddressCollection"/> class.
        /// </summary>
        public IPAddressCollection(IList<IPAddress> list)
            : base(list)
        { }

        /// <summary>
        /// Adds an IP address to the collection.
        /// </summary>
        /// <param name="ipAddress">The <see cref="string"/> containing the IP address.</param>
        public void Add(string ipAddress)
        {
            // Null throws an argument exception; IPAddress.Parse throws FormatException for
            // malformed text.
            ipAddress.CheckArgumentNull(nameof(ipAddress));

            Add(IPAddress.Parse(ipAddress));
        }
        /// <summary>
        /// Removes an IP address from the collection.
        /// </summary>
        /// <param name="ipAddress">The <see cref="string"/> containing the IP address.</param>
        public void Remove(string ipAddress)
        {
            ipAddress.CheckArgumentNull(nameof(ipAddress));

            // Removal uses IPAddress equality, so text forms that parse to the same address match.
            Remove(IPAddress.Parse(ipAddress));
        }
    }
}

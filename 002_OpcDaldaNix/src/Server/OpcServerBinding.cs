using System.Net;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Represents an OPC server binding.
    /// </summary>
    public partial class OpcServerBinding
    {
        private readonly IPAddressCollection _addresses;
        private OpcAddressScope _scope;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcServerBinding"/> class.
        /// </summary>
        internal OpcServerBinding()
        {
            // Defaults to the IPvX scope, which covers both IPv4 and IPv6 as the property's
            // summary describes, and starts with an empty address list.
            AddressScope = OpcAddressScope.IPvX;
            _addresses = new IPAddressCollection();
        }

        /// <summary>
        /// Gets a list of <see cref="IPAddress"/> objects associated
        /// to the OPC server.
        /// </summary>
        /// <returns>
        /// A collection of the <see cref="IPAddress"/> class.
        /// </returns>
        public IPAddressCollection Addresses => _addresses;

        /// <summary>
        /// Gets or sets the scope associated to the OPC server,
        /// determining whether it binds to IPv4, to IPv6 or both.
        /// </summary>
        /// <returns>
        /// The value of the <see cref="OpcAddressScope"/> enumeration that specifies
        /// the address scope associated to the OPC server.
        /// </returns>
        public OpcAddressScope AddressScope
        {
            get => _scope;
            set => _scope = value;
        }
    }
}

using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// The licence of the client edition: the client product with the entries that
    /// <see cref="Client.Licenser"/> configures for it.
    /// </summary>
    internal sealed class ClientLicenseValidator : LicenseValidator
    {
        public ClientLicenseValidator()
            : base(Client.Licenser.license.Product, Client.Licenser.license.Assembly, Client.Licenser.license.Entries.ToArray())
        {
        }
    }
}

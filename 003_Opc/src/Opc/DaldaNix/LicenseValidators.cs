namespace Opc.DaldaNix
{
    /// <summary>
    /// The client library always uses the client validator as its default.
    /// </summary>
    internal partial class LicenseValidators
    {
        /// <summary>
        /// Gets the default validator.
        /// </summary>
        public static LicenseValidator Default { get; } = new ClientLicenseValidator();
    }
}

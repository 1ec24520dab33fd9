/// <summary>
/// The editions whose statuses are reported: the package and the client.
/// </summary>
internal static partial class LicenseStatuses
{
    internal static ApplicationConfig CommonEdition => Opc.DaldaNix.Licenser.LicenseManager;

    internal static ApplicationConfig ClientEdition => Opc.DaldaNix.Client.Licenser.license;
}

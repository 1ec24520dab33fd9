/// <summary>
/// The products of the three Licenser classes, under the names their callers give them.
/// </summary>
internal static partial class LicenseProducts
{
    internal static ApplicationConfig FrameworkProduct => Opc.DaldaNix.Licenser.LicenseManager;

    internal static ApplicationConfig ClientProduct => Opc.DaldaNix.Client.Licenser.license;

    internal static ApplicationConfig ServerProduct => Opc.DaldaNix.Server.Licenser.LicenseContext;
}

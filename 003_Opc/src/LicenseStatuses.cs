/*
 * Reports, for the common edition and then the client edition, whether a license key is set and
 * whether that edition accepts the given token.
 */
using System.Collections.Generic;

internal static partial class LicenseStatuses
{
    internal static IEnumerable<(LicenseEdition edition, bool hasLicenseKey, bool isLicensed)> GetStatuses(string token)
    {
        yield return (CommonEdition, !string.IsNullOrEmpty(Opc.DaldaNix.Licenser.LicenseKey), CommonEdition.IsValid(token));
        yield return (ClientEdition, !string.IsNullOrEmpty(Opc.DaldaNix.Client.Licenser.LicenseKey), ClientEdition.IsValid(token));
    }
}

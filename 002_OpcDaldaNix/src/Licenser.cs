/*
 * Holds one static license configuration for the library and exposes license key access and checks
 * built on it. CreateProduct builds the configuration once, when the class initializes, and every
 * public check passes it to LicenseChecker. The Fail checks run only in DEBUG builds, because
 * calls to them are compiled away otherwise, while the Throw checks run in all builds.
 * SelectLicenseAction chooses among this licenser's check and the client and server licensers'
 * checks, using which ones have a key set and which pass the filters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    public static class Licenser
    {
        internal static readonly ApplicationConfig LicenseManager = CreateProduct();

        /// <summary>Gets the object that represents the OPC Foundation UA .NET Standard High-Level Abstraction APIs.</summary>
        public static ILicenseInfo LicenseInfo => LicenseManager.GetLicenseInfo();
        /// <summary>Gets or sets the license key used for licensing the OPC Foundation UA .NET Standard High-Level Abstraction APIs.</summary>
        public static string LicenseKey
        {
            get => LicenseChecker.GetLicenseKey(LicenseManager);
            set => LicenseChecker.SetLicenseKey(LicenseManager, value);
        }

        [Conditional("DEBUG")]
        public static void FailIfEvaluation()
        {
            LicenseChecker.FailIfEvaluation(LicenseManager);
        }
        [Conditional("DEBUG")]
        public static void FailIfExpired()
        {
            LicenseChecker.FailIfExpired(LicenseManager);
        }
        [Conditional("DEBUG")]
        public static void FailIfSupportExpired()
        {
            LicenseChecker.FailIfSupportExpired(LicenseManager);
        }
        [Conditional("DEBUG")]
        public static void FailIfUnlicensed()
        {
            LicenseChecker.FailIfUnlicensed(LicenseManager);
        }

        public static void ThrowIfEvaluation()
        {
            LicenseChecker.ThrowIfEvaluation(LicenseManager);
        }
        public static void ThrowIfExpired()
        {
            LicenseChecker.ThrowIfExpired(LicenseManager);
        }
        public static void ThrowIfSupportExpired()
        {
            LicenseChecker.ThrowIfSupportExpired(LicenseManager);
        }
        public static void ThrowIfUnlicensed()
        {
            LicenseChecker.ThrowIfUnlicensed(LicenseManager);
        }

        internal static void EnsureLicensed<T>(T target, LicenseFeature[] licenses)
        {
            // Prepending the default feature means it is always checked first, before the caller's
            // features; a null licenses array makes Concat throw.
            licenses = new[] { DefaultLicense.GetFeature() }.Concat(licenses).ToArray();

            // The callback turns a failed product and state into a LicenseException that names T,
            // the target and the failure message.
            LicenseChecker.ThrowIfCheckFails(LicenseManager, config => LicenseManager.CheckFeatures(
                (product, state) =>
                {
                    string failureMessage = LicenseFeature.CreateFailureMessage(product, state);

                    return new LicenseException(typeof(T), target, failureMessage);
                }, licenses));
        }
        internal static Action<T, LicenseFeature[]> SelectLicenseAction<T>(ValueMatchFilter[] checks)
        {
            Action<T, LicenseFeature[]> action = null;

            var stuff = GetLicensingActions<T>(checks);

            // Order of choice: if any licenser has a key set, take the first that has a key and is
            // licensed, else the first that has a key. If no licenser has a key, take the first
            // licensed one. FirstOrDefault on the tuples yields a default tuple whose action is
            // null, so no match leaves action null.
            if (stuff.Any(x => x.hasLicenseKey))
            {
                action = stuff.Where(x => x.hasLicenseKey && x.isLicensed).FirstOrDefault().action;

                action ??= stuff.Where(x => x.hasLicenseKey).FirstOrDefault().action;
            }
            else
            {
                action = stuff.Where(x => x.isLicensed).FirstOrDefault().action;
            }

            // With no match, this class's own EnsureLicensed check is used.
            return action ?? EnsureLicensed<T>;
        }

        private static ApplicationConfig CreateProduct()
        {
            LicenseContext context = LicenseContext.Create();
            context.SetFormatVersion(30);
            context.GetProperties().Add(PropertyKey.LicenseKeyRequired, true);

            var identity = new ProductInfo(2, "Opc.DaldaNix.High.Level.Abstraction", "Opc.DaldaNix.High.Level.Abstraction");
            var feature0 = new LicenseDefinition(Guid.Parse("{4547DEAB-A5AF-4C92-8137-142875B7E19C}"), "DALDANIX", null, LicenseCounter.Create<OpcApplication>(context), null, "Client Server API", false);
            var product = new ApplicationConfig(identity, typeof(Licenser).Assembly, new Entry[] { feature0 });

            return product;
        }

        private static IEnumerable<(Action<T, LicenseFeature[]> action, bool hasLicenseKey, bool isLicensed)> GetLicensingActions<T>(IEnumerable<ValueMatchFilter> checks)
        {
            LicenseState status = LicenseState.Unlicensed;

            // A candidate counts as licensed only when every filter reports a state other than
            // Unlicensed, and with no filters All gives true. The tuples are yielded lazily in
            // this order, which sets their priority in SelectLicenseAction, so checks is
            // enumerated again for each entry.
            yield return (new Action<T, LicenseFeature[]>(EnsureLicensed), !string.IsNullOrEmpty(LicenseKey), checks.All(a => a.Check(LicenseManager) != status));
            yield return (new Action<T, LicenseFeature[]>(Client.Licenser.EnforceLicense), !string.IsNullOrEmpty(Client.Licenser.LicenseKey), checks.All(a => a.Check(Client.Licenser.license) != status));
            yield return (new Action<T, LicenseFeature[]>(Server.Licenser.ValidateLicense), !string.IsNullOrEmpty(Server.Licenser.LicenseKey), checks.All(a => a.Check(Server.Licenser.LicenseContext) != status));
        }
    }
}

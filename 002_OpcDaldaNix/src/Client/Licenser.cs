using System;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Client
{
    /// <summary>
    /// Provides static members for verifying whether an application has a valid
    /// license and is running in a licensed state.
    /// </summary>
    public static class Licenser
    {
        /// <summary>
        /// The underlying license of OPC DALDANIX.
        /// </summary>
        internal static readonly LicenseValidator license = CreateLicense();

        /// <summary>
        /// Gets a <see cref="ILicenseInfo"/> representing the current state of OPC DALDANIX.
        /// </summary>
        public static ILicenseInfo LicenseInfo
            => license.GetLicenseInfo();

        /// <summary>
        /// Gets or sets the license key for OPC DALDANIX.
        /// </summary>
        public static string LicenseKey
        {
            get => LicenseChecks.GetProductLicenseKey(license);
            set => LicenseChecks.SetProductLicenseKey(license, value);
        }

        /// <summary>
        /// Throws an exception if the product is unlicensed, expired or support period is expired.
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailIfEvaluation()
            => LicenseChecks.FailIfEvaluation(license);

        /// <summary>
        /// Throws an exception if the product is unlicensed or support period is expired.
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailIfExpired()
            => LicenseChecks.FailIfExpired(license);

        /// <summary>
        /// Throws an exception if the product and support period (both are related
        /// to each other) are expired.
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailIfSupportExpired()
            => LicenseChecks.FailIfSupportExpired(license);

        /// <summary>
        /// Throws an exception if the product is unlicensed or in evaluation.
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailIfUnlicensed()
            => LicenseChecks.FailIfUnlicensed(license);

        /// Throws an exception if the product is unlicensed, expired or support period is expired.
        public static void ThrowIfEvaluation()
            => LicenseChecks.ThrowIfEvaluation(license);

        /// Throws an exception if the product is unlicensed or support period is expired.
        public static void ThrowIfExpired()
            => LicenseChecks.ThrowIfExpired(license);

        /// Throws an exception if the product and support period (both are related
        /// to each other) are expired.
        public static void ThrowIfSupportExpired()
            => LicenseChecks.ThrowIfSupportExpired(license);

        /// Throws an exception if the product is unlicensed or in evaluation.
        public static void ThrowIfUnlicensed()
            => LicenseChecks.ThrowIfUnlicensed(license);

        /// <summary>
        /// Checks whether the specified instance is unlicensed or in evaluation.
        /// </summary>
        /// <typeparam name="T">The type of the object to check for licensing.</typeparam>
        /// <param name="instance">The instance to check whether it is licensed or not.</param>
        /// <param name="features">The conditions to log in the exception.</param>
        internal static void EnforceLicense<T>(
            T instance, LicenseMessage[] features)
        {
            // The package-wide license manager takes precedence over the client license when it
            // holds a key.
            LicenseValidator validator = Opc.DaldaNix.Licenser.LicenseManager;

            // If no package wide license key is set, then switch over
            // to the license of the client instead.
            if (Opc.DaldaNix.Licenser.LicenseKey == null)
            {
                validator = license;
            }

            // Add a global condition to check whether the package is usable or not.
            features = new[] { LicenseDefaults.UsablePackageRequired() }
                .Concat(features)
                .ToArray();

            // The exception names typeof(T) and the instance, so a license failure points back to
            // the component that requested the check.
            Exception CreateLicenseException(LicenseValidator failedLicense, LicenseFailure failure)
            {
                var message = LicenseMessage.GetMessage(failedLicense, failure);
                return new System.ComponentModel.LicenseException(
                    type: typeof(T),
                    instance: instance,
                    message: message);
            }

            // The validation runs through FailIfConditionFails, which receives the chosen
            // validator together with a condition that validates the features.
            LicenseChecks.FailIfConditionFails(validator,
                _ => validator.Validate(CreateLicenseException, features));
        }

        /// <summary>
        /// Creates a product license by using the specified information.
        /// </summary>
        /// <returns>The created product license.</returns>
        private static LicenseValidator CreateLicense()
        {
            var userEvaluationLicenseInfo = LicenseBuilder.Create();
            // A user evaluation license starts with a 30-day evaluation period.
            userEvaluationLicenseInfo.SetInitialEvaluationDays(30);
            userEvaluationLicenseInfo.GetParameters().Add(StringResources.Lookup(414809855), true);

            var productInfo = new LicenseProductInfo(0, "8D9BEBCA-5272-46CF-9D13-7D7F2B8A66C9", "OPC-DALDANIX");
            // This single entry ties the client edition to OpcClient through its license context
            // type.
            var userClientLicenseInfo = new LicenseEntry(
                Guid.Parse("4C6C00F2-4F49-46BA-A5EA-8619BE19D1DB"),
                "OPC-DALDANIX Client Edition",
                null,
                LicenseContextType.Create<OpcClient>(userEvaluationLicenseInfo),
                null,
                "<license-key-placeholder>",
                false);

            return new LicenseValidator(productInfo, typeof(Licenser).Assembly, new LicenseItem[] { userClientLicenseInfo });
        }
    }
}

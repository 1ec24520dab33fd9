using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Provides static methods to receive version and license information about
    /// <c>OPC UA .NET Library</c> product.
    /// </summary>
    public static class Licenser
    {
        /// <summary>
        /// Created once when the type is first used; every member below shares this context.
        /// </summary>
        internal static readonly ApplicationConfig LicenseContext = CreateLicense();

        /// <summary>
        /// Gets the library licensing information.
        /// </summary>
        public static ILicenseInfo LicenseInfo
        {
            // Read from the context on each access, so a key set later is reflected.
            get { return LicenseContext.GetLicenseInfo(); }
        }

        /// <summary>
        /// Gets or sets the license information about the <c>OPC UA .NET Library</c> product.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that contains the license key or <see langword="null"/>.
        /// </value>
        public static string LicenseKey
        {
            get { return LicenseChecker.GetLicenseKey(LicenseContext); }
            // Setting the key updates the shared context used by all later checks.
            set { LicenseChecker.SetLicenseKey(LicenseContext, value); }
        }

        /// <summary>
        /// Throws a debugging message if there is an evaluation license.
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailIfEvaluation()
        {
            // Conditional on DEBUG, so calls to this and the other Fail methods are removed in
            // release builds of the caller.
            LicenseChecker.FailIfEvaluation(LicenseContext);
        }

        /// <summary>
        /// Throws a debugging message if the library is used after license expiration.
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailIfExpired()
        {
            LicenseChecker.FailIfExpired(LicenseContext);
        }

        /// <summary>
        /// Throws a debugging message when a license check fails.
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailIfSupportExpired()
        {
            LicenseChecker.FailIfSupportExpired(LicenseContext);
        }

        /// <summary>
        /// Throws a debugging message when a license check fails.
        /// </summary>
        [Conditional("DEBUG")]
        public static void FailIfUnlicensed()
        {
            LicenseChecker.FailIfUnlicensed(LicenseContext);
        }

        /// <summary>
        /// Throws an exception if there is an evaluation license.
        /// </summary>
        public static void ThrowIfEvaluation()
        {
            // Unlike the Fail methods, the Throw methods run in every build.
            LicenseChecker.ThrowIfEvaluation(LicenseContext);
        }

        /// <summary>
        /// Throws an exception if the library is used after license expiration.
        /// </summary>
        public static void ThrowIfExpired()
        {
            LicenseChecker.ThrowIfExpired(LicenseContext);
        }

        /// <summary>
        /// Throws an exception when a license check fails.
        /// </summary>
        public static void ThrowIfSupportExpired()
        {
            LicenseChecker.ThrowIfSupportExpired(LicenseContext);
        }

        /// <summary>
        /// Throws an exception when a license check fails.
        /// </summary>
        public static void ThrowIfUnlicensed()
        {
            LicenseChecker.ThrowIfUnlicensed(LicenseContext);
        }

        internal static void ValidateLicense<T>(T instance, LicenseFeature[] features)
        {
            // The shared library-wide manager is preferred; the local context is used only when no
            // library key has been set.
            ApplicationConfig license = Opc.DaldaNix.Licenser.LicenseManager;

            if (Opc.DaldaNix.Licenser.LicenseKey == null)
            {
                license = LicenseContext;
            }

            // The default feature is always checked first, ahead of the caller's features.
            features = (new LicenseFeature[] { DefaultLicense.GetFeature() }).Concat(features).ToArray();

            // The exception is built lazily, only when validation fails, so it can reflect the
            // instance's current state.
            LicenseChecker.Validate(license, config => license.GetException((value, state) => CreateException(instance, value, state), features));
        }

        private static ApplicationConfig CreateLicense()
        {
            // Builds the license context that LicenseContext holds for the process lifetime.
            var context = global::LicenseContext.Create();
            context.SetLimit(30);
            context.GetProperties().Add(ResourceStringCache.Lookup(414809855), true);

            var productInfo = new ProductInfo(1, ResourceStringCache.Lookup(415100117), ResourceStringCache.Lookup(414907073));

            var definition = new LicenseDefinition(
                Guid.Parse("B967AD86-1BFC-49AD-A216-5FEE1EA00034"),
                "Standard OPC UA SDK Library",
                null,
                LicenseCounter.Create<OpcServer>(context),
                null,
                "OPC UA SDK V3",
                false);

            // Ties the product and its one definition to this assembly.
            return new ApplicationConfig(productInfo, typeof(Licenser).Assembly, new Entry[] { definition });
        }

        private static Exception CreateException<T>(T instance, ApplicationConfig license, LicenseState state)
        {
            // BadNotSupported is the fallback for any state not listed below.
            var statusCode = OpcStatusCode.BadNotSupported;

            // Locked and Invalid are reported as an invalid state, not as an expiry.
            if (state == LicenseState.Locked || state == LicenseState.Invalid)
            {
                statusCode = OpcStatusCode.BadInvalidState;
            }
            else if (state == LicenseState.Expired || state == LicenseState.Activation || state == LicenseState.Trial)
            {
                statusCode = OpcStatusCode.BadLicenseExpired;
            }
            else if (state == LicenseState.CapacityExceeded || state == LicenseState.Overloaded)
            {
                statusCode = OpcStatusCode.BadLicenseLimitsExceeded;
            }


            var message = LicenseFeature.GetMessage(license, state);

            // A started server reports the failure as a service fault with the mapped status code;
            // a server not yet started, and any other instance, gets a LicenseException.
            if (instance is OpcServerBase server)
            {
                if (server.State == OpcServerState.Started)
                {
                    return new Opc.Ua.ServiceResultException((uint)statusCode, message);
                }
                else
                {
                    return new LicenseException(typeof(T), server, message);
                }
            }

            return new LicenseException(typeof(T), instance, message);
        }
    }
}

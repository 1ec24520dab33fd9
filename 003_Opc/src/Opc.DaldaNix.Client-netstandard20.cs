/// <summary>
/// Maps a license's state to a FilterResult, and that result to an exception carrying a formatted
/// message. GetStatus checks support expiry first, then expiry, then validity and its flags.
/// GetMessage picks a resource format string for the result and fills it with the product name and
/// a contact string. CreateException lets an optional callback supply the exception and builds a
/// LicenseException from GetMessage only when the callback is absent or returns null. The static
/// constructor creates the shared default instance, which has no callback.
/// </summary>
[System.Reflection.Preserve]
internal class LicenseErrorFactory {
    /// <summary>
    /// Null when the parameterless constructor is used, so CreateException then always builds its
    /// own exception.
    /// </summary>
    private readonly ExceptionCallback exceptionCallback;
    private static readonly LicenseErrorFactory defaultInstance;
    static LicenseErrorFactory() {
        defaultInstance = new LicenseErrorFactory();
    }
    public LicenseErrorFactory() {
    }
    public LicenseErrorFactory(ExceptionCallback callback) : this() {
        exceptionCallback = callback;
    }
    public static LicenseErrorFactory GetDefault() {
        return defaultInstance;
    }
    /// <summary>
    /// Results with no branch here, such as Valid or Invalid, keep the generic invalid-license
    /// text; the chosen format string gets the product name as {0} and the contact as {1}.
    /// </summary>
    public static string GetMessage(LicenseInfo license, FilterResult result) {
        string message = Lorvirix.Licensing.LicenseValidatorResources.LicenseIsInvalid;
        if (result == FilterResult.Expired) {
            message = Lorvirix.Licensing.LicenseValidatorResources.LicenseIsExpired;
        } else if (result == FilterResult.ExpiredInEvaluation) {
            message = Lorvirix.Licensing.LicenseValidatorResources.LicenseIsExpired_InEvaluation;
        } else if (result == FilterResult.SupportExpired) {
            message = Lorvirix.Licensing.LicenseValidatorResources.LicenseSupportIsExpired;
        } else if (result == FilterResult.MachineCodeInvalid) {
            message = Lorvirix.Licensing.LicenseValidatorResources.LicenseIsInvalid_MachineCodeInvalid;
        } else if (result == FilterResult.RuntimeExceeded) {
            message = Lorvirix.Licensing.LicenseValidatorResources.LicenseIsInvalid_RuntimeExceeded;
        } else if (result == FilterResult.InstancesExceeded) {
            message = Lorvirix.Licensing.LicenseValidatorResources.LicenseIsInvalid_InstancesExceeded;
        } else if (result == FilterResult.FeatureMissing) {
            message = Lorvirix.Licensing.LicenseValidatorResources.LicenseFeatureIsMissing;
        } else if (result == FilterResult.OptionMissing) {
            message = Lorvirix.Licensing.LicenseValidatorResources.LicenseOptionIsMissing;
        }
        string contact = "support@vendor.example";
        // The contact string is replaced only for Partner application types; every other type
        // keeps the default.
        if (license.GetApplicationType() == ApplicationType2.Partner) {
            contact = "info@partner.example";
        }
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, message, license.GetProductName(), contact);
    }
    public virtual System.Exception CreateException(LicenseInfo license, FilterResult result) {
        System.Exception exception = exceptionCallback?.Invoke(license, result);
        // Also reached when a callback exists but returns null for this license and result.
        if (exception == null) {
            exception = new System.ComponentModel.LicenseException(typeof(System.Nullable), null, LicenseErrorFactory.GetMessage(license, result));
        }
        return exception;
    }
    public virtual FilterResult GetStatus(LicenseInfo license) {
        // Stays Valid only if support is not expired, the license is not expired and IsValid
        // returns true.
        FilterResult result = FilterResult.Valid;
        // Order sets priority: a license that is both support-expired and expired reports
        // SupportExpired, and an expired license never reaches the flag checks.
        if (license.IsSupportExpired()) {
            result = FilterResult.SupportExpired;
        } else if (license.IsExpired()) {
            if (license.IsEvaluation()) {
                result = FilterResult.ExpiredInEvaluation;
            } else {
                result = FilterResult.Expired;
            }
        } else if (!license.IsValid()) {
            LicenseFlags flags = license.GetFlags();
            // Flags are tested in priority order, so a license with both MachineCodeInvalid and
            // RuntimeExceeded set reports MachineCodeInvalid; an invalid license with none of
            // these flags reports Invalid.
            if ((flags & LicenseFlags.MachineCodeInvalid) == LicenseFlags.MachineCodeInvalid) {
                result = FilterResult.MachineCodeInvalid;
            } else if ((flags & LicenseFlags.RuntimeExceeded) == LicenseFlags.RuntimeExceeded) {
                result = FilterResult.RuntimeExceeded;
            } else if ((flags & LicenseFlags.InstancesExceeded) == LicenseFlags.InstancesExceeded) {
                result = FilterResult.InstancesExceeded;
            } else {
                result = FilterResult.Invalid;
            }
        }
        return result;
    }
}

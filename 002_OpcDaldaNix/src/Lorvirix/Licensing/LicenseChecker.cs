/*
 * Turns a product's license state into a thrown LicenseException or a pass. ThrowIf reads
 * ApplicationConfig.GetState once and throws when the given predicate rejects that state, while
 * Validate throws whatever exception a caller's check returns. The key accessors read and write
 * ApplicationConfig.Key, which GetState consults first.
 */
using System;
using System.ComponentModel;

/// <summary>
/// The checks the Licenser classes run on their product.
/// </summary>
internal static class LicenseChecker
{
    #region Methods

    /// <summary>
    /// Both key pairs share the one Key property: any non-empty value makes GetState return
    /// Invalid, and null or empty falls back to the evaluation or unlicensed state.
    /// </summary>
    public static string GetLicenseKey(ApplicationConfig license) => license.Key;

    public static void SetLicenseKey(ApplicationConfig license, string value) => license.Key = value;

    public static string GetProductLicenseKey(ApplicationConfig license) => license.Key;

    public static void SetProductLicenseKey(ApplicationConfig license, string value) => license.Key = value;

    /// <summary>
    /// Evaluation and unlicensed: every state but licensed fails.
    /// </summary>
    public static void ThrowIfEvaluation(ApplicationConfig license) => ThrowIf(license, state => state != LicenseState.Licensed);

    /// <summary>
    /// Same predicate as ThrowIfEvaluation; since GetState as shown never yields Licensed, both
    /// throw on every call.
    /// </summary>
    public static void ThrowIfUnlicensed(ApplicationConfig license) => ThrowIf(license, state => state != LicenseState.Licensed);

    /// <summary>
    /// Expired: an ended evaluation, a refused key or no license fails.
    /// </summary>
    public static void ThrowIfExpired(ApplicationConfig license) => ThrowIf(license, state => !state.IsUsable);

    /// <summary>
    /// Support has no state of its own, so this fails exactly where ThrowIfExpired does.
    /// </summary>
    public static void ThrowIfSupportExpired(ApplicationConfig license) => ThrowIf(license, state => !state.IsUsable);

    public static void FailIfEvaluation(ApplicationConfig license) => ThrowIfEvaluation(license);

    public static void FailIfUnlicensed(ApplicationConfig license) => ThrowIfUnlicensed(license);

    public static void FailIfExpired(ApplicationConfig license) => ThrowIfExpired(license);

    public static void FailIfSupportExpired(ApplicationConfig license) => ThrowIfSupportExpired(license);

    /// <summary>
    /// Throws the exception the check returns, if any.
    /// </summary>
    public static void Validate(ApplicationConfig license, Func<ApplicationConfig, Exception> check)
    {
        // A null result counts as a pass; any other exception is thrown as returned, so its type
        // and message come from the check.
        Exception exception = check(license);

        if (exception != null)
            throw exception;
    }

    public static void ThrowIfCheckFails(ApplicationConfig license, Func<ApplicationConfig, Exception> check) => Validate(license, check);

    public static void FailIfConditionFails(ApplicationConfig license, Func<ApplicationConfig, Exception> check) => Validate(license, check);

    private static void ThrowIf(ApplicationConfig license, Func<LicenseState, bool> fails)
    {
        LicenseState state = license.GetState();

        // GetMessage appends the days left for Evaluation, the configured days for Expired, or the
        // refused-key note for Invalid; the exception names the first counter's licensed type, or
        // ApplicationConfig when there is none.
        if (fails(state))
            throw new LicenseException(license.LicensedType, null, LicenseFeature.GetMessage(license, state));
    }

    #endregion
}

using System;
using System.Globalization;

/// <summary>
/// Makes the exception for a license check that failed with a state.
/// </summary>
internal delegate Exception ExceptionHandler(ApplicationConfig license, LicenseState state);

/// <summary>
/// A condition a product must meet for a check to pass.
/// </summary>
internal abstract class LicenseFeature
{
    #region Constructors

    protected LicenseFeature(ExceptionHandler handler)
    {
        this.Handler = handler;
    }

    #endregion

    #region Properties

    internal ExceptionHandler Handler { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the state of the condition for the product.
    /// </summary>
    public abstract LicenseState Feaeawa(ApplicationConfig context);

    /// <summary>
    /// A product that is not usable fails every condition with its own state.
    /// </summary>
    public LicenseState Check(ApplicationConfig context)
    {
        LicenseState state = context.GetState();

        return state.IsUsable ? this.Feaeawa(context) : state;
    }

    public static string GetMessage(ApplicationConfig license, LicenseState state)
    {
        string message = string.Format(CultureInfo.InvariantCulture, "{0}: the license check failed ({1}).", license.Product.Title, state);

        if (state == LicenseState.Evaluation)
            message += string.Format(CultureInfo.InvariantCulture, " The evaluation has {0} days left.", license.GetEvaluationDaysLeft());
        else if (state == LicenseState.Expired)
            message += string.Format(CultureInfo.InvariantCulture, " The evaluation of {0} days has ended.", license.EvaluationDays);
        else if (state == LicenseState.Invalid)
            message += " The license key is not accepted.";

        return message;
    }

    public static string CreateFailureMessage(ApplicationConfig license, LicenseState state)
    {
        return GetMessage(license, state);
    }

    #endregion
}

/// <summary>
/// The condition checked first by every check: the product is licensed or in its evaluation.
/// </summary>
internal static class DefaultLicense
{
    private static readonly LicenseFeature UsablePackage = new UsablePackageFeature();

    public static LicenseFeature GetFeature()
    {
        return UsablePackage;
    }

    public static LicenseFeature UsablePackageRequired()
    {
        return UsablePackage;
    }

    private sealed class UsablePackageFeature : LicenseFeature
    {
        public UsablePackageFeature()
            : base(null)
        {
        }

        public override LicenseState Feaeawa(ApplicationConfig context)
        {
            return context.GetState();
        }
    }
}

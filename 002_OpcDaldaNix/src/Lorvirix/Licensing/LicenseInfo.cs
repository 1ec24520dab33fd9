using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Describes the license state of a product.
    /// </summary>
    public interface ILicenseInfo
    {
        /// <summary>Gets the date the license or its evaluation ends.</summary>
        DateTime? ExpiryDate { get; }

        /// <summary>Gets the date the support ends.</summary>
        DateTime? SupportExpiryDate { get; }

        /// <summary>Gets a value indicating whether the product runs in its evaluation.</summary>
        bool IsEvaluation { get; }

        /// <summary>Gets a value indicating whether the license or its evaluation has ended.</summary>
        bool IsExpired { get; }

        /// <summary>Gets a value indicating whether the support has ended.</summary>
        bool IsSupportExpired { get; }

        /// <summary>Gets the kind of the license.</summary>
        ILicenseType Type { get; }
    }

    /// <summary>
    /// Describes a kind of license.
    /// </summary>
    public interface ILicenseType
    {
        /// <summary>Gets the name of the kind.</summary>
        string Name { get; }

        /// <summary>Gets the description of the kind.</summary>
        string Description { get; }
    }
}

/// <summary>
/// The license state of a product at the time it is made, read by <see cref="LicenseInfo2"/>.
/// </summary>
internal sealed class LicenseInfo
{
    public LicenseInfo(ApplicationConfig license)
    {
        LicenseState state = license.GetState();
        int daysLeft = license.GetEvaluationDaysLeft();

        this.Keys = license.Entries.Select(entry => entry.Id).ToList();
        this.IsEvaluation = state == LicenseState.Evaluation || state == LicenseState.Expired;
        this.IsExpired = !state.IsUsable;
        this.IsSupportExpired = !state.IsUsable;
        this.HasExpiryDays = this.IsEvaluation;
        this.ExpiryDays = daysLeft;
        this.Type = this.IsEvaluation
            ? new LicenseType(1, "Evaluation", daysLeft + " days left")
            : new LicenseType(2, state.ToString(), state.ToString());
    }

    /// <summary>
    /// Gets the license of the package.
    /// </summary>
    public static LicenseInfo Current => Opc.DaldaNix.Licenser.LicenseManager.CreateInfo();

    public IList<Guid> Keys { get; }

    public LicenseType Type { get; }

    public bool IsEvaluation { get; }

    public bool IsExpired { get; }

    public bool IsSupportExpired { get; }

    public bool HasExpiryDate => false;

    public DateTime ExpiryDate => default;

    public bool HasExpiryDays { get; }

    public int ExpiryDays { get; }

    public bool HasSupportExpiryDate => false;

    public DateTime SupportExpiryDate => default;
}

/*
 * Holds a snapshot of license data that Refresh copies from a factory-supplied LicenseInfo. Until
 * the first Refresh that succeeds, the dates are null, the flags are false and the type is null.
 * The properties only read the snapshot, and their setters are private, so Refresh is the single
 * point that changes the state. Default asks LicenseInfo.Current each time it refreshes.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Mime;
using System.Runtime.CompilerServices;

using Opc.DaldaNix;

[Preserve]
internal sealed class LicenseInfo2
    : ILicenseInfo
{
    private readonly Func<LicenseInfo> licenseFactory;
    private DateTime? expiryDate;
    private DateTime? supportExpiryDate;
    private bool isEvaluation;
    private bool isExpired;
    private bool isSupportExpired;
    private LicenseType licenseType;

    /// <summary>
    /// The factory isn't checked here; a null one throws only when Refresh calls it.
    /// </summary>
    public LicenseInfo2(Func<LicenseInfo> licenseFactory)
    {
        this.licenseFactory = licenseFactory;
    }

    public static readonly LicenseInfo2 Default =
        new LicenseInfo2(() =>
        {
            return LicenseInfo.Current;
        });

    public DateTime? ExpiryDate
    { 
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get 
        {
            return expiryDate;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set 
        {
            expiryDate = value;
        }
    }

    public DateTime? SupportExpiryDate
    { 
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get 
        {
            return supportExpiryDate;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set 
        {
            supportExpiryDate = value;
        }
    }

    public bool IsEvaluation
    { 
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get 
        {
            return isEvaluation;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set 
        {
            isEvaluation = value;
        }
    }

    public bool IsExpired
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            return isExpired;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set
        {
            isExpired = value;
        }
    }

    public bool IsSupportExpired
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get
        {
            return isSupportExpired;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set
        {
            isSupportExpired = value;
        }
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal LicenseType GetLicenseType()
    {
        return licenseType;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void SetLicenseType(LicenseType type)
    {
        licenseType = type;
    }

    public void Refresh()
    {
        LicenseInfo license = licenseFactory();

        // A missing license or one without keys leaves the previous snapshot unchanged instead of
        // clearing it.
        if (license != null && license.Keys.Count != 0)
        {
            SetLicenseType(license.Type);

            IsEvaluation = license.IsEvaluation;
            IsExpired = license.IsExpired;
            IsSupportExpired = license.IsSupportExpired;

            // The absent case assigns null, so an expiry date from an earlier Refresh doesn't
            // linger.
            if (license.HasExpiryDate)
                ExpiryDate = license.ExpiryDate;
            else
                ExpiryDate = default;

            // Expiry days are used only when no explicit date exists. They count from local
            // midnight today, so ExpiryDays 30 gives today's date plus 30 days at 00:00,
            // recomputed on each Refresh.
            if (!ExpiryDate.HasValue && license.HasExpiryDays)
            {
                DateTime now = DateTime.Now;
                DateTime today = now.Date;

                ExpiryDate = today.AddDays(license.ExpiryDays);
            }

            // Only the date part of the support expiry is kept.
            if (license.HasSupportExpiryDate)
                SupportExpiryDate = license.SupportExpiryDate.Date;
            else
                SupportExpiryDate = default;
        }
    }

    /// <summary>
    /// Yields "License" before any type is known, otherwise the type name with a "-License" suffix,
    /// such as "Standard-License".
    /// </summary>
    public override string ToString()
    {
        LicenseType type = GetLicenseType();
        if (type == null)
        {
            return "License";
        }

        return type.Name + "-License";
    }

    /// <summary>
    /// Exposes the internal type getter to users of the ILicenseInfo interface.
    /// </summary>
    ILicenseType ILicenseInfo.Type => GetLicenseType();
}

/*
 * Builds up to three license code objects for a hardware id and product name through
 * PlatformObject.Create. The first is a plain one. The second uses an old-style student code
 * derived from the first object, and the third uses a new-style student code derived from the
 * hardware id. If any object does not report IsSupported, the whole call fails with
 * NotSupportedException. The instances that are not null are yielded in that order.
 */
using System;
using System.Collections.Generic;
using Lorvirix.Platform;

internal sealed partial class LicenseCodeSource : OpcProductLicenseValidator
{
    #region Methods & Functions
    protected override IEnumerable<ILicenseCodeObject> GetLicenseCodeObjects(String hardwareId, String productName)
    {
        PlatformObject licenceObjectPO = PlatformObject.Create(
            ResourceStrings.GetString(-784390801),
            2,
            0,
            String.Empty,
            hardwareId,
            productName);

        if (!licenceObjectPO.IsSupported)
            throw new NotSupportedException(ResourceStrings.GetString(-784390841));

        ILicenseCodeObject licenceObject = (ILicenseCodeObject)licenceObjectPO.Instance;

        // The old-style code is derived from the first object, so that object has to exist before
        // the second one can be created.
        String oldStyleStudent = CreateLicenseCodeForOldStyleStudent(licenceObject);

        PlatformObject oldStyleStudentPO = PlatformObject.Create(
            ResourceStrings.GetString(-784390801),
            2,
            1,
            oldStyleStudent,
            hardwareId,
            productName);

        if (!oldStyleStudentPO.IsSupported)
            throw new NotSupportedException(ResourceStrings.GetString(-784390841));

        ILicenseCodeObject oldStyleStudentObject = (ILicenseCodeObject)oldStyleStudentPO.Instance;

        String newStyleStudent = CreateLicenseCodeForNewStyleStudent(hardwareId, Student);

        PlatformObject newStyleStudentPO = PlatformObject.Create(
            ResourceStrings.GetString(-784390801),
            2,
            2,
            newStyleStudent,
            hardwareId,
            productName);

        if (!newStyleStudentPO.IsSupported)
            throw new NotSupportedException(ResourceStrings.GetString(-784390841));

        ILicenseCodeObject newStyleStudentObject = (ILicenseCodeObject)newStyleStudentPO.Instance;

        // All three objects are created before anything is yielded, so one unsupported object
        // fails the first MoveNext before any result is returned.
        if (licenceObject != null)
        {
            yield return licenceObject;
        }

        if (oldStyleStudentObject != null)
        {
            yield return oldStyleStudentObject;
        }

        if (newStyleStudentObject != null)
        {
            yield return newStyleStudentObject;
        }
    }
    #endregion
}

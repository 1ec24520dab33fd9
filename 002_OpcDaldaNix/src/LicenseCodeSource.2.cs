/*
 * Builds up to three license code objects for a name and value by creating platform objects of one
 * resolved type, with the second argument running 0, 1 and 2. The second object uses a code
 * derived from the first and the third a code computed from the name and Key, so the steps run in
 * this order. Every creation and support check happens before the first yield, so an unsupported
 * object throws before any code is returned.
 */
using System;
using System.Collections.Generic;
using Lorvirix.Platform;

internal sealed partial class LicenseCodeSource : LicenseBase
{
    #region Methods

    private IEnumerable<ILicenseCodeObject> GetLicenseCodes(string name, string value)
    {
        var baseObject = PlatformObject.Create(
            StringResolver.Get(1130567126),
            new object[] { 2, 0, string.Empty, name, value });

        if (!baseObject.IsSupported) {
            throw new NotSupportedException(StringResolver.Get(1130567118));
        }

        var baseCode = (ILicenseCodeObject)baseObject.Instance;
        var derivedValue = this.GetDerivedCode(baseCode);

        var derivedObject = PlatformObject.Create(
            StringResolver.Get(1130567126),
            new object[] { 2, 1, derivedValue, name, value });

        if (!derivedObject.IsSupported) {
            throw new NotSupportedException(StringResolver.Get(1130567118));
        }

        var derivedCode = (ILicenseCodeObject)derivedObject.Instance;
        var computedValue = this.ComputeCode(name, this.Key);

        var computedObject = PlatformObject.Create(
            StringResolver.Get(1130567126),
            new object[] { 2, 2, computedValue, name, value });

        if (!computedObject.IsSupported) {
            throw new NotSupportedException(StringResolver.Get(1130567118));
        }

        var computedCode = (ILicenseCodeObject)computedObject.Instance;

        // Null instances are left out, so between zero and three objects are yielded.
        if (baseCode != null) {
            yield return baseCode;
        }

        if (derivedCode != null) {
            yield return derivedCode;
        }

        if (computedCode != null) {
            yield return computedCode;
        }
    }
    #endregion
}

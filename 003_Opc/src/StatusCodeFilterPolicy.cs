/*
 * License filter that returns status 8 when license.a returns false for any configured code, and 0
 * otherwise. With no codes it returns 0 without reading the license.
 */
using System.Linq;


[Preserve]
internal sealed class StatusCodeFilterPolicy : LicenseErrorFactory
{
    private readonly int[] codes;

    public StatusCodeFilterPolicy(params int[] codes) : this((ExceptionCallback) null, codes)
    {
    }

    public StatusCodeFilterPolicy(ExceptionCallback callback, params int[] codes) : base(callback)
    {
        // Calling with no codes gives an empty array, which disables the check.
        this.codes = codes;
    }

    public override FilterResult GetStatus(LicenseInfo license)
    {
        if (this.codes.Length != 0 && this.codes.Any(code => !license.a(code)))
            return (FilterResult) 8;
        return (FilterResult) 0;
    }
}

using System;
namespace Opc.DaldaNix
{
    /// <summary>
    /// Extension methods for <see cref="T:Uri"/>
    /// </summary>
    internal static class UriExtension
    {
        /// <summary>
        /// Determines if the URI is an URN (starts with <c>urn:</c>).
        /// </summary>
        public static bool IsUrn(this Uri value)
        {
            value.RequireNonNull(nameof(value));
            // The scheme comparison ignores case, so "URN:" also counts as a URN.
            return string.Equals(value.Scheme, "urn", StringComparison.OrdinalIgnoreCase);
        }
    }
}

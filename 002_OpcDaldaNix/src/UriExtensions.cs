/*
 * Compares a URI's scheme, ignoring case, with one scheme name read from the string cache.
 */
using System;

internal static class UriExtensions
{
    public static bool HasExpectedUriScheme(this Uri uri)
    {
        ArgumentGuard.NotNull(uri, ResourceStringCache.Lookup(414809231), false);

        return string.Equals(uri.Scheme, ResourceStringCache.Lookup(414896393), StringComparison.OrdinalIgnoreCase);
    }
}

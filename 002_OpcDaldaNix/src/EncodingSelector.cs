using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Selects the first item of a sequence (the preferred encoding, endpoint, identifier ...).
/// </summary>
internal static class EncodingSelector
{
    /// <summary>
    /// Gets the first item of the sequence specified, or the default when the sequence is <c>null</c> or empty.
    /// </summary>
    public static T SelectFirst<T>(IEnumerable<T> items) => items == null ? default(T) : items.FirstOrDefault();

    public static T Select<T>(IEnumerable<T> items) => SelectFirst(items);

    public static T GetFirst<T>(IEnumerable<T> items) => SelectFirst(items);

    public static T a<T>(IEnumerable<T> items) => SelectFirst(items);
}

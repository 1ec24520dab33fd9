#nullable enable
using System.Diagnostics;
using System.Runtime.CompilerServices;

internal static class ObjectExtensions
{
    /// <summary>
    ///     Returns a specified value unchanged.
    /// </summary>
    /// <typeparam name="T">The type of the value.</typeparam>
    /// <param name="value">The value.</param>
    /// <returns>
    ///     The provided <paramref name="value" />.
    /// </returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T Identity<T>(this T value)
    {
        return value;
    }

    /// <summary>
    /// Null gives an empty string rather than null; other values are formatted with the current
    /// culture.
    /// </summary>
    [DebuggerStepThrough]
    public static string ToCurrentCultureString(this object? value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        return global::System.Convert.ToString(value, global::System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Culture-independent formatting suits values that must read the same on every machine; null
    /// gives an empty string.
    /// </summary>
    [DebuggerStepThrough]
    public static string ToInvariantString(this object? value)
    {
        if (value == null)
        {
            return string.Empty;
        }
        return global::System.Convert.ToString(value, global::System.Globalization.CultureInfo.InvariantCulture);
    }
}
#nullable disable

/*
 * Small object helpers: an inlined identity call, and ToString conversions that map null to an
 * empty string and otherwise format through Convert.ToString with the current or the invariant
 * culture.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;

internal static class ObjectExtensions {
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static T Self<T>(this T value) {
        return value;
    }

    [DebuggerStepThrough]
    public static String ToStringCurrent(this Object value) {
        if (value == null) {
            return String.Empty;
        }
        // For 1.5 under a German current culture this gives 1,5, while ToStringInvariant gives
        // 1.5.
        return Convert.ToString(value, CultureInfo.CurrentCulture);
    }

    [DebuggerStepThrough]
    public static String ToStringInvariant(this Object value) {
        if (value == null) {
            return String.Empty;
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}

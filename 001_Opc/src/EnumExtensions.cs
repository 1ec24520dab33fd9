/*
 * Gets an enum value's declared name, or null when no member matches. Null input throws
 * ArgumentNullException.
 */
using System;

internal static class EnumExtensions {
    public static String GetEnumName(this Enum value) {
        Guard.ValidateNotNull(value, "value", false);

        return Enum.GetName(value.GetType(), value);
    }
}

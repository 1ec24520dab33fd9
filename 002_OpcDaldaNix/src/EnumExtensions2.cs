using System;

/// <summary>
/// Defines utility methods that simplify the manipulation of an enumeration type instances.
/// The methods only apply on types that are decorated with the <see cref="FlagsAttribute"/>.
/// </summary>
internal static class EnumExtensions2
{
    /// <summary>
    /// Determines whether bit flags of another <see cref="Enum"/> instance are set.
    /// The <see cref="Enum"/> instance and the other use the same underlying type.
    /// </summary>
    /// <param name="enumValue">
    /// The enumeration value instance.
    /// </param>
    /// <param name="valueFlags">
    /// The other enumeration instance.
    /// </param>
    /// <returns>
    /// true if bits in <paramref name="valueFlags"/> that are set to 1 are also set to 1
    /// in <paramref name="enumValue"/>; otherwise, <b>false</b>.
    /// </returns>
    public static bool ContainsFlags<T>(this T enumValue, T valueFlags)
        where T : struct
    {
        // The constraint allows any struct, so this runtime check is the only guard against
        // non-enum types. An empty ArgumentException is thrown when it fails.
        if (!typeof(T).IsEnum) throw new ArgumentException();

        // Widening to Int64 gives one mask test across all underlying types. Convert.ToInt64
        // throws OverflowException for a ulong-based value above Int64.MaxValue.
        Int64 enumNumber = Convert.ToInt64(enumValue);
        Int64 flagsNumber = Convert.ToInt64(valueFlags);
        // An empty flags value of zero always yields true. For example, 0b0110 & 0b0100 equals
        // 0b0100 and yields true, while 0b0110 & 0b0101 yields false.
        return (enumNumber & flagsNumber) == flagsNumber;
    }
}

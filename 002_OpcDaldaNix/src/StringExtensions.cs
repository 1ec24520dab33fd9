using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Culture-independent string helpers. The compare methods all use ordinal rules, and hex output
/// uses the invariant culture.
/// </summary>
internal static class StringExtensions
{
    #region Compare Methods

    /// <summary>
    /// Returns whether the specified <see cref="String"/> contains the specified sub value using an ordinal comparison.
    /// </summary>
    /// <param name="value">The source <see cref="String"/>.</param>
    /// <param name="subValue">The string to seek in the current instance.</param>
    /// <returns>Returns <c>true</c> if the <paramref name="value"/> parameter contains <paramref name="subValue"/>; otherwise, <c>false</c>.</returns>
    /// <exception cref="ArgumentNullException"/>
    public static Boolean ContainsOrdinal(this String value, String subValue)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414796606), false);

        // Only value is guarded. A null subValue is passed on to String.Contains unchecked.
        return value.Contains(subValue, StringComparison.Ordinal);
    }

    /// <summary>
    /// Returns whether any of the <see cref="String"/> elements in the enumeration is equal to the specified <see cref="String"/> using an ordinal comparison.
    /// </summary>
    /// <param name="value">The source <see cref="IEnumerable{T}"/>.</param>
    /// <param name="subValue">The string to seek in the current instance.</param>
    /// <returns>Returns <c>true</c> if the <paramref name="value"/> parameter contains <paramref name="subValue"/>; otherwise, <c>false</c>.</returns>
    /// <exception cref="ArgumentNullException"/>
    public static Boolean ContainsOrdinal(this IEnumerable<String> value, String subValue)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414796606), false);

        foreach (String existingValue in value)
        {
            // Null entries are allowed. They match only when subValue is null as well.
            if (String.Equals(existingValue, subValue, StringComparison.Ordinal))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns whether the specified <see cref="String"/> contains the specified sub value using a case insensitive ordinal comparison.
    /// </summary>
    /// <param name="value">The source <see cref="String"/>.</param>
    /// <param name="subValue">The sub <see cref="String"/> value.</param>
    /// <returns>Returns <c>true</c> if the <paramref name="value"/> contains <paramref name="subValue"/>; otherwise, <c>false</c>.</returns>
    /// <exception cref="ArgumentNullException"/>
    public static Boolean ContainsIgnoreCase(this String value, String subValue)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414796606), false);

        return value.Contains(subValue, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns whether any of the <see cref="String"/> elements in the enumeration is equal to the specified <see cref="String"/> using a case insensitive ordinal comparison.
    /// </summary>
    /// <param name="value">The source <see cref="IEnumerable{T}"/>.</param>
    /// <param name="subValue">The sub <see cref="String"/> value.</param>
    /// <returns>Returns <c>true</c> if the <paramref name="value"/> contains <paramref name="subValue"/>; otherwise, <c>false</c>.</returns>
    /// <exception cref="ArgumentNullException"/>
    public static Boolean ContainsIgnoreCase(this IEnumerable<String> value, String subValue)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414796606), false);

        foreach (String existingValue in value)
        {
            if (String.Equals(existingValue, subValue, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns whether the two specified strings are equal.
    /// </summary>
    /// <remarks>The two strings are compared using an ordinal comparison.</remarks>
    /// <param name="value">The <see cref="String"/> value that compared with the <paramref name="otherValue"/>.</param>
    /// <param name="otherValue">The <see cref="String"/> value that compared with the <paramref name="value"/>.</param>
    /// <returns>Returns <c>true</c> if the <paramref name="value"/> equals to the <paramref name="otherValue"/> using an ordinal comparison; otherwise, <c>false</c>.</returns>
    [DebuggerStepThrough]
    public static Boolean EqualsOrdinal(this String value, String otherValue)
    {
        // Two nulls compare equal, and a null never equals a non-null string. No null check is
        // needed.
        return String.Equals(value, otherValue, StringComparison.Ordinal);
    }

    /// <summary>
    /// Returns whether the two specified strings are equal.
    /// </summary>
    /// <remarks>The two strings are compared using a case insensitive ordinal comparison.</remarks>
    /// <param name="value">The <see cref="String"/> value that compared with the <paramref name="otherValue"/>.</param>
    /// <param name="otherValue">The <see cref="String"/> value that compared with the <paramref name="value"/>.</param>
    /// <returns>Returns <c>true</c> if the <paramref name="value"/> equals to the <paramref name="otherValue"/> using a case insensitive ordinal comparison; otherwise, <c>false</c>.</returns>
    [DebuggerStepThrough]
    public static Boolean EqualsIgnoreCase(this String value, String otherValue)
    {
        return String.Equals(value, otherValue, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns whether the specified <see cref="String"/> contains the specified sub value using the specified comparison.
    /// </summary>
    /// <param name="value">The source <see cref="String"/>.</param>
    /// <param name="subValue">The string to seek in the current instance.</param>
    /// <param name="comparisonType">The comparison to use.</param>
    /// <returns>Returns <c>true</c> if the <paramref name="value"/> contains <paramref name="subValue"/>; otherwise, <c>false</c>.</returns>
    [DebuggerStepThrough]
    public static Boolean Contains(this String value, String subValue, StringComparison comparisonType)
    {
        return value.IndexOf(subValue, comparisonType) >= 0;
    }

    [DebuggerStepThrough]
    public static String FormatInvariant(this String format, params Object[] args)
    {
        // The invariant culture keeps numbers and dates in the output the same on every machine.
        return String.Format(CultureInfo.InvariantCulture, format, args);
    }

    /// <summary>
    /// Formats the message of an argument exception with the current culture.
    /// </summary>
    /// <param name="format">The format of the message.</param>
    /// <param name="args">The values to format into the message.</param>
    /// <returns>The formatted message.</returns>
    [DebuggerStepThrough]
    public static String ArgumentFormat(this String format, params Object[] args)
    {
        return String.Format(CultureInfo.CurrentCulture, format, args);
    }

    #endregion

    #region IsEmpty Methods

    /// <summary>
    /// Gets whether the specified <see cref="String"/> value is null or an empty string.
    /// </summary>
    /// <param name="value">The <see cref="String"/> value.</param>
    /// <returns>Returns <c>true</c> if the <paramref name="value"/> is null or empty; otherwise <c>false</c>.</returns>
    [DebuggerStepThrough]
    public static Boolean IsNullOrEmpty(this String value)
    {
        return String.IsNullOrEmpty(value);
    }

    #endregion

    #region Pad Methods

    /// <summary>
    /// Splits the text into blocks of four separated by spaces, padding the leftmost block with
    /// spaces.
    /// </summary>
    public static String ChunkByFour(this String value)
    {
        return value.ChunkBy(4);
    }

    public static String ChunkBy(this String value, Int32 width)
    {
        return value.ChunkBy(width, ' ');
    }

    /// <summary>
    /// Blocks are counted from the right end, so only the first block can be short, and it is
    /// left-padded up to the full width. For example, "123456" with width 4 gives 2 blocks: "  12
    /// 3456".
    /// </summary>
    public static String ChunkBy(this String value, Int32 width, Char paddingChar)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414809231), false);
        ArgumentGuard.InRange<Int32>(width, ResourceStringCache.Lookup(414885012), 0, Int32.MaxValue);

        // This is the number of blocks, rounded up. In the example, 6 / 4 = 1.5 rounds up to 2.
        Int32 lineCount = (Int32)Math.Ceiling(value.Length / (Double)width);

        // Each block needs width characters plus one separator, so this capacity covers the whole
        // result without growing.
        StringBuilder lineBuilder = new StringBuilder(lineCount * (width + 1));

        Int32 lastLayLength = 0;

        for (Int32 lineIndex = lineCount; lineIndex > 0; lineIndex--)
        {
            // This is the end index, not the length, of the current block. In the example it is 6
            // - 8 + 4 = 2 for the first block and 6 for the second.
            Int32 currentLineLength = value.Length - (lineIndex * width) + width;

            // The separator goes only between blocks, never before the first block or after the
            // last.
            if (lineBuilder.Length != 0)
            {
                lineBuilder.Append(' ');
            }

            // Takes the characters from the previous block's end up to this block's end. In the
            // example that is "12", then "3456".
            String currentLineValue = value.Substring(lastLayLength, currentLineLength - lastLayLength);

            lineBuilder.Append(currentLineValue.PadLeft(width, paddingChar));

            lastLayLength = currentLineLength;
        }

        return lineBuilder.ToString();
    }

    #endregion

    #region Buffer Methods

    public static Byte[] GetDefaultBytes(this String value)
    {
        // Encoding.Default is the process default encoding, so the bytes depend on the runtime and
        // platform. Pass an explicit encoding whenever the result must be the same everywhere.
        return value.GetBytes(Encoding.Default);
    }

    public static Byte[] GetBytes(this String value, Encoding encoding)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414809231), false);
        ArgumentGuard.NotNull(encoding, ResourceStringCache.Lookup(414794914), false);

        return encoding.GetBytes(value);
    }

    #endregion

    #region Hash Methods

    public static String ComputeMd5Hash(this String value)
    {
        // The digest depends on the default encoding. Non-ASCII text can hash differently between
        // runtimes unless an explicit encoding is given.
        return value.ComputeMd5Hash(Encoding.Default);
    }

    public static String ComputeMd5Hash(this String value, Encoding encoding)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414809231), false);
        ArgumentGuard.NotNull(encoding, ResourceStringCache.Lookup(414794914), false);

        Byte[] valueBuffer = null;

        using (MD5 md5 = MD5.Create())
        {
            valueBuffer = md5.ComputeHash(value.GetBytes(encoding));
        }

        // Each byte becomes two lowercase hex digits, so a 16-byte MD5 digest gives 32 characters.
        return String.Concat(
            from Byte valueByte in
                valueBuffer
            select
                valueByte.ToString("x2", CultureInfo.InvariantCulture)
            );
    }

    public static String ComputeSha1Hash(this String value)
    {
        return value.ComputeSha1Hash(Encoding.Default);
    }

    public static String ComputeSha1Hash(this String value, Encoding encoding)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414809231), false);
        ArgumentGuard.NotNull(encoding, ResourceStringCache.Lookup(414794914), false);

        Byte[] valueBuffer = null;

        using (SHA1 sha1 = SHA1.Create())
        {
            valueBuffer = sha1.ComputeHash(value.GetBytes(encoding));
        }

        // Two lowercase hex digits per byte, so the 20-byte SHA-1 digest gives 40 characters.
        return String.Concat(
            from Byte valueByte in
                valueBuffer
            select
                valueByte.ToString("x2", CultureInfo.InvariantCulture)
            );
    }

    public static String ComputeSha256Hash(this String value)
    {
        return value.ComputeSha256Hash(Encoding.Default);
    }

    public static String ComputeSha256Hash(this String value, Encoding encoding)
    {
        ArgumentGuard.NotNull(value, ResourceStringCache.Lookup(414809231), false);
        ArgumentGuard.NotNull(encoding, ResourceStringCache.Lookup(414794914), false);

        Byte[] valueBuffer = null;

        using (SHA256 sha256 = SHA256.Create())
        {
            valueBuffer = sha256.ComputeHash(value.GetBytes(encoding));
        }

        // Two lowercase hex digits per byte, so the 32-byte SHA-256 digest gives 64 characters.
        return String.Concat(
            from Byte valueByte in
                valueBuffer
            select
                valueByte.ToString("x2", CultureInfo.InvariantCulture)
            );
    }

    #endregion

    #region Trim Methods

    /// <summary>
    /// Returns a new string in which all leading and trailing occurrences of a set of whitespace characters in the source string are removed. 
    /// </summary>
    /// <param name="value">The string from which the whitespace characters will be removed from leading and trailing positions.</param>
    /// <returns>The trimmed string, or <see cref="String.Empty"/> if the given <paramref name="value"/> is null.</returns>
    [DebuggerStepThrough]
    public static String TrimOrEmpty(this String value)
    {
        if (value == null) return String.Empty;

        return value.Trim();
    }

    /// <summary>
    /// Returns a new string in which all leading and trailing occurrences of a set of whitespace characters in the source string are removed or null if the result is empty after trimming. 
    /// </summary>
    /// <param name="value">The string from which the whitespace characters will be removed from leading and trailing positions.</param>
    /// <returns>The trimmed string, or null if the given <paramref name="value"/> is null, empty or a whitespace-only string.</returns>
    [DebuggerStepThrough]
    public static String TrimToNull(this String value)
    {
        // Checking the empty case first skips the Trim call. Whitespace-only input is caught by
        // the check after trimming.
        if (value == null || value.Length == 0)
        {
            return null;
        }

        value = value.Trim();

        if (value.Length == 0)
        {
            return null;
        }

        return value;
    }

    #endregion
}

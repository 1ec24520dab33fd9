/*
 * String helpers for ordinal and case-insensitive comparison, invariant formatting, grouping text
 * into padded blocks, encoding to bytes, hex-encoded MD5, SHA1 and SHA256 digests, and trimming
 * that maps to empty or null. Most helpers reject a null receiver through Guard, but the equality,
 * IsNullOrEmpty and trim helpers accept null. Overloads without an Encoding use Encoding.Default,
 * so their bytes and digests follow the runtime's default encoding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

internal static class StringExtensions {
    public static bool ContainsOrdinal(this String source, String value) {
        Guard.ValidateNotNull(source, "source", false);

        // A null value makes String.IndexOf throw ArgumentNullException, and an empty value is
        // always found.
        return source.IndexOf(value, StringComparison.Ordinal) != -1;
    }

    public static bool ContainsOrdinal(this IEnumerable<String> source, String value) {
        Guard.ValidateNotNull(source, "source", false);

        // Matches whole elements ordinally rather than substrings; a null element matches a null
        // value.
        foreach (String text in source) {
            if (String.Equals(text, value, StringComparison.Ordinal)) {
                return true;
            }
        }

        return false;
    }

    public static bool ContainsIgnoreCase(this String source, String value) {
        Guard.ValidateNotNull(source, "source", false);

        return source.IndexOf(value, StringComparison.OrdinalIgnoreCase) != -1;
    }

    public static bool ContainsIgnoreCase(this IEnumerable<String> source, String value) {
        Guard.ValidateNotNull(source, "source", false);

        foreach (String text in source) {
            if (String.Equals(text, value, StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
        }

        return false;
    }

    [DebuggerStepThrough]
    public static bool EqualsOrdinal(this String source, String value) {
        return String.Equals(source, value, StringComparison.Ordinal);
    }

    [DebuggerStepThrough]
    public static bool EqualsIgnoreCase(this String source, String value) {
        return String.Equals(source, value, StringComparison.OrdinalIgnoreCase);
    }

    [DebuggerStepThrough]
    public static String FormatInvariant(this String format, Object[] args) {
        return String.Format(CultureInfo.InvariantCulture, format, args);
    }

    [DebuggerStepThrough]
    public static bool IsNullOrEmpty(this String value) {
        return String.IsNullOrEmpty(value);
    }

    public static String SplitIntoFours(this String value) {
        return SplitAndPad(value, 4);
    }

    public static String SplitAndPad(this String value, Int32 partitionSize) {
        return SplitAndPad(value, partitionSize, ' ');
    }

    /// <summary>
    /// Groups from the right so only the first block can be short, and pads that block on the left.
    /// Example: "123456" with size 4 gives partitionCount 2. The first pass takes endIndex 6 - 8 +
    /// 4 = 2, so "12" is padded to "  12"; the second pass takes "3456". The result is "  12 3456".
    /// </summary>
    public static String SplitAndPad(this String value, Int32 partitionSize, Char paddingChar) {
        Guard.ValidateNotNull(value, "value", false);
        // partitionSize must be between 1 and Int32.MaxValue - 1.
        Guard.ValidateExclusiveRange(partitionSize, "partitionSize", 0, Int32.MaxValue);

        // An empty string gives zero partitions and returns an empty string.
        Int32 partitionCount = (Int32)Math.Ceiling(value.Length / (Double)partitionSize);
        StringBuilder builder = new StringBuilder(partitionCount * (partitionSize + 1));

        Int32 startIndex = 0;
        for (Int32 partition = partitionCount; partition > 0; partition--) {
            Int32 endIndex = value.Length - (partition * partitionSize) + partitionSize;
            if (builder.Length > 0) {
                // Blocks are always separated by a space, whatever paddingChar is.
                builder.Append(' ');
            }

            String part = value.Substring(startIndex, endIndex - startIndex);
            builder.Append(part.PadLeft(partitionSize, paddingChar));

            startIndex = endIndex;
        }

        return builder.ToString();
    }

    public static Byte[] GetDefaultBytes(this String value) {
        return GetBytes(value, Encoding.Default);
    }

    public static Byte[] GetBytes(this String value, Encoding encoding) {
        Guard.ValidateNotNull(value, "value", false);
        Guard.ValidateNotNull(encoding, "encoding", false);

        return encoding.GetBytes(value);
    }

    public static String ToMd5Hex(this String value) {
        return ToMd5Hex(value, Encoding.Default);
    }

    public static String ToMd5Hex(this String value, Encoding encoding) {
        Guard.ValidateNotNull(value, "value", false);
        Guard.ValidateNotNull(encoding, "encoding", false);

        Byte[] hash;
        using (MD5 md5 = MD5.Create()) {
            hash = md5.ComputeHash(value.GetBytes(encoding));
        }

        CultureInfo ci = CultureInfo.InvariantCulture;
        String[] bytes = new String[hash.Length];

        // Each hash byte becomes two lowercase hex digits, so 0x0A gives 0a and MD5 yields 32
        // characters. The SHA1 and SHA256 variants follow the same steps and yield 40 and 64
        // characters.
        for (Int32 i = 0; i < hash.Length; i++) {
            bytes[i] = hash[i].ToString("x2", ci);
        }

        return String.Concat(bytes);
    }

    public static String ToSha1Hex(this String value) {
        return ToSha1Hex(value, Encoding.Default);
    }

    public static String ToSha1Hex(this String value, Encoding encoding) {
        Guard.ValidateNotNull(value, "value", false);
        Guard.ValidateNotNull(encoding, "encoding", false);

        Byte[] hash;
        using (SHA1 sha1 = SHA1.Create()) {
            hash = sha1.ComputeHash(value.GetBytes(encoding));
        }

        CultureInfo ci = CultureInfo.InvariantCulture;
        String[] bytes = new String[hash.Length];

        for (Int32 i = 0; i < hash.Length; i++) {
            bytes[i] = hash[i].ToString("x2", ci);
        }

        return String.Concat(bytes);
    }

    public static String ToSha256Hex(this String value) {
        return ToSha256Hex(value, Encoding.Default);
    }

    public static String ToSha256Hex(this String value, Encoding encoding) {
        Guard.ValidateNotNull(value, "value", false);
        Guard.ValidateNotNull(encoding, "encoding", false);

        Byte[] hash;
        using (SHA256 sha256 = SHA256.Create()) {
            hash = sha256.ComputeHash(value.GetBytes(encoding));
        }

        CultureInfo ci = CultureInfo.InvariantCulture;
        String[] bytes = new String[hash.Length];

        for (Int32 i = 0; i < hash.Length; i++) {
            bytes[i] = hash[i].ToString("x2", ci);
        }

        return String.Concat(bytes);
    }

    [DebuggerStepThrough]
    public static String TrimOrEmpty(this String value) {
        if (value == null) {
            return String.Empty;
        }
        return value.Trim();
    }

    [DebuggerStepThrough]
    public static String TrimOrNull(this String value) {
        if (value == null || value.Length == 0) {
            return null;
        }

        value = value.Trim();
        if (value.Length == 0) {
            return null;
        }
        return value;
    }
}

using System;
using System.Security.Cryptography;

/// <summary>
/// Provides the hash algorithm and the byte comparisons of the SDK.
/// </summary>
internal static class CryptoProvider
{
    /// <summary>
    /// Creates a new SHA-256 hash algorithm.
    /// </summary>
    internal static SHA256 CreateSha256() => SHA256.Create();

    /// <summary>
    /// Compares two byte ranges in a time that depends only on their length.
    /// </summary>
    internal static bool FixedTimeEquals(ArraySegment<byte> left, ArraySegment<byte> right)
    {
        if (left.Count != right.Count)
            return false;

        int difference = 0;
        for (int i = 0; i < left.Count; i++)
            difference |= left.Array[left.Offset + i] ^ right.Array[right.Offset + i];

        return difference == 0;
    }

    /// <summary>
    /// Compares two byte ranges in a time that depends only on their length.
    /// </summary>
    internal static bool AreEqual(ArraySegment<byte> left, ArraySegment<byte> right) =>
        FixedTimeEquals(left, right);
}

using System;

/// <summary>
/// The string checks of the licensing and descriptor code.
/// </summary>
internal static class StringChecks
{
    /// <summary>
    /// An empty or missing text gives null, so that the caller falls back to its own name.
    /// </summary>
    public static string Create(string value) => string.IsNullOrEmpty(value) ? null : value;

    /// <summary>
    /// Whether the text holds the part (ordinal comparison); a missing text holds nothing.
    /// </summary>
    public static bool b(string value, string part) => value != null && value.IndexOf(part, StringComparison.Ordinal) >= 0;
}

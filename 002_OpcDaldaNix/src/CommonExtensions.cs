using System;
using System.Globalization;

/// <summary>
/// Formats values for display.
/// </summary>
internal static class CommonExtensions
{
    #region Methods

    /// <summary>
    /// Formats the value with the invariant culture, so the text is the same on every machine.
    /// </summary>
    internal static string Format<T>(T value) where T : IFormattable
    {
        return value.ToString(null, CultureInfo.InvariantCulture);
    }

    #endregion
}

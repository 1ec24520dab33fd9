/// <summary>
/// The parameters of an ANSI select graphic rendition sequence (see <see cref="AnsiConsole"/>);
/// each value is the number written into the sequence.
/// </summary>
internal enum AnsiColor
{
    /// <summary>Resets all attributes.</summary>
    Reset = 0
}

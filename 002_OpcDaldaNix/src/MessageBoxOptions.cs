/// <summary>
/// The flags passed to MessageBoxW as its type (buttons, icon, modality).
/// </summary>
[System.Flags]
internal enum MessageBoxOptions : uint
{
}

/// <summary>
/// The button that MessageBoxW returns.
/// </summary>
internal enum MessageBoxResult
{
}

/// <summary>
/// A console code page number, as the OEM code page functions return it.
/// </summary>
internal enum CodePage
{
}

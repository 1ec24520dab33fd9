/// <summary>
/// The 32-bit scope value that <see cref="IHdaReader"/> passes by value in its last slot before
/// the interface id.
/// </summary>
internal enum HdaItemHandle
{
}

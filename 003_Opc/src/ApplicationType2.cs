/// <summary>
/// The kind of an application or licence (see <see cref="ApplicationInfo.ApplicationKind()"/>).
/// </summary>
internal enum ApplicationType2
{
    Partner = 1
}

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the log level of an application (see <see cref="ApplicationInfo.LogLevel"/>).
    /// </summary>
    internal enum LogLevel
    {
    }
}

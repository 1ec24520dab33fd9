namespace Opc.DaldaNix
{
    /// <summary>
    /// The symbolic ids that the SDK gives its own service results.
    /// </summary>
    internal static class OpcErrors
    {
        internal const string BadUnexpectedError = "BadUnexpectedError";
    }
}

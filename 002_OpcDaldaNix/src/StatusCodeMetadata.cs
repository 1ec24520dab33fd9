namespace Opc.DaldaNix
{
    /// <summary>
    /// Gets the descriptions of status codes (the texts of the library's own string resources, see
    /// <see cref="OpcStatusCodeExtensions"/>); the kind of service a code comes from does not change it.
    /// </summary>
    internal static class StatusCodeMetadata
    {
        public static string Get(ServiceKind? serviceKind, OpcStatusCode code) => code.GetDescription();
    }

    /// <summary>
    /// The same as <see cref="StatusCodeMetadata"/>, as text.
    /// </summary>
    internal static class StatusDescriptions
    {
        public static OpcText Resolve(ServiceKind? serviceKind, OpcStatusCode code)
        {
            var description = code.GetDescription();
            return description == null ? null : new OpcText(description);
        }
    }

    /// <summary>
    /// The same as <see cref="StatusCodeMetadata"/>, for the messages of exceptions.
    /// </summary>
    internal static class OpcExceptionUtility
    {
        public static string FormatMessage(ServiceKind? serviceKind, OpcStatusCode code) => code.GetDescription();
    }
}

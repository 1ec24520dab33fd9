namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The texts the server reports its own errors with.
    /// </summary>
    internal static class OpcDaldaNixStatusCodes
    {
        internal static class Messages
        {
            public const string ServerGlobalizationNeutralCultureNotAllowed
                    = "A neutral culture cannot be used; use a specific culture instead.";

            public const string ServerGlobalizationResourceMaganerHasNoResourceSet
                    = "The resource manager has no resource set for the culture.";
        }
    }
}

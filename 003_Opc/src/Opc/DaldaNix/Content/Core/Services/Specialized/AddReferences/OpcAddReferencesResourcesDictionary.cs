namespace Opc.DaldaNix.Content.Core.Services.Specialized.AddReferences {

    /// <summary>
    /// The service-specific status texts of the service; it holds none, so the general status
    /// code description is used.
    /// </summary>
    internal static class OpcAddReferencesResourcesDictionary {
    }
}

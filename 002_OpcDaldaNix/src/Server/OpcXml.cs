namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The names the server reports its own results under.
    /// </summary>
    internal static class OpcXml
    {
        internal static class OpcDaldaNix
        {
            /// <summary>
            /// The namespace (domain) of the server's own symbolic ids and texts.
            /// </summary>
            public const string Domain = "urn:Opc.DaldaNix";

            /// <summary>
            /// The culture of the server's own texts.
            /// </summary>
            public const string Culture = "en-US";
        }
    }
}

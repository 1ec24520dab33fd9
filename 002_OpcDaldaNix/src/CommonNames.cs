namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides the browse names of the children of the standard nodes (by the OPC UA specification).
    /// </summary>
    internal static class CommonNames
    {
        internal const string CancelResponse = "CancelResponse";
        internal const string DefaultResponse = "DefaultResponse";
        internal const string IsActive = "DialogState";
        internal const string LastResponse = "LastResponse";
        internal const string OkResponse = "OkResponse";
        internal const string Prompt = "Prompt";
        internal const string Respond = "Respond";
        internal const string ResponseOptions = "ResponseOptionSet";
    }
}

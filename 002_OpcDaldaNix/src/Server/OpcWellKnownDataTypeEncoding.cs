namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// The browse names of the standard encodings of a data type (OPC UA Part 5).
    /// </summary>
    internal static class OpcWellKnownDataTypeEncoding
    {
        public const string Binary = "Default Binary";

        public const string Xml = "Default XML";
    }
}

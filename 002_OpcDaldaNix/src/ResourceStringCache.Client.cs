/// <summary>
/// The strings the client's files ask for by name. Browse names and the discovery address are the
/// ones the OPC UA specification defines; message texts are made from their name alone.
/// </summary>
internal static partial class ResourceStringCache
{
    #region Fields

    /// <summary>The well-known address of a local discovery server (OPC UA Part 12).</summary>
    public const string DiscoveryEndpoint = "opc.tcp://localhost:4840/";

    public const string FileProperty_Size = "Size";
    public const string FileProperty_Writable = "Writable";
    public const string FileProperty_UserWritable = "UserWritable";
    public const string FileProperty_MimeType = "MimeType";

    public const string FileNodeIdText = "#FileNodeIdText: {0}";
    public const string FileNameText = "#FileNameText: {0}";
    public const string NotConnectedToServer = "#NotConnectedToServer";

    #endregion
}

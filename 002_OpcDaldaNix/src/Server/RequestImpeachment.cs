namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Why a request is impeached (the same values as <see cref="Services.OpcRequestImpeachment"/>).
    /// </summary>
    internal enum RequestImpeachment
    {
        None = 0,

        Outdated
    }
}

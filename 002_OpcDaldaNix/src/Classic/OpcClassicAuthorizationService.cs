namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Specifies the COM authorization service (the values of RPC_C_AUTHZ).
    /// </summary>
    public enum OpcClassicAuthorizationService
    {
        None = 0,
        Name = 1,
        Dce = 2,
        Default = -1
    }
}

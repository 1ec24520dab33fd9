namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Specifies the COM authentication service (the values of RPC_C_AUTHN).
    /// </summary>
    public enum OpcClassicAuthenticationService
    {
        None = 0,
        GssNegotiate = 9,
        WinNT = 10,
        GssKerberos = 16,
        Default = -1
    }
}

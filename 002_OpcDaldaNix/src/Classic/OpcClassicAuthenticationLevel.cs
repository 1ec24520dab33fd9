namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Specifies the COM authentication level (the values of RPC_C_AUTHN_LEVEL).
    /// </summary>
    public enum OpcClassicAuthenticationLevel
    {
        Default = 0,
        None = 1,
        Connect = 2,
        Call = 3,
        Packet = 4,
        PacketIntegrity = 5,
        PacketPrivacy = 6
    }
}

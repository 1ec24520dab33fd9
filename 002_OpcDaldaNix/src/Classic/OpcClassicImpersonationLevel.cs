namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Specifies the COM impersonation level (the values of RPC_C_IMP_LEVEL).
    /// </summary>
    public enum OpcClassicImpersonationLevel
    {
        Default = 0,
        Anonymous = 1,
        Identify = 2,
        Impersonate = 3,
        Delegate = 4
    }
}

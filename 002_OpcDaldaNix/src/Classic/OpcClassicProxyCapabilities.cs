using System;

namespace Opc.DaldaNix.Classic
{
    /// <summary>
    /// Specifies the COM proxy capabilities (the values of EOLE_AUTHENTICATION_CAPABILITIES).
    /// </summary>
    [Flags]
    public enum OpcClassicProxyCapabilities
    {
        None = 0x0,
        MutualAuthentication = 0x1,
        StaticCloaking = 0x20,
        DynamicCloaking = 0x40,
        Default = 0x800
    }
}

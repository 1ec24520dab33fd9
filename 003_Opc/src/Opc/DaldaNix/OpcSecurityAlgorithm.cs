/*
 * Security algorithm choices. Auto is zero, so an unset value reads as Auto.
 */
namespace Opc.DaldaNix
{
    public enum OpcSecurityAlgorithm
    {
        Auto = 0,
        Custom = 1,
        None = 2,
        Basic128Rsa15 = 3,
        Basic256 = 4,
        Basic256Sha256 = 5,
        Https = 6,
    }
}

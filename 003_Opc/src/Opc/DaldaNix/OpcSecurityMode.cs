/*
 * Security modes. Invalid is zero, so a default value is Invalid rather than None.
 */
namespace Opc.DaldaNix
{
    public enum OpcSecurityMode
    {
        Invalid = 0,
        None = 1,
        Sign = 2,
        SignAndEncrypt = 3,
    }
}

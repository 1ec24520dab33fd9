/*
 * Public enum of four token kinds, from anonymous to issued token.
 */
namespace Opc.DaldaNix.Server
{
    public enum OpcAccessControlTokenType
    {
        Anonymous,

        UserName,

        Certificate,

        IssuedToken
    }
}

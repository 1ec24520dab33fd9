/*
 * Identity token info for user-name authentication that carries the user name; it can only be
 * created from inside this assembly.
 */
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix
{
    public class OpcUserNameIdentityTokenInfo : OpcIdentityTokenInfo
    {
        internal OpcUserNameIdentityTokenInfo(string userName)
            : base( OpcAccessControlTokenType.UserName )
        {
            UserName = userName;
        }

        public string UserName { get; }
    }
}

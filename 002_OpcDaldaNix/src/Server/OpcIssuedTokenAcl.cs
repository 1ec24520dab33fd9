/*
 * Access control list for issued identity tokens; Authenticate throws
 * PlatformNotSupportedException for an IssuedIdentityToken and returns null otherwise.
 */
namespace Opc.DaldaNix.Server
{
    public class OpcIssuedTokenAcl : OpcAccessControlList
    {
        public OpcIssuedTokenAcl(OpcServerBase owner) : base(owner, OpcAccessControlMode.Whitelist, OpcAccessControlMode.Whitelist)
        {
        }

        internal override int GetUserTokenTypeValue()
        {
            return 3;
        }

        public override OpcPrincipal Authenticate(object identityToken)
        {
            if (identityToken is Opc.Ua.IssuedIdentityToken)
            {
                throw new System.PlatformNotSupportedException();
            }

            // Reached for any other token type, and for a null token, since the is check is false
            // on null.
            return null;
        }
    }
}

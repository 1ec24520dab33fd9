// Stand-in of the OPC UA stack, written from this project's callers: the user identity a client
// activates its session with, and that a server grants (roles) to a session.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua
{
    public partial interface IUserIdentity
    {
        string DisplayName { get; }

        UserTokenType TokenType { get; }

        /// <summary>The roles the server granted to the identity.</summary>
        NodeIdCollection GrantedRoleIds { get; }

        UserIdentityToken GetIdentityToken();
    }

    /// <summary>A user identity made from an identity token (anonymous, user name, certificate or issued token).</summary>
    public partial class UserIdentity : IUserIdentity
    {
        private readonly UserIdentityToken token;

        public UserIdentity() : this(new AnonymousIdentityToken())
        {
        }

        public UserIdentity(string userName, string password)
            : this(new UserNameIdentityToken { UserName = userName, DecryptedPassword = password })
        {
        }

        public UserIdentity(X509Certificate2 certificate)
            : this(new X509IdentityToken { Certificate = certificate, CertificateData = certificate?.RawData })
        {
        }

        public UserIdentity(UserIdentityToken token)
        {
            this.token = token ?? new AnonymousIdentityToken();
            GrantedRoleIds = new NodeIdCollection();

            if (this.token is UserNameIdentityToken userName)
            {
                TokenType = UserTokenType.UserName;
                DisplayName = userName.UserName;
            }
            else if (this.token is X509IdentityToken x509)
            {
                TokenType = UserTokenType.Certificate;
                DisplayName = x509.Certificate?.Subject ?? "X509";
            }
            else if (this.token is IssuedIdentityToken)
            {
                TokenType = UserTokenType.IssuedToken;
                DisplayName = "Issued Token";
            }
            else
            {
                TokenType = UserTokenType.Anonymous;
                DisplayName = "Anonymous";
            }
        }

        public string DisplayName { get; protected set; }

        public UserTokenType TokenType { get; }

        public string PolicyId => token.PolicyId;

        public NodeIdCollection GrantedRoleIds { get; }

        public UserIdentityToken GetIdentityToken()
        {
            return token;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}

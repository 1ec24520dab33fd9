/*
 * Adapts a stack IUserIdentity to OpcIdentity, either building it from an identity token or
 * wrapping an existing identity and passing that identity's token to the base.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcUserIdentity : OpcIdentity, IOpcContainer<IUserIdentity>
    {
        IUserIdentity content;

        internal OpcUserIdentity(UserIdentityToken token)
            : base(token)
        {
            this.content = new UserIdentity(token);
        }

        internal OpcUserIdentity(IUserIdentity identity)
            : base(identity != null ? identity.GetIdentityToken() : null)
        {
            this.content = identity;
        }

        IUserIdentity IOpcContainer<IUserIdentity>.Content
        {
            get { return this.content; }
        }

        object IOpcContainer.Content
        {
            get { return this.content; }
        }

        public override string DisplayName
        {
            get { return this.content.DisplayName; }
        }

        /// <summary>
        /// Returns a new default context on every call, whatever the identity.
        /// </summary>
        public override OpcImpersonationContext Impersonate()
        {
            return new OpcDefaultImpersonationContext();
        }

        public override string ToString()
        {
            // For example, a DisplayName of operator yields Identity=[operator].
            return string.Format("Identity=[{0}]", DisplayName);
        }
    }
}

/*
 * Wraps an SDK user identity for this library and builds one from a bare identity token when
 * needed; the display name comes from the SDK identity.
 */
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcUserIdentity : OpcIdentity, IOpcContainer<Opc.Ua.IUserIdentity>
    {
        private Opc.Ua.IUserIdentity container;

        internal OpcUserIdentity(Opc.Ua.UserIdentityToken container)
            : base(container)
        {
            this.container = new Opc.Ua.UserIdentity(container);
        }

        /// <summary>
        /// The base receives the token taken from the identity; a null identity passes a null
        /// token.
        /// </summary>
        internal OpcUserIdentity(Opc.Ua.IUserIdentity container)
            : base(container?.GetIdentityToken())
        {
            this.container = container;
        }

        Opc.Ua.IUserIdentity IOpcContainer<IUserIdentity>.Content => this.container;
        object IOpcContainer.Content => this.container;
        public override string DisplayName => this.container.DisplayName;

        /// <summary>
        /// Always returns a new default impersonation context, whatever the identity.
        /// </summary>
        public override OpcImpersonationContext Impersonate()
        {
            return new OpcDefaultImpersonationContext();
        }

        public override string ToString()
        {
            // Interpolation renders a null DisplayName as an empty string.
            return $"{this.DisplayName}";
        }
    }
}

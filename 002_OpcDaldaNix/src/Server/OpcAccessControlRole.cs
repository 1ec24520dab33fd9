namespace Opc.DaldaNix.Server
{
    using System.ComponentModel;
    using System.Diagnostics;
    using Opc.Ua;
    using Opc.Ua.Server;

    /// <summary>
    /// Represents a role used for the access control of the server.
    /// </summary>
    public class OpcAccessControlRole : IOpcContainer<Role>, IOpcContainer
    {
        /// <summary>
        /// The content within the class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Role content;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAccessControlRole"/> class.
        /// </summary>
        /// <param name="identifier">
        /// A <see cref="OpcNodeId"/> that identifies this instance.
        /// </param>
        /// <param name="name">
        /// A string that contains the name for this server role.
        /// </param>
        public OpcAccessControlRole(OpcNodeId identifier, string name)
        {
            Guard.NotNull(identifier, nameof(identifier));
            Guard.NotNull(name, nameof(name));
            // Identifier converts the stored RoleId back, so it reflects the node identifier given
            // here.
            this.content = new Role(identifier.GetUaNodeId(), name);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAccessControlRole"/> class
        /// with the specified content.
        /// </summary>
        /// <param name="content">
        /// The implementation object to wrap.
        /// </param>
        internal OpcAccessControlRole(Role content)
        {
            // The given Role is stored as is, so this wrapper and its creator share the same
            // object.
            Guard.NotNull(content, nameof(content));
            this.content = content;
        }

        /// <summary>
        /// Gets the content within the class.
        /// </summary>
        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Role IOpcContainer<Role>.Content => this.content;

        /// <summary>
        /// Gets the content within the class.
        /// </summary>
        [DebuggerHidden]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;

        /// <summary>
        /// Gets the node identifier that identifies this instance.
        /// </summary>
        public OpcNodeId Identifier => (OpcNodeId)this.content.RoleId;

        /// <summary>
        /// Gets the name for this server role.
        /// </summary>
        public string Name => this.content.Name;

        /// <summary>
        /// Assigns the role of this instance to the specified principal.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> to assign the role to.
        /// </param>
        public void Assign(OpcPrincipal principal)
        {
            Guard.NotNull(principal, nameof(principal));

            var roleIdentifier = this.Identifier.GetUaNodeId();
            // Only identities that wrap an IUserIdentity are affected. For any other identity, or
            // one without a granted-role list, Assign does nothing.
            var identity = (principal.Identity as IOpcContainer<IUserIdentity>)?.Content;
            var identityGrantedRoleIds = identity?.GrantedRoleIds;

            // The membership check keeps each role identifier in the granted list at most once, so
            // repeated calls are harmless.
            if (identityGrantedRoleIds != null && !identityGrantedRoleIds.Contains(roleIdentifier))
            {
                identityGrantedRoleIds.Add(roleIdentifier);
            }
        }

        /// <summary>
        /// Determines whether the role of this instance is assigned to the specified principal.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> to check for the role assignment.
        /// </param>
        /// <returns>
        /// <c>true</c> if the role of this instance is assigned to the <paramref name="principal"/>;
        /// otherwise; <c>false</c>.
        /// </returns>
        public bool Contains(OpcPrincipal principal)
        {
            Guard.NotNull(principal, nameof(principal));

            var roleIdentifier = this.Identifier.GetUaNodeId();
            var identity = (principal.Identity as IOpcContainer<IUserIdentity>)?.Content;
            var identityGrantedRoleIds = identity?.GrantedRoleIds;

            // Returns false when the identity wraps no IUserIdentity or has no granted-role list.
            return identityGrantedRoleIds != null && identityGrantedRoleIds.Contains(roleIdentifier);
        }

        /// <summary>
        /// Revokes the role of this instance from the specified principal.
        /// </summary>
        /// <param name="principal">
        /// The <see cref="OpcPrincipal"/> to revoke the role from.
        /// </param>
        public void Revoke(OpcPrincipal principal)
        {
            Guard.NotNull(principal, nameof(principal));

            var roleIdentifier = this.Identifier.GetUaNodeId();
            var identity = (principal.Identity as IOpcContainer<IUserIdentity>)?.Content;
            var identityGrantedRoleIds = identity?.GrantedRoleIds;

            if (identityGrantedRoleIds != null)
            {
                // Revoke does nothing when the identity has no granted-role list; an identifier
                // that is not in the list leaves the list unchanged.
                identityGrantedRoleIds.Remove(roleIdentifier);
            }
        }
    }
}

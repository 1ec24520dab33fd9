using System;
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Provides a role and the permissions it has to view and write a node.
    /// </summary>
    [DebuggerDisplay("RoleId = {RoleId}, Permissions = {Permissions}")]
    public class OpcRolePermission : IOpcContainer<Ua.RolePermissionType>, IOpcContainer
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Ua.RolePermissionType content;

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcRolePermission" />
        ///     class with the specified role node ID and permissions.
        /// </summary>
        /// <param name="roleId">
        ///     The <see cref="OpcNodeId" /> of the role.
        /// </param>
        /// <param name="permissions">
        ///     The permissions the role has to view and write the node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <para>
        ///         <paramref name="roleId" /> is <see langword="null" />.
        ///     </para>
        /// </exception>
        public OpcRolePermission(OpcNodeId roleId, OpcPermissions permissions)
        {
            OpcUaArgumentException.EnsureNotNull(roleId, nameof(roleId));

            // The permission flags are stored as their raw uint value and cast back on read, so
            // flag values pass through unchanged, including ones the enum does not name.
            this.content = new Ua.RolePermissionType
            {
                RoleId = roleId.GetUaNodeId(),
                Permissions = (uint)permissions,
            };
        }

        /// <summary>
        /// Wraps an existing stack object without copying it, so later changes to that object show
        /// through this instance.
        /// </summary>
        internal OpcRolePermission(Ua.RolePermissionType content)
        {
            OpcUaArgumentException.EnsureNotNull(content, nameof(content));

            this.content = content;
        }

        #region Public Properties

        /// <summary>
        ///     Gets the permissions the role has to view and write the node.
        /// </summary>
        /// <value>
        ///     One or more <see cref="OpcPermissions" /> flags.
        /// </value>
        public OpcPermissions Permissions => (OpcPermissions)this.content.Permissions;

        /// <summary>
        ///     Gets the node ID of the role.
        /// </summary>
        /// <value>
        ///     The <see cref="OpcNodeId" /> of the role.
        /// </value>
        public OpcNodeId RoleId => (OpcNodeId)this.content.RoleId;

        #endregion

        #region IOpcContainer<Ua.RolePermissionType> Members

        /// <summary>
        /// The wrapped stack object is exposed only through explicit interface members, keeping it
        /// off the public surface and out of the debugger view.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Ua.RolePermissionType IOpcContainer<Ua.RolePermissionType>.Content => this.content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => this.content;

        #endregion
    }
}

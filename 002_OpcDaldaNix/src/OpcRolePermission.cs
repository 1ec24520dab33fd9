/*
 * Wraps an OPC UA RolePermissionType that pairs a role node id with a set of permission flags. The
 * public constructor builds new content from an OpcNodeId, while the internal one wraps existing
 * content as it is.
 */
using System.ComponentModel;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
    [DebuggerDisplay("RoleId = {RoleId}, Permissions = {Permissions}")]
    public class OpcRolePermission : IOpcContainer<RolePermissionType>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly RolePermissionType content;

        public OpcRolePermission(OpcNodeId roleId, OpcPermissions permissions)
        {
            OpcFaultHelper.ThrowIfNull(roleId, nameof(roleId));

            this.content = new RolePermissionType();
            this.content.RoleId = roleId.GetUaNodeId();
            // The OpcPermissions flags are stored as their raw uint value, and Permissions casts
            // that value straight back.
            this.content.Permissions = (uint)permissions;
        }

        internal OpcRolePermission(RolePermissionType content)
        {
            OpcFaultHelper.ThrowIfNull(content, nameof(content));

            this.content = content;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        RolePermissionType IOpcContainer<RolePermissionType>.Content => content;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        object IOpcContainer.Content => content;

        public OpcPermissions Permissions => (OpcPermissions)content.Permissions;

        /// <summary>
        /// Converts the stored UA node id back through OpcNodeId's explicit conversion on every
        /// read.
        /// </summary>
        public OpcNodeId RoleId => (OpcNodeId)content.RoleId;
    }
}

using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies flags that control what a role allows a user to.
    /// </summary>
    [Flags]
    public enum OpcPermissions
    {
        /// <summary>
        /// Disallows access to a node.
        /// </summary>
        None = 0,

        /// <summary>
        /// Allows a node to be browsed.
        /// </summary>
        Browse = 1,

        /// <summary>
        /// Allows the read role permission attribute of a node to be read.
        /// </summary>
        ReadRolePermissions = 2,

        /// <summary>
        /// Allows the node attributes to be written.
        /// </summary>
        WriteAttribute = 4,

        /// <summary>
        /// Allows the role permissions attribute of a node to be written.
        /// </summary>
        WriteRolePermissions = 8,

        /// <summary>
        /// Allows the historizing attribute of a node to be written.
        /// </summary>
        WriteHistorizing = 16,

        /// <summary>
        /// Allows the value attribute of the node to be read.
        /// </summary>
        Read = 32,

        /// <summary>
        /// Allows the value attribute of the node to be written.
        /// </summary>
        Write = 64,

        /// <summary>
        /// Allows the raw values of the node to be read.
        /// </summary>
        ReadHistory = 128,

        /// <summary>
        /// Allows values to be inserted into the history of the node.
        /// </summary>
        InsertHistory = 256,

        /// <summary>
        /// Allows the raw history of the node to be updated.
        /// </summary>
        ModifyHistory = 512,

        /// <summary>
        /// Removes values from the raw history of the node.
        /// </summary>
        DeleteHistory = 1024,

        /// <summary>
        /// Allows events produced by the node to be read.
        /// </summary>
        ReceiveEvents = 2048,

        /// <summary>
        /// Allows methods to be called on the node.
        /// </summary>
        Call = 4096,

        /// <summary>
        /// Allows references to be added to the node.
        /// </summary>
        AddReference = 8192,

        /// <summary>
        /// Allows references to be removed from the node.
        /// </summary>
        RemoveReference = 16384,

        /// <summary>
        /// Allows the node to be deleted.
        /// </summary>
        DeleteNode = 32768,

        /// <summary>
        /// Allows objects or variables to be added to the node.
        /// </summary>
        AddNode = 65536
    }
}

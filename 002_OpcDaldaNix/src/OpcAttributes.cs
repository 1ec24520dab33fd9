using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies a set of node attributes; each attribute id n is the bit 1 &lt;&lt; (n - 1).
    /// </summary>
    [Flags]
    public enum OpcAttributes
    {
        /// <summary>
        /// No attribute.
        /// </summary>
        None = 0,
        /// <summary>
        /// The NodeId attribute.
        /// </summary>
        NodeId = 1 << 0,
        /// <summary>
        /// The NodeClass attribute.
        /// </summary>
        NodeCategory = 1 << 1,
        /// <summary>
        /// The BrowseName attribute.
        /// </summary>
        BrowseName = 1 << 2,
        /// <summary>
        /// The DisplayName attribute.
        /// </summary>
        DisplayName = 1 << 3,
        /// <summary>
        /// The Description attribute.
        /// </summary>
        Description = 1 << 4,
        /// <summary>
        /// The WriteMask attribute.
        /// </summary>
        WriteAccess = 1 << 5,
        /// <summary>
        /// The UserWriteMask attribute.
        /// </summary>
        UserWriteAccess = 1 << 6,
        /// <summary>
        /// The IsAbstract attribute.
        /// </summary>
        IsAbstract = 1 << 7,
        /// <summary>
        /// The Symmetric attribute.
        /// </summary>
        Symmetric = 1 << 8,
        /// <summary>
        /// The InverseName attribute.
        /// </summary>
        InverseName = 1 << 9,
        /// <summary>
        /// The ContainsNoLoops attribute.
        /// </summary>
        ContainsNoLoops = 1 << 10,
        /// <summary>
        /// The EventNotifier attribute.
        /// </summary>
        EventNotifier = 1 << 11,
        /// <summary>
        /// The Value attribute.
        /// </summary>
        Value = 1 << 12,
        /// <summary>
        /// The DataType attribute.
        /// </summary>
        DataType = 1 << 13,
        /// <summary>
        /// The ValueRank attribute.
        /// </summary>
        ValueRank = 1 << 14,
        /// <summary>
        /// The ArrayDimensions attribute.
        /// </summary>
        ArrayDimensions = 1 << 15,
        /// <summary>
        /// The AccessLevel attribute.
        /// </summary>
        AccessLevel = 1 << 16,
        /// <summary>
        /// The UserAccessLevel attribute.
        /// </summary>
        UserAccessLevel = 1 << 17,
        /// <summary>
        /// The MinimumSamplingInterval attribute.
        /// </summary>
        MinimumSamplingInterval = 1 << 18,
        /// <summary>
        /// The Historizing attribute.
        /// </summary>
        IsHistorizing = 1 << 19,
        /// <summary>
        /// The Executable attribute.
        /// </summary>
        Executable = 1 << 20,
        /// <summary>
        /// The UserExecutable attribute.
        /// </summary>
        UserExecutable = 1 << 21,
        /// <summary>
        /// The DataTypeDefinition attribute.
        /// </summary>
        DataTypeDefinition = 1 << 22,
        /// <summary>
        /// The RolePermissions attribute.
        /// </summary>
        RolePermissions = 1 << 23,
        /// <summary>
        /// The UserRolePermissions attribute.
        /// </summary>
        UserRolePermissions = 1 << 24,
        /// <summary>
        /// The AccessRestrictions attribute.
        /// </summary>
        AccessRestrictions = 1 << 25,
        /// <summary>
        /// The AccessLevelEx attribute.
        /// </summary>
        AccessLevelEx = 1 << 26
    }
}

using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies which attributes of a node can be written; the bits of the AttributeWriteMask of the OPC UA specification.
    /// </summary>
    [Flags]
    public enum OpcAttributeWriteAccess : uint
    {
        /// <summary>
        /// No attribute can be written.
        /// </summary>
        None = 0,
        /// <summary>
        /// The AccessLevel attribute can be written.
        /// </summary>
        AccessLevel = 1 << 0,
        /// <summary>
        /// The ArrayDimensions attribute can be written.
        /// </summary>
        ArrayDimensions = 1 << 1,
        /// <summary>
        /// The BrowseName attribute can be written.
        /// </summary>
        BrowseName = 1 << 2,
        /// <summary>
        /// The ContainsNoLoops attribute can be written.
        /// </summary>
        ContainsNoLoops = 1 << 3,
        /// <summary>
        /// The DataType attribute can be written.
        /// </summary>
        DataType = 1 << 4,
        /// <summary>
        /// The Description attribute can be written.
        /// </summary>
        Description = 1 << 5,
        /// <summary>
        /// The DisplayName attribute can be written.
        /// </summary>
        DisplayName = 1 << 6,
        /// <summary>
        /// The EventNotifier attribute can be written.
        /// </summary>
        EventNotifier = 1 << 7,
        /// <summary>
        /// The Executable attribute can be written.
        /// </summary>
        Executable = 1 << 8,
        /// <summary>
        /// The IsHistorizing attribute can be written.
        /// </summary>
        IsHistorizing = 1 << 9,
        /// <summary>
        /// The InverseName attribute can be written.
        /// </summary>
        InverseName = 1 << 10,
        /// <summary>
        /// The IsAbstract attribute can be written.
        /// </summary>
        IsAbstract = 1 << 11,
        /// <summary>
        /// The MinimumSamplingInterval attribute can be written.
        /// </summary>
        MinimumSamplingInterval = 1 << 12,
        /// <summary>
        /// The NodeCategory attribute can be written.
        /// </summary>
        NodeCategory = 1 << 13,
        /// <summary>
        /// The NodeId attribute can be written.
        /// </summary>
        NodeId = 1 << 14,
        /// <summary>
        /// The Symmetric attribute can be written.
        /// </summary>
        Symmetric = 1 << 15,
        /// <summary>
        /// The UserAccessLevel attribute can be written.
        /// </summary>
        UserAccessLevel = 1 << 16,
        /// <summary>
        /// The UserExecutable attribute can be written.
        /// </summary>
        UserExecutable = 1 << 17,
        /// <summary>
        /// The UserWriteAccess attribute can be written.
        /// </summary>
        UserWriteAccess = 1 << 18,
        /// <summary>
        /// The ValueRank attribute can be written.
        /// </summary>
        ValueRank = 1 << 19,
        /// <summary>
        /// The WriteAccess attribute can be written.
        /// </summary>
        WriteAccess = 1 << 20,
        /// <summary>
        /// The ValueForVariableType attribute can be written.
        /// </summary>
        ValueForVariableType = 1 << 21,
        /// <summary>
        /// The DataTypeDefinition attribute can be written.
        /// </summary>
        DataTypeDefinition = 1 << 22,
        /// <summary>
        /// The RolePermissions attribute can be written.
        /// </summary>
        RolePermissions = 1 << 23,
        /// <summary>
        /// The AccessRestrictions attribute can be written.
        /// </summary>
        AccessRestrictions = 1 << 24,
        /// <summary>
        /// The AccessLevelEx attribute can be written.
        /// </summary>
        AccessLevelEx = 1 << 25
    }
}

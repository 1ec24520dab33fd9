namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies the attributes of a node; the values are the attribute ids of the OPC UA specification.
    /// </summary>
    public enum OpcAttribute
    {
        /// <summary>
        /// No attribute.
        /// </summary>
        None = 0,
        /// <summary>
        /// The NodeId attribute.
        /// </summary>
        NodeId = 1,
        /// <summary>
        /// The NodeClass attribute.
        /// </summary>
        NodeCategory = 2,
        /// <summary>
        /// The BrowseName attribute.
        /// </summary>
        BrowseName = 3,
        /// <summary>
        /// The DisplayName attribute.
        /// </summary>
        DisplayName = 4,
        /// <summary>
        /// The Description attribute.
        /// </summary>
        Description = 5,
        /// <summary>
        /// The WriteMask attribute.
        /// </summary>
        WriteAccess = 6,
        /// <summary>
        /// The UserWriteMask attribute.
        /// </summary>
        UserWriteAccess = 7,
        /// <summary>
        /// The IsAbstract attribute.
        /// </summary>
        IsAbstract = 8,
        /// <summary>
        /// The Symmetric attribute.
        /// </summary>
        Symmetric = 9,
        /// <summary>
        /// The InverseName attribute.
        /// </summary>
        InverseName = 10,
        /// <summary>
        /// The ContainsNoLoops attribute.
        /// </summary>
        ContainsNoLoops = 11,
        /// <summary>
        /// The EventNotifier attribute.
        /// </summary>
        EventNotifier = 12,
        /// <summary>
        /// The Value attribute.
        /// </summary>
        Value = 13,
        /// <summary>
        /// The DataType attribute.
        /// </summary>
        DataType = 14,
        /// <summary>
        /// The ValueRank attribute.
        /// </summary>
        ValueRank = 15,
        /// <summary>
        /// The ArrayDimensions attribute.
        /// </summary>
        ArrayDimensions = 16,
        /// <summary>
        /// The AccessLevel attribute.
        /// </summary>
        AccessLevel = 17,
        /// <summary>
        /// The UserAccessLevel attribute.
        /// </summary>
        UserAccessLevel = 18,
        /// <summary>
        /// The MinimumSamplingInterval attribute.
        /// </summary>
        MinimumSamplingInterval = 19,
        /// <summary>
        /// The Historizing attribute.
        /// </summary>
        IsHistorizing = 20,
        /// <summary>
        /// The Executable attribute.
        /// </summary>
        Executable = 21,
        /// <summary>
        /// The UserExecutable attribute.
        /// </summary>
        UserExecutable = 22,
        /// <summary>
        /// The DataTypeDefinition attribute.
        /// </summary>
        DataTypeDefinition = 23,
        /// <summary>
        /// The RolePermissions attribute.
        /// </summary>
        RolePermissions = 24,
        /// <summary>
        /// The UserRolePermissions attribute.
        /// </summary>
        UserRolePermissions = 25,
        /// <summary>
        /// The AccessRestrictions attribute.
        /// </summary>
        AccessRestrictions = 26,
        /// <summary>
        /// The AccessLevelEx attribute.
        /// </summary>
        AccessLevelEx = 27
    }
}

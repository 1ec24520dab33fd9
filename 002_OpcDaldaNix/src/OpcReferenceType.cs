namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different OPC UA reference
    /// types defined by the OPC Foundation.
    /// </summary>
    public enum OpcReferenceType
    {
        /// <summary>
        /// Unlike OpcObjectType, these values are not ordinals. They are numeric node identifiers,
        /// and the members are listed alphabetically, not by value.
        /// </summary>
        Aggregates = 44,
        /// <summary>
        /// The values are sparse, running from 31 to 9006, so they cannot serve as array indices.
        /// </summary>
        AlwaysGeneratesEvent = 3065,
        FromState = 51,
        GeneratesEvent = 41,
        HasCause = 53,
        HasChild = 34,
        HasComponent = 47,
        HasCondition = 9006,
        HasDescription = 39,
        HasEffect = 54,
        HasEncoding = 38,
        HasEventSource = 36,
        HasFalseSubState = 9005,
        HasHistoricalConfiguration = 56,
        HasModellingRule = 37,
        HasNotifier = 48,
        HasOrderedComponent = 49,
        HasProperty = 46,
        HasSubStateMachine = 117,
        HasSubtype = 45,
        HasTrueSubState = 9004,
        HasTypeDefinition = 40,
        HierarchicalReferences = 33,
        NonHierarchicalReferences = 32,
        Organizes = 35,
        /// <summary>
        /// References has the value 31, the lowest here, and the other reference types derive from
        /// it.
        /// </summary>
        References = 31,
        ToState = 52,
    }
}

/*
 * Reference types with explicit numeric values.
 */
namespace Opc.DaldaNix
{
    public enum OpcReferenceType
    {
        /// <summary>
        /// Values are explicit and not sequential, and members are listed by name, not by number.
        /// Casting to an integer gives the listed number, for example HasComponent is 47, so
        /// changing a value changes what code and stored data convert to.
        /// </summary>
        Aggregates = 44,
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
        References = 31,
        ToState = 52,
    }
}

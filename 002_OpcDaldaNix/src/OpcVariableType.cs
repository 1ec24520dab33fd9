/*
 * Lists OPC UA standard variable types as int values numbered contiguously from 0 to 36, so any
 * integer in that range casts to a named member.
 */
namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different OPC UA standard
    /// variable types.
    /// </summary>
    public enum OpcVariableType
    {
        /// <summary>
        /// Zero, so default(OpcVariableType) and an unassigned field read as AnalogItem.
        /// </summary>
        AnalogItem = 0,
        ArrayItem = 1,
        BaseDataVariable = 2,
        BaseVariable = 3,
        BuildInfo = 4,
        ConditionVariable = 5,
        CubeItem = 6,
        DataItem = 7,
        DataTypeDescription = 8,
        DataTypeDictionary = 9,
        DiscreteItem = 10,
        FiniteStateVariable = 11,
        FiniteTransitionVariable = 12,
        ImageItem = 13,
        MultiStateDiscrete = 14,
        MultiStateValueDiscrete = 15,
        NDimensionArrayItem = 16,
        OptionSet = 17,
        ProgramDiagnostic = 18,
        Property = 19,
        SamplingIntervalDiagnosticsArray = 20,
        SamplingIntervalDiagnostics = 21,
        ServerDiagnosticsSummary = 22,
        ServerStatus = 23,
        ServerVendorCapability = 24,
        SessionDiagnosticsArray = 25,
        SessionDiagnosticsVariable = 26,
        SessionSecurityDiagnosticsArray = 27,
        SessionSecurityDiagnostics = 28,
        StateVariable = 29,
        SubscriptionDiagnosticsArray = 30,
        SubscriptionDiagnostics = 31,
        TransitionVariable = 32,
        TwoStateDiscrete = 33,
        TwoStateVariable = 34,
        XYArrayItem = 35,
        /// <summary>
        /// The highest value is 36; with 37 members and no gaps, Enum.IsDefined rejects only
        /// integers outside 0 to 36.
        /// </summary>
        YArrayItem = 36,
    }
}

/*
 * Variable type kinds, numbered one after another from zero in declaration order. Inserting or
 * reordering members shifts every later value, which changes any integer already stored or
 * compared.
 */
namespace Opc.DaldaNix
{
    public enum OpcVariableType
    {
        /// <summary>
        /// AnalogItem is zero, so an unset field reads as AnalogItem.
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
        /// YArrayItem is 36, the last of the 37 members.
        /// </summary>
        YArrayItem = 36,
    }
}

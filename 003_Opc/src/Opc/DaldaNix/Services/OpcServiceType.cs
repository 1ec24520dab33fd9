/*
 * Internal enum of service kinds, with Custom at zero, so an unset value means Custom.
 */
namespace Opc.DaldaNix.Services
{
    /// <summary>
    /// Specifies the available service types.
    /// </summary>
    enum OpcServiceType
    {
        Custom,

        AddNodes,

        AddReferences,

        Browse,

        BrowseNext,

        CallMethods,

        DeleteNodes,

        DeleteReferences,

        /// <summary>
        /// History reads are split into node values and events.
        /// </summary>
        ReadNodesHistory,

        ReadEventsHistory,

        ReadNodes,

        UpdateNodesHistory,

        WriteNodes,

        CreateSubscription,

        ModifySubscription,

        DeleteSubscription,

        SetMonitoringMode,

        RegisterNodes,

        UnregisterNodes,

        TranslatePaths
    }
}

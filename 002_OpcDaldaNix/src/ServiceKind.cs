// The service kinds stand under several names in the callers; each name points at ServiceKind.
global using ServiceId = ServiceKind;
global using OpcServiceId = ServiceKind;
global using ServiceType = ServiceKind;
global using OperationKind = ServiceKind;
global using ResultKind = ServiceKind;

/// <summary>
/// The service a status, result or value comes from. Names that the callers give the same
/// service share its value.
/// </summary>
internal enum ServiceKind
{
    Read,
    ReadNodes = Read,
    Write,
    WriteNodes = Write,
    Call,
    CallMethods = Call,
    Browse,
    BrowseNext,
    TranslateBrowsePaths,
    TranslatePaths = TranslateBrowsePaths,
    TranslateBrowsePathsToNodeIds = TranslateBrowsePaths,
    RegisterNodes,
    UnregisterNodes,
    AddNodes,
    AddReferences,
    AddReferenceResult,
    DeleteNodes,
    DeleteNodeResult,
    DeleteReferences,
    DeleteReferenceResult,
    HistoryRead,
    ReadNodesHistory = HistoryRead,
    History = HistoryRead,
    HistoryUpdate,
    UpdateNodesHistory = HistoryUpdate,
    Create,
    Modify,
    Delete,
    SetMonitoringMode,
    Tolerant
}

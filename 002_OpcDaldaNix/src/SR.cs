/// <summary>
/// The message texts the callers ask for by name. Like the strings hidden behind ids, each text is
/// made from its name alone (with the placeholders its callers fill in).
/// </summary>
internal static class SR
{
    #region Fields

    internal const string ServiceArgumentNull = "#ServiceArgumentNull: {0}[{1}]";
    internal const string Text_VariableIsNotAnArray = "#Text_VariableIsNotAnArray";
    internal const string PathProbingDirectoryExecutingAssemblyFormat = "#PathProbingDirectoryExecutingAssembly: {0}";
    internal const string PathProbingDirectoryExecutingAssemblyMappingFormat = "#PathProbingDirectoryExecutingAssemblyMapping: {0} -> {1}";
    internal const string PathProbingDirectoryNotExistsFormat = "#PathProbingDirectoryNotExists: {0}";
    internal const string PathProbingDirectoryNotExistsMappingFormat = "#PathProbingDirectoryNotExistsMapping: {0} -> {1}";
    internal const string PathProbingDirectoryRelativeResolvingFailedFormat = "#PathProbingDirectoryRelativeResolvingFailed: {0}";

    #endregion
}

/// <summary>
/// The client's message texts asked for by name; made from the name alone, as in <see cref="SR"/>.
/// </summary>
internal static class OpcSR
{
    #region Fields

    internal const string CommandArgNullEmpty0 = "#CommandArgNullEmpty: {0}[{1}]";

    #endregion
}

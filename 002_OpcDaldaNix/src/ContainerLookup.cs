using System.Diagnostics;
using Opc.DaldaNix;

/// <summary>
/// Passes containers on as the container type named (a typed cast that keeps <c>null</c>).
/// </summary>
internal static class ContainerLookup
{
    [DebuggerStepThrough]
    public static T a<T>(T value) => value;

    [DebuggerStepThrough]
    public static T AsNotNull<T>(T value) => value;

    [DebuggerStepThrough]
    public static T AsContainer<T>(T value) => value;

    [DebuggerStepThrough]
    public static T Find<T>(T value) => value;

    [DebuggerStepThrough]
    public static T Get<T>(T value) => value;

    [DebuggerStepThrough]
    public static T GetContainerOrDefault<T>(T value) => value;

    [DebuggerStepThrough]
    public static T NullCoalesce<T>(T value) => value;

    [DebuggerStepThrough]
    public static T Resolve<T>(T value) => value;
}

using Opc.DaldaNix;

/// <summary>
/// The same as <see cref="ContainerUnwrapper"/>: a call that names a container type as type argument returns
/// the container itself; one that names any other type returns the content.
/// </summary>
internal static class ContentResolver
{
    public static T Resolve<T>(T container) where T : IOpcContainer => container;

    public static T Resolve<T>(object value) => ContainerUnwrapper.Unwrap<T>(value);

    public static T Get<T>(object value) => ContainerUnwrapper.Unwrap<T>(value);

    public static T Q<T>(object value) => ContainerUnwrapper.Unwrap<T>(value);

    public static object Q(IOpcContainer container) => container?.Content;
}

/// <summary>
/// The same as <see cref="ContainerUnwrapper"/>.
/// </summary>
internal static class ContainerResolver
{
    public static T Resolve<T>(T container) where T : IOpcContainer => container;

    public static T Resolve<T>(object value) => ContainerUnwrapper.Unwrap<T>(value);

    public static object a(IOpcContainer container) => container?.Content;
}

/// <summary>
/// Passes containers on as the container type named.
/// </summary>
internal static class ContainerFactory
{
    public static T Q<T>(T value) => value;
}

using System.Diagnostics;
using Opc.DaldaNix;

/// <summary>
/// Gets the objects wrapped by <see cref="IOpcContainer"/> objects. A generic call that names a container
/// type as type argument returns the container itself; one that names any other type returns the content.
/// </summary>
internal static class ContainerUnwrapper
{
    #region ContentOrDefault / ToContent / ContentOf / GetContent

    [DebuggerStepThrough]
    public static T ContentOrDefault<T>(IOpcContainer<T> container)
    {
        return container == null ? default(T) : container.Content;
    }

    [DebuggerStepThrough]
    public static object ContentOrDefault(IOpcContainer container)
    {
        return container?.Content;
    }

    [DebuggerStepThrough]
    public static T ToContent<T>(IOpcContainer<T> container) => ContentOrDefault(container);

    [DebuggerStepThrough]
    public static object ToContent(IOpcContainer container) => ContentOrDefault(container);

    [DebuggerStepThrough]
    public static T ContentOf<T>(object value) => ContentAs<T>(value);

    [DebuggerStepThrough]
    public static T GetContent<T>(object value) => ContentAs<T>(value);

    #endregion

    #region Unwrap / a

    /// <summary>
    /// Returns the container specified itself.
    /// </summary>
    [DebuggerStepThrough]
    public static T Unwrap<T>(T container) where T : IOpcContainer => container;

    /// <summary>
    /// Returns the value specified when it is a <typeparamref name="T"/>, else the content of the container
    /// specified when that is a <typeparamref name="T"/>, else the default of <typeparamref name="T"/>.
    /// </summary>
    [DebuggerStepThrough]
    public static T Unwrap<T>(object value) => ContentAs<T>(value);

    [DebuggerStepThrough]
    public static object Unwrap(IOpcContainer container) => container?.Content;

    [DebuggerStepThrough]
    public static T a<T>(T container) where T : IOpcContainer => container;

    [DebuggerStepThrough]
    public static T a<T>(object value) => ContentAs<T>(value);

    #endregion

    #region AsContainer / Get / NewOf / Resolve

    [DebuggerStepThrough]
    public static T AsContainer<T>(T container) where T : IOpcContainer => container;

    [DebuggerStepThrough]
    public static T Get<T>(T container) where T : IOpcContainer => container;

    [DebuggerStepThrough]
    public static T NewOf<T>(T container) where T : IOpcContainer => container;

    [DebuggerStepThrough]
    public static T Resolve<T>(T container) where T : IOpcContainer => container;

    #endregion

    private static T ContentAs<T>(object value)
    {
        if (value is T self)
            return self;

        if (value is IOpcContainer container && container.Content is T content)
            return content;

        return default(T);
    }
}

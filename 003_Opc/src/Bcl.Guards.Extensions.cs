/// <summary>
/// The argument checks that callers write as calls on the checked value itself.
/// </summary>
internal static partial class Guard
{
    /// <summary>
    /// A string must also not be empty; any other value must not be null.
    /// </summary>
    public static void ThrowIfNullOrEmpty(this object value, string name)
    {
        if (value is string text)
            ThrowIfNullOrEmpty(text, name);
        else
            ThrowIfNullDeep(value, name, false);
    }

    public static void ThrowIfArgumentNull(this object value, string name) => ThrowIfNullDeep(value, name, false);
}

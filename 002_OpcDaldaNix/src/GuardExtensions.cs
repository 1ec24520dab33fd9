/// <summary>
/// The argument checks of <see cref="Guard"/> in the form its callers call them on the value.
/// </summary>
internal static class GuardExtensions
{
    /// <summary>
    /// Throws an <see cref="System.ArgumentNullException"/> when the value is null (or, with
    /// <paramref name="includeItems"/>, when one of its items is null).
    /// </summary>
    public static void ThrowIfNull(this object value, string name, bool includeItems = false)
    {
        Guard.ThrowIfNullDeep(value, name, includeItems);
    }

    /// <summary>
    /// Throws an <see cref="System.ArgumentNullException"/> when the value is null.
    /// </summary>
    public static void ExpectNotNull(this object value, string name)
    {
        Guard.ThrowIfNullDeep(value, name, false);
    }
}

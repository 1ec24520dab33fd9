internal static partial class Guard
{
    /// <summary>
    /// Rejects null first, then any value not named in its enum type; a combination of flags that
    /// is not itself a declared member counts as undefined, because Enum.IsDefined checks named
    /// values only.
    /// </summary>
    public static void ThrowIfInvalidEnum(
        System.Enum value,
        string name)
    {
        Guard.ThrowIfNullDeep(value, name, includeItems: false);

        if (!System.Enum.IsDefined(value.GetType(), value))
        {
            throw new System.ComponentModel.InvalidEnumArgumentException(name, (int)(object)value, value.GetType());
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static void ThrowIfNullDeep(
        object value,
        string name,
        bool includeItems)
    {
        // A null value throws whatever includeItems is, so collections themselves must be
        // non-null.
        if (value == null)
        {
            throw new System.ArgumentNullException(name);
        }

        // Items are checked one level deep only, because the recursive call passes includeItems
        // false; items inside nested collections are never inspected.
        if (includeItems && value is System.Collections.IEnumerable items)
        {
            var index = 0;

            foreach (var item in items)
            {
                // Produces names such as "args[2]" for the third item, so the exception identifies
                // the offending element.
                var itemName = string.Format(
                    System.Globalization.CultureInfo.InvariantCulture,
                    "{0}[{1}]",
                    name,
                    index++);

                Guard.ThrowIfNullDeep(
                    value: item,
                    name: itemName,
                    includeItems: false);
            }
        }
    }

    [System.Diagnostics.DebuggerStepThrough]
    public static void ThrowIfNullOrEmpty(
        string value,
        string name)
    {
        Guard.ThrowIfNullDeep(value, name, false);

        // Null was rejected by the call above, so reaching here means a non-null string of length
        // zero.
        if (value.Length is 0)
        {
            throw new System.ArgumentException(string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                Lorvirix.GuardResources.StringIsEmpty,
                name), name);
        }
    }

    /// <summary>
    /// Bounds are inclusive and passed as objects, so each must be of a type that value's CompareTo
    /// accepts. Example: value 5 with minimum 1 and maximum 5 passes; 6 throws.
    /// </summary>
    public static void ThrowIfOutOfRangeUntyped(
        System.IComparable value,
        string name,
        object minimum,
        object maximum)
    {
        if (value.CompareTo(minimum) < 0 ||
            value.CompareTo(maximum) > 0)
        {
            throw new System.ArgumentOutOfRangeException(name);
        }
    }

    public static void ThrowIfOutOfRange<T>(
        System.IComparable<T> value,
        string name,
        T minimum,
        T maximum)
    {
        // Both bounds are inclusive: a value equal to minimum or maximum passes.
        if (value.CompareTo(minimum) < 0 ||
            value.CompareTo(maximum) > 0)
        {
            throw new System.ArgumentOutOfRangeException(name);
        }
    }

    public static void ThrowIfOutOfRangeExclusive<T>(
        System.IComparable<T> value,
        string name,
        T minimum,
        T maximum)
    {
        // Both bounds are exclusive: with minimum 0 and maximum 10, both 0 and 10 throw while 1
        // through 9 pass.
        if (value.CompareTo(minimum) <= 0 ||
            value.CompareTo(maximum) >= 0)
        {
            throw new System.ArgumentOutOfRangeException(name);
        }
    }

    /// <summary>
    /// Forwards unchanged, so it applies the same inclusive bounds as ThrowIfOutOfRange.
    /// </summary>
    public static void ThrowIfOutOfRangeChecked<T>(
        System.IComparable<T> value,
        string name,
        T minimum,
        T maximum) =>
        Guard.ThrowIfOutOfRange<T>(value, name, minimum, maximum);
}

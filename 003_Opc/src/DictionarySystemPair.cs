/*
 * Immutable pair of two values with value equality. Equals, GetHashCode and ToString all work on
 * both components through the default comparers.
 */
#nullable enable
using System;

internal sealed class DictionarySystemPair<TFirst, TSecond>
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TFirst dictionary;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TSecond systemId;
    [global::System.Diagnostics.DebuggerHidden]
    public DictionarySystemPair(TFirst dictionary, TSecond systemId)
    {
        this.dictionary = dictionary;
        this.systemId = systemId;
    }

    public TFirst Dictionary()
    {
        return dictionary;
    }

    public TSecond SystemId()
    {
        return systemId;
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override bool Equals(object? other)
    {
        DictionarySystemPair<TFirst, TSecond>? obj = other as DictionarySystemPair<TFirst, TSecond>;
        // Equal only when the other object is the same closed generic type and both components
        // match. Null components compare equal to each other.
        if (obj != null && global::System.Collections.Generic.EqualityComparer<TFirst>.Default.Equals(dictionary, obj.dictionary))
        {
            return global::System.Collections.Generic.EqualityComparer<TSecond>.Default.Equals(systemId, obj.systemId);
        }
        return false;
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Combines the two component hashes with the seed and multiplier in unchecked arithmetic,
        // so overflow wraps. The default comparer gives 0 for a null component.
        return (((-1634417532 + global::System.Collections.Generic.EqualityComparer<TFirst>.Default.GetHashCode(dictionary)) * -1521134295) + global::System.Collections.Generic.EqualityComparer<TSecond>.Default.GetHashCode(systemId));
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // The doubled braces become literal ones. A dictionary "A" and a system id 5 give "{
        // dictionary = A, systemId = 5 }". A null component prints as empty text.
        string format = "{{ dictionary = {0}, systemId = {1} }}";
        object?[] values = new object?[2];
        values[0] = (dictionary != null) ? dictionary.ToString() : null;
        values[1] = (systemId != null) ? systemId.ToString() : null;
        return string.Format(null, format, values);
    }
}
#nullable disable

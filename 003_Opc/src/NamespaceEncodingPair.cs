/*
 * Immutable pair of two values with value equality. Equality, hashing and the text form all
 * combine both components, read through TransparentIdentifier0 and EncodingNamespace.
 */
#nullable enable
internal sealed class NamespaceEncodingPair<TFirst, TSecond>
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TFirst transparentIdentifier0;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TSecond encodingNamespace;
    [global::System.Diagnostics.DebuggerHidden]
    public NamespaceEncodingPair(TFirst transparentIdentifier0, TSecond encodingNamespace)
    {
        this.transparentIdentifier0 = transparentIdentifier0;
        this.encodingNamespace = encodingNamespace;
    }

    public TFirst TransparentIdentifier0()
    {
        return transparentIdentifier0;
    }

    public TSecond EncodingNamespace()
    {
        return encodingNamespace;
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override bool Equals(object? other)
    {
        NamespaceEncodingPair<TFirst, TSecond>? obj = other as NamespaceEncodingPair<TFirst, TSecond>;
        // The other object must be the exact same closed generic type, and both components must
        // match under their default comparers. Two nulls count as equal.
        if (obj != null && global::System.Collections.Generic.EqualityComparer<TFirst>.Default.Equals(transparentIdentifier0, obj.transparentIdentifier0))
        {
            return global::System.Collections.Generic.EqualityComparer<TSecond>.Default.Equals(encodingNamespace, obj.encodingNamespace);
        }
        return false;
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Starts from its own seed, adds the first hash, multiplies and adds the second, all in
        // unchecked arithmetic. Overflow wraps, and a null component contributes 0.
        return (((2041572229 + global::System.Collections.Generic.EqualityComparer<TFirst>.Default.GetHashCode(transparentIdentifier0)) * -1521134295) + global::System.Collections.Generic.EqualityComparer<TSecond>.Default.GetHashCode(encodingNamespace));
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Doubled braces print as single braces. A pair of "x" and "ns" prints as "{
        // <>h__TransparentIdentifier0 = x, encodingNamespace = ns }", and a null component leaves
        // its slot empty.
        string format = "{{ <>h__TransparentIdentifier0 = {0}, encodingNamespace = {1} }}";
        object?[] values = new object?[2];
        values[0] = (transparentIdentifier0 != null) ? transparentIdentifier0.ToString() : null;
        values[1] = (encodingNamespace != null) ? encodingNamespace.ToString() : null;
        return string.Format(null, format, values);
    }
}
#nullable disable

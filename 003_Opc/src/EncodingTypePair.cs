/*
 * Immutable pair of two values with value equality. Equality, hashing and the text form all
 * combine both components, read through TransparentIdentifier1 and EncodingType.
 */
#nullable enable
using System;

internal sealed class EncodingTypePair<TFirst, TSecond>
{
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TFirst transparentIdentifier1;
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly TSecond encodingType;
    [global::System.Diagnostics.DebuggerHidden]
    public EncodingTypePair(TFirst transparentIdentifier1, TSecond encodingType)
    {
        this.transparentIdentifier1 = transparentIdentifier1;
        this.encodingType = encodingType;
    }

    public TFirst TransparentIdentifier1()
    {
        return transparentIdentifier1;
    }

    public TSecond EncodingType()
    {
        return encodingType;
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override bool Equals(object? other)
    {
        EncodingTypePair<TFirst, TSecond>? obj = other as EncodingTypePair<TFirst, TSecond>;
        // The other object must be the exact same closed generic type. Both components are then
        // compared with their default comparers, which treat two nulls as equal.
        if (obj != null && global::System.Collections.Generic.EqualityComparer<TFirst>.Default.Equals(transparentIdentifier1, obj.transparentIdentifier1))
        {
            return global::System.Collections.Generic.EqualityComparer<TSecond>.Default.Equals(encodingType, obj.encodingType);
        }
        return false;
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Uses its own seed, then multiplies and adds in unchecked arithmetic. Equal pairs
        // therefore hash alike, while overflow simply wraps.
        return (((1993635561 + global::System.Collections.Generic.EqualityComparer<TFirst>.Default.GetHashCode(transparentIdentifier1)) * -1521134295) + global::System.Collections.Generic.EqualityComparer<TSecond>.Default.GetHashCode(encodingType));
    }

    [global::System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        // Doubled braces print as single braces. A pair of "x" and 3 prints as "{
        // <>h__TransparentIdentifier1 = x, encodingType = 3 }", and a null component leaves its
        // slot empty.
        string format = "{{ <>h__TransparentIdentifier1 = {0}, encodingType = {1} }}";
        object?[] values = new object?[2];
        values[0] = (transparentIdentifier1 != null) ? transparentIdentifier1.ToString() : null;
        values[1] = (encodingType != null) ? encodingType.ToString() : null;
        return string.Format(null, format, values);
    }
}
#nullable disable

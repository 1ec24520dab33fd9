/*
 * Holds two values as an immutable pair that compares by value, so it can serve as a dictionary or
 * set key. Equals and GetHashCode both use both fields through the default comparers of their
 * types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class EncodingPair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _encoding;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _encodingNamespaceUri;

    [DebuggerHidden]
    public EncodingPair(T0 encoding, T1 encodingNamespaceUri)
    {
        _encoding = encoding;
        _encodingNamespaceUri = encodingNamespaceUri;
    }

    public T0 First()
    {
        return _encoding;
    }

    public T1 Second()
    {
        return _encodingNamespaceUri;
    }

    [DebuggerHidden]
    public override Boolean Equals(Object obj)
    {
        return obj is EncodingPair<T0, T1> that &&
            EqualityComparer<T0>.Default.Equals(_encoding, that._encoding) &&
            EqualityComparer<T1>.Default.Equals(_encodingNamespaceUri, that._encodingNamespaceUri);
    }

    [DebuggerHidden]
    public override Int32 GetHashCode()
    {
        // Seeds with the first value's hash, multiplies, then adds the second value's hash, so
        // swapping the two values usually changes the result.
        return (2063155405 + EqualityComparer<T0>.Default.GetHashCode(_encoding)) * -1521134295
            + EqualityComparer<T1>.Default.GetHashCode(_encodingNamespaceUri);
    }

    [DebuggerHidden]
    public override String ToString()
    {
        // A null field renders as empty text.
        return String.Format(null, "{{ encoding = {0}, encodingNamespaceUri = {1} }}", _encoding?.ToString(), _encodingNamespaceUri?.ToString());
    }
}

/*
 * Immutable generic pair compared by value. Equals holds only for another TypesPair with the same
 * type arguments whose components match under EqualityComparer.Default, so equal pairs can serve
 * as dictionary keys. GetHashCode mixes both component hashes, and ToString prints both values.
 * Debugger attributes hide the fields and skip into the members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class TypesPair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 transparentIdentifier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 dictionaryTypes;

    [DebuggerHidden]
    public TypesPair(T0 transparentIdentifier, T1 dictionaryTypes)
    {
        this.transparentIdentifier = transparentIdentifier;
        this.dictionaryTypes = dictionaryTypes;
    }

    public T0 TransparentIdentifier() => this.transparentIdentifier;

    public T1 DictionaryTypes() => this.dictionaryTypes;

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        return obj is TypesPair<T0, T1> other && EqualityComparer<T0>.Default.Equals(this.transparentIdentifier, other.transparentIdentifier) && EqualityComparer<T1>.Default.Equals(this.dictionaryTypes, other.dictionaryTypes);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Null components hash as 0, and overflow wraps unless checked arithmetic is enabled.
        return (-814004567 + EqualityComparer<T0>.Default.GetHashCode(this.transparentIdentifier)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.dictionaryTypes);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // The doubled braces become literal braces, and the label text is printed as it stands.
        return string.Format(null, "{{ <>h__TransparentIdentifier3 = {0}, dictionaryTypes = {1} }}", new object[2]
        {
             this.transparentIdentifier,
             this.dictionaryTypes
        });
    }
}

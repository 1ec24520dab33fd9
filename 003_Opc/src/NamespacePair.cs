/*
 * Immutable generic pair with value equality over its two components. Equals is true only for
 * another NamespacePair with the same type arguments whose components match under
 * EqualityComparer.Default. GetHashCode mixes both component hashes, and ToString prints both
 * values. Debugger attributes hide the fields and skip into the members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class NamespacePair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 transparentIdentifier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 dictionaryNamespace;

    [DebuggerHidden]
    public NamespacePair(T0 transparentIdentifier, T1 dictionaryNamespace)
    {
        this.transparentIdentifier = transparentIdentifier;
        this.dictionaryNamespace = dictionaryNamespace;
    }

    public T0 TransparentIdentifier() => this.transparentIdentifier;

    public T1 DictionaryNamespace() => this.dictionaryNamespace;

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        return obj is NamespacePair<T0, T1> other && EqualityComparer<T0>.Default.Equals(this.transparentIdentifier, other.transparentIdentifier) && EqualityComparer<T1>.Default.Equals(this.dictionaryNamespace, other.dictionaryNamespace);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Adds a seed to the first hash, multiplies by -1521134295, then adds the second hash. A
        // null component hashes as 0, and overflow wraps unless checked arithmetic is enabled.
        return (-2010217704 + EqualityComparer<T0>.Default.GetHashCode(this.transparentIdentifier)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.dictionaryNamespace);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Doubled braces print as literal braces, and the label text appears exactly as written.
        return string.Format(null, "{{ <>h__TransparentIdentifier2 = {0}, dictionaryNamespace = {1} }}", new object[2]
        {
             this.transparentIdentifier,
             this.dictionaryNamespace
        });
    }
}

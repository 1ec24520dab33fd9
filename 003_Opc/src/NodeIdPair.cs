/*
 * Immutable generic pair compared by value. Two instances with the same type arguments are equal
 * when both components are equal under EqualityComparer.Default. The hash combines both
 * components, so equal pairs always hash alike, and ToString shows both.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class NodeIdPair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 transparentIdentifier;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 dictionaryNodeId;

    [DebuggerHidden]
    public NodeIdPair(T0 transparentIdentifier, T1 dictionaryNodeId)
    {
        this.transparentIdentifier = transparentIdentifier;
        this.dictionaryNodeId = dictionaryNodeId;
    }

    public T0 TransparentIdentifier() => this.transparentIdentifier;

    public T1 DictionaryNodeId() => this.dictionaryNodeId;

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        return obj is NodeIdPair<T0, T1> other && EqualityComparer<T0>.Default.Equals(this.transparentIdentifier, other.transparentIdentifier) && EqualityComparer<T1>.Default.Equals(this.dictionaryNodeId, other.dictionaryNodeId);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Seeded differently from the sibling pair classes; null components contribute 0, so two
        // null components hash to the seed times the multiplier.
        return (-1656026787 + EqualityComparer<T0>.Default.GetHashCode(this.transparentIdentifier)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.dictionaryNodeId);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // string.Format with a null provider uses the current culture for formatting the two
        // components.
        return string.Format(null, "{{ <>h__TransparentIdentifier1 = {0}, dictionaryNodeId = {1} }}", new object[2]
        {
             this.transparentIdentifier,
             this.dictionaryNodeId
        });
    }
}

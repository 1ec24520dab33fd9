/*
 * Immutable generic pair of a system type value and a UA type value, compared by value. Equals
 * requires the same type arguments and equal components under EqualityComparer.Default.
 * GetHashCode folds both component hashes into one, and ToString prints both values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class TypePair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 type;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 uaType;

    [DebuggerHidden]
    public TypePair(T0 type, T1 uaType)
    {
        this.type = type;
        this.uaType = uaType;
    }

    public T0 SystemType() => this.type;

    public T1 UaType() => this.uaType;

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        return obj is TypePair<T0, T1> other && EqualityComparer<T0>.Default.Equals(this.type, other.type) && EqualityComparer<T1>.Default.Equals(this.uaType, other.uaType);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Mixes the first hash with a seed, multiplies by -1521134295, and adds the second.
        // Swapping the components therefore usually changes the hash.
        return (2135970906 + EqualityComparer<T0>.Default.GetHashCode(this.type)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.uaType);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        return string.Format(null, "{{ type = {0}, uaType = {1} }}", new object[2]
        {
             this.type,
             this.uaType
        });
    }
}

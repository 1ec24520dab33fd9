/*
 * Immutable holder for two values of independent types, with value equality: two instances are
 * equal when both components compare equal under their default comparers, and equal instances
 * produce equal hash codes.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Holds two values.
/// </summary>
internal sealed class Couple<TFirst, TSecond> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFirst first;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSecond second;

    [DebuggerHidden]
    public Couple(TFirst first, TSecond second) {
        this.first = first;
        this.second = second;
    }

    public TFirst First() {
        return this.first;
    }

    public TSecond Second() {
        return this.second;
    }

    [DebuggerHidden]
    public override bool Equals(object obj) {
        // The type pattern needs the exact same closed generic type, so a null or a Couple with
        // other type arguments yields false.
        return obj is Couple<TFirst, TSecond> other
            && EqualityComparer<TFirst>.Default.Equals(this.first, other.first)
            && EqualityComparer<TSecond>.Default.Equals(this.second, other.second);
    }

    [DebuggerHidden]
    public override int GetHashCode() {
        // The multiply-add mixing makes order matter, so swapping first and second usually changes
        // the hash, and the default comparer handles null components.
        return (-814004567 + EqualityComparer<TFirst>.Default.GetHashCode(this.first)) * -1521134295
            + EqualityComparer<TSecond>.Default.GetHashCode(this.second);
    }

    [DebuggerHidden]
    public override string ToString() {
        // Null components are passed as null arguments, which string.Format renders as empty text.
        return string.Format(
            null,
            ResourceStringCache.Lookup(415033382),
            this.first?.ToString(),
            this.second?.ToString());
    }
}

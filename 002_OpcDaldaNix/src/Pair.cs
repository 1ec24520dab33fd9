/*
 * Immutable two-value holder with value semantics, so instances can be compared or used as hash
 * keys. Equality and hashing both delegate to the components' default comparers.
 */
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Holds two values.
/// </summary>
internal sealed class Pair<TFirst, TSecond> {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TFirst first;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly TSecond second;

    [DebuggerHidden]
    public Pair(TFirst first, TSecond second) {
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
        // The type test fails for null and for Pairs with different type arguments, so those
        // compare unequal without reaching the comparers.
        return obj is Pair<TFirst, TSecond> other
            && EqualityComparer<TFirst>.Default.Equals(this.first, other.first)
            && EqualityComparer<TSecond>.Default.Equals(this.second, other.second);
    }

    [DebuggerHidden]
    public override int GetHashCode() {
        // Folds the first hash into the second by multiply-add, so equal pairs always hash equally
        // while reversed components usually do not.
        return (-2010217704 + EqualityComparer<TFirst>.Default.GetHashCode(this.first)) * -1521134295
            + EqualityComparer<TSecond>.Default.GetHashCode(this.second);
    }

    [DebuggerHidden]
    public override string ToString() {
        // Null components format as empty text through string.Format.
        return string.Format(
            null,
            ResourceStringCache.Lookup(415033449),
            this.first?.ToString(),
            this.second?.ToString());
    }
}

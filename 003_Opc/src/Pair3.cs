using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

/// <summary>
/// Contains two values.
/// </summary>
/// <typeparam name="T0">The type of the first value.</typeparam>
/// <typeparam name="T1">The type of the second value.</typeparam>
internal sealed class Pair3<T0, T1>
{
    /// <summary>
    /// Hidden from the debugger so that ToString gives the only view of the pair.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 second;

    /// <summary>
    /// Initializes a new instance of the <see cref="Pair3{T0,T1}"/> class
    /// with the two specified values.
    /// </summary>
    /// <param name="first">The first value.</param>
    /// <param name="second">The second value.</param>
    [DebuggerHidden]
    public Pair3(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
    }

    /// <summary>
    /// Gets the first value.
    /// </summary>
    /// <returns>
    /// The first value of the current pair.
    /// </returns>
    public T0 GetFirst()
    {
        return first;
    }

    /// <summary>
    /// Gets the second value.
    /// </summary>
    /// <returns>
    /// The second value of the current pair.
    /// </returns>
    public T1 GetSecond()
    {
        return second;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The type must match exactly. A pair with different type arguments is never equal, even
        // if its values compare equal.
        var other = obj as Pair3<T0, T1>;

        return
            other                   != null &&
            EqualityComparer<T0>.Default.Equals(this.first, other.first) &&
            EqualityComparer<T1>.Default.Equals(this.second, other.second);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Overflow must wrap and not throw, since the multiply and add routinely exceed int range.
        // Equal pairs give equal hashes because both use the same default comparers as Equals.
        unchecked
        {
            int hashCode = 1240713595 + EqualityComparer<T0>.Default.GetHashCode(this.first);
            hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.second);

            return hashCode;
        }
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // The invariant culture keeps the format independent of the thread culture. A null item
        // prints as empty text, and the doubled braces produce literal braces.
        return string.Format(
            CultureInfo.InvariantCulture,
            "{{ parent = {0}, browseName = {1} }}",
            this.first != null ? this.first.ToString() : null,
            this.second != null ? this.second.ToString() : null);
    }
}

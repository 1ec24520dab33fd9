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
    private readonly T0 item0;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 item1;

    /// <summary>
    /// Initializes a new instance of the <see cref="Pair3{T0,T1}"/> class
    /// with the two specified values.
    /// </summary>
    /// <param name="item0">The first value.</param>
    /// <param name="item1">The second value.</param>
    [DebuggerHidden]
    public Pair3(T0 item0, T1 item1)
    {
        this.item0 = item0;
        this.item1 = item1;
    }

    /// <summary>
    /// Gets the first value.
    /// </summary>
    /// <returns>
    /// The first value of the current pair.
    /// </returns>
    public T0 GetFirst()
    {
        return item0;
    }

    /// <summary>
    /// Gets the second value.
    /// </summary>
    /// <returns>
    /// The second value of the current pair.
    /// </returns>
    public T1 GetSecond()
    {
        return item1;
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The type must match exactly. A pair with different type arguments is never equal, even
        // if its values compare equal.
        var other = obj as Pair3<T0, T1>;

        return
            other                   != null &&
            EqualityComparer<T0>.Default.Equals(this.item0, other.item0) &&
            EqualityComparer<T1>.Default.Equals(this.item1, other.item1);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Overflow must wrap and not throw, since the multiply and add routinely exceed int range.
        // Equal pairs give equal hashes because both use the same default comparers as Equals.
        unchecked
        {
            int hashCode = 1240713595 + EqualityComparer<T0>.Default.GetHashCode(this.item0);
            hashCode = hashCode * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.item1);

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
            this.item0 != null ? this.item0.ToString() : null,
            this.item1 != null ? this.item1.ToString() : null);
    }
}

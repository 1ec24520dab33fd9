/*
 * Gives the one set of argument checks many call names, so callers keep whichever name they use
 * while the checks live in one place. Almost every method forwards to ThrowIfNullDeep,
 * ThrowIfNullOrEmpty, ThrowIfOutOfRange or ThrowIfOutOfRangeUntyped. A failed check throws at
 * once, and nothing is stored between calls. GuardChain lets checks be written as a chain, and
 * ThrowIf and Opc.DaldaNix.Guards offer the same null check under other call shapes.
 */
using System;
using System.Collections;

/// <summary>
/// The names the callers give the argument checks of <see cref="Guard"/>. A null check takes the
/// value, its name and whether the items of a sequence are checked too; a range check takes the
/// value, its name and both inclusive bounds.
/// </summary>
internal static partial class Guard
{
    #region Null checks

    /// <summary>
    /// Checks only the value itself and never the items of a sequence, whatever the third argument
    /// is.
    /// </summary>
    public static void NotNull(object value, string name = null, bool allowEmpty = false) => ThrowIfNullDeep(value, name, false);
    /// <summary>
    /// A call with three arguments binds to the overload above, because it needs no default value
    /// filled in. This overload and the byte one below are reached only with a fourth argument, and
    /// a literal 0 binds to the byte one, since byte converts to short.
    /// </summary>
    public static void NotNull(object value, string name, bool useInEquals, short unused = 0) => ThrowIfNullDeep(value, name, false);

    /// <summary>
    /// A null value passes when <paramref name="allowNull"/> is set.
    /// </summary>
    public static void NotNull(object value, string name, bool allowNull, byte unused = 0) => a(value, name, allowNull);
    /// <summary>
    /// With includeItems set, the items of a sequence are checked as well as the value itself; this
    /// also holds for the forwarding checks that follow.
    /// </summary>
    public static void IsNotNull(object value, string name, bool includeItems = false) => ThrowIfNullDeep(value, name, includeItems);
    public static void ThrowIfNull(object value, string name, bool includeItems = false) => ThrowIfNullDeep(value, name, includeItems);
    public static void ArgumentNotNull(object value, string name, bool includeItems = false) => ThrowIfNullDeep(value, name, includeItems);
    public static void CheckArgumentNull(this object value, string name) => ThrowIfNullDeep(value, name, false);

    /// <summary>
    /// An extension on any object, so it can be called as value.AssertNotNull(name).
    /// </summary>
    public static void AssertNotNull(this object value, string name, bool ensureNotEmpty = false)
    {
        // Any IEnumerable, a string included, takes the empty check when ensureNotEmpty is set: an
        // empty list or "" throws. Any other value only gets the plain null check.
        if (ensureNotEmpty && value is IEnumerable values)
            ThrowIfNullOrEmpty(values, name);
        else
            ThrowIfNullDeep(value, name, false);
    }

    public static void Argument(object value, string name, bool exceptional) => ThrowIfNullDeep(value, name, false);
    public static void Validate(object value, string name, bool includeItems = false) => ThrowIfNullDeep(value, name, includeItems);
    public static void Check(object value, string name, bool includeItems = false) => ThrowIfNullDeep(value, name, includeItems);
    public static void CheckArgument(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void CheckNotNull(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void InParameter(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void NotDefault(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void RequiredObject(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void ThrowIfArgumentNull(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void VerifyNotNull(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void Arg(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void Assert(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void CanNullOrDefault(object value, string name, bool includeItems = false) => ThrowIfNullDeep(value, name, includeItems);
    public static void CheckExpression(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void Ensure(object value, string name, bool includeItems = false) => ThrowIfNullDeep(value, name, includeItems);
    public static void NotArgumentNull(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void ValidateArgument(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);
    public static void ValidateRequired(object value, string name, bool includeItems = false) => ThrowIfNullDeep(value, name, includeItems);
    /// <summary>
    /// The three-argument Q is the null check; the four-argument Q in the range region is a range
    /// check.
    /// </summary>
    public static void Q(object value, string name, bool includeItems) => ThrowIfNullDeep(value, name, includeItems);

    /// <summary>
    /// A null value passes when <paramref name="allowNull"/> is set.
    /// </summary>
    public static void a(object value, string name, bool allowNull = false)
    {
        // When allowNull is true no check runs at all, so a value is never inspected in that case.
        if (!allowNull)
            ThrowIfNullDeep(value, name, false);
    }

    public static void AssertArgument(object value, string name, bool allowNull = false) => a(value, name, allowNull);

    #endregion

    #region Empty checks

    /// <summary>
    /// The null check runs first, so the enumeration below never starts on a null sequence.
    /// </summary>
    public static void ThrowIfNullOrEmpty(IEnumerable values, string name)
    {
        ThrowIfNullDeep(values, name, false);

        // A sequence fails when its first MoveNext returns false, meaning it has no items; only
        // that first step is taken, so the rest is never enumerated. The exception uses the name
        // as both message and parameter name.
        if (!values.GetEnumerator().MoveNext())
            throw new ArgumentException(name, name);
    }

    public static void NotNullOrEmpty(string value, string name) => ThrowIfNullOrEmpty(value, name);
    public static void IsNotNullOrEmpty(string value, string name) => ThrowIfNullOrEmpty(value, name);
    public static void VerifyString(string value, string name) => ThrowIfNullOrEmpty(value, name);

    /// <summary>
    /// Null and "" fail in the empty check first, so Trim below never runs on null. "  " then
    /// passes that check, trims to length 0 and throws.
    /// </summary>
    public static void NotNullOrWhiteSpace(string value, string name)
    {
        ThrowIfNullOrEmpty(value, name);

        if (value.Trim().Length == 0)
            throw new ArgumentException(name, name);
    }

    #endregion

    #region Range checks

    /// <summary>
    /// The generic forms compare against bounds of type T; the IComparable forms take object bounds
    /// and go to the untyped check. Both bounds are inclusive.
    /// </summary>
    public static void InRange<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void InRange(IComparable value, string name, object minimum, object maximum) => ThrowIfOutOfRangeUntyped(value, name, minimum, maximum);
    public static void Q(IComparable value, string name, object minimum, object maximum) => ThrowIfOutOfRangeUntyped(value, name, minimum, maximum);
    public static void Argument<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void ArgumentInRange<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void InclusiveBetween<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void Ranged<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void IsInRange<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void IsInRangeOrEqual<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void ValidateArgumentRange<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void Check<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void IsWithinRange<T>(IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void CheckArgumentRange<T>(this IComparable<T> value, string name, T minimum, T maximum) => ThrowIfOutOfRange(value, name, minimum, maximum);
    public static void IsBetween(IComparable value, string name, object minimum, object maximum) => ThrowIfOutOfRangeUntyped(value, name, minimum, maximum);

    #endregion

    #region Condition checks

    /// <summary>
    /// The callers pass the null check of the argument as the condition.
    /// </summary>
    public static void Requires(bool condition, string name)
    {
        // A false condition always throws ArgumentNullException with the given name, whatever the
        // caller tested.
        if (!condition)
            throw new ArgumentNullException(name);
    }

    public static void assert(object value, string name) => ThrowIfNullDeep(value, name, false);
    public static void CheckParameter(object value, string name = null) => ThrowIfNullDeep(value, name, false);

    #endregion

    #region Chained checks

    /// <summary>
    /// Returns the default chain, whose value and name are null until Argument replaces them with a
    /// new chain.
    /// </summary>
    public static GuardChain Begin() => default;
    /// <summary>
    /// Starts a chain on the value, so value.To(name).NotNull() checks it.
    /// </summary>
    public static GuardChain To(this object value, string name) => new GuardChain(value, name);

    #endregion
}

/// <summary>
/// A chain of argument checks: each check throws at once, as the plain checks of <see cref="Guard"/> do.
/// </summary>
internal readonly struct GuardChain
{
    /// <summary>
    /// Both fields are readonly in a readonly struct, so a chain never changes after it is built;
    /// each step returns a chain.
    /// </summary>
    private readonly object value;
    private readonly string name;

    internal GuardChain(object value, string name)
    {
        this.value = value;
        this.name = name;
    }

    /// <summary>
    /// Returns a fresh chain for the new argument; the value held by this chain takes no further
    /// part.
    /// </summary>
    public GuardChain Argument(object value, string name) => new GuardChain(value, name);

    public GuardChain IsNotNull()
    {
        Guard.ThrowIfNullDeep(this.value, this.name, false);
        // Returns a copy of this chain holding the same value and name, so more checks can follow
        // on it.
        return this;
    }

    public GuardChain NotNull() => this.IsNotNull();

    /// <summary>
    /// Ends a group of checks; the checks before it have thrown already on a failure.
    /// </summary>
    public GuardChain OkayIfTrue(bool condition) => this;
}

/// <summary>
/// The argument checks written as <c>ThrowIf.Argument.IsNull(value, name)</c>.
/// </summary>
internal static class ThrowIf
{
    /// <summary>
    /// Nested so that the call reads ThrowIf.Argument.IsNull(value, name).
    /// </summary>
    internal static class Argument
    {
        public static void IsNull(object value, string name) => Guard.ThrowIfNullDeep(value, name, false);
    }
}

namespace Opc.DaldaNix
{
    /// <summary>
    /// Puts the same null check inside the Opc.DaldaNix namespace, as Guards.ThrowIfNull(value,
    /// name).
    /// </summary>
    internal static class Guards
    {
        public static void ThrowIfNull(object value, string name) => Guard.ThrowIfNullDeep(value, name, false);
    }
}

/// <summary>
/// An immutable pair with value equality over both members. Because the class is sealed and Equals
/// casts with "as", it is never equal to a ReadOnlyValuePair holding the same values.
/// </summary>
internal sealed class ValuePair<T0, T1> {
    /// <summary>
    /// The member fields are hidden from the debugger's variable view and are readonly, set only by
    /// the constructor, so the pair never switches to other members. If T0 or T1 is a mutable
    /// reference type, the object a member refers to can still change, and Equals and GetHashCode
    /// change with it. A pair used as a dictionary key must not have its members mutated while it
    /// is stored.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    /// <summary>
    /// DebuggerHidden makes the debugger step over the constructor body. No argument is checked, so
    /// either member may be null or default, and Equals, GetHashCode and ToString each cope with a
    /// null member.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public ValuePair(T0 first, T1 second) {
        // The arguments are stored as given: for reference types the pair holds the caller's
        // objects, and for value types it holds copies.
        this.first = first;
        this.second = second;
    }

    /// <summary>
    /// First and Second are methods, not properties, and return the stored value unchanged. A pair
    /// built with a null member returns null here.
    /// </summary>
    public T0 First() {
        return this.first;
    }

    public T1 Second() {
        return this.second;
    }

    /// <summary>
    /// The type test decides many cases: obj being null, of another class, or a ValuePair with
    /// different type arguments all give false. For example, a ValuePair&lt;string, string&gt;
    /// holding ("a", "b") is not equal to a ValuePair&lt;object, object&gt; holding the same
    /// strings, because the cast to the caller's closed type fails. The &amp;&amp; chain stops at
    /// the first difference, so the second members are compared only when the first ones match.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        ValuePair<T0, T1> other = obj as ValuePair<T0, T1>;
        // Each member is compared with EqualityComparer<T>.Default, so null members compare equal
        // to null and IEquatable<T> is used where it exists, which avoids boxing value types.
        return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, other.first) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, other.second);
    }

    /// <summary>
    /// A null member hashes as 0 through EqualityComparer&lt;T&gt;.Default, so every pair whose
    /// members are both null gets the same hash, built from the seed and multiplier alone; that is
    /// consistent because such pairs are also equal. A member type without Equals and GetHashCode
    /// overrides falls back to reference identity, so two pairs holding distinct but alike
    /// instances neither compare nor hash equal. On runtimes that randomize string hashes per
    /// process, string pairs hash differently between runs, so these hashes should not be stored or
    /// sent.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // The hash combines both members as (seed + h1) * multiplier + h2. Arithmetic is unchecked
        // by default, so overflow wraps instead of throwing. The order matters: (a, b) and (b, a)
        // usually hash differently. Equal pairs always hash equal, which keeps dictionary use
        // consistent with Equals.
        return (-360913811 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second);
    }

    /// <summary>
    /// The layout text comes from ResourceStringCache under a fixed id, and this method only fills
    /// its two slots. The format must use no placeholder index above 1, because string.Format
    /// throws FormatException when an index goes past the two arguments passed.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // The format is looked up again on every call; this class does not keep it in a field.
        string format = ResourceStringCache.Lookup(415031650);
        // The array is passed as the params argument of string.Format: slot 0 fills {0} with the
        // first member and slot 1 fills {1} with the second.
        object[] array = new object[2];
        // Copying to a local lets the null test and the ToString call read the same value. For a
        // non-nullable value type T0 the test against null always succeeds, so ToString is always
        // called. For a Nullable<T> with no value the test fails and the slot stays null.
        T0 firstValue = this.first;
        // A null member is passed to the format as null, which string.Format renders as an empty
        // string, so ToString never throws for null members.
        array[0] = (firstValue != null) ? firstValue.ToString() : null;
        // The second member is handled in the same way, so a pair like (5, null) renders with its
        // second slot empty.
        T1 secondValue = this.second;
        array[1] = (secondValue != null) ? secondValue.ToString() : null;
        // A null provider means the current culture formats the arguments. Both have already been
        // turned into strings, so the format string only places them.
        return string.Format(null, format, array);
    }
}

/// <summary>
/// This class has the same shape and rules as ValuePair but a different hash seed, so equal
/// contents in the two types still tend to hash differently.
/// </summary>
internal sealed class ReadOnlyValuePair<T0, T1> {
    /// <summary>
    /// These fields mirror ValuePair's and carry the same caveat: readonly fixes which objects the
    /// pair holds, not what is inside them.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 second;
    /// <summary>
    /// Any members are accepted, null included, with no checks, matching ValuePair so that both
    /// types can be built from the same values.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public ReadOnlyValuePair(T0 first, T1 second) {
        this.first = first;
        this.second = second;
    }

    public T0 First() {
        return this.first;
    }

    public T1 Second() {
        return this.second;
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj) {
        // The cast targets ReadOnlyValuePair with exactly these type arguments.
        // ReadOnlyValuePair<int, int>(1, 2) equals another ReadOnlyValuePair<int, int>(1, 2) but
        // not a ReadOnlyValuePair<long, long>(1, 2), because int and long make different closed
        // types and the cast gives null.
        ReadOnlyValuePair<T0, T1> other = obj as ReadOnlyValuePair<T0, T1>;
        return other != null && System.Collections.Generic.EqualityComparer<T0>.Default.Equals(first, other.first) && System.Collections.Generic.EqualityComparer<T1>.Default.Equals(second, other.second);
    }

    /// <summary>
    /// The first member's hash is multiplied and the second's is added last. Changing only the
    /// second member's hash by one therefore changes the result by exactly one, with wrapping. For
    /// example, int hashes as its own value, so ReadOnlyValuePair&lt;int, int&gt;(0, 1) and (0, 2)
    /// hash one apart. Swapping the members generally changes the hash, which matches Equals
    /// treating (a, b) and (b, a) as different.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode() {
        // The same combining scheme as ValuePair with its own seed. Equal pairs of this type
        // always hash equal.
        return (817504769 + System.Collections.Generic.EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + System.Collections.Generic.EqualityComparer<T1>.Default.GetHashCode(this.second);
    }

    [System.Diagnostics.DebuggerHidden]
    public override string ToString() {
        // The format id differs from ValuePair's, so the two types may render with different
        // surrounding text. The same limit applies: the format may reference only {0} and {1}.
        string format = ResourceStringCache.Lookup(415033961);
        object[] array = new object[2];
        T0 firstValue = this.first;
        array[0] = (firstValue != null) ? firstValue.ToString() : null;
        T1 secondValue = this.second;
        array[1] = (secondValue != null) ? secondValue.ToString() : null;
        return string.Format(null, format, array);
    }
}

/// <summary>
/// This is a static class of extension helpers. Its two static readonly fields are initialized in
/// textual order, the table first and then the separators, before the first GetMimeType call, and
/// this class never writes to either again. Dictionary supports concurrent readers while nothing
/// writes to it, so parallel calls only read shared state. Every key and value is fetched through
/// ResourceStringCache during initialization, so that cache must work before this class is first
/// touched.
/// </summary>
internal static class MimeTypes {
    /// <summary>
    /// Keys are lowercase dotted extensions and values are media types. Many extensions share a
    /// value. Because this is a collection initializer, a duplicate key throws while the type
    /// initializes, and that makes every GetMimeType call fail.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<string, string> mimeTypes = new System.Collections.Generic.Dictionary<string, string> {
        { ResourceStringCache.Lookup(415043709), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797114), ResourceStringCache.Lookup(414797105) },
        { ResourceStringCache.Lookup(414797089), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797020), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797003), ResourceStringCache.Lookup(414796996) },
        { ResourceStringCache.Lookup(414797027), ResourceStringCache.Lookup(414796996) },
        { ResourceStringCache.Lookup(414796956), ResourceStringCache.Lookup(414796996) },
        { ResourceStringCache.Lookup(414796937), ResourceStringCache.Lookup(414796932) },
        { ResourceStringCache.Lookup(414796883), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414796878), ResourceStringCache.Lookup(414796868) },
        { ResourceStringCache.Lookup(414796897), ResourceStringCache.Lookup(414796828) },
        { ResourceStringCache.Lookup(414796803), ResourceStringCache.Lookup(414796863) },
        { ResourceStringCache.Lookup(414796844), ResourceStringCache.Lookup(414796863) },
        { ResourceStringCache.Lookup(414797784), ResourceStringCache.Lookup(414797775) },
        { ResourceStringCache.Lookup(414797794), ResourceStringCache.Lookup(414797721) },
        { ResourceStringCache.Lookup(414797710), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797701), ResourceStringCache.Lookup(414797744) },
        { ResourceStringCache.Lookup(414797733), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797648), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414797647), ResourceStringCache.Lookup(414797744) },
        { ResourceStringCache.Lookup(414797690), ResourceStringCache.Lookup(414797744) },
        { ResourceStringCache.Lookup(414797681), ResourceStringCache.Lookup(414797677) },
        { ResourceStringCache.Lookup(414797576), ResourceStringCache.Lookup(414797574) },
        { ResourceStringCache.Lookup(414797620), ResourceStringCache.Lookup(414797603) },
        { ResourceStringCache.Lookup(414797525), ResourceStringCache.Lookup(414797504) },
        { ResourceStringCache.Lookup(414797548), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414797467), ResourceStringCache.Lookup(414797460) },
        { ResourceStringCache.Lookup(414797490), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797481), ResourceStringCache.Lookup(414797476) },
        { ResourceStringCache.Lookup(414797396), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414797389), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797432), ResourceStringCache.Lookup(414797428) },
        { ResourceStringCache.Lookup(414797321), ResourceStringCache.Lookup(414797316) },
        { ResourceStringCache.Lookup(414798296), ResourceStringCache.Lookup(414798295) },
        { ResourceStringCache.Lookup(414798335), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414798314), ResourceStringCache.Lookup(414798311) },
        { ResourceStringCache.Lookup(414798215), ResourceStringCache.Lookup(414798258) },
        { ResourceStringCache.Lookup(414798169), ResourceStringCache.Lookup(414798164) },
        { ResourceStringCache.Lookup(414798202), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414798193), ResourceStringCache.Lookup(414798188) },
        { ResourceStringCache.Lookup(414746211), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414798083), ResourceStringCache.Lookup(414798143) },
        { ResourceStringCache.Lookup(414798116), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414798035), ResourceStringCache.Lookup(414798030) },
        { ResourceStringCache.Lookup(415153015), ResourceStringCache.Lookup(414798057) },
        { ResourceStringCache.Lookup(414797972), ResourceStringCache.Lookup(414797955) },
        { ResourceStringCache.Lookup(414797984), ResourceStringCache.Lookup(414797919) },
        { ResourceStringCache.Lookup(414797895), ResourceStringCache.Lookup(414797938) },
        { ResourceStringCache.Lookup(414797933), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797848), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414797847), ResourceStringCache.Lookup(414797826) },
        { ResourceStringCache.Lookup(414797871), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(415152777), ResourceStringCache.Lookup(414797955) },
        { ResourceStringCache.Lookup(414798809), ResourceStringCache.Lookup(414797476) },
        { ResourceStringCache.Lookup(414798804), ResourceStringCache.Lookup(414797826) },
        { ResourceStringCache.Lookup(414798787), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414798844), ResourceStringCache.Lookup(414798827) },
        { ResourceStringCache.Lookup(414798730), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414798776), ResourceStringCache.Lookup(414798775) },
        { ResourceStringCache.Lookup(414798758), ResourceStringCache.Lookup(414798685) },
        { ResourceStringCache.Lookup(414798714), ResourceStringCache.Lookup(414798710) },
        { ResourceStringCache.Lookup(414798649), ResourceStringCache.Lookup(414798645) },
        { ResourceStringCache.Lookup(414798567), ResourceStringCache.Lookup(414798685) },
        { ResourceStringCache.Lookup(414798482), ResourceStringCache.Lookup(414798478) },
        { ResourceStringCache.Lookup(414798417), ResourceStringCache.Lookup(414798413) },
        { ResourceStringCache.Lookup(414798399), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414798378), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414798369), ResourceStringCache.Lookup(414799324) },
        { ResourceStringCache.Lookup(414799300), ResourceStringCache.Lookup(414799347) },
        { ResourceStringCache.Lookup(414799335), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799250), ResourceStringCache.Lookup(414797826) },
        { ResourceStringCache.Lookup(414799241), ResourceStringCache.Lookup(414799236) },
        { ResourceStringCache.Lookup(414799273), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799268), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799187), ResourceStringCache.Lookup(414796868) },
        { ResourceStringCache.Lookup(414799182), ResourceStringCache.Lookup(414799173) },
        { ResourceStringCache.Lookup(414799133), ResourceStringCache.Lookup(414799112) },
        { ResourceStringCache.Lookup(414799164), ResourceStringCache.Lookup(414799147) },
        { ResourceStringCache.Lookup(414746228), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799059), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414799041), ResourceStringCache.Lookup(414799100) },
        { ResourceStringCache.Lookup(414799002), ResourceStringCache.Lookup(414798993) },
        { ResourceStringCache.Lookup(414799036), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799019), ResourceStringCache.Lookup(414799014) },
        { ResourceStringCache.Lookup(414798923), ResourceStringCache.Lookup(414798918) },
        { ResourceStringCache.Lookup(414798964), ResourceStringCache.Lookup(414798947) },
        { ResourceStringCache.Lookup(414798867), ResourceStringCache.Lookup(414798863) },
        { ResourceStringCache.Lookup(414798900), ResourceStringCache.Lookup(414798882) },
        { ResourceStringCache.Lookup(414799819), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414799808), ResourceStringCache.Lookup(414799871) },
        { ResourceStringCache.Lookup(414799847), ResourceStringCache.Lookup(414799763) },
        { ResourceStringCache.Lookup(414799745), ResourceStringCache.Lookup(414799804) },
        { ResourceStringCache.Lookup(414799710), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799701), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799680), ResourceStringCache.Lookup(414799743) },
        { ResourceStringCache.Lookup(414799716), ResourceStringCache.Lookup(414799635) },
        { ResourceStringCache.Lookup(414799666), ResourceStringCache.Lookup(414799657) },
        { ResourceStringCache.Lookup(414799571), ResourceStringCache.Lookup(414799566) },
        { ResourceStringCache.Lookup(414799601), ResourceStringCache.Lookup(414799596) },
        { ResourceStringCache.Lookup(414799516), ResourceStringCache.Lookup(414799596) },
        { ResourceStringCache.Lookup(414799496), ResourceStringCache.Lookup(414799495) },
        { ResourceStringCache.Lookup(414799534), ResourceStringCache.Lookup(414799596) },
        { ResourceStringCache.Lookup(414799525), ResourceStringCache.Lookup(414799440) },
        { ResourceStringCache.Lookup(414799431), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799474), ResourceStringCache.Lookup(414799465) },
        { ResourceStringCache.Lookup(414799385), ResourceStringCache.Lookup(414799380) },
        { ResourceStringCache.Lookup(414799411), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414799406), ResourceStringCache.Lookup(414799397) },
        { ResourceStringCache.Lookup(414800377), ResourceStringCache.Lookup(414800372) },
        { ResourceStringCache.Lookup(414800266), ResourceStringCache.Lookup(414799397) },
        { ResourceStringCache.Lookup(414800257), ResourceStringCache.Lookup(414800316) },
        { ResourceStringCache.Lookup(414800290), ResourceStringCache.Lookup(414800217) },
        { ResourceStringCache.Lookup(414800248), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414800244), ResourceStringCache.Lookup(414800227) },
        { ResourceStringCache.Lookup(414800130), ResourceStringCache.Lookup(414800227) },
        { ResourceStringCache.Lookup(414800185), ResourceStringCache.Lookup(414800181) },
        { ResourceStringCache.Lookup(414800091), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414800086), ResourceStringCache.Lookup(414800077) },
        { ResourceStringCache.Lookup(414800114), ResourceStringCache.Lookup(414800077) },
        { ResourceStringCache.Lookup(414800110), ResourceStringCache.Lookup(414800077) },
        { ResourceStringCache.Lookup(414800101), ResourceStringCache.Lookup(414800019) },
        { ResourceStringCache.Lookup(414800060), ResourceStringCache.Lookup(414800040) },
        { ResourceStringCache.Lookup(414799955), ResourceStringCache.Lookup(414799949) },
        { ResourceStringCache.Lookup(414799979), ResourceStringCache.Lookup(414797938) },
        { ResourceStringCache.Lookup(414799975), ResourceStringCache.Lookup(414799890) },
        { ResourceStringCache.Lookup(414799873), ResourceStringCache.Lookup(414799922) },
        { ResourceStringCache.Lookup(414800856), ResourceStringCache.Lookup(414800855) },
        { ResourceStringCache.Lookup(414800881), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414800876), ResourceStringCache.Lookup(414800795) },
        { ResourceStringCache.Lookup(414800780), ResourceStringCache.Lookup(414800795) },
        { ResourceStringCache.Lookup(414800827), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414800822), ResourceStringCache.Lookup(414800813) },
        { ResourceStringCache.Lookup(414800717), ResourceStringCache.Lookup(414800813) },
        { ResourceStringCache.Lookup(414800760), ResourceStringCache.Lookup(414800759) },
        { ResourceStringCache.Lookup(414800740), ResourceStringCache.Lookup(414800659) },
        { ResourceStringCache.Lookup(414800645), ResourceStringCache.Lookup(414800688) },
        { ResourceStringCache.Lookup(414800672), ResourceStringCache.Lookup(414800607) },
        { ResourceStringCache.Lookup(414800591), ResourceStringCache.Lookup(414800634) },
        { ResourceStringCache.Lookup(414800612), ResourceStringCache.Lookup(414800532) },
        { ResourceStringCache.Lookup(414800564), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414800547), ResourceStringCache.Lookup(414800478) },
        { ResourceStringCache.Lookup(414800507), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414800502), ResourceStringCache.Lookup(414800492) },
        { ResourceStringCache.Lookup(414800393), ResourceStringCache.Lookup(414799236) },
        { ResourceStringCache.Lookup(414800388), ResourceStringCache.Lookup(414799236) },
        { ResourceStringCache.Lookup(414800433), ResourceStringCache.Lookup(414800428) },
        { ResourceStringCache.Lookup(414801372), ResourceStringCache.Lookup(414800428) },
        { ResourceStringCache.Lookup(414801352), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414801351), ResourceStringCache.Lookup(414801394) },
        { ResourceStringCache.Lookup(414801307), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414801302), ResourceStringCache.Lookup(414801293) },
        { ResourceStringCache.Lookup(414801321), ResourceStringCache.Lookup(414801316) },
        { ResourceStringCache.Lookup(414801230), ResourceStringCache.Lookup(414801275) },
        { ResourceStringCache.Lookup(414801251), ResourceStringCache.Lookup(414800759) },
        { ResourceStringCache.Lookup(414801182), ResourceStringCache.Lookup(414801173) },
        { ResourceStringCache.Lookup(414801210), ResourceStringCache.Lookup(414800607) },
        { ResourceStringCache.Lookup(414801201), ResourceStringCache.Lookup(414800607) },
        { ResourceStringCache.Lookup(414801197), ResourceStringCache.Lookup(414800759) },
        { ResourceStringCache.Lookup(414801112), ResourceStringCache.Lookup(414800759) },
        { ResourceStringCache.Lookup(414801111), ResourceStringCache.Lookup(414800759) },
        { ResourceStringCache.Lookup(414801091), ResourceStringCache.Lookup(414800759) },
        { ResourceStringCache.Lookup(414801150), ResourceStringCache.Lookup(414801141) },
        { ResourceStringCache.Lookup(414801034), ResourceStringCache.Lookup(414800759) },
        { ResourceStringCache.Lookup(414801030), ResourceStringCache.Lookup(414801084) },
        { ResourceStringCache.Lookup(414800985), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414800980), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414800963), ResourceStringCache.Lookup(414800813) },
        { ResourceStringCache.Lookup(414801022), ResourceStringCache.Lookup(414801013) },
        { ResourceStringCache.Lookup(414800907), ResourceStringCache.Lookup(414800897) },
        { ResourceStringCache.Lookup(414800940), ResourceStringCache.Lookup(414797744) },
        { ResourceStringCache.Lookup(414801883), ResourceStringCache.Lookup(414799236) },
        { ResourceStringCache.Lookup(414801878), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414801869), ResourceStringCache.Lookup(414801912) },
        { ResourceStringCache.Lookup(414801890), ResourceStringCache.Lookup(414801817) },
        { ResourceStringCache.Lookup(414801805), ResourceStringCache.Lookup(414801848) },
        { ResourceStringCache.Lookup(414801828), ResourceStringCache.Lookup(414801747) },
        { ResourceStringCache.Lookup(414801731), ResourceStringCache.Lookup(414801790) },
        { ResourceStringCache.Lookup(414801774), ResourceStringCache.Lookup(414801790) },
        { ResourceStringCache.Lookup(414801765), ResourceStringCache.Lookup(414801680) },
        { ResourceStringCache.Lookup(414801726), ResourceStringCache.Lookup(414801680) },
        { ResourceStringCache.Lookup(414801706), ResourceStringCache.Lookup(414801680) },
        { ResourceStringCache.Lookup(414801700), ResourceStringCache.Lookup(414801680) },
        { ResourceStringCache.Lookup(414801623), ResourceStringCache.Lookup(414801680) },
        { ResourceStringCache.Lookup(414801601), ResourceStringCache.Lookup(414801680) },
        { ResourceStringCache.Lookup(414801651), ResourceStringCache.Lookup(414801647) },
        { ResourceStringCache.Lookup(414801595), ResourceStringCache.Lookup(414801590) },
        { ResourceStringCache.Lookup(414801503), ResourceStringCache.Lookup(414801482) },
        { ResourceStringCache.Lookup(414801521), ResourceStringCache.Lookup(414801516) },
        { ResourceStringCache.Lookup(414801415), ResourceStringCache.Lookup(414801458) },
        { ResourceStringCache.Lookup(414786015), ResourceStringCache.Lookup(414801458) },
        { ResourceStringCache.Lookup(414785994), ResourceStringCache.Lookup(414785985) },
        { ResourceStringCache.Lookup(414785947), ResourceStringCache.Lookup(414785942) },
        { ResourceStringCache.Lookup(414785972), ResourceStringCache.Lookup(414785955) },
        { ResourceStringCache.Lookup(414785869), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414785912), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414785911), ResourceStringCache.Lookup(414785890) },
        { ResourceStringCache.Lookup(414785812), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414785795), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(415152188), ResourceStringCache.Lookup(414801482) },
        { ResourceStringCache.Lookup(414785854), ResourceStringCache.Lookup(414785845) },
        { ResourceStringCache.Lookup(414785748), ResourceStringCache.Lookup(414785731) },
        { ResourceStringCache.Lookup(414785760), ResourceStringCache.Lookup(414785695) },
        { ResourceStringCache.Lookup(414785723), ResourceStringCache.Lookup(414785695) },
        { ResourceStringCache.Lookup(414785718), ResourceStringCache.Lookup(414785695) },
        { ResourceStringCache.Lookup(414785709), ResourceStringCache.Lookup(414785695) },
        { ResourceStringCache.Lookup(414785624), ResourceStringCache.Lookup(414785695) },
        { ResourceStringCache.Lookup(414785623), ResourceStringCache.Lookup(414785602) },
        { ResourceStringCache.Lookup(414785650), ResourceStringCache.Lookup(414785641) },
        { ResourceStringCache.Lookup(414785547), ResourceStringCache.Lookup(414785602) },
        { ResourceStringCache.Lookup(414785542), ResourceStringCache.Lookup(414785597) },
        { ResourceStringCache.Lookup(414786513), ResourceStringCache.Lookup(414786509) },
        { ResourceStringCache.Lookup(414786446), ResourceStringCache.Lookup(414786490) },
        { ResourceStringCache.Lookup(414786422), ResourceStringCache.Lookup(414786402) },
        { ResourceStringCache.Lookup(414786344), ResourceStringCache.Lookup(414786343) },
        { ResourceStringCache.Lookup(414786241), ResourceStringCache.Lookup(414785597) },
        { ResourceStringCache.Lookup(414786300), ResourceStringCache.Lookup(414786280) },
        { ResourceStringCache.Lookup(414786218), ResourceStringCache.Lookup(414786214) },
        { ResourceStringCache.Lookup(414786067), ResourceStringCache.Lookup(414785597) },
        { ResourceStringCache.Lookup(414786062), ResourceStringCache.Lookup(414786106) },
        { ResourceStringCache.Lookup(414787067), ResourceStringCache.Lookup(414787063) },
        { ResourceStringCache.Lookup(414786983), ResourceStringCache.Lookup(414786898) },
        { ResourceStringCache.Lookup(414786943), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414786922), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414786913), ResourceStringCache.Lookup(414796868) },
        { ResourceStringCache.Lookup(414786847), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414786826), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414786817), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414786876), ResourceStringCache.Lookup(414786859) },
        { ResourceStringCache.Lookup(414786763), ResourceStringCache.Lookup(414801316) },
        { ResourceStringCache.Lookup(414786753), ResourceStringCache.Lookup(414786812) },
        { ResourceStringCache.Lookup(414786704), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414786703), ResourceStringCache.Lookup(414786693) },
        { ResourceStringCache.Lookup(414786720), ResourceStringCache.Lookup(414786693) },
        { ResourceStringCache.Lookup(414786655), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414786634), ResourceStringCache.Lookup(414786625) },
        { ResourceStringCache.Lookup(414786670), ResourceStringCache.Lookup(414786660) },
        { ResourceStringCache.Lookup(414786561), ResourceStringCache.Lookup(414786620) },
        { ResourceStringCache.Lookup(414786594), ResourceStringCache.Lookup(414787544) },
        { ResourceStringCache.Lookup(414787583), ResourceStringCache.Lookup(414800428) },
        { ResourceStringCache.Lookup(414787562), ResourceStringCache.Lookup(414787558) },
        { ResourceStringCache.Lookup(414787468), ResourceStringCache.Lookup(414787515) },
        { ResourceStringCache.Lookup(414787417), ResourceStringCache.Lookup(414787412) },
        { ResourceStringCache.Lookup(414787454), ResourceStringCache.Lookup(414787434) },
        { ResourceStringCache.Lookup(414787358), ResourceStringCache.Lookup(414787434) },
        { ResourceStringCache.Lookup(414787349), ResourceStringCache.Lookup(414787328) },
        { ResourceStringCache.Lookup(414787363), ResourceStringCache.Lookup(414787294) },
        { ResourceStringCache.Lookup(414787267), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414787326), ResourceStringCache.Lookup(414787304) },
        { ResourceStringCache.Lookup(414787201), ResourceStringCache.Lookup(414787251) },
        { ResourceStringCache.Lookup(414787149), ResourceStringCache.Lookup(414787193) },
        { ResourceStringCache.Lookup(414787177), ResourceStringCache.Lookup(414787175) },
        { ResourceStringCache.Lookup(414787086), ResourceStringCache.Lookup(414787130) },
        { ResourceStringCache.Lookup(414787107), ResourceStringCache.Lookup(414788062) },
        { ResourceStringCache.Lookup(414788090), ResourceStringCache.Lookup(414788086) },
        { ResourceStringCache.Lookup(414788028), ResourceStringCache.Lookup(414788008) },
        { ResourceStringCache.Lookup(414787937), ResourceStringCache.Lookup(414787868) },
        { ResourceStringCache.Lookup(414787842), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414787897), ResourceStringCache.Lookup(414787868) },
        { ResourceStringCache.Lookup(414787892), ResourceStringCache.Lookup(414787868) },
        { ResourceStringCache.Lookup(414787875), ResourceStringCache.Lookup(414797574) },
        { ResourceStringCache.Lookup(414787806), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414787797), ResourceStringCache.Lookup(414801516) },
        { ResourceStringCache.Lookup(414787776), ResourceStringCache.Lookup(414787839) },
        { ResourceStringCache.Lookup(414787742), ResourceStringCache.Lookup(414787733) },
        { ResourceStringCache.Lookup(414787765), ResourceStringCache.Lookup(414787744) },
        { ResourceStringCache.Lookup(414787649), ResourceStringCache.Lookup(414787708) },
        { ResourceStringCache.Lookup(414787607), ResourceStringCache.Lookup(414787586) },
        { ResourceStringCache.Lookup(414787619), ResourceStringCache.Lookup(414788562) },
        { ResourceStringCache.Lookup(414788606), ResourceStringCache.Lookup(414788584) },
        { ResourceStringCache.Lookup(414788503), ResourceStringCache.Lookup(414788482) },
        { ResourceStringCache.Lookup(414788534), ResourceStringCache.Lookup(414788525) },
        { ResourceStringCache.Lookup(414788417), ResourceStringCache.Lookup(414787558) },
        { ResourceStringCache.Lookup(414788478), ResourceStringCache.Lookup(414788469) },
        { ResourceStringCache.Lookup(414788381), ResourceStringCache.Lookup(414788360) },
        { ResourceStringCache.Lookup(414788400), ResourceStringCache.Lookup(414788399) },
        { ResourceStringCache.Lookup(414788311), ResourceStringCache.Lookup(414788291) },
        { ResourceStringCache.Lookup(414788335), ResourceStringCache.Lookup(414788291) },
        { ResourceStringCache.Lookup(414788254), ResourceStringCache.Lookup(414788245) },
        { ResourceStringCache.Lookup(414788276), ResourceStringCache.Lookup(414788256) },
        { ResourceStringCache.Lookup(414788165), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414788208), ResourceStringCache.Lookup(414788207) },
        { ResourceStringCache.Lookup(414788124), ResourceStringCache.Lookup(414788207) },
        { ResourceStringCache.Lookup(414788104), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414788103), ResourceStringCache.Lookup(414787558) },
        { ResourceStringCache.Lookup(414788157), ResourceStringCache.Lookup(414788136) },
        { ResourceStringCache.Lookup(414789067), ResourceStringCache.Lookup(414789057) },
        { ResourceStringCache.Lookup(414789091), ResourceStringCache.Lookup(414789022) },
        { ResourceStringCache.Lookup(414789054), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414789045), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414789024), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414788959), ResourceStringCache.Lookup(414788938) },
        { ResourceStringCache.Lookup(414788986), ResourceStringCache.Lookup(414788983) },
        { ResourceStringCache.Lookup(414788893), ResourceStringCache.Lookup(414788872) },
        { ResourceStringCache.Lookup(414788924), ResourceStringCache.Lookup(414788907) },
        { ResourceStringCache.Lookup(414788830), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414788821), ResourceStringCache.Lookup(414788800) },
        { ResourceStringCache.Lookup(414788762), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414788753), ResourceStringCache.Lookup(414788748) },
        { ResourceStringCache.Lookup(414788776), ResourceStringCache.Lookup(414788748) },
        { ResourceStringCache.Lookup(414788775), ResourceStringCache.Lookup(414788748) },
        { ResourceStringCache.Lookup(414788690), ResourceStringCache.Lookup(414788686) },
        { ResourceStringCache.Lookup(414788714), ResourceStringCache.Lookup(414788748) },
        { ResourceStringCache.Lookup(414788705), ResourceStringCache.Lookup(414788748) },
        { ResourceStringCache.Lookup(414788636), ResourceStringCache.Lookup(414788748) },
        { ResourceStringCache.Lookup(414788619), ResourceStringCache.Lookup(414788614) },
        { ResourceStringCache.Lookup(414788662), ResourceStringCache.Lookup(414788653) },
        { ResourceStringCache.Lookup(414789590), ResourceStringCache.Lookup(414789570) },
        { ResourceStringCache.Lookup(414789611), ResourceStringCache.Lookup(414789606) },
        { ResourceStringCache.Lookup(414789505), ResourceStringCache.Lookup(414789606) },
        { ResourceStringCache.Lookup(414789564), ResourceStringCache.Lookup(414789606) },
        { ResourceStringCache.Lookup(414789547), ResourceStringCache.Lookup(414789537) },
        { ResourceStringCache.Lookup(414789461), ResourceStringCache.Lookup(414789440) },
        { ResourceStringCache.Lookup(414789493), ResourceStringCache.Lookup(414789472) },
        { ResourceStringCache.Lookup(414789391), ResourceStringCache.Lookup(414789434) },
        { ResourceStringCache.Lookup(414789413), ResourceStringCache.Lookup(414789328) },
        { ResourceStringCache.Lookup(414789371), ResourceStringCache.Lookup(414789367) },
        { ResourceStringCache.Lookup(414789270), ResourceStringCache.Lookup(414789250) },
        { ResourceStringCache.Lookup(414789295), ResourceStringCache.Lookup(414789208) },
        { ResourceStringCache.Lookup(414789245), ResourceStringCache.Lookup(414789224) },
        { ResourceStringCache.Lookup(414789149), ResourceStringCache.Lookup(414789128) },
        { ResourceStringCache.Lookup(414789181), ResourceStringCache.Lookup(414789160) },
        { ResourceStringCache.Lookup(414790109), ResourceStringCache.Lookup(414790088) },
        { ResourceStringCache.Lookup(414790135), ResourceStringCache.Lookup(414790115) },
        { ResourceStringCache.Lookup(414790033), ResourceStringCache.Lookup(414790018) },
        { ResourceStringCache.Lookup(414790063), ResourceStringCache.Lookup(414789606) },
        { ResourceStringCache.Lookup(414789978), ResourceStringCache.Lookup(414789969) },
        { ResourceStringCache.Lookup(414790013), ResourceStringCache.Lookup(414799014) },
        { ResourceStringCache.Lookup(414789992), ResourceStringCache.Lookup(414799014) },
        { ResourceStringCache.Lookup(414789991), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414789907), ResourceStringCache.Lookup(414789902) },
        { ResourceStringCache.Lookup(414789939), ResourceStringCache.Lookup(414789928) },
        { ResourceStringCache.Lookup(414789846), ResourceStringCache.Lookup(414799014) },
        { ResourceStringCache.Lookup(414789837), ResourceStringCache.Lookup(414789881) },
        { ResourceStringCache.Lookup(414789860), ResourceStringCache.Lookup(414789779) },
        { ResourceStringCache.Lookup(414789815), ResourceStringCache.Lookup(414789795) },
        { ResourceStringCache.Lookup(414789711), ResourceStringCache.Lookup(414789754) },
        { ResourceStringCache.Lookup(414789740), ResourceStringCache.Lookup(415100185) },
        { ResourceStringCache.Lookup(414789659), ResourceStringCache.Lookup(414789654) },
        { ResourceStringCache.Lookup(414789682), ResourceStringCache.Lookup(414789654) },
        { ResourceStringCache.Lookup(414789679), ResourceStringCache.Lookup(414790618) },
        { ResourceStringCache.Lookup(414790597), ResourceStringCache.Lookup(414790641) },
        { ResourceStringCache.Lookup(414790586), ResourceStringCache.Lookup(414790618) },
        { ResourceStringCache.Lookup(414790577), ResourceStringCache.Lookup(414790618) },
        { ResourceStringCache.Lookup(414790572), ResourceStringCache.Lookup(414790618) },
        { ResourceStringCache.Lookup(414790491), ResourceStringCache.Lookup(414790487) },
        { ResourceStringCache.Lookup(414790419), ResourceStringCache.Lookup(414790415) },
        { ResourceStringCache.Lookup(414790352), ResourceStringCache.Lookup(414790348) },
        { ResourceStringCache.Lookup(414790276), ResourceStringCache.Lookup(414790618) },
        { ResourceStringCache.Lookup(414790323), ResourceStringCache.Lookup(414790319) },
        { ResourceStringCache.Lookup(414790263), ResourceStringCache.Lookup(414790243) },
        { ResourceStringCache.Lookup(414791134), ResourceStringCache.Lookup(414790618) },
        { ResourceStringCache.Lookup(414791125), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414791104), ResourceStringCache.Lookup(414799014) },
        { ResourceStringCache.Lookup(414791167), ResourceStringCache.Lookup(414791146) },
        { ResourceStringCache.Lookup(414791068), ResourceStringCache.Lookup(414791051) },
        { ResourceStringCache.Lookup(414791084), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414791003), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414790998), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414790989), ResourceStringCache.Lookup(414798096) },
        { ResourceStringCache.Lookup(414791033), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414791028), ResourceStringCache.Lookup(415099493) },
        { ResourceStringCache.Lookup(414791011), ResourceStringCache.Lookup(414790942) },
        { ResourceStringCache.Lookup(414790916), ResourceStringCache.Lookup(414790973) },
        { ResourceStringCache.Lookup(414790878), ResourceStringCache.Lookup(414790869) }
    };

    /// <summary>
    /// Both directory separators are listed because either can appear in a path on some platforms.
    /// </summary>
    private static readonly char[] separators = new char[]
    {
        System.IO.Path.DirectorySeparatorChar,
        System.IO.Path.AltDirectorySeparatorChar,
        System.IO.Path.VolumeSeparatorChar
    };

    /// <summary>
    /// Maps a file's name to a media type by its extension, ignoring case. When no extension
    /// matches, it falls back to the entry stored under the first key of the table.
    /// </summary>
    public static string GetMimeType(this System.IO.FileInfo file) {
        // Every later step dereferences file, so the guard runs first. After that only the path
        // string is used and the file is never opened, so a FileInfo for a path that does not
        // exist still gets a media type from its name. FullName is the absolute form of the path,
        // so a relative path is resolved before the name is cut out.
        ArgumentGuard.NotNull(file, ResourceStringCache.Lookup(414790888), false);
        // Only the last path segment is searched, so a dot in a directory name cannot be taken as
        // an extension. The lowercase copy is needed because the table uses the default,
        // case-sensitive string comparer. ToLower follows the current culture.
        string text = MimeTypes.GetFileName(file.FullName).ToLower();
        // The scan starts at the leftmost dot, so the longest dotted suffix is tried first. For
        // "archive.tar.gz", ".tar.gz" is looked up before ".gz", and a compound entry wins over a
        // plain one.
        for (int i = 0; i < text.Length; i++) {
            // Trace for the path "/data/My.Report.PDF": GetFileName gives "/My.Report.PDF" and
            // ToLower gives "/my.report.pdf". The dot at index 3 tries ".report.pdf", and if that
            // is not a key, the dot at index 10 tries ".pdf". A name that starts with a dot, such
            // as ".profile", is tried whole, and a name ending in a dot finally tries the
            // one-character key ".".
            string result;
            // A name with no dot at all, or whose suffixes all miss, drops through to the fallback
            // below.
            if (text[i] == '.' && MimeTypes.mimeTypes.TryGetValue(text.Substring(i), out result)) {
                // The first hit wins, so once a compound suffix is in the table, the shorter
                // suffix inside it is never reached for names that end that way. Each dot costs
                // one Substring allocation and one hash lookup, so names with many dots cost more,
                // roughly the number of dots times the name length.
                return result;
            }
        }
        // This indexer lookup must hit, so the fallback key has to stay in the table; removing it
        // would make unknown extensions throw KeyNotFoundException.
        return MimeTypes.mimeTypes[ResourceStringCache.Lookup(415043709)];
    }

    /// <summary>
    /// The returned segment still starts with the separator that was found, for example
    /// "/report.pdf". That causes no harm because only text from a dot onward is matched.
    /// </summary>
    private static string GetFileName(string path) {
        // The volume separator is included so that a drive-qualified name without a directory is
        // also cut down to the part after it.
        int separatorIndex = path.LastIndexOfAny(MimeTypes.separators);
        // For "C:\docs\a.txt" on Windows, the last backslash is at index 7 and "\a.txt" is
        // returned. For "C:a.txt", the colon at index 1 is the last separator and ":a.txt" is
        // returned. The extension scan then works only on that tail.
        if (separatorIndex >= 0) {
            return path.Substring(separatorIndex);
        }
        // With no separator at all, the whole string is treated as the name and the extension scan
        // runs over all of it.
        return path;
    }
}

/// <summary>
/// Adapts a server to the start and stop lifecycle of LifecycleComponent. The host keeps one server
/// for its whole life, and Start and Stop are forwarded to it directly.
/// </summary>
internal sealed class OpcServerHost<T0> : LifecycleComponent where T0 : Opc.DaldaNix.Server.OpcServerBase, new() {
    /// <summary>
    /// The field is set only in the constructor within this class, so Name, GetHost, RunStart and
    /// RunStop all work on one instance for the host's lifetime.
    /// </summary>
    private T0 server;
    /// <summary>
    /// The new() constraint is what allows the parameterless constructor to create the server
    /// itself through Activator.
    /// </summary>
    public OpcServerHost() : this(System.Activator.CreateInstance<T0>()) {
    }

    /// <summary>
    /// T0 is constrained to OpcServerBase, a class, so this stores the caller's reference. The
    /// caller and the host share one server, and changes made through either reference are seen by
    /// both.
    /// </summary>
    public OpcServerHost(T0 server) {
        // A null server is rejected at construction, so Name, GetHost and the start and stop calls
        // can use the field without null checks.
        ArgumentGuard.NotNull(server, ResourceStringCache.Lookup(414809996), false);
        this.server = server;
    }

    public override string Name {
        get {
            // The component takes its name from the server, so renaming the server also renames
            // the component.
            return server.Name;
        }
    }

    /// <summary>
    /// Returns the live server instance, not a copy, so callers can configure it before or after
    /// Start.
    /// </summary>
    public T0 GetHost() {
        return server;
    }

    /// <summary>
    /// A successful call always reports true. An exception from Start propagates to the caller
    /// instead of producing false.
    /// </summary>
    protected override bool RunStart() {
        // RunStart keeps no state of its own, so each call goes through to server.Start again.
        // Whether a repeated start is allowed is decided outside this class.
        server.Start();
        return true;
    }

    /// <summary>
    /// A successful call always reports true, and an exception thrown by Stop reaches the caller
    /// unchanged.
    /// </summary>
    protected override bool RunStop() {
        // Likewise each call reaches server.Stop, and nothing here checks that Start ran first.
        server.Stop();
        return true;
    }
}

/// <summary>
/// FramePacket pairs a payload with a 16-bit flags value and a MachineIdSource kind. It converts
/// between that object and a byte layout made of the payload followed by a 32-byte trailer. Only
/// the first four trailer bytes carry data: kind in bytes 0 and 1, flags in bytes 2 and 3.
/// Serialize fills the other 28 from the payload and Parse skips them. Kind values travel as 16
/// bits, so a round trip needs kind values that fit a short.
/// </summary>
internal sealed class FramePacket {
    /// <summary>
    /// The payload array is stored and handed out as the same reference, so changing it after
    /// construction also changes what Serialize writes.
    /// </summary>
    private readonly byte[] payload;
    /// <summary>
    /// The flags are kept as a signed 16-bit value. Negative flags survive Serialize and Parse,
    /// because both split and rebuild the same two bytes.
    /// </summary>
    private readonly short flags;
    private readonly MachineIdProvider.MachineIdSource kind;
    /// <summary>
    /// The constructor stores its arguments without checks. A null payload is accepted here but
    /// makes Serialize throw when it reads the payload's length. An undefined kind is also accepted
    /// here, although Parse would reject the same value.
    /// </summary>
    public FramePacket(byte[] payload, short flags, MachineIdProvider.MachineIdSource kind) {
        this.payload = payload;
        this.flags = flags;
        this.kind = kind;
    }

    public byte[] GetPayload() {
        return this.payload;
    }

    public short GetFlags() {
        return this.flags;
    }

    public MachineIdProvider.MachineIdSource GetKind() {
        return this.kind;
    }

    /// <summary>
    /// Splits a frame into its payload and the fixed 32-byte trailer at its end. Input shorter than
    /// 32 bytes gives a negative payload length, so the array allocation throws before any parsing;
    /// exactly 32 bytes gives an empty payload.
    /// </summary>
    public static FramePacket Parse(byte[] data) {
        // A 40-byte frame gives num = 8, so bytes 0 to 7 become the payload and bytes 8 to 39 the
        // trailer. A null data array fails here, on Length.
        int num = data.Length - 32;
        byte[] array = new byte[num];
        byte[] array2 = new byte[32];
        // The first num bytes are copied into a new array, so the packet does not share storage
        // with data, and later edits to data leave it unchanged.
        System.Array.Copy(data, array, num);
        // The last 32 bytes go to a separate buffer, of which only the first four are read.
        System.Array.Copy(data, num, array2, 0, 32);
        // The trailer stores kind and flags big-endian: byte 0 is the high byte of the kind and
        // byte 1 the low byte, so bytes 0x01 0x02 give 258. Bytes 4 to 31 are never read back
        // here.
        short num2 = (short)(array2[0] << 8 | array2[1]);
        // Flags come from bytes 2 and 3 in the same big-endian order. The shift and OR build an
        // int from 0 to 65535, and the cast to short keeps the low 16 bits, so bytes 0xFF 0xFE
        // give 65534, which becomes -2.
        short num3 = (short)(array2[2] << 8 | array2[3]);
        // An unknown kind is rejected here rather than cast blindly, so a FramePacket built by
        // Parse always carries a defined kind value.
        if (!System.Enum.IsDefined(typeof(MachineIdProvider.MachineIdSource), num2)) {
            // The rejected numeric value is placed into the resource format text as its only
            // argument, so the message can name the unknown kind.
            throw new System.NotSupportedException(string.Format(ResourceStringCache.Lookup(414883986), num2));
        }
        // The arguments follow the constructor order of payload, flags and kind. Here num3 is the
        // flags and num2 the kind, so swapping them would mislabel every parsed packet.
        return new FramePacket(array, num3, (MachineIdProvider.MachineIdSource)num2);
    }

    /// <summary>
    /// Produces the payload followed by a 32-byte trailer, the layout Parse expects.
    /// Parse(Serialize()) gives back the same payload bytes, flags and kind.
    /// </summary>
    public byte[] Serialize() {
        // The values are read through the getters, so Serialize uses exactly what a caller sees,
        // and the payload is the stored array itself.
        byte[] array = this.GetPayload();
        short flags = this.GetFlags();
        short num = (short)this.GetKind();
        byte[] array2 = new byte[32];
        // Kind and flags are written big-endian so they match the byte order Parse reads them in;
        // swapping these pairs would break round-tripping.
        array2[0] = (byte)(num >> 8);
        array2[1] = (byte)num;
        array2[2] = (byte)(flags >> 8);
        array2[3] = (byte)flags;
        // Bytes 4 to 31 repeat the payload cyclically, each XORed with 85 (0x55). For a 3-byte
        // payload, trailer byte 4 comes from payload[1], byte 5 from payload[2] and byte 6 from
        // payload[0]. An empty payload makes the modulo divide by zero and throw.
        for (int i = 4; i < array2.Length; i++) {
            // With payload 0x10 0x20 0x30, i = 4 picks payload[1], and 0x20 ^ 0x55 = 0x75. Then i
            // = 5 picks payload[2], and 0x30 ^ 0x55 = 0x65. Parse does not read these bytes, so
            // changing this filler leaves round-tripping intact.
            array2[i] = (byte)(array[i % array.Length] ^ 85);
        }
        // The result is always exactly 32 bytes longer than the payload.
        byte[] array3 = new byte[array.Length + array2.Length];
        // The payload goes first at offset 0 and the trailer is copied right after it at offset
        // array.Length. For a 3-byte payload the trailer fills bytes 3 to 34 of a 35-byte frame,
        // which is the split Parse makes by taking the last 32 bytes.
        System.Array.Copy(array, array3, array.Length);
        System.Array.Copy(array2, 0, array3, array.Length, array2.Length);
        // A newly allocated array is returned, so a caller may change it without affecting the
        // packet.
        return array3;
    }
}

/*
 * Models an OPC UA index range as a chain of per-dimension ranges and converts it to and from the
 * stack's NumericRange and text such as "1:3,5". Each OpcRange holds one NumericRange for its own
 * dimension and a link to the next dimension. The internal constructor unfolds a NumericRange's
 * SubRanges array into that chain. Text is split by OpcRangeRegex into one match per
 * comma-separated item; each match becomes a range, and the ranges are joined back through
 * SubRanges. Comparison, equality and hashing all walk the same chain, and Empty converts to
 * NumericRange.Empty and prints as an empty string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// Represents an OPC range.
    [OpcDataType(291u)]
    public readonly struct OpcRange : IComparable, IComparable<OpcRange>, IEquatable<OpcRange>, IOpcContainer<NumericRange>, IOpcContainer
    {
        #region Public Fields

        /// <summary>
        /// Members compare against this with ==, which goes through CompareTo. Any range with the
        /// same Start, End and no next level therefore counts as Empty.
        /// </summary>
        public static readonly OpcRange Empty = new OpcRange(new NumericRange(0, 0));

        #endregion Public Fields

        #region Private Fields

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly NumericRange content;
        /// <summary>
        /// Boxed OpcRange of the next dimension, or null for the last one. A struct cannot hold a
        /// field of its own type, so the value is stored as object and unboxed by Next.
        /// </summary>
        private readonly object next;

        private static readonly OpcRangeRegex Regex = new OpcRangeRegex();

        #endregion Private Fields

        #region Public Constructors

        public OpcRange(int start)
        {
            Ensure.IsWithinRange(start, nameof(start), 0, Int32.MaxValue);

            this.content = new NumericRange(start);
            this.next = null;
        }

        /// <summary>
        /// Passing Empty as next gives a one-dimensional range. Otherwise next's content becomes
        /// the only sub-range of this content, and next is kept as the linked level.
        /// </summary>
        public OpcRange(int start, OpcRange next)
        {
            Ensure.IsWithinRange(start, nameof(start), 0, Int32.MaxValue);

            this.content = new NumericRange(start);

            if (next == Empty)
            {
                this.next = null;
            }
            else
            {
                this.content.SubRanges = new NumericRange[1] { next.content };
                this.next = next;
            }
        }

        public OpcRange(int start, int end)
        {
            Ensure.IsWithinRange(start, nameof(start), 0, Int32.MaxValue);
            Ensure.IsWithinRange(end, nameof(end), 0, Int32.MaxValue);

            // Checked only when both bounds are non-zero: (5, 3) and (4, 4) throw, while (0, 3)
            // and (3, 0) pass.
            if (start != 0 && end != 0 && start >= end) {
                throw new ArgumentException("The 'start' must be less than 'end'.");
            }

            this.content = new NumericRange(start, end);
            this.next = null;
        }


        public OpcRange(int start, int end, OpcRange next)
        {
            Ensure.IsWithinRange(start, nameof(start), 0, Int32.MaxValue);
            Ensure.IsWithinRange(end, nameof(end), 0, Int32.MaxValue);

            if (start != 0 && end != 0 && start >= end) {
                throw new ArgumentException("The 'start' must be less than 'end'.");
            }

            this.content = new NumericRange(start, end);

            if (next == Empty)
            {
                this.next = null;
            }
            else
            {
                this.content.SubRanges = new NumericRange[1] { next.content };
                this.next = next;
            }
        }

        /// <summary>
        /// Unfolds a NumericRange with sub-ranges into the linked chain. Content with SubRanges [b,
        /// c] gets next = b carrying SubRanges [c], and that level in turn gets next = c. The
        /// sub-ranges are read from the parameter, not from this.content.
        /// </summary>
        internal OpcRange(NumericRange content)
        {
            if (content == NumericRange.Empty) {
                this.content = OpcRange.Empty.content;

            } else {
                this.content = content;
            }
            this.next = null;

            NumericRange[] subRanges = content.SubRanges;
            if (subRanges != null && subRanges.Length > 0)
            {
                NumericRange subRange = subRanges[0];
                if (subRanges.Length > 1)
                {
                    subRange.SubRanges = subRanges.AsSpan(1).ToArray();
                }
                this.next = new OpcRange(subRange);
            }
        }

        #endregion Public Constructors

        #region Private Properties

        [DebuggerHidden]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        NumericRange IOpcContainer<NumericRange>.Content
        {
            // Empty maps to the stack's NumericRange.Empty rather than to the stored content,
            // matching the explicit NumericRange conversion.
            get => this == OpcRange.Empty ? NumericRange.Empty : this.content;
        }

        [DebuggerHidden]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        object IOpcContainer.Content
        {
            get => this == OpcRange.Empty ? NumericRange.Empty : this.content;
        }

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Empty gives 0, and a range without a next level gives 1.
        /// </summary>
        public int Dimensions
        {
            get
            {
                if (this == OpcRange.Empty)
                {
                    return 0;
                }

                if (this.next == null)
                {
                    return 1;
                }

                // Counts this level plus every linked next level, e.g. "1:3,5,7" gives 3.
                return this.Next.Dimensions + 1;
            }
        }

        public int End { get => this.content.End; }

        public int Length
        {
            // Count of the underlying NumericRange for this level only; later dimensions do not
            // add to it, and Empty reports 0.
            get => this == OpcRange.Empty ? 0 : this.content.Count;
        }

        public OpcRange Next
        {
            // Unboxes the stored next level. The last level returns Empty, so a walk along the
            // chain stops when Next == Empty.
            get => (this.next as OpcRange?) ?? OpcRange.Empty;
        }

        public int Start { get => this.content.Begin; }

        #endregion Public Properties

        #region Public Operators

        [DebuggerStepThrough]
        public static bool operator !=(OpcRange left, OpcRange right) => !(left == right);

        [DebuggerStepThrough]
        public static bool operator <(OpcRange left, OpcRange right) => left.CompareTo(right) < 0;

        [DebuggerStepThrough]
        public static bool operator <=(OpcRange left, OpcRange right) => left.CompareTo(right) <= 0;

        /// <summary>
        /// Equality means CompareTo returns 0, so it covers every level of the chain.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator ==(OpcRange left, OpcRange right) => left.Equals(right);

        [DebuggerStepThrough]
        public static bool operator >(OpcRange left, OpcRange right) => right < left;

        [DebuggerStepThrough]
        public static bool operator >=(OpcRange left, OpcRange right) => right <= left;

        [DebuggerStepThrough]
        public static implicit operator OpcRange(int value)
        {
            return new OpcRange(value);
        }

        /// <summary>
        /// The tuple (0, 0) becomes Empty. Any other pair goes through the checking constructor and
        /// can throw ArgumentException.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator OpcRange((int Start, int End) value)
        {
            if (value.Start == 0 && value.End == 0) {
                return OpcRange.Empty;
            }
            return new OpcRange(value.Start, value.End);
        }

        /// <summary>
        /// null and "" become Empty without reaching Parse, which throws FormatException for other
        /// text it cannot read.
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator OpcRange(string value)
        {
            if (value == null) {
                return OpcRange.Empty;
            }
            if (value.Length == 0) {
                return OpcRange.Empty;
            }
            return OpcRange.Parse(value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcRange(NumericRange value)
        {
            if (value == NumericRange.Empty) {
                return OpcRange.Empty;
            }
            return new OpcRange(value);
        }

        [DebuggerStepThrough]
        public static explicit operator string(OpcRange value)
        {
            return value.ToString();
        }

        [DebuggerStepThrough]
        public static explicit operator NumericRange(OpcRange value)
        {
            if (value == OpcRange.Empty) {
                return NumericRange.Empty;
            }
            return value.content;
        }

        #endregion Public Operators

        #region Public Methods

        /// <summary>
        /// Each regex match is one comma-separated item. FormatException is thrown when nothing
        /// matches or when the first item gives no range, for example a number too large for Int32.
        /// A null value reaches Regex.IsMatch, which rejects null input.
        /// </summary>
        public static OpcRange Parse(string value)
        {
            OpcRange? result = null;

            MatchCollection matches = null;
            if (Regex.IsMatch(value))
            {
                matches = Regex.Matches(value);
            }

            if (matches != null && matches.Count != 0)
            {
                result = Create(matches);
            }

            if (!result.HasValue) {
                throw new FormatException("Invalid range format.");
            }

            return result.Value;
        }

        /// <summary>
        /// Returns false, with result left as Empty, when nothing matches or the items give no
        /// range. Exceptions from the range constructors, such as for start &gt;= end, still
        /// propagate.
        /// </summary>
        public static bool TryParse(string value, out OpcRange result)
        {
            result = OpcRange.Empty;
            bool parsed = false;

            MatchCollection matches = null;
            if (Regex.IsMatch(value))
            {
                matches = Regex.Matches(value);
            }

            if (matches != null && matches.Count != 0 && Create(matches) is OpcRange range)
            {
                result = range;
                parsed = true;
            }

            return parsed;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Builds one range per match, folds the second and later ranges into the first one's
        /// SubRanges, then lets the internal constructor unfold them. For example, "1:3,5" gives
        /// (1, 3) with sub-range 5, which is two levels.
        /// </summary>
        private static OpcRange? Create(MatchCollection matches)
        {
            List<OpcRange> ranges = new List<OpcRange>();
            foreach (Match match in matches)
            {
                OpcRange? range = Create(match.Groups);
                if (!range.HasValue && ranges.Count == 0) {
                    return null;
                }
                ranges.Add(range.Value);
            }

            if (ranges.Count == 0) {
                return null;
            }

            var content = ranges[0].content;
            if (ranges.Count > 1) {
                content.SubRanges = ranges.Skip(1).Select(item => item.content).ToArray();
            }

            return new OpcRange(content);
        }

        /// <summary>
        /// An item without an end part gives a single index, and "0:0" gives Empty. Otherwise the
        /// constructor checks start &lt; end, so "5:3" throws ArgumentException instead of
        /// returning null.
        /// </summary>
        private static OpcRange? Create(GroupCollection groups)
        {
            int start;
            if (!Int32.TryParse(groups[OpcRangeRegex.StartGroup].Value, out start)) {
                return null;
            }

            string endValue = groups[OpcRangeRegex.EndGroup].Value;
            if (String.IsNullOrEmpty(endValue)) {
                return new OpcRange(start);
            }

            int end;
            if (!Int32.TryParse(endValue, out end)) {
                return null;
            }
            
            if (start == 0 && end == 0) {
                return OpcRange.Empty;
            }

            return new OpcRange(start, end);
        }

        #endregion Private Methods

        #region IComparable Methods

        /// <summary>
        /// null sorts before any range, so the result is 1; an object of any other type causes
        /// ArgumentException.
        /// </summary>
        public int CompareTo(object other)
        {
            if (other == null) {
                return 1;
            }
            if (!(other is OpcRange)) {
                throw new ArgumentException();
            }
            return CompareTo((OpcRange)other);
        }

        /// <summary>
        /// Orders by Start, then End, then the next levels. At equal bounds a range that has a next
        /// level sorts first, so "1:3,5" &lt; "1:3".
        /// </summary>
        public int CompareTo(OpcRange other)
        {
            int start = this.Start;
            int end = this.End;
            int otherStart = other.Start;
            int otherEnd = other.End;
            if (start != otherStart) {
                return start < otherStart ? -1 : 1;
            }
            if (end != otherEnd) {
                return end < otherEnd ? -1 : 1;
            }
            if (this.next != null && other.next == null) {
                return -1;
            }
            if (this.next == null && other.next != null) {
                return 1;
            }
            if (this.next != null && other.next != null) {
                return this.Next.CompareTo(other.Next);
            }
            return 0;
        }

        #endregion IComparable Methods

        #region IEquatable Methods

        public override bool Equals(object other)
        {
            if (other is OpcRange)
			{
			    OpcRange range = (OpcRange)other;
                return Equals(range);
            }
			return false;
        }

        public bool Equals(OpcRange other)
        {
            return CompareTo(other) == 0;
        }

        #endregion IEquatable Methods

        #region Object Methods

        /// <summary>
        /// Hashes the text form. Ranges that compare equal have the same Start, End and chain, so
        /// they print the same text, which keeps hashes consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        /// <summary>
        /// Returns one dimension without its later levels; for "1:3,5", Of(1) walks Next once and
        /// returns 5. The condition index++ &lt; dimension runs the loop body exactly dimension
        /// times. An End of -1 marks a single index, so that case uses the one-argument
        /// constructor.
        /// </summary>
        public OpcRange Of(int dimension)
        {
            Ensure.IsWithinRange(dimension, nameof(dimension), 0, this.Dimensions - 1);

            OpcRange range = this;
            for (int index = 0; index++ < dimension;) {
                range = range.Next;
            }

            if (range.End == -1) {
                return new OpcRange(range.Start);
            }

            return new OpcRange(range.Start, range.End);
        }

        /// <summary>
        /// Writes Start, then ":End" unless End is -1, then ",Next" recursively, so (1, 3) with
        /// next 5 prints "1:3,5". Empty prints "", which the string conversion maps back to Empty.
        /// </summary>
        public override string ToString()
        {
            if (this == OpcRange.Empty) {
                return String.Empty;
            }
            
            string value = $"{this.Start}";

            int end = this.End;
            if (end != -1)
            {
                value += $":{end}";
            }

            OpcRange next = this.Next;
            if (next != OpcRange.Empty)
            {
                value += $",{next}";
            }
            return value;
        }
        #endregion Object Methods
    }

    /// <summary>
    /// Regular expression for range text with two named captures, Start and End. ExplicitCapture
    /// stops the unnamed groups from capturing.
    /// </summary>
    [Serializable()]
    internal class OpcRangeRegex : Regex
    {
        #region Public Fields

        public static readonly string EndGroup = "End";
        public static readonly string StartGroup = "Start";

        #endregion Public Fields

        #region Public Constructors

        public OpcRangeRegex()
            : base(CreatePattern(), CreateOptions())
        { }

        #endregion Public Constructors

        #region Private Constructors

        private OpcRangeRegex(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }

        #endregion Private Constructors

        #region Private Methods

        private static RegexOptions CreateOptions()
        {
            return RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace;
        }

        /// <summary>
        /// An item is digits, optional spaces or tabs, then an optional ':' with more digits. Each
        /// item must be at the start of the string or right after a comma: (?&lt;!.) finds no
        /// preceding character, and Singleline lets . match any character. The comma is never
        /// consumed, so each item of "1:3,5" becomes its own match.
        /// </summary>
        private static string CreatePattern()
        {
            string start = $"(?<{OpcRangeRegex.StartGroup}>[0-9]+)[ \\t]*";
            string end = $"(\\:[ \\t]*(?<{OpcRangeRegex.EndGroup}>[0-9]+))?";
            return $"(((?<!.)|(?<=,))({start + end}))+";
        }

        #endregion Private Methods
    }
}

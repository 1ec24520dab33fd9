using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents a piece of text that is available in one or more languages.
    /// </summary>
    [OpcDataType(21)]
    public class OpcText : IOpcContainer<LocalizedText>, IFormattable, IComparable
    {
        // define shared variables
        private static OpcText s_null;

        /// <summary>
        /// Hidden from debugger and editor views; members read Text, Locale and Key from it
        /// directly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly LocalizedText m_contents;

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcText"/> class.
        /// </summary>
        /// <param name="value">
        ///   The input value.
        /// </param>
        public OpcText(string value)
            : this(new LocalizedText(value))
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcText"/> class.
        /// </summary>
        /// <param name="value">
        ///   The input value.
        /// </param>
        /// <param name="cultureName">
        ///   The culture name or <c>null</c> to use the invariant culture.
        /// </param>
        public OpcText(string value, string cultureName)
            : this(new LocalizedText(cultureName, value))
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcText"/> class.
        /// </summary>
        /// <param name="value">
        ///   The input value.
        /// </param>
        /// <param name="cultureName">
        ///   The culture name or <c>null</c> to use the invariant culture.
        /// </param>
        /// <param name="key">
        ///   The text key.
        /// </param>
        public OpcText(string value, string cultureName, string key)
            : this(new LocalizedText(key, cultureName, value))
        { }

        /// <summary>
        /// Members use m_contents without null checks. Every public constructor passes a newly
        /// built LocalizedText.
        /// </summary>
        internal OpcText(LocalizedText contents)
        {
            // ensure at least "null" exists
            ArgumentGuard.NotNull(contents, nameof(contents), false);

            m_contents = contents;
        }

        /// <summary>
        ///   Gets a null text.
        /// </summary>
        /// <value>A null text.</value>
        public static OpcText Null
        {
            get
            {
                // Created lazily without locking. Concurrent first calls may build separate
                // instances, which are still equal under ==.
                if (s_null == null)
                    s_null = new OpcText(LocalizedText.Null);
                return s_null;
            }
        }

        #region Internal APIs

        LocalizedText IOpcContainer<LocalizedText>.Content => m_contents;

        /// <summary>
        ///   Gets an object wrapping the contents.
        /// </summary>
        object IOpcContainer.Content => m_contents;

        #endregion

        /// <summary>
        ///   Gets a value indicating the culture of the text.
        /// </summary>
        /// <value>
        ///   The culture of the text.
        /// </value>
        public CultureInfo Culture
        {
            get
            {
                string cultureName = this.CultureName;

                // A null or empty locale means invariant. Any other name goes to GetCultureInfo,
                // which throws CultureNotFoundException for unknown names.
                if (string.IsNullOrEmpty(cultureName))
                    return CultureInfo.InvariantCulture;

                return CultureInfo.GetCultureInfo(cultureName);
            }
        }

        /// <summary>
        ///   Gets the name of the culture against which the text is defined.
        /// </summary>
        /// <value>
        ///   The name of the culture against which the text is defined or an
        ///   empty string to use the invariant culture.
        /// </value>
        public string CultureName
        {
            get { return m_contents.Locale; }
        }

        /// <summary>
        ///   Gets the key of the text.
        /// </summary>
        /// <value>
        ///   The key of the text.
        /// </value>
        public string Key
        {
            get { return m_contents.Key; }
        }

        /// <summary>
        ///   Gets a value indicating whether the text represents null.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the text represents null; otherwise, <c>false</c>.
        /// </value>
        public bool IsNull
        {
            // Only Text decides; a text with a locale or key but null Text still counts as null.
            get { return m_contents.Text == null; }
        }

        /// <summary>
        ///   Gets the value of the text.
        /// </summary>
        /// <value>
        ///   The value of the text.
        /// </value>
        public string Value
        {
            get { return m_contents.Text; }
        }

        #region Left/Right Relational Operators

        [DebuggerStepThrough]
        public static bool operator <(OpcText left, OpcText right)
        {
            // Only left is guarded. A null right makes CompareTo return 1, so both a < null and a
            // <= null are false.
            ArgumentGuard.NotNull(left, nameof(left), false);
            return left.CompareTo(right) < 0;
        }

        [DebuggerStepThrough]
        public static bool operator <=(OpcText left, OpcText right)
        {
            ArgumentGuard.NotNull(left, nameof(left), false);
            return left.CompareTo(right) <= 0;
        }

        [DebuggerStepThrough]
        public static bool operator !=(OpcText left, OpcText right)
        {
            return !(left == right);
        }

        [DebuggerStepThrough]
        public static bool operator ==(OpcText left, OpcText right)
        {
            // Two nulls are equal, and a null and a non-null are not. Otherwise equality means
            // Text, Locale and Key all compare equal.
            if (ReferenceEquals(left, null))
                return ReferenceEquals(right, null);

            return left.Equals(right);
        }

        [DebuggerStepThrough]
        public static bool operator >(OpcText left, OpcText right)
        {
            // Operands are swapped, so the null guard of < lands on the right-hand operand: a >
            // null reaches that guard instead of returning false.
            return right < left;
        }

        [DebuggerStepThrough]
        public static bool operator >=(OpcText left, OpcText right)
        {
            return right <= left;
        }

        #endregion

        #region Implicit Cast Operators

        [DebuggerStepThrough]
        public static implicit operator OpcText(string value)
        {
            // A null string still produces an instance whose IsNull is true. The LocalizedText
            // conversion below instead maps null to null.
            return new OpcText(value);
        }

        /// <summary>
        /// Gives the text of the name (without its namespace).
        /// </summary>
        [DebuggerStepThrough]
        public static implicit operator OpcText(OpcName value)
        {
            return new OpcText(value?.Value);
        }

        [DebuggerStepThrough]
        public static implicit operator OpcText(LocalizedText value)
        {
            if (value == null) return null;
            return new OpcText(value);
        }

        [DebuggerStepThrough]
        public static implicit operator LocalizedText(OpcText value)
        {
            if (value == null) return null;
            // Returns the wrapped instance itself.
            return value.m_contents;
        }

        [DebuggerStepThrough]
        public static implicit operator string(OpcText value)
        {
            if (value == null) return null;
            return value.m_contents.Text;
        }

        #endregion

        #region Equality and Order

        public int CompareTo(object other)
        {
            // Any non-OpcText argument compares as null, giving 1.
            return CompareTo(other as OpcText);
        }

        public int CompareTo(OpcText other)
        {
            if (other is null)
                return 1;

            // Order is Text, then Locale, then Key. For example, texts "a" with locales "de" and
            // "en" tie on Text, compare by locale and give a negative result.
            if (m_contents.Text != other.m_contents.Text)
                return string.Compare(m_contents.Text, other.m_contents.Text);

            if (m_contents.Locale != other.m_contents.Locale)
                return string.Compare(m_contents.Locale, other.m_contents.Locale);

            if (m_contents.Key != other.m_contents.Key)
                return string.Compare(m_contents.Key, other.m_contents.Key);

            return 0;
        }

        public override bool Equals(object other)
        {
            return Equals(other as OpcText);
        }

        public bool Equals(OpcText other)
        {
            return CompareTo(other) == 0;
        }

        #endregion

        /// <summary>
        ///   Formats the value using the specified culture-specific format information and arguments.
        /// </summary>
        /// <param name="args">
        ///   An array containing zero or more objects to process during evaluation of the string.
        /// </param>
        /// <returns>
        ///   The resulting string.
        /// </returns>
        public OpcText Format(params object[] args)
        {
            // The LocalizedText result converts implicitly to a new OpcText; this instance is not
            // modified.
            return new LocalizedText(m_contents.Key, m_contents.Locale, m_contents.Text, args);
        }

        public override int GetHashCode()
        {
            return m_contents.GetHashCode();
        }

        /// <summary>
        ///   Converts the value of the current instance to its equivalent string representation.
        /// </summary>
        /// <returns>
        ///   A string that represents the current instance.
        /// </returns>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        ///   Converts the value of the current instance to its equivalent string representation using the specified format and culture-specific format information.
        /// </summary>
        /// <param name="format">
        ///   A standard or custom numeric format string.
        /// </param>
        /// <param name="formatProvider">
        ///   An object that supplies culture-specific formatting information.
        /// </param>
        /// <returns>
        ///   A string that represents the current instance.
        /// </returns>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            string value = m_contents.Text;
            // Format and provider are ignored; a null Text renders as "(null)".
            return value ?? "(null)";
        }
    }
}

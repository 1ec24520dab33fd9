using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a OPC UA language specific text value.
    /// </summary>
    [OpcDataType(21)]
    public class OpcText : IOpcContainer<LocalizedText>,
        IFormattable, IComparable
    {
        /// <summary>
        /// Created lazily without locking; two threads may each create one, which is harmless since
        /// both wrap the same null text.
        /// </summary>
        private static OpcText _null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private readonly LocalizedText _content;

        /// <summary>
        /// Initializes a new instance of <see cref="OpcText" /> class with an invariant language.
        /// </summary>
        /// <param name="value">The text of the new <see cref="OpcText" />.</param>
        public OpcText(string value)
            : this(new LocalizedText(value)) { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcText" /> class with the specified language.
        /// </summary>
        /// <param name="value">The text of the new <see cref="OpcText" />.</param>
        /// <param name="cultureName">The language that the new <see cref="OpcText" /> will use to define comparison and sorting behavior and which culture-specific properties the new instance will use.</param>
        /// <exception cref="CultureNotFoundException"><paramref name="cultureName" /> is neither predefined nor user-defined.</exception>
        public OpcText(string value, string cultureName)
            : this(new LocalizedText(cultureName, value)) { }

        /// <summary>
        /// Initializes a new instance of <see cref="OpcText" /> class with the specified language and assigns a key to it.
        /// </summary>
        /// <param name="value">The text of the new <see cref="OpcText" />.</param>
        /// <param name="cultureName">The language that the new <see cref="OpcText" /> will use.</param>
        /// <param name="key">The string that represents a key to identify this text or a reference in a service request to identify the matching text on the server.</param>
        /// <exception cref="CultureNotFoundException"><paramref name="cultureName" /> is neither predefined nor user-defined.</exception>
        public OpcText(string value, string cultureName, string key)
            : this(new LocalizedText(key, cultureName, value)) { }

        /// <summary>
        /// Wraps the stack text without copying it, so the implicit conversion back returns this
        /// same object.
        /// </summary>
        internal OpcText(LocalizedText content)
        {
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            _content = content;
        }

        /// <summary>
        /// Gets the null language text that references the null string and is assigned to an invariant language.
        /// </summary>
        public static OpcText Null
        {
            get
            {
                if (_null == null)
                    _null = new OpcText(LocalizedText.Null);

                return _null;
            }
        }
        
        LocalizedText IOpcContainer<LocalizedText>.Content
        {
            get { return _content; }
        }

        object IOpcContainer.Content
        {
            get { return _content; }
        }

        /// <summary>
        /// Gets the culture that represents the language associated with this instance.
        /// </summary>
        public CultureInfo Culture
        {
            get
            {
                var cultureName = CultureName;
                // A null or empty locale means the invariant culture; an unknown name throws
                // CultureNotFoundException here.
                return (string.IsNullOrEmpty(cultureName))
                    ? CultureInfo.InvariantCulture
                    : CultureInfo.GetCultureInfo(cultureName);
            }
        }

        /// <summary>
        /// Gets the language associated with this instance.
        /// </summary>
        public string CultureName
        {
            get { return _content.Locale; }
        }

        /// <summary>
        /// Gets the key associated with this instance.
        /// </summary>
        public string Key
        {
            get { return _content.Key; }
        }

        /// <summary>
        /// Gets a value that indicates whether the text content is the reference
        /// to the null string or not.
        /// </summary>
        public bool IsNull
        {
            // Only a null text counts as null; an empty string does not.
            get { return _content.Text == null; }
        }

        /// <summary>
        /// Gets the plain text, that is the text associated with a language.
        /// </summary>
        public string Value
        {
            get { return _content.Text; }
        }

        /// <summary>
        /// Determines whether a specified instance of <see cref="OpcText" />
        /// is less than another specified <see cref="OpcText" />.
        /// </summary>
        /// <param name="left">A first <see cref="OpcText" />.</param>
        /// <param name="right">A second <see cref="OpcText" /> to compare.</param>
        /// <exception cref="NullReferenceException">
        /// <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        [DebuggerStepThrough]
        public static bool operator <(OpcText left, OpcText right)
        {
            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Determines whether a specified instance of <see cref="OpcText" />
        /// is less than or equal to another specified <see cref="OpcText" />.
        /// </summary>
        /// <param name="left">A first <see cref="OpcText" />.</param>
        /// <param name="right">A second <see cref="OpcText" /> to compare.</param>
        /// <exception cref="NullReferenceException">
        /// <paramref name="left" /> is <see langword="null" />.
        /// </exception>
        [DebuggerStepThrough]
        public static bool operator <=(OpcText left, OpcText right)
        {
            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Determines whether the instances of <see cref="OpcText" />
        /// are not considered equal.
        /// </summary>
        /// <param name="left">A first <see cref="OpcText" />.</param>
        /// <param name="right">A second <see cref="OpcText" />.</param>
        [DebuggerStepThrough]
        public static bool operator !=(OpcText left, OpcText right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Determines whether the instances of <see cref="OpcText" />
        /// are considered equal.
        /// </summary>
        /// <param name="left">A first <see cref="OpcText" />.</param>
        /// <param name="right">A second <see cref="OpcText" />.</param>
        [DebuggerStepThrough]
        public static bool operator ==(OpcText left, OpcText right)
        {
            if ((object)left == null) return (object)right == null;
            return left.Equals(right);
        }

        /// <summary>
        /// Determines whether a specified instance of <see cref="OpcText" />
        /// is greater than another specified <see cref="OpcText" />.
        /// </summary>
        /// <param name="left">A first <see cref="OpcText" />.</param>
        /// <param name="right">A second <see cref="OpcText" /> to compare.</param>
        [DebuggerStepThrough]
        public static bool operator >(OpcText left, OpcText right)
        {
            return right < left;
        }

        /// <summary>
        /// Determines whether a specified instance of <see cref="OpcText" />
        /// is greater than or equal to another specified <see cref="OpcText" />.
        /// </summary>
        /// <param name="left">A first <see cref="OpcText" />.</param>
        /// <param name="right">A second <see cref="OpcText" /> to compare.</param>
        [DebuggerStepThrough]
        public static bool operator >=(OpcText left, OpcText right)
        {
            return right <= left;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="string" />
        /// to <see cref="OpcText" />.
        /// </summary>
        /// <param name="value">The string value to convert.</param>
        /// <returns>The converted plain text value.</returns>
        [DebuggerStepThrough]
        public static implicit operator OpcText(string value)
        {
            return new OpcText(value);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="LocalizedText" />
        /// to <see cref="OpcText" />.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        [DebuggerStepThrough]
        public static implicit operator OpcText(LocalizedText value)
        {
            // A null stack text maps to a null reference, not to Null.
            if (value == null) return null;
            return new OpcText(value);
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="OpcText" />
        /// to <see cref="LocalizedText" />.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        [DebuggerStepThrough]
        public static implicit operator LocalizedText(OpcText value)
        {
            if (value == null) return null;
            return value._content;
        }

        /// <summary>
        /// Performs an implicit conversion from <see cref="OpcText" />
        /// to <see cref="string"/>.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        [DebuggerStepThrough]
        public static implicit operator string(OpcText value)
        {
            if (value == null) return null;
            return value._content.Text;
        }

        /// <summary>
        /// Compares the current instance with another object of <see cref="OpcText"/>
        /// and returns a value that indicates whether the fault contains is code.
        /// </summary>
        /// <param name="other">Another object to compare to.</param>
        public int CompareTo(object other)
        {
            return CompareTo(other as OpcText);
        }

        /// <summary>
        /// Compares the current instance with another object of <see cref="OpcText"/>
        /// and returns a value that indicates whether the fault code.
        /// </summary>
        /// <param name="other">Another object to compare to.</param>
        public int CompareTo(OpcText other)
        {
            // Any instance sorts after null.
            if (other == null) return 1;

            // Order is text, then locale, then key, all culture-sensitive; for example "a"/"de"
            // sorts before "b"/"en" whatever the locales.
            if (_content.Text != other._content.Text)
                return string.Compare(_content.Text, other._content.Text, StringComparison.CurrentCulture);

            if (_content.Locale != other._content.Locale)
                return string.Compare(_content.Locale, other._content.Locale, StringComparison.CurrentCulture);

            if (_content.Key != other._content.Key)
                return string.Compare(_content.Key, other._content.Key, StringComparison.CurrentCulture);

            return 0;
        }

        /// <summary>
        /// Determines whether this instance and a specified object, which also must be 
        /// an object of <see cref="OpcText" />, have the same value.
        /// </summary>
        /// <param name="other">The object to compare.</param>
        public override bool Equals(object other)
        {
            return Equals(other as OpcText);
        }

        /// <summary>
        /// Indicates whether the current instance and another instance of <see cref="OpcText" />
        /// are equal in value.
        /// </summary>
        /// <param name="other">The object to compare.</param>
        public bool Equals(OpcText other)
        {
            // Equal only if text, locale and key all match.
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// Replaces the format items in the text to the specified arguments.
        /// </summary>
        /// <param name="args">
        /// An array of objects to format with the format items in the text.
        /// </param>
        public OpcText Format(params object[] args)
        {
            // A new text is built; the key and locale are kept and the arguments are passed to the
            // stack text with the original text as format.
            return new OpcText(new LocalizedText(_content.Key, _content.Locale, _content.Text, args));
        }

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        public override int GetHashCode()
        {
            return _content.GetHashCode();
        }

        /// <summary>
        /// Returns a string that represents the current string. This method
        /// may return a global non-literal string that must not modified by
        /// the caller!
        /// </summary>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns a string that represents the current string. This method
        /// may return a global non-literal string that must not modified by
        /// the caller!
        /// </summary>
        /// <param name="format">The OPC text does not support a specific format.</param>
        /// <param name="formatProvider">The OPC text does not support a format provider.</param>
        public virtual string ToString(string format, IFormatProvider formatProvider)
        {
            var value = _content.Text;
            // A null text is shown as the literal "null", so ToString never returns null.
            return (value != null) ? value : "null";
        }
    }
}

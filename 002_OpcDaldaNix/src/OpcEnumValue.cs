using System;
using System.Diagnostics;
using System.ComponentModel;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC enumeration value of an OPC property of an OPC node.
    /// </summary>
    public class OpcEnumValue
        : IOpcContainer<Ua.EnumValueType>, IComparable, IComparable<OpcEnumValue>, IEquatable<OpcEnumValue>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValue"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this enumeration value that can be used as key in the
        /// <see cref="OpcEnumValuesPropertyNode.Value"/> collection of the
        /// <see cref="OpcEnumValuesPropertyNode"/> containing this enumeration value.
        /// </param>
        /// <param name="value">
        /// The numeric value of this <see cref="OpcEnumValue"/>.
        /// This value is ususal a hexadecimal value, but signed or unsigned decimal values are also possible.
        /// </param>
        public OpcEnumValue(string name, long value)
            : this(name, value, displayName: name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValue"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this enumeration value that can be used as key in the
        /// <see cref="OpcEnumValuesPropertyNode.Value"/> collection of the
        /// <see cref="OpcEnumValuesPropertyNode"/> containing this enumeration value.
        /// </param>
        /// <param name="value">
        /// The numeric value of this <see cref="OpcEnumValue"/>.
        /// This value is ususal a hexadecimal value, but signed or unsigned decimal values are also possible.
        /// </param>
        /// <param name="displayName">
        /// The display name of this <see cref="OpcEnumValue"/> that can be used by a client to show
        /// a more human-readable version of this enumeration value than the numeric value.
        /// </param>
        public OpcEnumValue(string name, long value, OpcText displayName)
            : this(name, value, displayName, OpcText.Null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValue"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this enumeration value that can be used as key in the
        /// <see cref="OpcEnumValuesPropertyNode.Value"/> collection of the
        /// <see cref="OpcEnumValuesPropertyNode"/> containing this enumeration value.
        /// </param>
        /// <param name="value">
        /// The numeric value of this <see cref="OpcEnumValue"/>.
        /// This value is ususal a hexadecimal value, but signed or unsigned decimal values are also possible.
        /// </param>
        /// <param name="displayName">
        /// The display name of this <see cref="OpcEnumValue"/> that can be used by a client to show
        /// a more human-readable version of this enumeration value than the numeric value.
        /// </param>
        /// <param name="description">
        /// The description of this <see cref="OpcEnumValue"/>.
        /// </param>
        public OpcEnumValue(string name, long value, OpcText displayName, OpcText description)
            : this(new Ua.EnumValueType())
        {
            // The name is checked before any field of the content is set.
            Guard.Validate(name, nameof(name));

            // The chained constructor has already derived Name from the still empty content. This
            // replaces it with the caller's name, which may differ from the display name.
            Name = name;

            content.DisplayName = displayName;
            // A null description is stored as OpcText.Null, so this constructor never leaves
            // Description null. The display name is stored as given.
            content.Description = description ?? OpcText.Null;
            content.Value = value;
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValue"/> class.
        /// </summary>
        /// <param name="content">
        /// The underlying <see cref="Ua.EnumValueType"/> object
        /// containing the data of this <see cref="OpcEnumValue"/>.
        /// </param>
        internal OpcEnumValue(Ua.EnumValueType content)
        {
            // The content object is kept, not copied, so Description, DisplayName and Value always
            // read its current state.
            this.content = content;

            // Name is fixed here and does not follow later changes to the content. It is the
            // display name text, or the formatted numeric value when there is no display name, so
            // a wrapper built from content takes its display name as its name.
            Name = this.content.DisplayName?.Text ?? CommonExtensions.Format<long>(this.content.Value);
        }

        #endregion
        #region Private Fields

        /// <summary>
        /// Hidden from the editor and the debugger; the stack object is reached only through the
        /// IOpcContainer members below.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly Ua.EnumValueType content;

        #endregion

        #region Protected Properties

        /// <summary>
        /// Both interface members return the same instance, so generic and non-generic callers see
        /// the same stack object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerHidden]
        Ua.EnumValueType IOpcContainer<Ua.EnumValueType>.Content
        {
            get { return content; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerHidden]
        object IOpcContainer.Content
        {
            get { return this.content; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the description of this <see cref="OpcEnumValue"/>.
        /// </summary>
        /// <value>
        /// The description of this <see cref="OpcEnumValue"/>.
        /// </value>
        public OpcText Description
        {
            get { return content.Description; }
        }

        /// <summary>
        /// Gets the display name of this <see cref="OpcEnumValue"/>.
        /// </summary>
        /// <value>
        /// The display name of this <see cref="OpcEnumValue"/>.
        /// </value>
        public OpcText DisplayName
        {
            get { return content.DisplayName; }
        }

        /// <summary>
        /// Gets the name that is used as key in the
        /// <see cref="OpcEnumValuesPropertyNode.Value"/> collection of the
        /// <see cref="OpcEnumValuesPropertyNode"/> containing this <see cref="OpcEnumValue"/>.
        /// </summary>
        /// <value>
        /// The name that is used as key in the <see cref="OpcEnumValuesPropertyNode.Value"/> collection of the
        /// <see cref="OpcEnumValuesPropertyNode"/> containing this <see cref="OpcEnumValue"/>.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the numeric value of this <see cref="OpcEnumValue"/>.
        /// </summary>
        /// <value>
        /// The numeric value of this <see cref="OpcEnumValue"/>.
        /// </value>
        public long Value
        {
            get { return content.Value; }
        }

        #endregion

        #region Public Methods

        #region IComparable Members

        /// <summary>
        /// Determines whether this <see cref="OpcEnumValue"/> object precedes, follows, or appears in the same
        /// position as the specified object in the sort order.
        /// </summary>
        /// <param name="other">
        /// An object to compare with the current object.
        /// </param>
        /// <returns>
        /// An integer that indicates whether the current instance precedes, follows, or occurs in the same position
        /// in the sort order as the obj parameter.
        /// <para>Less than zero   - current instance precedes obj in the sort order.</para>
        /// <para>Zero             - current instance occurs in the same position in the sort order as obj.</para>
        /// <para>Greater than zero- current instance follows obj in the sort order.</para>
        /// </returns>
        public virtual int CompareTo(object other)
        {
            // Anything that is not an OpcEnumValue becomes null here. Null sorts first, so this
            // instance follows it.
            return CompareTo(other as OpcEnumValue);
        }

        #endregion

        #region IComparable<T> Members

        /// <summary>
        /// Compared to the current <see cref="OpcEnumValue"/> with another <see cref="OpcEnumValue"/> object.
        /// <para>
        /// Objects are compared by their <see cref="Value"/> values:
        /// <code>this.Value.CompareTo(other.Value)</code>
        /// </para>
        /// </summary>
        /// <param name="other"></param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared.
        /// The return value has these meanings:
        /// <para>Value Meaning</para>
        /// <para>Less than zero This instance precedes other in the sort order.</para>
        /// <para>Zero This instance is equal to obj.</para>
        /// <para>Greater than zero This instance follows other in the sort order.</para>
        /// </returns>
        public virtual int CompareTo(OpcEnumValue other)
        {
            // Null sorts before every instance, so sorting a list with null entries places them
            // first.
            if (other == null)
            {
                return 1;
            }

            // Only Value takes part in ordering; Name, DisplayName and Description are ignored.
            // The explicit comparison returns only -1, 0 or 1 and cannot overflow, unlike a
            // difference: long.MaxValue - (-1) would wrap.
            if (content.Value != other.content.Value)
            {
                return content.Value > other.content.Value ? 1 : -1;
            }

            return 0;
        }

        #endregion

        #region IEquatable<T> Members

        /// <summary>
        /// Determines whether the specified <see cref="OpcEnumValue"/> object is equal to the current <see cref="OpcEnumValue"/> object.
        /// </summary>
        /// <param name="other">
        /// The object to compare with the current <see cref="OpcEnumValue"/> object.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified object is equal to the current <see cref="OpcEnumValue"/> object;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        public virtual bool Equals(OpcEnumValue other)
        {
            // Equality follows the ordering, so "Low: 1" and "Minor: 1" are equal. Equals(null) is
            // false because null compares as less.
            return CompareTo(other) == 0;
        }

        #endregion

        #region Object Members

        /// <summary>
        /// Determines whether the specified object is equal to the current <see cref="OpcEnumValue"/> object.
        /// </summary>
        /// <param name="other">
        /// The object to compare with the current <see cref="OpcEnumValue"/> object.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if the specified object is equal to the current <see cref="OpcEnumValue"/> object;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        /// <see cref="Equals(OpcEnumValue)"/>
        public override bool Equals(Object other)
        {
            // Objects of any other type compare as null and so are never equal.
            return Equals(other as OpcEnumValue);
        }

        /// <summary>
        /// Serves as a hash function for an <see cref="OpcEnumValue"/>. A hash function
        /// is a function that converts every value of a larger set to a value of a smaller
        /// set. The hash value is not guaranteed to be unique for every value.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="OpcEnumValue"/> object.
        /// </returns>
        public override int GetHashCode()
        {
            return content.Value.GetHashCode();
        }

        /// <summary>
        /// Returns the value of this <see cref="OpcEnumValue"/> as a <see cref="String"/>.
        /// </summary>
        /// <returns>
        /// The current value of this <see cref="OpcEnumValue"/> as a sting.
        /// </returns>
        public override String ToString()
        {
            // Gives the name and the decimal number, e.g. "Low: 16" for name "Low" and value 16.
            return $"{Name}: {Value}";
        }

        #endregion

        #endregion
        #region Operators

        /// <summary>
        /// Indicates whether a left <see cref="OpcEnumValue"/> object
        /// precedes another right <see cref="OpcEnumValue"/> object in the sort order.
        /// </summary>
        /// <param name="left">
        /// A left <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <param name="right">
        /// A right <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left <see cref="OpcEnumValue"/> object precedes right <see cref="OpcEnumValue"/> object;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <(OpcEnumValue left, OpcEnumValue right)
        {
            // Only the left operand is checked because CompareTo is called on it. A null right
            // operand is allowed and sorts first.
            Guard.Validate(left, nameof(left), false);

            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Indicates whether a left <see cref="OpcEnumValue"/> object
        /// precedes or occurs in the same position in the sort order as another right <see cref="OpcEnumValue"/>.
        /// object.
        /// </summary>
        /// <param name="left">
        /// A left <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <param name="right">
        /// A right <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left <see cref="OpcEnumValue"/> object precedes or occurs in the same position
        /// in the sort order as the right <see cref="OpcEnumValue"/> object;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <=(OpcEnumValue left, OpcEnumValue right)
        {
            Guard.Validate(left, nameof(left), false);

            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Indicates whether left <see cref="OpcEnumValue"/> object does not
        /// equal to another right <see cref="OpcEnumValue"/>.
        /// </summary>
        /// <param name="left">
        /// A left <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <param name="right">
        /// A right <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left <see cref="OpcEnumValue"/> object does not equal right <see cref="OpcEnumValue"/> object;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcEnumValue left, OpcEnumValue right)
        {
            // Defined through == so both operators share the same null handling.
            return !(left == right);
        }

        /// <summary>
        /// Indicates whether left <see cref="OpcEnumValue"/> object equals
        /// to another right <see cref="OpcEnumValue"/>.
        /// </summary>
        /// <param name="left">
        /// A left <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <param name="right">
        /// A right <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left <see cref="OpcEnumValue"/> object equals right <see cref="OpcEnumValue"/> object;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator ==(OpcEnumValue left, OpcEnumValue right)
        {
            // 'is null' avoids calling this operator recursively. Two nulls are equal, and null
            // never equals an instance.
            if (left is null)
            {
                return right is null;
            }

            // A null right operand reaches Equals, which returns false.
            return left.Equals(right);
        }

        /// <summary>
        /// Indicates whether left <see cref="OpcEnumValue"/> object
        /// follows another right <see cref="OpcEnumValue"/> object in the sort order.
        /// </summary>
        /// <param name="left">
        /// A left <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <param name="right">
        /// A right <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left <see cref="OpcEnumValue"/> object follows right <see cref="OpcEnumValue"/> object;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >(OpcEnumValue left, OpcEnumValue right)
        {
            // The operands are swapped, so here the right operand is the one that must not be
            // null.
            return right < left;
        }

        /// <summary>
        /// Indicates whether left <see cref="OpcEnumValue"/> object
        /// follows or occurs in the same position in the sort order as another right <see cref="OpcEnumValue"/>.
        /// object.
        /// </summary>
        /// <param name="left">
        /// A left <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <param name="right">
        /// A right <see cref="OpcEnumValue"/> object for comparison.
        /// </param>
        /// <returns>
        /// <see langword="true"/> if left <see cref="OpcEnumValue"/> object follows or occurs in the same position
        /// in the sort order as the right <see cref="OpcEnumValue"/> object;
        /// otherwise, <see langword="false"/>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >=(OpcEnumValue left, OpcEnumValue right)
        {
            // Same as for >: the right operand is checked and the left may be null.
            return right <= left;
        }

        #endregion
    }
}

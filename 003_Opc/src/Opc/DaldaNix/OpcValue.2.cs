namespace Opc.DaldaNix
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Typed wrapper over the untyped value. Equality, ordering and hashing all defer to the base
    /// class, and the typed overloads only narrow the argument to the same closed generic type
    /// first.
    /// </summary>
    public class OpcValue<T> : OpcValue, IEquatable<OpcValue<T>>, IComparable<OpcValue<T>>, IComparable
    {
        /// <summary>Initializes a new instance of the <see cref="OpcValue{T}" /> class.</summary>
        /// <param name="value">The value.</param>
        public OpcValue(T value) : base((object)value)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        public OpcValue(T value, DateTime sourceTimestamp) : base((object)value, sourceTimestamp)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="status">The status.</param>
        public OpcValue(T value, DateTime sourceTimestamp, OpcStatus status) : base((object)value, sourceTimestamp, status)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="statusCode">The status code.</param>
        [CLSCompliant(false)]
        public OpcValue(T value, DateTime sourceTimestamp, OpcStatusCode statusCode) : base((object)value, sourceTimestamp, statusCode)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="serverTimestamp">The server timestamp.</param>
        public OpcValue(T value, DateTime sourceTimestamp, DateTime serverTimestamp) : base((object)value, sourceTimestamp, serverTimestamp)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="serverTimestamp">The server timestamp.</param>
        /// <param name="status">The status.</param>
        public OpcValue(T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatus status) : base((object)value, sourceTimestamp, serverTimestamp, status)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="serverTimestamp">The server timestamp.</param>
        /// <param name="statusCode">The status code.</param>
        [CLSCompliant(false)]
        public OpcValue(T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatusCode statusCode) : base((object)value, sourceTimestamp, serverTimestamp, statusCode)
        {
        }
        /// <summary>
        /// Hands the variant to the base as a plain object, so it reaches the base's object
        /// constructor rather than a dedicated variant overload.
        /// </summary>
        internal OpcValue(Opc.Ua.Variant variant) : base((object)variant)
        {
        }
        internal OpcValue(Opc.Ua.DataValue dataValue) : base(dataValue)
        {
        }
        /// <summary>Gets the <see cref="T:Opc.DaldaNix.OpcNodeId" />.</summary>
        /// <seealso cref="P:Opc.DaldaNix.OpcValue.DataTypeId" />
        public sealed override OpcNodeId DataTypeId
        {
            get
            {
                // The type hierarchy lookup for T takes priority. The base data type is used only
                // when that lookup yields null for T.
                OpcNodeId dataTypeId = TypeHierarchy.ccu(typeof(T));
                if (dataTypeId != null)
                {
                    return dataTypeId;
                }
                return base.DataTypeId;
            }
        }
        /// <summary>Gets or sets the value.</summary>
        /// <value>The value.</value>
        public new T Value
        {
            get
            {
                // A direct cast. It throws InvalidCastException when the stored value is not a T,
                // and it throws NullReferenceException when the value is null and T is a
                // non-nullable value type.
                return (T)base.Value;
            }
            set
            {
                // The typed setter and ValueAsObject both write to the same base storage. A value
                // of another type assigned through ValueAsObject makes the typed getter throw on
                // its next read.
                base.Value = value;
            }
        }
        /// <summary>
        /// Gets or sets the raw value. An facade for <see cref="P:Opc.DaldaNix.OpcValue.Value" />.
        /// </summary>
        /// <value>
        /// The value as object.
        /// </value>
        /// <seealso cref="P:Opc.DaldaNix.OpcValue.Value" />
        public object ValueAsObject
        {
            get
            {
                return base.Value;
            }
            set
            {
                base.Value = value;
            }
        }
        /// <summary>Performs the less than operator comparison.</summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator comparison.</returns>
        [DebuggerStepThrough]
        public static bool operator <(OpcValue<T> left, OpcValue<T> right)
        {
            // Only left is checked for null. A null right goes on to CompareTo, where it is
            // handled as a failed cast to OpcValue<T>.
            Guard.ThrowIfNullDeep((object)left, "left", false);
            // The operators below are built on this one. The greater-than operator swaps its
            // operands and calls less-than, so a null right operand then throws as the left
            // argument.
            return left.CompareTo(right) < 0;
        }
        /// <summary>Performs the less than or equal operator comparison.</summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator comparison.</returns>
        [DebuggerStepThrough]
        public static bool operator <=(OpcValue<T> left, OpcValue<T> right)
        {
            Guard.ThrowIfNullDeep((object)left, "left", false);
            return left.CompareTo(right) <= 0;
        }
        /// <summary>Performs the inequality operator comparison.</summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator comparison.</returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcValue<T> left, OpcValue<T> right)
        {
            return !(left == right);
        }
        /// <summary>Performs the equality operator comparison.</summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator comparison.</returns>
        [DebuggerStepThrough]
        public static bool operator ==(OpcValue<T> left, OpcValue<T> right)
        {
            // The object casts stop this operator from calling itself recursively. Two nulls are
            // equal, and a null compared with a non-null is unequal.
            if ((object)left == null)
            {
                return (object)right == null;
            }
            return left.Equals(right);
        }
        /// <summary>Performs the greater than operator comparison.</summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator comparison.</returns>
        [DebuggerStepThrough]
        public static bool operator >(OpcValue<T> left, OpcValue<T> right)
        {
            return right < left;
        }
        /// <summary>Performs the greater than or equal operator comparison.</summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator comparison.</returns>
        [DebuggerStepThrough]
        public static bool operator >=(OpcValue<T> left, OpcValue<T> right)
        {
            return right <= left;
        }
        /// <summary>Performs an implicit cast from <see cref="T:Opc.Ua.DataValue" /> to <see cref="T:Opc.DaldaNix.OpcValue`1" />.</summary>
        /// <param name="value">The value.</param>
        /// <returns>The result of the conversion.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue<T>(Opc.Ua.DataValue value)
        {
            // A null DataValue gives a null wrapper instead of an instance that holds nothing.
            if (value == null)
            {
                return null;
            }
            return new OpcValue<T>(value);
        }
        /// <summary>Performs an implicit cast from <see cref="T:Opc.Ua.Variant" /> to <see cref="T:Opc.DaldaNix.OpcValue`1" />.</summary>
        /// <param name="value">The value.</param>
        /// <returns>The result of the conversion.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static implicit operator OpcValue<T>(Opc.Ua.Variant value)
        {
            // No null check is needed here because Variant is a struct.
            return new OpcValue<T>(value);
        }
        /// <summary>Performs an explicit cast from <see cref="T:Opc.DaldaNix.OpcValue`1" /> to <see cref="T:Opc.Ua.DataValue" />.</summary>
        /// <param name="value">The value.</param>
        /// <returns>The result of the conversion.</returns>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static explicit operator Opc.Ua.DataValue(OpcValue<T> value)
        {
            // This calls the overloaded equality operator, so a null input returns null before any
            // content is read.
            if (value == default(OpcValue<T>))
            {
                return null;
            }
            return ContainerExtensions.GetContent<Opc.Ua.DataValue>(value);
        }
        /// <summary>
        /// Performs the comparison with an <see cref="T:Opc.DaldaNix.OpcValue" /> object to determine whether this instance sorts before,
        /// with, or after the given object.
        /// </summary>
        /// <param name="other">The instance to compare with this instance.</param>
        /// <returns>A signed number indicating the relative values of this
        /// instance and the given object.</returns>
        public override int CompareTo(object other)
        {
            // An argument of a different closed type, such as OpcValue<int> compared against
            // OpcValue<string>, becomes null here. It is therefore compared as a null value, not
            // as its contents.
            return this.CompareTo(other as OpcValue<T>);
        }
        /// <summary>Performs the comparison with an other <see cref="T:Opc.DaldaNix.OpcValue" /> instance.</summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public override int CompareTo(OpcValue other)
        {
            return this.CompareTo(other as OpcValue<T>);
        }
        /// <summary>Performs the comparison with an other <see cref="T:Opc.DaldaNix.OpcValue`1" /> instance.</summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public virtual int CompareTo(OpcValue<T> other)
        {
            return base.CompareTo((OpcValue)other);
        }
        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public override bool Equals(object other)
        {
            // A different closed generic type or a plain OpcValue becomes null through the as
            // cast, so it is passed on as a null comparison.
            return this.Equals(other as OpcValue<T>);
        }
        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public override bool Equals(OpcValue other)
        {
            return this.Equals(other as OpcValue<T>);
        }
        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public virtual bool Equals(OpcValue<T> other)
        {
            return base.Equals((OpcValue)other);
        }
        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            // Kept in line with Equals, which is also entirely handled by the base class.
            return base.GetHashCode();
        }
        /// <summary>
        /// Each Assign overload runs the base assignment first and then checks the type. A good
        /// status with a value that is not a T, null included, is changed to BadTypeMismatch. A
        /// status that is already bad is left untouched.
        /// </summary>
        internal override void Assign(OpcValue other)
        {
            base.Assign(other);
            if (Status.IsGood && !(this.ValueAsObject is T))
            {
                Status.Update(OpcStatusCode.BadTypeMismatch);
            }
        }
        internal override void Assign(OpcStatus status)
        {
            base.Assign(status);
            // Same rule as above: a good status after a status-only assignment is downgraded when
            // the stored value is not a T.
            if (Status.IsGood && !(this.ValueAsObject is T))
            {
                Status.Update(OpcStatusCode.BadTypeMismatch);
            }
        }
        internal override void Assign(OpcStatus status, object value)
        {
            base.Assign(status, value);
            // Same rule again. A null value also fails the is-T test, so a good status paired with
            // null becomes BadTypeMismatch.
            if (Status.IsGood && !(this.ValueAsObject is T))
            {
                Status.Update(OpcStatusCode.BadTypeMismatch);
            }
        }
    }
}

using System;
using System.Diagnostics;
using Opc.Ua;

#nullable enable

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a typed time-stamped value.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class OpcValue<T> : OpcValue, IComparable, IComparable<OpcValue<T>?>, IEquatable<OpcValue<T>?>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">
        /// <see cref="DataValue.WrappedValue"/>
        /// </param>
        public OpcValue(T value) : base(value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">
        /// <see cref="DataValue.WrappedValue"/>
        /// </param>
        /// <param name="sourceTimestamp">
        /// <see cref="DataValue.SourceTimestamp"/>
        /// </param>
        public OpcValue(T value, DateTime sourceTimestamp) : base(value, sourceTimestamp) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">
        /// <see cref="DataValue.WrappedValue"/>
        /// </param>
        /// <param name="sourceTimestamp">
        /// <see cref="DataValue.SourceTimestamp"/>
        /// </param>
        /// <param name="status">
        /// <see cref="DataValue.StatusCode"/>
        /// </param>
        public OpcValue(T value, DateTime sourceTimestamp, OpcStatus status) : base(value, sourceTimestamp, status) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">
        /// <see cref="DataValue.WrappedValue"/>
        /// </param>
        /// <param name="sourceTimestamp">
        /// <see cref="DataValue.SourceTimestamp"/>
        /// </param>
        /// <param name="statusCode">
        /// <see cref="DataValue.StatusCode"/>
        /// </param>
        [CLSCompliant(false)]
        public OpcValue(T value, DateTime sourceTimestamp, OpcStatusCode statusCode) : base(value, sourceTimestamp, statusCode) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">
        /// <see cref="DataValue.WrappedValue"/>
        /// </param>
        /// <param name="sourceTimestamp">
        /// <see cref="DataValue.SourceTimestamp"/>
        /// </param>
        /// <param name="serverTimestamp">
        /// <see cref="DataValue.ServerTimestamp"/>
        /// </param>
        public OpcValue(T value, DateTime sourceTimestamp, DateTime serverTimestamp) : base(value, sourceTimestamp, serverTimestamp) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">
        /// <see cref="DataValue.WrappedValue"/>
        /// </param>
        /// <param name="sourceTimestamp">
        /// <see cref="DataValue.SourceTimestamp"/>
        /// </param>
        /// <param name="serverTimestamp">
        /// <see cref="DataValue.ServerTimestamp"/>
        /// </param>
        /// <param name="status">
        /// <see cref="DataValue.StatusCode"/>
        /// </param>
        public OpcValue(T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatus status) : base(value, sourceTimestamp, serverTimestamp, status) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValue{T}"/> class.
        /// </summary>
        /// <param name="value">
        /// <see cref="DataValue.WrappedValue"/>
        /// </param>
        /// <param name="sourceTimestamp">
        /// <see cref="DataValue.SourceTimestamp"/>
        /// </param>
        /// <param name="serverTimestamp">
        /// <see cref="DataValue.ServerTimestamp"/>
        /// </param>
        /// <param name="statusCode">
        /// <see cref="DataValue.StatusCode"/>
        /// </param>
        [CLSCompliant(false)]
        public OpcValue(T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatusCode statusCode) : base(value, sourceTimestamp, serverTimestamp, statusCode) { }


        /// <summary>
        /// The cast makes the call bind to the base constructor that takes object.
        /// </summary>
        internal OpcValue(Variant variant) : base(variant) { }

        internal OpcValue(DataValue dataValue) : base(dataValue) { }


        /// <inheritdoc/>
        public sealed override OpcNodeId DataTypeId => UaTypeConverter.GetDataTypeId(typeof(T)) ?? base.DataTypeId;

        /// <summary>
        /// The wrapped value.
        /// </summary>
        public new T Value
        {
            // The cast throws when the stored value is not a T. When T is a value type and the
            // stored value is null, it also throws.
            get { return (T) base.Value; }
            set { base.Value = value; }
        }

        /// <summary>
        /// The wrapped value.
        /// </summary>
        public object? ValueAsObject
        {
            // This reads or writes the stored value without the cast, so a value flagged
            // BadTypeMismatch can still be inspected.
            get { return base.Value; }
            set { base.Value = value; }
        }


        /// <summary>
        /// Returns a value indicating whether the first <see cref="OpcValue{T}"/> is less than the second.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator <(OpcValue<T> left, OpcValue<T> right)
        {
            // Only the left operand is guarded. A null right operand is passed on to CompareTo.
            ArgumentGuard.NotNull(left, ResourceStringCache.Lookup(414777758), false);

            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Returns a value indicating whether the first <see cref="OpcValue{T}"/> is less than or equal to the second.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator <=(OpcValue<T> left, OpcValue<T> right)
        {
            ArgumentGuard.NotNull(left, ResourceStringCache.Lookup(414777758), false);

            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Returns a value indicating whether the two <see cref="OpcValue{T}"/> instances are not equal.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator !=(OpcValue<T>? left, OpcValue<T>? right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Returns a value indicating whether the two <see cref="OpcValue{T}"/> instances are equal.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator ==(OpcValue<T>? left, OpcValue<T>? right)
        {
            // Two nulls are equal. A null never equals a non-null value, and Equals is not called
            // on null.
            if (left is null) return right is null;
            return left.Equals(right);
        }

        /// <summary>
        /// Returns a value indicating whether the first <see cref="OpcValue{T}"/> is greater than the second.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator >(OpcValue<T> left, OpcValue<T> right)
        {
            // The operands are swapped, so for a > b the guard in < applies to b. A null b throws
            // and a null a does not.
            return right < left;
        }

        /// <summary>
        /// Returns a value indicating whether the first <see cref="OpcValue{T}"/> is greater than or equal to the second.
        /// </summary>
        [DebuggerStepThrough]
        public static bool operator >=(OpcValue<T> left, OpcValue<T> right)
        {
            // Swapped like >, so the guard applies to the right operand.
            return right <= left;
        }


        /// <summary>
        /// Returns a new <see cref="OpcValue{T}"/> that represents the given value.
        /// </summary>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcValue<T>?(DataValue? value)
        {
            // A null DataValue maps to null instead of an empty wrapper.
            if (value == null) return null;
            return new OpcValue<T>(value);
        }

        /// <summary>
        /// Returns a new <see cref="OpcValue{T}"/> that represents the given value.
        /// </summary>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static implicit operator OpcValue<T>(Variant value)
        {
            return new OpcValue<T>(value);
        }


        /// <summary>
        /// Returns a new <see cref="DataValue"/> that represents the given time-stamped value.
        /// </summary>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static explicit operator DataValue?(OpcValue<T>? value)
        {
            if (value == null) return null;
            // Returns the DataValue this instance wraps.
            return OpcContainerExtensions.ContentOrDefault<DataValue>(value);
        }


        /// <inheritdoc/>
        public override int CompareTo(object? other)
        {
            // An object that is not an OpcValue<T>, including one with a different T, is compared
            // as null.
            return CompareTo(other as OpcValue<T>);
        }

        /// <inheritdoc/>
        public override int CompareTo(OpcValue? other)
        {
            return CompareTo(other as OpcValue<T>);
        }

        /// <inheritdoc/>
        public virtual int CompareTo(OpcValue<T>? other)
        {
            return base.CompareTo(other);
        }


        /// <inheritdoc/>
        public override bool Equals(object? other)
        {
            // Any other type is passed on as null, so equality is decided only between values of
            // the same T.
            return Equals(other as OpcValue<T>);
        }

        /// <inheritdoc/>
        public override bool Equals(OpcValue? other)
        {
            return Equals(other as OpcValue<T>);
        }

        /// <inheritdoc/>
        public virtual bool Equals(OpcValue<T> other)
        {
            return base.Equals(other);
        }


        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Defers to the base class, matching Equals, so equal values hash alike.
            return base.GetHashCode();
        }


        /// <inheritdoc/>
        internal override void Update(OpcValue other)
        {
            base.Update(other);

            // After the base update, a Good status whose value is not a T is downgraded to
            // BadTypeMismatch. A null value is not a T, so null with a Good status is downgraded
            // too. A status that is already bad is left unchanged.
            if (Status.IsGood && !(ValueAsObject is T))
            {
                Status.Update(OpcStatusCode.BadTypeMismatch);
            }
        }

        /// <inheritdoc/>
        internal override void Update(OpcStatus other)
        {
            base.Update(other);

            // The same type check applies after a status-only update, because the stored value may
            // not be a T.
            if (Status.IsGood && !(ValueAsObject is T))
            {
                Status.Update(OpcStatusCode.BadTypeMismatch);
            }
        }

        /// <inheritdoc/>
        internal override void Update(OpcStatus other, object item)
        {
            base.Update(other, item);

            // The same check applies after an update that also supplies an item.
            if (Status.IsGood && !(ValueAsObject is T))
            {
                Status.Update(OpcStatusCode.BadTypeMismatch);
            }
        }
    }
}

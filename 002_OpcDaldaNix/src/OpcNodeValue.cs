using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a value stored on a <see cref="DaldaNix.OpcNode"/> object.
    /// </summary>
    public class OpcNodeValue<T> : OpcNodeAttribute<T>,
                                   IOpcNodeValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified value and node id.
        /// </summary>
        /// <param name="nodeId"></param>
        public OpcNodeValue(OpcNodeId nodeId)
            : base(nodeId, OpcAttribute.Value, default(T))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified value and node id.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="value"></param>
        public OpcNodeValue(OpcNodeId nodeId, T value)
            : base(nodeId, OpcAttribute.Value, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified value and node id.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="value"></param>
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp)
            : base(nodeId, OpcAttribute.Value, value, sourceTimestamp)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified value and node id.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="value"></param>
        /// <param name="status"></param>
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, OpcStatus status)
            : base(nodeId, OpcAttribute.Value, value, sourceTimestamp, status)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified value and node id.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="value"></param>
        /// <param name="statusCode"></param>
        [CLSCompliant(false)]
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, OpcStatusCode statusCode)
            : base(nodeId, OpcAttribute.Value, value, sourceTimestamp, statusCode)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified value and node id.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="value"></param>
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, DateTime serverTimestamp)
            : base(nodeId, OpcAttribute.Value, value, sourceTimestamp, serverTimestamp)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified value and node id.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="value"></param>
        /// <param name="status"></param>
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatus status)
            : base(nodeId, OpcAttribute.Value, value, sourceTimestamp, serverTimestamp, status)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeValue{T}"/> class with the specified value and node id.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="value"></param>
        /// <param name="statusCode"></param>
        [CLSCompliant(false)]
        public OpcNodeValue(OpcNodeId nodeId, T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatusCode statusCode)
            : base(nodeId, OpcAttribute.Value, value, sourceTimestamp, serverTimestamp, statusCode)
        { }

        /// <summary>
        /// Wraps a stack Variant as the Value attribute; internal because callers outside the
        /// assembly work with T rather than stack types.
        /// </summary>
        internal OpcNodeValue(OpcNodeId nodeId, Opc.Ua.Variant value)
            : base(nodeId, OpcAttribute.Value, value)
        { }

        /// <summary>
        /// Wraps a complete stack DataValue, so the status and timestamps it carries come along
        /// with the value.
        /// </summary>
        internal OpcNodeValue(OpcNodeId nodeId, Opc.Ua.DataValue value)
            : base(nodeId, OpcAttribute.Value, value)
        { }

        #region Operator Overloads

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public static bool operator <(OpcNodeValue<T> left, OpcNodeValue<T> right)
        {
            // Only the left side is validated: CompareTo is called on it, so it must not be null,
            // while a null right side is handed on to CompareTo.
            ArgumentValidator.CheckExpression(left, nameof(left), false);
            return left.CompareTo(right) < 0;
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public static bool operator <=(OpcNodeValue<T> left, OpcNodeValue<T> right)
        {
            // As with the less-than operator, the left operand must not be null because CompareTo
            // is invoked on it.
            ArgumentValidator.CheckExpression(left, nameof(left), false);
            return left.CompareTo(right) <= 0;
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public static bool operator !=(OpcNodeValue<T> left, OpcNodeValue<T> right)
        {
            // Defined through == so that both operators always agree, including when one or both
            // sides are null.
            return !(left == right);
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public static bool operator ==(OpcNodeValue<T> left, OpcNodeValue<T> right)
        {
            // ReferenceEquals is used instead of == because == here would call this operator again
            // and recurse without end.
            if (ReferenceEquals(left, null))
            {
                // Two null references are equal; a null compared with an instance is not.
                return ReferenceEquals(right, null);
            }
            return left.Equals(right);
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public static bool operator >(OpcNodeValue<T> left, OpcNodeValue<T> right)
        {
            // a > b is rewritten as b < a, so the null check applies to the right operand here; a
            // null right side is validated and rejected.
            return right < left;
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        public static bool operator >=(OpcNodeValue<T> left, OpcNodeValue<T> right)
        {
            // a >= b is rewritten as b <= a, so the null check applies to the right operand here
            // as well.
            return right <= left;
        }

        /// <inheritdoc/>
        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static explicit operator Opc.Ua.DataValue(OpcNodeValue<T> value)
        {
            // A null wrapper converts to a null DataValue instead of throwing.
            if (value == null) { return null; }
            // The cast goes through the explicit container interface, which exposes the wrapped
            // stack DataValue.
            return ((IOpcContainer<Opc.Ua.DataValue>)value).Content;
        }

        #endregion

        #region IComparable Interface

        /// <inheritdoc/>
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        public override int CompareTo(Object other)
        {
            // Every CompareTo overload funnels into the typed overload; a different type arrives
            // there as null through the "as" cast.
            return CompareTo(other as OpcNodeValue<T>);
        }

        /// <inheritdoc/>
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        public override int CompareTo(OpcValue other)
        {
            return CompareTo(other as OpcNodeValue<T>);
        }

        /// <inheritdoc/>
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        public override int CompareTo(OpcValue<T> other)
        {
            return CompareTo(other as OpcNodeValue<T>);
        }

        /// <inheritdoc/>
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        public override int CompareTo(OpcNodeAttribute<T> other)
        {
            return CompareTo(other as OpcNodeValue<T>);
        }

        /// <inheritdoc/>
        public virtual int CompareTo(OpcNodeValue<T> other)
        {
            // The typed overload is the single place a subclass can override to change ordering
            // for every entry point.
            return base.CompareTo(other);
        }

        #endregion

        #region IEquatable Interface

        /// <inheritdoc/>
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        public override bool Equals(Object other)
        {
            // Every Equals overload funnels into the typed overload; a different type arrives
            // there as null through the "as" cast.
            return Equals(other as OpcNodeValue<T>);
        }

        /// <inheritdoc/>
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        public override bool Equals(OpcValue other)
        {
            return Equals(other as OpcNodeValue<T>);
        }

        /// <inheritdoc/>
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        public override bool Equals(OpcValue<T> other)
        {
            return Equals(other as OpcNodeValue<T>);
        }

        /// <inheritdoc/>
        [SuppressMessage("ReSharper", "RedundantOverridenMember")]
        public override bool Equals(OpcNodeAttribute<T> other)
        {
            return Equals(other as OpcNodeValue<T>);
        }

        /// <inheritdoc/>
        public virtual bool Equals(OpcNodeValue<T> other)
        {
            // Overriding this typed overload changes equality for every entry point and for both
            // operators, so GetHashCode must be kept consistent with it.
            return base.Equals(other);
        }

        #endregion

        #region Object Implementation

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Kept matching the base so that hashing stays consistent with the base equality that
            // Equals delegates to.
            return base.GetHashCode();
        }

        #endregion
    }
}

using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the value of the <see cref="OpcAttribute" /> of an <see cref="OpcNodeId" />.
    /// </summary>
    /// <typeparam name="T">The data type of the attribute value.</typeparam>
    public class OpcNodeAttribute<T> : OpcValue<T>, IOpcNodeAttribute, IComparable<OpcNodeAttribute<T>>, IEquatable<OpcNodeAttribute<T>>
    {
        private OpcAttribute mAttribute;
        private OpcNodeId mNodeId;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class
        /// on the specified <paramref name="nodeId" />, <paramref name="attribute" />
        /// and the <see cref="OpcValue{T}" /> of <the ref="OpcValue{T}.Value" /> <typeparamref name="T" />.
        /// </summary>
        /// <param name="nodeId">The node id of the node attribute.</param>
        /// <param name="attribute">The attribute to wrap as node attribute.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute) : base(default(T))
        {
            // With no value given, the base is set to default(T), for example 0 for numeric T or
            // null for reference types.
            Initialize(nodeId, attribute);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class
        /// on the specified <paramref name="nodeId" />, <paramref name="attribute" />
        /// and the <type name="T" /> <paramref name="value" />.
        /// </summary>
        /// <param name="nodeId">The node id of the node attribute.</param>
        /// <param name="attribute">The attribute to wrap as node attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value) : base(value)
        {
            Initialize(nodeId, attribute);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class
        /// on the specified <paramref name="nodeId" />, <paramref name="attribute" />,
        /// <type name="T" /> <paramref name="value" />
        /// and the <see cref="OpcValue(DateTime)" /> <paramref name="sourceTimestamp" />.
        /// </summary>
        /// <param name="nodeId">The node id of the node attribute.</param>
        /// <param name="attribute">The attribute to wrap as node attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="sourceTimestamp">The optional source timestamp of the attribute.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value, DateTime sourceTimestamp) : base(value, sourceTimestamp)
        {
            Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class
        /// on the specified <paramref name="nodeId" />, <paramref name="attribute" />,
        /// <type name="T" /> <paramref name="value" />, <see cref="System.DateTime" /> <paramref name="sourceTimestamp" />
        /// and <see cref="OpcStatus" /> <paramref name="status" />.
        /// </summary>
        /// <param name="nodeId">The node id of the node attribute.</param>
        /// <param name="attribute">The attribute to wrap as node attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="sourceTimestamp">The optional source timestamp of the attribute.</param>
        /// <param name="status">The optional <see cref="OpcStatus" /> information.</param>
        public OpcNodeAttribute(
            OpcNodeId nodeId, OpcAttribute attribute,
            T value,
            DateTime sourceTimestamp,
            OpcStatus status) : base(value, sourceTimestamp, status)
        {
            Initialize(nodeId, attribute);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class on
        /// the specified <paramref name="nodeId" />, <paramref name="attribute" />,
        /// <type name="T" /> <paramref name="value" />, <see cref="System.DateTime" /> <paramref name="sourceTimestamp" />
        /// and <see cref="StatusCode(uint)" /> <paramref name="statusCode" />.
        /// </summary>
        /// <param name="nodeId">The node id of the node attribute.</param>
        /// <param name="attribute">The attribute to wrap as node attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="sourceTimestamp">The optional source timestamp of the attribute.</param>
        /// <param name="statusCode">The optional <see cref="OpcStatusCode" /> information.</param>
        [CLSCompliant(false)]
        public OpcNodeAttribute(
            OpcNodeId nodeId, OpcAttribute attribute,
            T value,
            DateTime sourceTimestamp,
            OpcStatusCode statusCode) : base(value, sourceTimestamp, statusCode)
        {
            Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class
        /// on the specified <paramref name="nodeId" />, <paramref name="attribute" />,
        /// <type name="T" /> <paramref name="value" />,
        /// and the <see cref="DateTime" /> <paramref name="sourceTimestamp" />
        /// and <see cref="DateTime" /> <paramref name="serverTimestamp" />.
        /// </summary>
        /// <param name="nodeId">The node id of the node attribute.</param>
        /// <param name="attribute">The attribute to wrap as node attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="sourceTimestamp">The optional source timestamp of the attribute.</param>
        /// <param name="serverTimestamp">The optional server timestamp of the attribute.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value, DateTime sourceTimestamp, DateTime serverTimestamp) : base(value, sourceTimestamp, serverTimestamp)
        {
            Initialize(nodeId, attribute);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class
        /// on the specified <paramref name="nodeId" />, <paramref name="attribute" />,
        /// <type name="T" /> <paramref name="value" />,
        /// <see cref="System.DateTime" /> <paramref name="sourceTimestamp" />,
        /// <see cref="System.DateTime" /> <paramref name="serverTimestamp" />
        /// and <see cref="OpcStatus" /> <paramref name="status" />.
        /// </summary>
        /// <param name="nodeId">The node id of the node attribute.</param>
        /// <param name="attribute">The attribute to wrap as node attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="sourceTimestamp">The optional source timestamp of the attribute.</param>
        /// <param name="serverTimestamp">The optional server timestamp of the attribute.</param>
        /// <param name="status">The optional <see cref="OpcStatus" /> information.</param>
        public OpcNodeAttribute(
            OpcNodeId nodeId, OpcAttribute attribute,
            T value,
            DateTime sourceTimestamp,
            DateTime serverTimestamp,
            OpcStatus status) : base(value, sourceTimestamp, serverTimestamp, status)
        {
            Initialize(nodeId, attribute);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class on
        /// the specified <paramref name="nodeId" />, <paramref name="attribute" />,
        /// <type name="T" /> <paramref name="value" />
        /// <see cref="System.DateTime" /> <paramref name="sourceTimestamp" />,
        /// <see cref="System.DateTime" /> <paramref name="serverTimestamp" />
        /// and <see cref="StatusCode(uint)" /> <paramref name="statusCode" />.
        /// </summary>
        /// <param name="nodeId">The node id of the node attribute.</param>
        /// <param name="attribute">The attribute to wrap as node attribute.</param>
        /// <param name="value">The value of the attribute.</param>
        /// <param name="sourceTimestamp">The optional source timestamp of the attribute.</param>
        /// <param name="serverTimestamp">The optional server timestamp of the attribute.</param>
        /// <param name="statusCode">The optional <see cref="OpcStatusCode" /> information.</param>
        [CLSCompliant(false)]
        public OpcNodeAttribute(
            OpcNodeId nodeId, OpcAttribute attribute,
            T value,
            DateTime sourceTimestamp,
            DateTime serverTimestamp,
            OpcStatusCode statusCode) : base(value, sourceTimestamp, serverTimestamp, statusCode)
        {
            Initialize(nodeId, attribute);
        }

        /// <summary>
        /// This is used when reading from the protocol stack, where the value arrives already
        /// wrapped in a Variant and has no separate timestamps.
        /// </summary>
        internal OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, Ua.Variant value)
            : base(value)
        {
            Initialize(nodeId, attribute);
        }

        /// <summary>
        /// A protocol DataValue carries its own value, timestamps and status, and the base takes
        /// them from it.
        /// </summary>
        internal OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, Ua.DataValue value) : base(value)
        {
            Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Gets the <see cref="OpcAttribute" /> of the attribute.
        /// </summary>
        /// <returns>An <see cref="OpcAttribute" />.</returns>
        public OpcAttribute Attribute
        {
            get => mAttribute;
            // The setter is private, so node id and attribute are fixed after construction. This
            // keeps ordering and hashing stable while the instance sits in a sorted or hashed
            // collection.
            private set => mAttribute = value;
        }

        /// <summary>
        /// Gets the <see cref="OpcNodeId" /> of the attribute.
        /// </summary>
        /// <returns>An <see cref="OpcNodeId" />.</returns>
        public OpcNodeId NodeId
        {
            get => mNodeId;
            private set => mNodeId = value;
        }

        [DebuggerStepThrough]
        public static bool operator <(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // Only the left operand is guarded. A null right operand reaches CompareTo, which
            // treats it as smaller, so "a < null" is false.
            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) < 0;
        }
        [DebuggerStepThrough]
        public static bool operator <=(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            Guard.ThrowIfNullDeep(left, nameof(left), false);

            return left.CompareTo(right) <= 0;
        }
        [DebuggerStepThrough]
        public static bool operator !=(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // Inequality is defined as the negation of "==", so both operators share the same null
            // handling.
            return !(left == right);
        }
        [DebuggerStepThrough]
        public static bool operator ==(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // Two nulls are equal and a single null is unequal, so Equals is never called on a
            // null reference.
            if (left is null)
                return right is null;

            return left.Equals(right);
        }
        [DebuggerStepThrough]
        public static bool operator >(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // This is expressed by swapping the operands of "<", so the null check applies to the
            // right-hand argument here. A null right side throws in the guard.
            return right < left;
        }
        [DebuggerStepThrough]
        public static bool operator >=(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // The operands are swapped onto "<=", so a null right-hand argument is rejected by
            // that operator's guard.
            return right <= left;
        }

        [DebuggerStepThrough]
        [CLSCompliant(false)]
        public static explicit operator Ua.DataValue(OpcNodeAttribute<T> value)
        {
            // A null attribute converts to a null DataValue instead of throwing, so callers can
            // pass missing results straight through.
            if (value is null)
                return null;

            // The protocol DataValue comes from the container content held by the base value. The
            // node id and attribute are not part of the returned DataValue.
            return ContainerExtensions.GetContent<Ua.DataValue>(value);
        }

        /// <summary>
        /// Any argument that is not an OpcNodeAttribute&lt;T&gt;, including a plain
        /// OpcValue&lt;T&gt;, becomes null through "as". It therefore compares as smaller, giving
        /// 1.
        /// </summary>
        public override int CompareTo(object other)
        {
            return CompareTo(other as OpcNodeAttribute<T>);
        }
        public override int CompareTo(OpcValue other)
        {
            return CompareTo(other as OpcNodeAttribute<T>);
        }
        public override int CompareTo(OpcValue<T> other)
        {
            return CompareTo(other as OpcNodeAttribute<T>);
        }
        /// <summary>
        /// Ordering is by NodeId first, then by Attribute, then by the base value comparison. A
        /// null argument sorts before this instance, so the method returns 1 instead of throwing.
        /// </summary>
        public virtual int CompareTo(OpcNodeAttribute<T> other)
        {
            if (other is null)
                return 1;

            var nodeId = NodeId;
            var otherNodeId = other.NodeId;

            // The inequality check runs before the greater-than test, so equal ids fall through to
            // the attribute step. Otherwise, a node id that is not greater is treated as less.
            if (nodeId != otherNodeId)
            {
                if (nodeId > otherNodeId)
                    return +1;
                else
                    return -1;
            }

            var attribute = Attribute;
            var otherAttribute = other.Attribute;

            // Attributes are ordered through their own comparison operators. Only when both node
            // id and attribute match does the value decide the order.
            if (attribute != otherAttribute)
            {
                if (attribute > otherAttribute)
                    return +1;
                else
                    return -1;
            }

            return base.CompareTo(other);
        }

        /// <summary>
        /// A non-matching type becomes null through "as", and the typed overload then decides the
        /// result. Other value kinds never compare equal to a node attribute here.
        /// </summary>
        public override bool Equals(object other)
        {
            return Equals(other as OpcNodeAttribute<T>);
        }
        public override bool Equals(OpcValue other)
        {
            return Equals(other as OpcNodeAttribute<T>);
        }
        public override bool Equals(OpcValue<T> other)
        {
            return Equals(other as OpcNodeAttribute<T>);
        }
        /// <summary>
        /// This override adds no node or attribute test of its own. The base OpcValue&lt;T&gt;
        /// equality uses CompareTo, whose override here compares node id and attribute first.
        /// </summary>
        public virtual bool Equals(OpcNodeAttribute<T> other)
        {
            return base.Equals(other);
        }
        public override int GetHashCode()
        {
            // Equal attributes share node id, attribute and value (see CompareTo), so mixing in
            // NodeId and Attribute keeps equal objects hashing alike.
            return NodeId.GetHashCode() ^ Attribute.GetHashCode() ^ base.GetHashCode();
        }

        public override string ToString(string format, IFormatProvider formatProvider)
        {
            var attribute = Attribute;
            // Format and provider are passed to the base, so they affect only the value text and
            // not the node id or attribute.
            var nodeValue = base.ToString(format, formatProvider);

            // Output shape example: Node = 'ns=2;s=Temp', Value = '21.5'. The attribute name
            // stands in for the usual value label.
            return string.Format(formatProvider, "Node = '{0}', {1} = '{2}'", NodeId, attribute, nodeValue);
        }

        private void Initialize(OpcNodeId nodeId, OpcAttribute attribute)
        {
            // Every constructor funnels through here, so no instance can exist with a null node
            // id. The attribute is an enum-like value and is not checked.
            Guard.ThrowIfNullDeep(nodeId, nameof(nodeId), false);

            NodeId = nodeId;
            Attribute = attribute;
        }
    }
}

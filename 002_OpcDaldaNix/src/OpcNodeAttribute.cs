using System;
using System.Diagnostics;

namespace Opc.DaldaNix
{
    using Opc.Ua;

    /// <summary>
    /// Represents the value and node id of a node attribute.
    /// </summary>
    /// <typeparam name="T">The type of the attribute.</typeparam>
    /// <seealso cref="OpcValue{T}" />
    /// <seealso cref="IOpcNodeAttribute" />
    public class OpcNodeAttribute<T> : OpcValue<T>, IOpcNodeAttribute, IOpcNodeDescriptor, IComparable, IComparable<OpcNodeAttribute<T>>, IEquatable<OpcNodeAttribute<T>>
    {
        #region Private Members

        /// <summary>
        /// Both fields are set once by Initialize and exposed read-only, so the node id and
        /// attribute do not change after construction.
        /// </summary>
        private OpcAttribute _attribute;
        private OpcNodeId _nodeId;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute) :
            this(nodeId, attribute, default(T))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The value.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value) :
            base(value)
        {
            this.Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value, DateTime sourceTimestamp) :
            base(value, sourceTimestamp)
        {
            this.Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="status">The status.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value, DateTime sourceTimestamp, OpcStatus status) :
            base(value, sourceTimestamp, status)
        {
            this.Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="statusCode">The status code.</param>
        [CLSCompliant(false)]
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value, DateTime sourceTimestamp, OpcStatusCode statusCode) :
            base(value, sourceTimestamp, statusCode)
        {
            this.Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="serverTimestamp">The server timestamp.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value, DateTime sourceTimestamp, DateTime serverTimestamp) :
            base(value, sourceTimestamp, serverTimestamp)
        {
            this.Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="serverTimestamp">The server timestamp.</param>
        /// <param name="status">The status.</param>
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatus status) :
            base(value, sourceTimestamp, serverTimestamp, status)
        {
            this.Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The value.</param>
        /// <param name="sourceTimestamp">The source timestamp.</param>
        /// <param name="serverTimestamp">The server timestamp.</param>
        /// <param name="statusCode">The status code.</param>
        [CLSCompliant(false)]
        public OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, T value, DateTime sourceTimestamp, DateTime serverTimestamp, OpcStatusCode statusCode) :
            base(value, sourceTimestamp, serverTimestamp, statusCode)
        {
            this.Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The <see cref="Variant" /> containing a value.</param>
        internal OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, Variant value) :
            base(value)
        {
            this.Initialize(nodeId, attribute);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcNodeAttribute{T}" /> class.
        /// </summary>
        /// <param name="nodeId">The node id to which the attribute belongs.</param>
        /// <param name="attribute">The attribute containing the value.</param>
        /// <param name="value">The <see cref="DataValue" /> containing value information.</param>
        internal OpcNodeAttribute(OpcNodeId nodeId, OpcAttribute attribute, DataValue value) :
            base(value)
        {
            this.Initialize(nodeId, attribute);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the attribute containing the value.
        /// </summary>
        /// <value>
        /// The attribute containing the value.
        /// </value>
        /// <seealso cref="IOpcNodeAttribute.Attribute" />
        public OpcAttribute Attribute
        {
            get
            {
                return _attribute;
            }
        }

        /// <summary>
        /// Gets the node id associate with the attribute value.
        /// </summary>
        /// <value>
        /// The node id associate with the attribute value.
        /// </value>
        public OpcNodeId NodeId
        {
            get
            {
                return _nodeId;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the attribute containing the value.
        /// </summary>
        /// <param name="attribute">The attribute containing the value.</param>
        private void SetAttribute(OpcAttribute attribute)
        {
            _attribute = attribute;
        }

        /// <summary>
        /// Sets node id associate with the attribute value.
        /// </summary>
        /// <param name="nodeId">The node id associate with the attribute value.</param>
        private void SetNodeId(OpcNodeId nodeId)
        {
            _nodeId = nodeId;
        }

        #endregion

        #region Public Operators

        /// <summary>
        /// Indicates whether the first object is less than the second.
        /// </summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>
        /// <c>true</c> if the first object is less than the second; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // Only left is guarded and throws on null. A null right is allowed, and since
            // CompareTo returns 1 for it, x < null is false.
            ArgumentGuard.IsNotNull(left, nameof(left), false);

            return left.CompareTo(right) < 0;
        }

        /// <summary>
        /// Indicates whether the first object is less than or equal to the second.
        /// </summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>
        /// <c>true</c> if the first object is less than or equal to the second; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator <=(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // A null right gives a CompareTo result of 1, so x <= null is false.
            ArgumentGuard.IsNotNull(left, nameof(left), false);

            return left.CompareTo(right) <= 0;
        }

        /// <summary>
        /// Indicates whether the first object is not equal to the second.
        /// </summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>
        /// <c>true</c> if the first object is not equal to the second; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator !=(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // Defined through == so both operators stay consistent, including for nulls.
            return !(left == right);
        }

        /// <summary>
        /// Indicates whether two objects are equal.
        /// </summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>
        /// <c>true</c> if the objects are equal; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator ==(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // ReferenceEquals is used because == on this type would recurse into this operator.
            // Two nulls are equal, and a null and a non-null are not.
            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            // This goes through the virtual Equals, so subclasses that override Equals also change
            // this operator.
            return left.Equals(right);
        }

        /// <summary>
        /// Indicates whether the first object is greater than the second.
        /// </summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>
        /// <c>true</c> if the first object is greater than the second; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // Written as a swapped <, so here the null guard applies to the right operand.
            return (right < left);
        }

        /// <summary>
        /// Indicates whether the first object is greater than or equal to the second.
        /// </summary>
        /// <param name="left">The first object to compare.</param>
        /// <param name="right">The second object to compare.</param>
        /// <returns>
        /// <c>true</c> if the first object is greater than or equal to the second; otherwise, <c>false</c>.
        /// </returns>
        [DebuggerStepThrough]
        public static bool operator >=(OpcNodeAttribute<T> left, OpcNodeAttribute<T> right)
        {
            // Written as a swapped <=, so a null right throws and a null left yields false.
            return (right <= left);
        }

        /// <summary>
        /// Performs an explicit conversion from <see cref="OpcNodeAttribute{T}" /> to <see cref="DataValue" />.
        /// </summary>
        /// <param name="value">The <see cref="OpcNodeAttribute{T}" /> instance.</param>
        /// <returns>The result of the conversion.</returns>
        [CLSCompliant(false)]
        [DebuggerStepThrough]
        public static explicit operator DataValue(OpcNodeAttribute<T> value)
        {
            // This uses the == overload, so a null input converts to null instead of throwing.
            if (value == null)
            {
                return null;
            }

            // The explicit interface cast is required to reach the wrapped DataValue content.
            return OpcContainerExtensions.ContentOrDefault<DataValue>(value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Compares the current instance with another object and returns an integer that reflects their relative sort order.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        /// A signed integer that reflects the relative position of this instance and the other object in the sort order.
        /// </returns>
        public override int CompareTo(object other)
        {
            // Any argument that is not an OpcNodeAttribute<T> becomes null here and therefore
            // compares as greater, returning 1.
            return this.CompareTo(other as OpcNodeAttribute<T>);
        }

        /// <summary>
        /// Compares the current instance with another <see cref="OpcValue" /> and returns an integer that reflects their relative sort order.
        /// </summary>
        /// <param name="other">A <see cref="OpcValue" /> to compare with this instance.</param>
        /// <returns>
        /// A signed integer that reflects the relative position of this instance and the other object in the sort order.
        /// </returns>
        public override int CompareTo(OpcValue other)
        {
            // The same cast-to-null rule applies to values that are not node attributes.
            return this.CompareTo(other as OpcNodeAttribute<T>);
        }

        /// <summary>
        /// Compares the current instance with another <see cref="OpcValue{T}" /> and returns an integer that reflects their relative sort order.
        /// </summary>
        /// <param name="other">A <see cref="OpcValue{T}" /> to compare with this instance.</param>
        /// <returns>
        /// A signed integer that reflects the relative position of this instance and the other object in the sort order.
        /// </returns>
        public override int CompareTo(OpcValue<T> other)
        {
            // The same cast-to-null rule applies to plain OpcValue<T> instances.
            return this.CompareTo(other as OpcNodeAttribute<T>);
        }

        /// <summary>
        /// Compares the current instance with another <see cref="OpcNodeAttribute{T}" /> and returns an integer that reflects their relative sort order.
        /// </summary>
        /// <param name="other">A <see cref="OpcNodeAttribute{T}" /> to compare with this instance.</param>
        /// <returns>
        /// A signed integer that reflects the relative position of this instance and the other object in the sort order.
        /// </returns>
        public virtual int CompareTo(OpcNodeAttribute<T> other)
        {
            // A null (or an object of another type, cast to null by the overloads above) sorts
            // before any instance, so this returns 1.
            if (other == null)
            {
                return 1;
            }

            var nodeId1 = this.NodeId;
            var nodeId2 = other.NodeId;

            // The sort order is node id first, then attribute, then the base value. Two attributes
            // of the same node differ at the attribute step. Attributes of different nodes are
            // ordered by node id alone, whatever their values.
            if (nodeId1 != nodeId2)
            {
                return (nodeId1 > nodeId2) ? 1 : -1;
            }

            var attribute1 = this.Attribute;
            var attribute2 = other.Attribute;

            // This step is reached only when both node ids are equal.
            if (attribute1 != attribute2)
            {
                return (attribute1 > attribute2) ? 1 : -1;
            }

            // With node id and attribute equal, the value comparison of OpcValue<T> decides the
            // order.
            return base.CompareTo(other);
        }

        /// <summary>
        /// Determines whether the specified instance is equal to another instance.
        /// </summary>
        /// <param name="other">The object to compare with the current instance.</param>
        /// <returns>
        /// <c>true</c> if the specified object is equal to the current instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object other)
        {
            // Objects of other types become null, so they never compare equal to this instance.
            return this.Equals(other as OpcNodeAttribute<T>);
        }

        /// <summary>
        /// Determines whether the specified <see cref="OpcValue" /> is equal to the current instance.
        /// </summary>
        /// <param name="other">A <see cref="OpcValue" /> to compare to the current instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="OpcValue" /> is equal to the current instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(OpcValue other)
        {
            return this.Equals(other as OpcNodeAttribute<T>);
        }

        /// <summary>
        /// Determines whether the specified <see cref="OpcValue{T}" /> is equal to the current instance.
        /// </summary>
        /// <param name="other">A <see cref="OpcValue{T}" /> to compare to the current instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="OpcValue{T}" /> is equal to the current instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(OpcValue<T> other)
        {
            return this.Equals(other as OpcNodeAttribute<T>);
        }

        /// <summary>
        /// Determines whether the specified <see cref="OpcNodeAttribute{T}" /> is equal to the current instance.
        /// </summary>
        /// <param name="other">A <see cref="OpcNodeAttribute{T}" /> to compare to the current instance.</param>
        /// <returns>
        /// <c>true</c> if the specified <see cref="OpcNodeAttribute{T}" /> is equal to the current instance; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Equals(OpcNodeAttribute<T> other)
        {
            // Equality is delegated to OpcValue<T>.
            return base.Equals(other);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures.</returns>
        public override int GetHashCode()
        {
            // XOR combines the three hashes. Swapping the node id hash and the attribute hash
            // gives the same result, because XOR is commutative.
            return this.NodeId.GetHashCode()
                 ^ this.Attribute.GetHashCode()
                 ^ base.GetHashCode();
        }

        /// <summary>
        /// Converts the value of the current instance to its equivalent string representation,
        /// using the specified format and culture-specific format information.
        /// </summary>
        /// <param name="format">A format string.</param>
        /// <param name="formatProvider">The provider to use to format the value.</param>
        /// <returns>
        /// The string representation of the value of the current instance as specified by format and provider.
        /// </returns>
        public override string ToString(string format, IFormatProvider formatProvider)
        {
            // The base formatting applies the format and provider to the value part only.
            string value = base.ToString(format, formatProvider);

            // The output has the shape "nodeId,attribute,value". The commas are literal, so a
            // value that contains commas cannot be split back apart reliably.
            return string.Format(formatProvider, "{0},{1},{2}",
                this.NodeId,
                this.Attribute,
                value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Every constructor ends here. The node id must not be null, but the attribute is stored
        /// unchecked.
        /// </summary>
        private void Initialize(OpcNodeId nodeId, OpcAttribute attribute)
        {
            ArgumentGuard.IsNotNull(nodeId, nameof(nodeId), false);

            this.SetNodeId(nodeId);
            this.SetAttribute(attribute);
        }

        #endregion
    }
}

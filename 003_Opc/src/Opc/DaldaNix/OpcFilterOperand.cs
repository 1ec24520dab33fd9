using Opc.Ua;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Opc.DaldaNix {
    /// <summary>
    /// Represents an operand of a content filter element.
    /// </summary>
    public abstract class OpcFilterOperand : IOpcContainer<FilterOperand> {

        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly FilterOperand _content;

        /// <summary>
        /// Creates a filter operand.
        /// </summary>
        protected OpcFilterOperand(FilterOperand content) {
            // Ensure the content payload is not null.
            Guard.ThrowIfNullDeep(content, "content", false);
            _content = content;
        }

        public static OpcContentFilterElement operator <=(OpcFilterOperand left, object right) {
            // The plain value is wrapped as a literal operand, so "operand <= 5" builds a filter
            // element instead of comparing values.
            return left <= (OpcFilterOperand)new OpcLiteralOperand(right);
        }

        public static OpcContentFilterElement operator <=(OpcFilterOperand left, OpcFilterOperand right) {
            return left.LessThanOrEqualsTo(right);
        }

        public static OpcContentFilterElement operator <(OpcFilterOperand left, object right) {
            return left < (OpcFilterOperand)new OpcLiteralOperand(right);
        }

        public static OpcContentFilterElement operator <(OpcFilterOperand left, OpcFilterOperand right) {
            return left.LessThan(right);
        }

        public static OpcContentFilterElement operator >(OpcFilterOperand left, object right) {
            return left > (OpcFilterOperand)new OpcLiteralOperand(right);
        }

        public static OpcContentFilterElement operator >(OpcFilterOperand left, OpcFilterOperand right) {
            return left.GreaterThan(right);
        }

        public static OpcContentFilterElement operator >=(OpcFilterOperand left, object right) {
            return left >= (OpcFilterOperand)new OpcLiteralOperand(right);
        }

        public static OpcContentFilterElement operator >=(OpcFilterOperand left, OpcFilterOperand right) {
            return left.GreaterThanOrEqualsTo(right);
        }

        /// <summary>
        /// The == operator builds a filter element rather than a bool, so reference equality
        /// between operands needs Equals or ReferenceEquals.
        /// </summary>
        public static OpcContentFilterElement operator ==(OpcFilterOperand left, object right) {
            return left == (OpcFilterOperand)new OpcLiteralOperand(right);
        }

        public static OpcContentFilterElement operator ==(OpcFilterOperand left, OpcFilterOperand right) {
            // Unlike the named methods, the operator does not check right for null, so "op ==
            // null" turns into an EqualsTo element with a null operand.
            return new OpcContentFilterElement(OpcFilterOperator.EqualsTo, left, right);
        }

        public static OpcContentFilterElement operator !=(OpcFilterOperand left, object right) {
            // Both != overloads must exist because C# requires a matching != for every ==
            // operator, even though they only throw.
            throw new NotSupportedException("Not yet supported by the OPC stack. Use an expression like '(a < b || a > b)'.");
        }

        public static OpcContentFilterElement operator !=(OpcFilterOperand left, OpcFilterOperand right) {
            throw new NotSupportedException("Not yet supported by the OPC stack. Use an expression like '(a < b || a > b)'.");
        }

        FilterOperand IOpcContainer<FilterOperand>.Content => _content;

        object IOpcContainer.Content => _content;

        /// <summary>
        /// Builds an OfType element for the given type ID, e.g.
        /// OfType(OpcEventTypes.AlarmCondition) matches events of that type.
        /// </summary>
        public static OpcContentFilterElement OfType(OpcNodeId typeId) {
            return new OpcLiteralOperand(typeId).OfType();
        }

        /// <summary>
        /// Determines whether the element is in a specified range.
        /// </summary>
        public OpcContentFilterElement Between(object lower, object upper) {
            return this.Between((OpcFilterOperand)new OpcLiteralOperand(lower), (OpcFilterOperand)new OpcLiteralOperand(upper));
        }

        /// <summary>
        /// Determines whether the element is in a specified range.
        /// </summary>
        public OpcContentFilterElement Between(OpcFilterOperand lower, OpcFilterOperand upper) {
            Guard.ThrowIfNullDeep(lower, "lower", false);
            Guard.ThrowIfNullDeep(upper, "upper", false);
            // The operand order is this value, lower, upper, which places this operand before the
            // method's parameters.
            return new OpcContentFilterElement(OpcFilterOperator.Between, this, lower, upper);
        }

        /// <summary>
        /// Tests whether the value can be converted to the specified data type.
        /// </summary>
        public OpcContentFilterElement Cast(object right) {
            return this.Cast((OpcFilterOperand)new OpcLiteralOperand(right));
        }

        /// <summary>
        /// Tests whether the value can be converted to the specified data type.
        /// </summary>
        public OpcContentFilterElement Cast(OpcFilterOperand right) {
            Guard.ThrowIfNullDeep(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.Cast, this, right);
        }

        /// <summary>
        /// Returns true if the specified object refers to the same object.
        /// </summary>
        public override bool Equals(object other) {
            // Equals and GetHashCode are overridden only to keep reference semantics next to the
            // custom == operator.
            return base.Equals(other);
        }

        /// <summary>
        /// Returns true if the specified object refers to the same node.
        /// </summary>
        public bool Equals(OpcFilterOperand other) {
            return base.Equals(other);
        }

        /// <summary>
        /// Determines whether the element is equal to the specified value.
        /// </summary>
        public OpcContentFilterElement EqualsTo(object right) {
            return this.EqualsTo((OpcFilterOperand)new OpcLiteralOperand(right));
        }

        /// <summary>
        /// Determines whether the element is equal to the specified value.
        /// </summary>
        public OpcContentFilterElement EqualsTo(OpcFilterOperand right) {
            Guard.ThrowIfNullDeep(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.EqualsTo, this, right);
        }

        /// <summary>
        /// Returns the hash code for the object.
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Determines whether the element is greater than a specified value.
        /// </summary>
        public OpcContentFilterElement GreaterThan(object right) {
            return this.GreaterThan((OpcFilterOperand)new OpcLiteralOperand(right));
        }

        /// <summary>
        /// Determines whether the element is greater than a specified value.
        /// </summary>
        public OpcContentFilterElement GreaterThan(OpcFilterOperand right) {
            Guard.ThrowIfNullDeep(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.GreaterThan, this, right);
        }

        /// <summary>
        /// Determines whether the element is greater than or equal to a specified value.
        /// </summary>
        public OpcContentFilterElement GreaterThanOrEqualsTo(object right) {
            return this.GreaterThanOrEqualsTo((OpcFilterOperand)new OpcLiteralOperand(right));
        }

        /// <summary>
        /// Determines whether the element is greater than or equal to a specified value.
        /// </summary>
        public OpcContentFilterElement GreaterThanOrEqualsTo(OpcFilterOperand right) {
            Guard.ThrowIfNullDeep(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.GreaterThanOrEqualsTo, this, right);
        }

        /// <summary>
        /// Determines whether the element is in a list.
        /// </summary>
        public OpcContentFilterElement InList(OpcFilterOperand item, params OpcFilterOperand[] items) {
            Guard.ThrowIfNullDeep(item, "item", false);
            Guard.ThrowIfNullDeep(items, "items", false);
            // This operand comes first in the list; the first item is a separate parameter so the
            // list always has at least one element to compare against.
            var operands = new List<OpcFilterOperand>(2 + items.Length) { this, item };
            operands.AddRange(items);
            return new OpcContentFilterElement(OpcFilterOperator.InList, operands);
        }

        /// <summary>
        /// Determines whether the element is in a view.
        /// </summary>
        public OpcContentFilterElement InView() {
            return new OpcContentFilterElement(OpcFilterOperator.InView, this);
        }

        /// <summary>
        /// Determines whether the element is null.
        /// </summary>
        public OpcContentFilterElement IsNull() {
            return new OpcContentFilterElement(OpcFilterOperator.IsNull, this);
        }

        /// <summary>
        /// Determines whether the element is less than a specified value.
        /// </summary>
        public OpcContentFilterElement LessThan(object right) {
            return this.LessThan((OpcFilterOperand)new OpcLiteralOperand(right));
        }

        /// <summary>
        /// Determines whether the element is less than a specified value.
        /// </summary>
        public OpcContentFilterElement LessThan(OpcFilterOperand right) {
            Guard.ThrowIfNullDeep(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.LessThan, this, right);
        }

        /// <summary>
        /// Determines whether the element is less than or equal to a specified value.
        /// </summary>
        public OpcContentFilterElement LessThanOrEqualsTo(object right) {
            return this.LessThanOrEqualsTo((OpcFilterOperand)new OpcLiteralOperand(right));
        }

        /// <summary>
        /// Determines whether the element is less than or equal to a specified value.
        /// </summary>
        public OpcContentFilterElement LessThanOrEqualsTo(OpcFilterOperand right) {
            Guard.ThrowIfNullDeep(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.LessThanOrEqualsTo, this, right);
        }

        /// <summary>
        /// Determines whether the element is like a specified value.
        /// </summary>
        public OpcContentFilterElement Like(object right) {
            return this.Like((OpcFilterOperand)new OpcLiteralOperand(right));
        }

        /// <summary>
        /// Determines whether the element is like a specified value.
        /// </summary>
        public OpcContentFilterElement Like(OpcFilterOperand right) {
            Guard.ThrowIfNullDeep(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.Like, this, right);
        }

        /// <summary>
        /// Inverts the boolean value.
        /// </summary>
        public OpcContentFilterElement Not() {
            return new OpcContentFilterElement(OpcFilterOperator.Not, this);
        }

        /// <summary>
        /// Determines whether the element is of a specified type.
        /// </summary>
        public OpcContentFilterElement OfType() {
            return new OpcContentFilterElement(OpcFilterOperator.OfType, this);
        }

        /// <summary>
        /// Renders the object as a <see cref="string"/>.
        /// </summary>
        public override string ToString() {
            return _content.ToString();
        }

    }

}

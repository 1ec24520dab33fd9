/*
 * Builds OPC UA content-filter elements from operands, using both fluent methods and overloaded C#
 * operators. Each operand wraps a stack FilterOperand, which is exposed through both container
 * interfaces and by ToString. Every comparison or predicate creates an OpcContentFilterElement
 * from an OpcFilterOperator and an operand list, with this operand always first. An overload that
 * takes a plain object wraps it in an OpcLiteralOperand and forwards to the operand overload,
 * which checks its arguments and builds the element. Because the operators return filter elements
 * rather than bools, != throws, and Equals and GetHashCode keep the identity behaviour of object.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Subclasses hand their stack FilterOperand to the protected constructor; after that, this
    /// class only reads it.
    /// </summary>
    public abstract class OpcFilterOperand : IOpcContainer<FilterOperand>, IOpcContainer
    {
        /// <summary>
        /// The wrapped stack operand. It is assigned once and returned unchanged by both Content
        /// properties.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        
        private readonly FilterOperand fileType;

        protected OpcFilterOperand(FilterOperand content)
        {
            // The content is passed to ArgumentValidator.NotNull before it is stored, so the check
            // runs ahead of any use through Content or ToString.
            ArgumentValidator.NotNull(content, "content != null", false);
            this.fileType = content;
        }

        public static Opc.DaldaNix.OpcContentFilterElement operator >=(OpcFilterOperand left, object right)
        {
            // The right-hand value becomes a literal, and then the operand overload builds the
            // element. For example, op >= 5 yields a GreaterThanOrEqualsTo element with the
            // operands [op, literal 5].
            return left >= new OpcLiteralOperand(right);
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated in GreaterThanOrEqualsTo(OpcFilterOperand)")]
        public static Opc.DaldaNix.OpcContentFilterElement operator >=(OpcFilterOperand left, OpcFilterOperand right)
        {
            // Argument checks happen inside GreaterThanOrEqualsTo. Left is dereferenced to call
            // it, so a null left fails before that check runs.
            return left.GreaterThanOrEqualsTo(right);
        }


        public static Opc.DaldaNix.OpcContentFilterElement operator >(OpcFilterOperand left, object right)
        {
            // Same pattern as >=: the value is wrapped as a literal and forwarded to the operand
            // overload of >.
            return left > new OpcLiteralOperand(right);
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated in GreaterThan(OpcFilterOperand)")]
        public static Opc.DaldaNix.OpcContentFilterElement operator >(OpcFilterOperand left, OpcFilterOperand right)
        {
            // Right is checked in GreaterThan; left must be non-null because it is the call
            // target.
            return left.GreaterThan(right);
        }


        public static Opc.DaldaNix.OpcContentFilterElement operator <=(OpcFilterOperand left, object right)
        {
            // The value is wrapped as a literal and forwarded to the operand overload of <=.
            return left <= new OpcLiteralOperand(right);
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated in LessThanOrEqualsTo(OpcFilterOperand)")]
        public static Opc.DaldaNix.OpcContentFilterElement operator <=(OpcFilterOperand left, OpcFilterOperand right)
        {
            // Right is checked in LessThanOrEqualsTo; left is the call target.
            return left.LessThanOrEqualsTo(right);
        }


        public static Opc.DaldaNix.OpcContentFilterElement operator <(OpcFilterOperand left, object right)
        {
            // The value is wrapped as a literal and forwarded to the operand overload of <.
            return left < new OpcLiteralOperand(right);
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated in LessThan(OpcFilterOperand)")]
        public static Opc.DaldaNix.OpcContentFilterElement operator <(OpcFilterOperand left, OpcFilterOperand right)
        {
            // Right is checked in LessThan; left is the call target.
            return left.LessThan(right);
        }


        public static Opc.DaldaNix.OpcContentFilterElement operator ==(OpcFilterOperand left, object right)
        {
            // For example, op == "x" becomes an EqualsTo element with the operands [op, literal
            // "x"].
            return left == new OpcLiteralOperand(right);
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated in constructor of OpcContentFilterElement")]
        public static Opc.DaldaNix.OpcContentFilterElement operator ==(OpcFilterOperand left, OpcFilterOperand right)
        {
            // Unlike the other operators, this builds the element directly instead of calling
            // EqualsTo, so argument checking is left to the element constructor.
            return new OpcContentFilterElement(OpcFilterOperator.EqualsTo, left, right);
        }


        public static Opc.DaldaNix.OpcContentFilterElement operator !=(OpcFilterOperand left, object right)
        {
            // C# requires != to be declared whenever == is, so both overloads exist. They throw
            // NotSupportedException, and negation is built with Not().
            throw new NotSupportedException("The != operator is not supported. Use Not()");
        }

        public static Opc.DaldaNix.OpcContentFilterElement operator !=(OpcFilterOperand left, OpcFilterOperand right)
        {
            throw new NotSupportedException("The != operator is not supported. Use Not()");
        }


        public static Opc.DaldaNix.OpcContentFilterElement OfType(Opc.DaldaNix.OpcNodeId typeId)
        {
            // The type id becomes a literal operand, and the result is an OfType element whose
            // only operand is that literal.
            return new OpcLiteralOperand(typeId).OfType();
        }

        FilterOperand IOpcContainer<FilterOperand>.Content
        {
            // Both Content views return the same wrapped FilterOperand instance.
            get { return this.fileType; }
        }

        object IOpcContainer.Content
        {
            get { return this.fileType; }
        }

        public OpcContentFilterElement Between(object lower, object upper)
        {
            // Both bounds are wrapped as literals before the operand overload checks them.
            return this.Between(new OpcLiteralOperand(lower),
                 new OpcLiteralOperand(upper));
        }

        /// <summary>
        /// Operand order is this, lower, upper: the value under test comes first, as Between reads it.
        /// </summary>
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated manually")]
        public OpcContentFilterElement Between(OpcFilterOperand lower, OpcFilterOperand upper)
        {
            ArgumentValidator.NotNull(lower, "lower", false);
            ArgumentValidator.NotNull(upper, "upper", false);
            // Three operands in fixed order. For example, x.Between(1, 10) yields [x, literal 1,
            // literal 10].
            return new OpcContentFilterElement(OpcFilterOperator.Between, this, lower, upper);
        }

        public OpcContentFilterElement Cast(object right)
        {
            // The value is wrapped as a literal, and the operand overload builds a Cast element.
            return this.Cast(new OpcLiteralOperand(right));
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated manually")]
        public OpcContentFilterElement Cast(OpcFilterOperand right)
        {
            ArgumentValidator.NotNull(right, "right", false);
            // The element takes two operands: this, then the cast target.
            return new OpcContentFilterElement(OpcFilterOperator.Cast, this, right);
        }

        /// <summary>
        /// Equality stays reference-based, because == here builds a filter element instead of
        /// comparing.
        /// </summary>
        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public bool Equals(OpcFilterOperand other)
        {
            // This typed overload also defers to object identity, so it agrees with the override.
            return base.Equals(other);
        }

        public OpcContentFilterElement EqualsTo(object right)
        {
            // The value is wrapped as a literal; this gives the same result as the == operator
            // with an object.
            return this.EqualsTo(new OpcLiteralOperand(right));
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated manually")]
        public OpcContentFilterElement EqualsTo(OpcFilterOperand right)
        {
            ArgumentValidator.NotNull(right, "right", false);
            // Here right is validated before the EqualsTo element is created.
            return new OpcContentFilterElement(OpcFilterOperator.EqualsTo, this, right);
        }

        public override int GetHashCode()
        {
            // The hash code stays tied to identity, which keeps it consistent with Equals.
            return base.GetHashCode();
        }

        public OpcContentFilterElement GreaterThan(object right)
        {
            return this.GreaterThan(new OpcLiteralOperand(right));
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated manually")]
        public OpcContentFilterElement GreaterThan(OpcFilterOperand right)
        {
            ArgumentValidator.NotNull(right, "right", false);
            // The operand order is this, then right; for example, a.GreaterThan(b) tests a > b.
            return new OpcContentFilterElement(OpcFilterOperator.GreaterThan, this, right);
        }

        public OpcContentFilterElement GreaterThanOrEqualsTo(object right)
        {
            return this.GreaterThanOrEqualsTo(new OpcLiteralOperand(right));
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated manually")]
        public OpcContentFilterElement GreaterThanOrEqualsTo(OpcFilterOperand right)
        {
            ArgumentValidator.NotNull(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.GreaterThanOrEqualsTo, this, right);
        }

        public OpcContentFilterElement InList(OpcFilterOperand item, params OpcFilterOperand[] items)
        {
            ArgumentValidator.NotNull(item, "item", false);
            ArgumentValidator.NotNull(items, "items", false);
            // The array holds this, then item, then the params items in order. For example,
            // x.InList(a, b, c) has length 2 + 2 = 4 and holds [x, a, b, c]. With no extra items
            // it holds two operands.
            OpcFilterOperand[] operands = new OpcFilterOperand[2 + items.Length];
            operands[0] = this;
            operands[1] = item;
            // Copies the params references into the array starting at index 2, after this and
            // item.
            Array.Copy(items, 0, operands, 2, items.Length);
            return new OpcContentFilterElement(OpcFilterOperator.InList, operands);
        }

        public OpcContentFilterElement InView()
        {
            // Unary element whose only operand is this.
            return new OpcContentFilterElement(OpcFilterOperator.InView, this);
        }

        public OpcContentFilterElement IsNull()
        {
            // Unary element that tests only this operand.
            return new OpcContentFilterElement(OpcFilterOperator.IsNull, this);
        }

        public OpcContentFilterElement LessThan(object right)
        {
            return this.LessThan(new OpcLiteralOperand(right));
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated manually")]
        public OpcContentFilterElement LessThan(OpcFilterOperand right)
        {
            ArgumentValidator.NotNull(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.LessThan, this, right);
        }

        public OpcContentFilterElement LessThanOrEqualsTo(object right)
        {
            return this.LessThanOrEqualsTo(new OpcLiteralOperand(right));
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated manually")]
        public OpcContentFilterElement LessThanOrEqualsTo(OpcFilterOperand right)
        {
            ArgumentValidator.NotNull(right, "right", false);
            return new OpcContentFilterElement(OpcFilterOperator.LessThanOrEqualsTo, this, right);
        }

        public OpcContentFilterElement Like(object right)
        {
            return this.Like(new OpcLiteralOperand(right));
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Is validated manually")]
        public OpcContentFilterElement Like(OpcFilterOperand right)
        {
            ArgumentValidator.NotNull(right, "right", false);
            // Two operands: this, then the pattern operand.
            return new OpcContentFilterElement(OpcFilterOperator.Like, this, right);
        }

        public OpcContentFilterElement Not()
        {
            // Negates only this operand. This is the route that the != message points to.
            return new OpcContentFilterElement(OpcFilterOperator.Not, this);
        }

        public OpcContentFilterElement OfType()
        {
            // Unary OfType element built on this operand, as the static OfType does for a literal
            // type id.
            return new OpcContentFilterElement(OpcFilterOperator.OfType, this);
        }

        public override string ToString()
        {
            // The text comes entirely from the wrapped stack operand.
            return this.fileType.ToString();
        }
    }

    /// <summary>
    /// Mutable list of operands with no extra behaviour.
    /// </summary>
    public class OpcFilterOperandCollection : System.Collections.ObjectModel.Collection<OpcFilterOperand>
    {
    }

    /// <summary>
    /// ReadOnlyCollection wraps the given list without copying it, so later changes to that list
    /// show through this view.
    /// </summary>
    public class OpcFilterOperandReadOnlyCollection : System.Collections.ObjectModel.ReadOnlyCollection<OpcFilterOperand>
    {
        public OpcFilterOperandReadOnlyCollection(System.Collections.Generic.IList<OpcFilterOperand> list)
            : base(list)
        {
        }
    }
}

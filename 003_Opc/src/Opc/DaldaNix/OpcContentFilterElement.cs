using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the content filter element.
    /// Defines the content of an element in the collection of elements to be used by a content filter.
    /// The elements are organized as nodes in a tree structure where forward references define the parent-child relationship between the nodes.
    /// </summary>
    /// <seealso cref="IOpcContainer{Opc.Ua.ContentFilterElement}" />
    /// <seealso href="https://reference.opcfoundation.org/v104/Core/docs/Part4/7.4.4.3/"/>
    /// <seealso href="https://reference.opcfoundation.org/v104/Core/docs/Part4/7.4.4.2/"/>
    public class OpcContentFilterElement : IOpcContainer<ContentFilterElement>
    {
        /// <summary>
        /// The underlying <see cref="ContentFilterElement"/> content.
        /// </summary>
        private readonly ContentFilterElement content;

        /// <summary>
        /// The backing-field for the <see cref="OpcContentFilterElement.Operands"/> property.
        /// </summary>
        private OpcFilterOperandCollection handle;

        /// <summary>
        /// The backing-field for the <see cref="OpcContentFilterElement.Operands"/> property.
        /// </summary>
        private OpcFilterOperandReadOnlyCollection members;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilterElement" /> class.
        /// </summary>
        /// <param name="elementOperator">The element operator.</param>
        /// <param name="elementOperands">The element operands.</param>
        public OpcContentFilterElement(OpcFilterOperator elementOperator, params OpcFilterOperand[] elementOperands)
            : this(elementOperator, (IEnumerable<OpcFilterOperand>)elementOperands)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilterElement"/> class.
        /// </summary>
        /// <param name="elementOperator">The element operator.</param>
        /// <param name="elementOperands">The element operands.</param>
        public OpcContentFilterElement(OpcFilterOperator elementOperator, IEnumerable<OpcFilterOperand> elementOperands)
            : this()
        {
            // The operator is set before the operands so that it is already in place when
            // SetOperands runs below.
            SetOperator(elementOperator);

            // A null operand sequence is not guarded here and fails on enumeration.
            foreach (var element in elementOperands)
            {
                this.handle.Add(element);
            }

            // The stack operands are rebuilt from the wrapper list after it is full, so both lists
            // keep the same order.
            content.SetOperands(((IEnumerable<OpcFilterOperand>)this.handle).Select((element) => ContainerExtensions.GetContent<FilterOperand>(element)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilterElement"/> class.
        /// </summary>
        /// <param name="content">The underlying filter element to be used as content.</param>
        internal OpcContentFilterElement(ContentFilterElement content)
        {
            // Everything below reads from content, so a null one is rejected before any field is
            // set.
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.content = content;
            handle = new OpcFilterOperandCollection();
            members = new OpcFilterOperandReadOnlyCollection(this.handle);
            // Each stack operand is wrapped in the matching wrapper type so that Operands lists
            // the same operands in the same order.
            foreach (var element in this.content.GetOperands())
            {
                // An operand of any type not listed here is left out of Operands while it stays in
                // the underlying element.
                switch (element)
                {
                    case ElementOperand x: this.handle.Add(new OpcElementOperand(x)); break;

                    case LiteralOperand x: this.handle.Add(new OpcLiteralOperand(x)); break;

                    case AttributeOperand x: this.handle.Add(new OpcAttributeOperand(x)); break;

                    case SimpleAttributeOperand x: this.handle.Add(new OpcSimpleAttributeOperand(x)); break;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilterElement"/> class.
        /// </summary>
        private OpcContentFilterElement()
            : this(new ContentFilterElement())
        {
        }

        ContentFilterElement IOpcContainer<ContentFilterElement>.Content => this.content;

        object IOpcContainer.Content => this.content;

        /// <summary>
        /// Gets the collection of operands that represents the operands to the operator.
        /// </summary>
        /// <value>The collection of <see cref="OpcFilterOperand"/>.</value>
        public OpcFilterOperandReadOnlyCollection Operands => this.members;

        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <value>The operator that represents the operator to be applied to the operands.</value>
        public OpcFilterOperator Operator => (OpcFilterOperator)this.content.FilterOperator;

        /// <summary>
        /// Implements the operator &amp;.
        /// </summary>
        /// <param name="left">The left element.</param>
        /// <param name="right">The right element.</param>
        /// <returns>The result of the operator.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the <paramref name="left"/> or <paramref name="right"/> property are <c>null</c>.</exception>
        public static OpcContentFilter operator &(
            OpcContentFilter left,
            OpcContentFilterElement right)
        {
            // The filter on the left is changed in place and returned, so every reference to it
            // sees the added And.
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            left.AddAnd(right);
            return left;
        }

        /// <summary>
        /// Implements the operator &amp;.
        /// </summary>
        /// <param name="left">The left element.</param>
        /// <param name="right">The right element.</param>
        /// <returns>The result of the operator.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the <paramref name="left"/> or <paramref name="right"/> property are <c>null</c>.</exception>
        public static OpcContentFilter operator &(
            OpcContentFilterElement left,
            OpcContentFilter right)
        {
            // The element comes first in the expression but is still put to the right of the
            // filter's current root, so the And operand order follows the filter.
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            // The filter on the right is changed in place and returned, like the overload with the
            // filter on the left.
            right.AddAnd(left);
            return right;
        }

        /// <summary>
        /// Implements the operator &amp;.
        /// </summary>
        /// <param name="left">The left element.</param>
        /// <param name="right">The right element.</param>
        /// <returns>The result of the operator.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the <paramref name="left"/> or <paramref name="right"/> property are <c>null</c>.</exception>
        public static OpcContentFilter operator &(
            OpcContentFilterElement left,
            OpcContentFilterElement right)
        {
            // Two single elements produce a new filter each time and neither argument is changed.
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            return OpcContentFilter.CreateAnd(left, right);
        }

        /// <summary>
        /// Implements the operator |.
        /// </summary>
        /// <param name="left">The left element.</param>
        /// <param name="right">The right element.</param>
        /// <returns>The result of the operator.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the <paramref name="left"/> or <paramref name="right"/> property are <c>null</c>.</exception>
        public static OpcContentFilter operator |(
            OpcContentFilter left,
            OpcContentFilterElement right)
        {
            // The filter on the left is changed in place and returned, so every reference to it
            // sees the added Or.
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            left.AddOr(right);
            return left;
        }

        /// <summary>
        /// Implements the operator |.
        /// </summary>
        /// <param name="left">The left element.</param>
        /// <param name="right">The right element.</param>
        /// <returns>The result of the operator.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the <paramref name="left"/> or <paramref name="right"/> property are <c>null</c>.</exception>
        public static OpcContentFilter operator |(
            OpcContentFilterElement left,
            OpcContentFilter right)
        {
            // The element is put to the right of the filter's current root even though it is
            // written first.
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            // The filter on the right is changed in place and returned, like the overload with the
            // filter on the left.
            right.AddOr(left);
            return right;
        }

        /// <summary>
        /// Implements the operator |.
        /// </summary>
        /// <param name="left">The left element.</param>
        /// <param name="right">The right element.</param>
        /// <returns>The result of the operator.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown if the <paramref name="left"/> or <paramref name="right"/> property are <c>null</c>.</exception>
        public static OpcContentFilter operator |(
            OpcContentFilterElement left,
            OpcContentFilterElement right)
        {
            // Two single elements produce a new filter each time and neither argument is changed.
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            return OpcContentFilter.CreateOr(left, right);
        }

        /// <summary>
        /// Sets the operator.
        /// </summary>
        /// <param name="value">The new operator value.</param>
        private void SetOperator(OpcFilterOperator value)
        {
            // The cast relies on OpcFilterOperator using the same numeric values as the stack
            // FilterOperator.
            this.content.FilterOperator = (FilterOperator)value;
        }

        /// <summary>
        /// Returns a string that represents the current element.
        /// </summary>
        /// <returns>A string that represents the current element.</returns>
        public override string ToString()
        {
            return this.content.ToString();
        }
    }
}

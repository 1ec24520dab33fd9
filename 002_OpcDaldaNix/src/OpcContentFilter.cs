/*
 * Wraps the stack's ContentFilter and ContentFilterElement in objects that pair each stack object
 * with a list of wrappers and expose it through IOpcContainer. Constructors either wrap an
 * existing stack object, building one wrapper for each element or operand it holds, or build a new
 * stack object from the wrappers given. The & and | operators on OpcContentFilterElement either
 * start a fresh filter from two elements or extend an existing filter in place. Extending combines
 * the filter's current top element with the new one. Both paths end in Create, which pushes
 * elements onto the stack filter and inserts a wrapper for each new operator element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    public class OpcContentFilter :
        IOpcContainer<ContentFilter>, IOpcContainer
    {
        #region Internal Fields

        /// <summary>
        /// Stack filter that ToString and both Content properties return directly.
        /// </summary>
        private readonly ContentFilter content;
        /// <summary>
        /// Wrapper list kept beside content.Elements. Only the constructors and Create add to it.
        /// </summary>
        private readonly OpcContentFilterElementCollection elements;

        /// <summary>
        /// Read-only view over elements. It reflects the inserts Create makes later.
        /// </summary>
        private readonly OpcContentFilterElementReadOnlyCollection readOnlyElements;
        /// <summary>
        /// Operator element most recently pushed by Create. It is null for a filter built only from
        /// an element list.
        /// </summary>
        private ContentFilterElement top;

        #endregion
        #region Constructors

        public OpcContentFilter(params OpcContentFilterElement[] elements)
            : this((IEnumerable<OpcContentFilterElement>)elements)
        {
        }

        public OpcContentFilter(IEnumerable<OpcContentFilterElement> elements)
            : this()
        {
            ArgumentGuard.NotNull(elements, nameof(elements), true);

            // Each element's stack content and its wrapper are added in the same order, so at
            // construction both lists line up index for index.
            var contentElements = content.Elements;
            foreach (var element in elements)
            {
                contentElements.Add(OpcContainerExtensions.ContentOrDefault<ContentFilterElement>(element));
                this.elements.Add(element);
            }
        }

        /// <summary>
        /// Uses the given stack filter itself rather than a copy. The wrappers built here share
        /// their element objects with it.
        /// </summary>
        internal OpcContentFilter(ContentFilter content)
        {
            ArgumentGuard.NotNull(content, nameof(content), false);

            this.content = content;

            elements = new OpcContentFilterElementCollection();
            readOnlyElements = new OpcContentFilterElementReadOnlyCollection(elements);

            foreach (var element in this.content.Elements)
            {
                this.elements.Add(new OpcContentFilterElement(element));
            }
        }

        /// <summary>
        /// Starts from an empty stack filter, so the element lists begin empty.
        /// </summary>
        private OpcContentFilter()
            : this(new ContentFilter())
        {
        }

        #endregion
        #region Properties

        ContentFilter IOpcContainer<ContentFilter>.Content
        {
            get
            {
                return content;
            }
        }

        object IOpcContainer.Content
        {
            get
            {
                return content;
            }
        }

        public OpcContentFilterElementReadOnlyCollection Elements
        {
            get
            {
                return readOnlyElements;
            }
        }
        #endregion
        #region Methods

        public override string ToString()
        {
            return content.ToString();
        }

        internal static OpcContentFilter CreateAnd(OpcContentFilterElement element1, OpcContentFilterElement element2)
        {
            ArgumentGuard.NotNull(element1, nameof(element1), false);
            ArgumentGuard.NotNull(element2, nameof(element2), false);

            // In the new empty filter neither operand is present yet, so Create pushes copies of
            // both before pushing the And element.
            var filter = new OpcContentFilter();
            filter.Create(FilterOperator.And,
                OpcContainerExtensions.ContentOrDefault<ContentFilterElement>(element1),
                OpcContainerExtensions.ContentOrDefault<ContentFilterElement>(element2));

            return filter;
        }

        internal static OpcContentFilter CreateOr(OpcContentFilterElement element1, OpcContentFilterElement element2)
        {
            ArgumentGuard.NotNull(element1, nameof(element1), false);
            ArgumentGuard.NotNull(element2, nameof(element2), false);

            var filter = new OpcContentFilter();
            filter.Create(FilterOperator.Or,
                OpcContainerExtensions.ContentOrDefault<ContentFilterElement>(element1),
                OpcContainerExtensions.ContentOrDefault<ContentFilterElement>(element2));

            return filter;
        }

        /// <summary>
        /// Combines the current top element with the new one; top is null until Create has run
        /// once, so a filter built from an element list starts from its first element.
        /// </summary>
        internal void AddAnd(OpcContentFilterElement element)
        {
            ArgumentGuard.NotNull(element, nameof(element), false);

            Create(FilterOperator.And, top ?? content.Elements.FirstOrDefault(), OpcContainerExtensions.ContentOrDefault<ContentFilterElement>(element));
        }

        internal void AddOr(OpcContentFilterElement element)
        {
            // Same as AddAnd, with Or as the operator.
            ArgumentGuard.NotNull(element, nameof(element), false);

            Create(FilterOperator.Or, top ?? content.Elements.FirstOrDefault(), OpcContainerExtensions.ContentOrDefault<ContentFilterElement>(element));
        }

        /// <summary>
        /// Operands already in the filter are reused, others are pushed as copies, so the operator
        /// element references entries inside this filter. Example: CreateAnd(a, b) leaves the list
        /// as And(a, b), a, b.
        /// </summary>
        private void Create(FilterOperator elementOperator, ContentFilterElement element1, ContentFilterElement element2)
        {
            var contentElements = content.Elements;
            // element2 is handled before element1. Because each push lands in front, pushing b and
            // then a gives the order a, b behind the operator element.
            if (!contentElements.Contains(element2))
            {
                // A copy is rebuilt from the operator and the operand bodies, so the caller's
                // element object is never placed in this filter's list.
                element2 = content.Push(element2.FilterOperator, element2.FilterOperands.Select(x => x.Body).ToArray());
            }

            if (!contentElements.Contains(element1))
            {
                element1 = content.Push(element1.FilterOperator, element1.FilterOperands.Select(x => x.Body).ToArray());
            }

            // The operator element is pushed last, so it precedes both operands and becomes the
            // new top.
            top = content.Push(elementOperator, element1, element2);
            // The new operator is inserted at index 0 of the wrapper list, so the latest top comes
            // first there as it does in the stack filter.
            elements.Insert(0, new OpcContentFilterElement(top));
        }

        #endregion
    }

    /// <summary>
    /// Pairs a stack ContentFilterElement with wrappers of its operands. The operands are fixed
    /// once construction ends, since Operands is a read-only view and Operator has a private
    /// setter.
    /// </summary>
    public class OpcContentFilterElement :
        IOpcContainer<ContentFilterElement>, IOpcContainer
    {
        #region Internal Fields

        private readonly ContentFilterElement content;
        private readonly OpcFilterOperandCollection elements;

        private readonly OpcFilterOperandReadOnlyCollection readOnlyElements;

        #endregion
        #region Constructors

        public OpcContentFilterElement(OpcFilterOperator elementOperator, params OpcFilterOperand[] elementOperands)
            : this(elementOperator, (IEnumerable<OpcFilterOperand>)elementOperands)
        {
        }

        public OpcContentFilterElement(
            OpcFilterOperator elementOperator,
            IEnumerable<OpcFilterOperand> elementOperands)
            : this()
        {
            Operator = elementOperator;
            foreach (var elementOperand in elementOperands)
            {
                elements.Add(elementOperand);
            }

            // Operands are collected as wrappers first, then their stack contents are set on the
            // element in the same order.
            content.SetOperands(elements.Select(x => OpcContainerExtensions.ContentOrDefault<FilterOperand>(x)));
        }

        internal OpcContentFilterElement(ContentFilterElement content)
        {
            ArgumentGuard.NotNull(content, nameof(content), false);

            this.content = content;
            
            elements = new OpcFilterOperandCollection();
            readOnlyElements = new OpcFilterOperandReadOnlyCollection(elements);

            // Each stack operand gets a wrapper of the matching kind, tested in the order element,
            // literal, attribute, simple attribute. An operand of none of these kinds gets no
            // wrapper, so Operands can then be shorter than the stack operand list.
            foreach (var element in this.content.GetOperands())
            {
                var elementOperand = element as ElementOperand;
                if (elementOperand != null)
                {
                    elements.Add(new OpcElementOperand(elementOperand));
                    continue;
                }

                var literalOperand = element as LiteralOperand;
                if (literalOperand != null)
                {
                    elements.Add(new OpcLiteralOperand(literalOperand));
                    continue;
                }

                var attributeOperand = element as AttributeOperand;
                if (attributeOperand != null)
                {
                    elements.Add(new OpcAttributeOperand(attributeOperand));
                    continue;
                }

                var simpleAttributeOperand = element as SimpleAttributeOperand;
                if (simpleAttributeOperand != null)
                {
                    elements.Add(new OpcSimpleAttributeOperand(simpleAttributeOperand));
                    continue;
                }
            }
        }

        private OpcContentFilterElement()
            : this(new ContentFilterElement())
        {
        }

        #endregion
        #region Operators

        /// <summary>
        /// Changes and returns the left filter itself. f &amp; e therefore extends f rather than
        /// building a new filter.
        /// </summary>
        public static OpcContentFilter operator &(OpcContentFilter left, OpcContentFilterElement right)
        {
            ArgumentGuard.NotNull(left, nameof(left), false);
            ArgumentGuard.NotNull(right, nameof(right), false);

            left.AddAnd(right);
            return left;
        }

        public static OpcContentFilter operator &(OpcContentFilterElement left, OpcContentFilter right)
        {
            ArgumentGuard.NotNull(left, nameof(left), false);
            ArgumentGuard.NotNull(right, nameof(right), false);

            // The filter's top still becomes the first operand, so e & f and f & e build the same
            // And element on the filter.
            right.AddAnd(left);
            return right;
        }

        public static OpcContentFilter operator &(OpcContentFilterElement left, OpcContentFilterElement right)
        {
            ArgumentGuard.NotNull(left, nameof(left), false);
            ArgumentGuard.NotNull(right, nameof(right), false);

            // Two bare elements always produce a new filter.
            return OpcContentFilter.CreateAnd(left, right);
        }

        public static OpcContentFilter operator |(OpcContentFilter left, OpcContentFilterElement right)
        {
            ArgumentGuard.NotNull(left, nameof(left), false);
            ArgumentGuard.NotNull(right, nameof(right), false);

            // Changes and returns the left filter in place, as the & form does.
            left.AddOr(right);
            return left;
        }

        public static OpcContentFilter operator |(OpcContentFilterElement left, OpcContentFilter right)
        {
            ArgumentGuard.NotNull(left, nameof(left), false);
            ArgumentGuard.NotNull(right, nameof(right), false);

            // Extends the filter's top with the element as the second operand, whichever side it
            // was written on.
            right.AddOr(left);
            return right;
        }

        public static OpcContentFilter operator |(OpcContentFilterElement left, OpcContentFilterElement right)
        {
            ArgumentGuard.NotNull(left, nameof(left), false);
            ArgumentGuard.NotNull(right, nameof(right), false);

            // Two bare elements produce a new filter joined by Or.
            return OpcContentFilter.CreateOr(left, right);
        }

        #endregion
        #region Properties

        ContentFilterElement IOpcContainer<ContentFilterElement>.Content
        {
            get
            {
                return content;
            }
        }

        object IOpcContainer.Content
        {
            get
            {
                return content;
            }
        }

        public OpcFilterOperandReadOnlyCollection Operands
        {
            get
            {
                return readOnlyElements;
            }
        }

        public OpcFilterOperator Operator
        {
            get
            {
                // Converts between OpcFilterOperator and the stack's FilterOperator by numeric
                // cast in both directions.
                return (OpcFilterOperator)content.FilterOperator;
            }

            private set
            {
                content.FilterOperator = (FilterOperator)value;
            }
        }
        #endregion

        #region Methods

        public override string ToString()
        {
            return content.ToString();
        }
        #endregion
    }

    public class OpcContentFilterElementCollection :
        System.Collections.ObjectModel.Collection<OpcContentFilterElement>
    {
        #region Constructors

        public OpcContentFilterElementCollection()
        {
        }
        #endregion
    }

    public class OpcContentFilterElementFactory
    {
        private readonly OpcFilterOperator elementOperator;
        private readonly OpcFilterOperand elementOperand;

        internal OpcContentFilterElementFactory(OpcFilterOperator elementOperator, OpcFilterOperand elementOperand)
        {
            this.elementOperator = elementOperator;
            this.elementOperand = elementOperand;
        }
    }

    public class OpcContentFilterElementReadOnlyCollection :
        System.Collections.ObjectModel.ReadOnlyCollection<OpcContentFilterElement>
    {
        #region Constructors

        /// <summary>
        /// Changes to the wrapped list show through this view, because ReadOnlyCollection does not
        /// copy it.
        /// </summary>
        public OpcContentFilterElementReadOnlyCollection(IList<OpcContentFilterElement> list)
            : base(list)
        {
        }

        #endregion
    }
}

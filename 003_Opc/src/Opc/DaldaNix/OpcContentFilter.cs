using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the content filter.
    /// Defines a collection of content filter elements to be used by a query.
    /// A content filter is evaluated for one or more event instances of a specific event type or subtype. If multiple elements are defined, then they are evaluated in the same order as defined.
    /// </summary>
    /// <seealso cref="IOpcContainer{Opc.Ua.ContentFilter}" />
    /// <seealso href="https://reference.opcfoundation.org/v104/Core/docs/Part4/7.4.4.2/"/>
    public class OpcContentFilter : IOpcContainer<ContentFilter>
    {
        /// <summary>
        /// The underlying <see cref="ContentFilter"/> content.
        /// </summary>
        private readonly ContentFilter content;

        /// <summary>
        /// The backing-field for the <see cref="OpcContentFilter.Elements"/> property.
        /// </summary>
        private readonly OpcContentFilterElementCollection handle;

        /// <summary>
        /// The backing-field for the <see cref="OpcContentFilter.Elements"/> property.
        /// </summary>
        private readonly OpcContentFilterElementReadOnlyCollection members;

        /// <summary>
        /// Define the top-most content filtering element.
        /// </summary>
        private ContentFilterElement root;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilter"/> class.
        /// </summary>
        /// <param name="elements">The collection of element nodes.</param>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="elements"/> property is <c>null</c>.</exception>
        public OpcContentFilter(params OpcContentFilterElement[] elements)
            : this((IEnumerable<OpcContentFilterElement>)elements)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilter"/> class.
        /// </summary>
        /// <param name="elements">The collection of element nodes.</param>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="elements"/> property is <c>null</c>.</exception>
        public OpcContentFilter(IEnumerable<OpcContentFilterElement> elements)
            : this()
        {
            // Null elements inside the sequence are rejected here as well as a null sequence, so
            // neither list ever holds a null entry.
            Guard.ThrowIfNullDeep(elements, nameof(elements), true);

            // The stack element list and the wrapper list are filled in step, so index i in
            // Elements matches index i in the underlying filter.
            var content_array = content.Elements;
            foreach (var element in elements)
            {
                content_array.Add(ContainerExtensions.GetContent<ContentFilterElement>(element));
                handle.Add(element);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilter"/> class.
        /// </summary>
        /// <param name="content">The underlying content filter to wrap.</param>
        /// <exception cref="ArgumentNullException">Thrown if the <paramref name="content"/> property is <c>null</c>.</exception>
        internal OpcContentFilter(ContentFilter content)
        {
            // A content filter whose Elements list is null would make the loop below throw, so the
            // argument is checked before it is stored.
            Guard.ThrowIfNullDeep(content, nameof(content), false);

            this.content = content;
            handle = new OpcContentFilterElementCollection();
            members = new OpcContentFilterElementReadOnlyCollection(handle);
            foreach (var element in this.content.Elements)
            {
                // Each wrapper shares the stack element rather than copying it, so later changes
                // to the filter show up through Elements.
                handle.Add(new OpcContentFilterElement(element));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilter"/> class.
        /// </summary>
        private OpcContentFilter()
            : this(new ContentFilter())
        {
        }

        ContentFilter IOpcContainer<ContentFilter>.Content => this.content;

        object IOpcContainer.Content => this.content;

        /// <summary>
        /// Gets the collection of content elements.
        /// </summary>
        /// <value>The collection of <see cref="OpcContentFilterElement"/>.</value>
        public OpcContentFilterElementReadOnlyCollection Elements => this.members;

        /// <summary>
        /// Returns a string that represents the current filter.
        /// </summary>
        /// <returns>A string that represents the current filter.</returns>
        public override string ToString()
        {
            return this.content.ToString();
        }

        /// <summary>
        /// Used by the &amp; operator when both sides are single elements; the result holds the two
        /// operands and the And node on top as root.
        /// </summary>
        internal static OpcContentFilter CreateAnd(OpcContentFilterElement left, OpcContentFilterElement right)
        {
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            var filter = new OpcContentFilter();
            // The filter starts empty, so Push first adds copies of both elements and then the And
            // node that refers to them.
            filter.Push(
                    FilterOperator.And,
                    ContainerExtensions.GetContent<ContentFilterElement>(left),
                    ContainerExtensions.GetContent<ContentFilterElement>(right));
            return filter;
        }

        internal static OpcContentFilter CreateOr(OpcContentFilterElement left, OpcContentFilterElement right)
        {
            Guard.ThrowIfNullDeep(left, nameof(left), false);
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            var filter = new OpcContentFilter();
            filter.Push(
                    FilterOperator.Or,
                    ContainerExtensions.GetContent<ContentFilterElement>(left),
                    ContainerExtensions.GetContent<ContentFilterElement>(right));
            return filter;
        }

        /// <summary>
        /// Combines the whole current tree with one more element under a new And node, which
        /// becomes the new root.
        /// </summary>
        internal void AddAnd(OpcContentFilterElement right)
        {
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            // root is only set by Push; on a filter built from an element list it stays null until
            // the first And or Or.
            Push(FilterOperator.And, this.root ?? this.content.Elements.FirstOrDefault(), ContainerExtensions.GetContent<ContentFilterElement>(right));
        }

        internal void AddOr(OpcContentFilterElement right)
        {
            Guard.ThrowIfNullDeep(right, nameof(right), false);

            Push(FilterOperator.Or, this.root ?? this.content.Elements.FirstOrDefault(), ContainerExtensions.GetContent<ContentFilterElement>(right));
        }

        /// <summary>
        /// Operands that are not yet in this filter are copied in first, so the new operator node
        /// only refers to elements that the filter holds.
        /// </summary>
        private void Push(FilterOperator @operator, ContentFilterElement oldParent, ContentFilterElement newParent)
        {
            var elements = content.Elements;
            // The check is by reference, so an element already taken into this filter is reused
            // instead of being added a second time.
            if (!elements.Contains(newParent))
            {
                // The copy keeps the operator and the operand bodies; the new copy is used as the
                // child from here on.
                newParent = content.Push(newParent.FilterOperator, newParent.FilterOperands.Select(filter => filter.Body).ToArray());
            }

            if (!elements.Contains(oldParent))
            {
                oldParent = content.Push(oldParent.FilterOperator, oldParent.FilterOperands.Select((filter) => filter.Body).ToArray());
            }

            // The new node refers to its children through ElementOperand indexes, so it has to be
            // pushed after them.
            this.root = content.Push(@operator, oldParent, newParent);
            // The newest root goes to the front of Elements, so the first wrapper always describes
            // the top of the tree while the stack keeps its own order.
            this.handle.Insert(0, new OpcContentFilterElement(this.root));
        }
    }
}

using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an analog signal node for a value of type <typeparamref name="T" /> with
    ///   an engineering unit in an OPC UA address space.
    /// </summary>
    /// <typeparam name="T">
    ///   The CLR type of the value of this node.
    /// </typeparam>
    public class OpcAnalogUnitNode<T> : OpcAnalogUnitNode
    {
        #region Factory Methods

        /// <summary>
        /// A static constructor runs once per closed type. The factories for
        /// AnalogUnitState&lt;int&gt; therefore exist only after OpcAnalogUnitNode&lt;int&gt; has
        /// been touched, and each T registers its own pair.
        /// </summary>
        static OpcAnalogUnitNode()
        {
            // Typed protocol state is mapped to the typed nested class with no parent, so it gets
            // the same value conversions as nodes built here.
            OpcNode.RegisterFactory<AnalogUnitState<T>>(context => new OpcUaAnalogUnitNode<T>(null));
            OpcNode.RegisterFactory<OpcUaAnalogUnitNode<T>>(context => new OpcUaAnalogUnitNode<T>(null));
        }
        #endregion
        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        public OpcAnalogUnitNode(OpcName name)
            : this(name, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        public OpcAnalogUnitNode(OpcName name, T value)
            : this(name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="id">
        ///   The defined identifier of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        public OpcAnalogUnitNode(OpcName name, OpcNodeId id)
            : this(name, id, default(T))
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="id">
        ///   The defined identifier of the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        public OpcAnalogUnitNode(OpcName name, OpcNodeId id, T value)
            : this((IOpcNode)null, name, id, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node where this node belongs to.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        public OpcAnalogUnitNode(IOpcNode parent, OpcName name)
            : this(parent, name, default(T))
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node where this node belongs to.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        public OpcAnalogUnitNode(IOpcNode parent, OpcName name, T value)
            : this(parent, name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node where this node belongs to.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="id">
        ///   The defined identifier of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        public OpcAnalogUnitNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default(T))
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node where this node belongs to.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="id">
        ///   The defined identifier of the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        public OpcAnalogUnitNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(TypeExtensions.CreateUaGeneric<AnalogUnitState, T>(typeof(OpcAnalogUnitNode<>.OpcUaAnalogUnitNode<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), null, parent, name, id)
        {
            // The content comes from CreateUaGeneric and is typed only as AnalogUnitState, so this
            // chain binds the private constructor that takes untyped state.
            this.InitializeVariableDefaultsByValue(value);
            // typeof(T) is used rather than the value's runtime type, so ranges are derived even
            // for default(T). For example, OpcAnalogUnitNode<double> built without a value still
            // gets the range for double. Unlike the untyped class, a null value does not skip this
            // step.
            this.InitializeValueRanges(typeof(T));
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="content">
        ///   The underlying <see cref="AnalogUnitState" /> that belongs to this node.
        /// </param>
        protected internal OpcAnalogUnitNode(AnalogUnitState<T> content)
            : this(content, null, content?.BrowseName.AsFixed())
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="content">
        ///   The underlying <see cref="AnalogUnitState" /> that belongs to this node.
        /// </param>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        protected internal OpcAnalogUnitNode(AnalogUnitState<T> content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        { }

        /// <summary>
        /// The typed-content overloads mirror the untyped ones. The name and id default to the
        /// content's browse name and node id.
        /// </summary>
        internal OpcAnalogUnitNode(AnalogUnitState<T> content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        { }

        /// <summary>
        /// The parent is taken from the content itself.
        /// </summary>
        internal OpcAnalogUnitNode(AnalogUnitState<T> content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        { }

        internal OpcAnalogUnitNode(AnalogUnitState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        { }

        /// <summary>
        /// This ends in the base without value defaults or range initialization, so the ranges come
        /// from the content or from Create.
        /// </summary>
        internal OpcAnalogUnitNode(AnalogUnitState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        protected OpcAnalogUnitNode(OpcNodeModel model, OpcName name)
            : this(model, name, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        protected OpcAnalogUnitNode(OpcNodeModel model, OpcName name, T value)
            : this(model, name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="id">
        ///   The defined identifier of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        protected OpcAnalogUnitNode(OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(model, name, id, default(T))
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="id">
        ///   The defined identifier of the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        protected OpcAnalogUnitNode(OpcNodeModel model, OpcName name, OpcNodeId id, T value)
            : this(model, null, name, id, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        /// <param name="parent">
        ///   The parent node where this node belongs to.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        protected OpcAnalogUnitNode(OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(model, parent, name, default(T))
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        /// <param name="parent">
        ///   The parent node where this node belongs to.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        protected OpcAnalogUnitNode(OpcNodeModel model, IOpcNode parent, OpcName name, T value)
            : this(model, parent, name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        /// <param name="parent">
        ///   The parent node where this node belongs to.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="id">
        ///   The defined identifier of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        protected OpcAnalogUnitNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(model, parent, name, id, default(T))
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode{T}" /> class.
        /// </summary>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        /// <param name="parent">
        ///   The parent node where this node belongs to.
        /// </param>
        /// <param name="name">
        ///   The name of the node.
        /// </param>
        /// <param name="id">
        ///   The defined identifier of the node.
        /// </param>
        /// <param name="value">
        ///   The initial value of the node.
        /// </param>
        /// <remarks>
        ///   <para>
        ///     For top-level nodes that are added to the root folder of an address space, the identifier
        ///     will be generated as a string using the fully-qualified name and the associated namespace
        ///     when the node is registered to the address space.
        ///   </para>
        ///   <para>
        ///     For a child node, the identifier will be generated as a string following the same
        ///     logic as for top-level nodes. The fully-qualified name of an inner child node
        ///     consists of all parent nodes' names separated by a slash (<c>/</c>).
        ///   </para>
        ///   <para>
        ///     To use a different identifier type like numeric or GUID or encoded which is either
        ///     opaque or byte string, you need to explicitly set the node identifier when
        ///     the node is created.
        ///   </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="name" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        ///   <paramref name="name" /> is an empty string.
        /// </exception>
        protected OpcAnalogUnitNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(TypeExtensions.CreateUaGeneric<AnalogUnitState, T>(typeof(OpcAnalogUnitNode<>.OpcUaAnalogUnitNode<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), model, parent, name, id)
        {
            // This follows the same order as the public typed constructor: defaults from the value
            // come first, then ranges from typeof(T).
            this.InitializeVariableDefaultsByValue(value);
            // The ranges depend only on T, never on whether value is null.
            this.InitializeValueRanges(typeof(T));
        }

        /// <summary>
        /// Reflection-built content is typed only as AnalogUnitState, so this overload is needed to
        /// accept it. Because it is private, only the chains in this class can pass untyped state.
        /// </summary>
        private OpcAnalogUnitNode(AnalogUnitState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        { }

        #endregion
        #region Properties

        /// <summary>
        ///   Gets the <see cref="OpcDataType" /> value that represents the CLR type of the value
        ///   of this node.
        /// </summary>
        /// <value>
        ///   The <see cref="OpcDataType" /> value that represents the CLR type of the value
        ///   of this node.
        /// </value>
        /// <remarks>
        ///   <para>
        ///     The default behavior of this property uses the generic type specification to describe the
        ///     data type of the value of this node. You can overwrite the data type based in the usage
        ///     depending on your implementation.
        ///   </para>
        ///   <para>
        ///     Reading data type information is only allowed if the information block of the node was not
        ///     previously requested by the OPC UA server. If the node is already exposed to the OPC UA
        ///     server you need explicit set the data type information if required before the node
        ///     is being read.
        ///   </para>
        /// </remarks>
        public override OpcDataType DataType
        {
            // A data type that was set explicitly always wins over the one derived from T.
            get
            {
                var dataType = base.DataType;

                // The data type is taken from T only when none was set; for example, T = double
                // yields the Double built-in type. The cast relies on OpcDataType sharing the
                // numeric values of BuiltInType.
                if (dataType == OpcDataType.Empty)
                {
                    dataType = (OpcDataType)TypeInfo.Construct(typeof(T).AsUaType()).BuiltInType;
                }

                return dataType;
            }
            // Once a data type is set here, the fallback to T no longer applies on later reads.
            set
            {
                base.DataType = value;
            }
        }

        /// <summary>
        ///   Gets or sets the value of the node.
        /// </summary>
        /// <value>
        ///   The value of the node.
        /// </value>
        /// <remarks>
        ///   To write a null value you need to explicitly overwrite the setter of this property and expose
        ///   the base setting with the null value as parameter.
        /// </remarks>
        public new T Value
        {
            // This is an unboxing cast. A stored value of another type throws
            // InvalidCastException, and a null stored value throws NullReferenceException when T
            // is a non-nullable value type.
            get => (T)base.Value;
            // T is boxed for the untyped base setter.
            set => base.Value = value;
        }

        #endregion
        #region Methods

        /// <summary>
        ///   Reads the current value of the <see cref="Value" /> property.
        /// </summary>
        /// <param name="context">
        ///   Provides additional information and state to the reader.
        /// </param>
        /// <returns>
        ///   The current value of the <see cref="Value" /> property.
        /// </returns>
        public T ReadGenericValue(OpcReadVariableValueContext context)
        {
            // The same cast rule as Value applies: ReadValue must return a T, or null only when T
            // allows it.
            return (T)this.ReadValue(context);
        }

        /// <summary>
        ///   Writes a value to the <see cref="Value" /> property.
        /// </summary>
        /// <param name="context">
        ///   Provides additional information and state to the writer.
        /// </param>
        /// <param name="value">
        ///   The value to write.
        /// </param>
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
        {
            // The value is widened to object for the untyped write. T constrains the caller, not
            // the stored object.
            this.WriteValue(context, value);
        }

        /// <summary>
        ///   Loads the default configuration for the properties of the item.
        /// </summary>
        protected override void InitializeDefaults()
        {
            // Base defaults run first and the T-specific defaults second, so the typed ones
            // overwrite any overlap.
            base.InitializeDefaults();

            // The variable defaults come from T, independent of any initial value.
            this.InitializeVariableDefaults<T>();
        }

        /// <summary>
        /// The data type is resolved from T and never from the current value.
        /// </summary>
        private protected override Type GetValueSystemType()
        {
            return typeof(T);
        }

        #endregion
        #region Nested Classes

        /// <summary>
        /// This is the typed counterpart of the untyped nested state, with the same read and write
        /// conversions. TData is the value type of the protocol state.
        /// </summary>
        internal class OpcUaAnalogUnitNode<TData> : AnalogUnitState<TData>
        {
            /// <summary>
            /// The protocol parent comes from parent.GetNodeState(); the factories pass a null
            /// parent.
            /// </summary>
            public OpcUaAnalogUnitNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                // The type argument must be the closed nested type for this outer T and this
                // TData.
                this.EnsureAwaitingProxy<OpcAnalogUnitNode<T>.OpcUaAnalogUnitNode<TData>>();
            }

            /// <summary>
            /// The base read runs first, with the index range and encoding applied. Only library
            /// container types are unwrapped afterwards, and the base status is returned unchanged.
            /// </summary>
            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                var statusCode = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                if (value != null)
                {
                    // Extract enclosed content if the internal type is wrapped by an OPC UA wrapper
                    var valueType = value.GetType();
                    var valueItemType = valueType;

                    // For arrays, the element type decides whether unwrapping applies.
                    if (valueType.IsArray)
                    {
                        valueItemType = valueType.GetElementType();
                    }

                    // The lookup by open generic name matches any closed IOpcContainer<X>. A type
                    // with two closed forms makes GetInterface throw AmbiguousMatchException, and
                    // types without one pass through.
                    var valueItemInterfaceType = valueItemType.GetInterface((typeof(IOpcContainer<>).FullName));

                    if (valueItemInterfaceType != null)
                    {
                        // The generic argument is the content type; for example, Foo[] with Foo :
                        // IOpcContainer<Bar> yields a Bar[] of equal length.
                        valueItemType = valueItemInterfaceType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueItems = (Array)value;
                            // A fresh array of the content type replaces the wrapper array, with
                            // every slot at the default until it is filled.
                            var outputValueItems = (Array)Activator.CreateInstance(valueItemType.MakeArrayType(), valueItems.Length);

                            for (int index = 0; index < valueItems.Length; index++)
                            {
                                // Null or non-matching items leave their slot at the default.
                                // SetValue throws InvalidCastException if a content does not fit
                                // the element type.
                                if (valueItems.GetValue(index) is IOpcContainer itemContainer)
                                {
                                    outputValueItems.SetValue(itemContainer.Content, index);
                                }
                            }

                            value = outputValueItems;
                        }
                        else
                        {
                            // A scalar that is not a container here becomes null instead of
                            // keeping the original object.
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return statusCode;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
            {
                // Only DataValue-typed variables are rewritten; other data types pass straight to
                // the base.
                if (this.DataType == DataTypeIds.DataValue)
                {
                    // An array of DataValue maps one-to-one to OpcValue. Null items stay null
                    // because they fail the pattern match.
                    if (value is DataValue[] outputValueItems)
                    {
                        var inputValueItems = new OpcValue[outputValueItems.Length];

                        for (int index = 0; index < outputValueItems.Length; index++)
                        {
                            if (outputValueItems[index] is DataValue outputValueItem)
                            {
                                inputValueItems[index] = new OpcValue(outputValueItem);
                            }
                        }

                        value = inputValueItems;
                    }
                    else if (value is DataValue outputValue)
                    {
                        value = new OpcValue(outputValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Every other value is wrapped too, so the base only receives null, OpcValue
                        // instances, or arrays of them, for this data type.
                        value = new OpcValue(value);
                    }
                }

                // The index range, status and timestamp are forwarded as received; only the value
                // may differ.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }
        }

        #endregion
    }
}

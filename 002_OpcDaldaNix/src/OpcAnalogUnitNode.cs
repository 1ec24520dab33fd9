using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an analog signal node for an analog value with an engineering unit
    ///   in an OPC UA address space.
    /// </summary>
    [OpcNodeType(17497u)]
    public partial class OpcAnalogUnitNode : OpcDataItemNode
        , IOpcNodeContainer<AnalogUnitState>
        , IOpcContainer<AnalogUnitState>

    {
        #region Fields

        private OpcEngineeringUnitInfo engineeringUnit;
        private OpcEngineeringUnitInfoPropertyNode engineeringUnitNode;
        private OpcValueRange engineeringUnitRange;
        private OpcValueRangePropertyNode engineeringUnitRangeNode;
        private OpcValueRange instrumentRange;
        private OpcValueRangePropertyNode instrumentRangeNode;

        #endregion
        #region Factory Methods

        /// <summary>
        /// A static constructor runs once, before the first use of this class, so these factories
        /// are registered only after the type has been touched.
        /// </summary>
        static OpcAnalogUnitNode()
        {
            // State created as a plain AnalogUnitState is mapped to the nested class, so nodes
            // materialized from protocol state also get the read and write conversions.
            OpcNode.RegisterFactory<AnalogUnitState>(context => new OpcUaAnalogUnitNode(null));
            OpcNode.RegisterFactory<OpcUaAnalogUnitNode>(context => new OpcUaAnalogUnitNode(null));
        }

        #endregion
        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        public OpcAnalogUnitNode(OpcName name, object value)
            : this(name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
            : this(name, id, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        public OpcAnalogUnitNode(OpcName name, OpcNodeId id, object value)
            : this((IOpcNode)null, name, id, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
            : this(parent, name, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        public OpcAnalogUnitNode(IOpcNode parent, OpcName name, object value)
            : this(parent, name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
            : this(parent, name, id, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        public OpcAnalogUnitNode(IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new OpcUaAnalogUnitNode(parent), null, parent, name, id)
        {
            // Defaults are taken from the value first; the ranges follow only when a value is
            // given.
            this.InitializeVariableDefaultsByValue(value);

            // The runtime type is used, so a boxed int such as 42 selects the range for int. A
            // null value leaves both ranges unset, and Create later derives them from the data
            // type id.
            var valueType = value?.GetType();

            if (valueType != null)
            {
                this.InitializeValueRanges(valueType);
            }
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
        /// </summary>
        /// <param name="content">
        ///   The underlying <see cref="AnalogUnitState" /> that belongs to this node.
        /// </param>
        protected internal OpcAnalogUnitNode(AnalogUnitState content)
            : this(content, null, content?.BrowseName.AsFixed())
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
        /// </summary>
        /// <param name="content">
        ///   The underlying <see cref="AnalogUnitState" /> that belongs to this node.
        /// </param>
        /// <param name="model">
        ///   The model of the node.
        /// </param>
        protected internal OpcAnalogUnitNode(AnalogUnitState content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// The name and id default to the content's browse name and node id.
        /// </summary>
        internal OpcAnalogUnitNode(AnalogUnitState content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        { }

        internal OpcAnalogUnitNode(AnalogUnitState content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        { }

        internal OpcAnalogUnitNode(AnalogUnitState content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        { }

        /// <summary>
        /// All content-based constructors end here. This path never applies value defaults or
        /// ranges, so the ranges come only from the content or from Create.
        /// </summary>
        internal OpcAnalogUnitNode(AnalogUnitState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        protected OpcAnalogUnitNode(OpcNodeModel model, OpcName name, object value)
            : this(model, name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
            : this(model, name, id, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        protected OpcAnalogUnitNode(OpcNodeModel model, OpcName name, OpcNodeId id, object value)
            : this(model, null, name, id, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
            : this(model, parent, name, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        protected OpcAnalogUnitNode(OpcNodeModel model, IOpcNode parent, OpcName name, object value)
            : this(model, parent, name, null, value)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
            : this(model, parent, name, id, null)
        { }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcAnalogUnitNode" /> class.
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
        protected OpcAnalogUnitNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new OpcUaAnalogUnitNode(parent), model, parent, name, id)
        {
            // This follows the same order as the public constructor: defaults from the value come
            // first, then the ranges.
            this.InitializeVariableDefaultsByValue(value);

            // With a null value, no type is known and the ranges are left for Create to derive.
            var valueType = value?.GetType();

            if (valueType != null)
            {
                this.InitializeValueRanges(valueType);
            }
        }

        #endregion
        #region IOpcContainer Members

        /// <summary>
        /// The explicit implementation exposes the protocol state, typed as AnalogUnitState, to
        /// code working through IOpcContainer.
        /// </summary>
        AnalogUnitState IOpcContainer<AnalogUnitState>.Content
            => this.GetContent<AnalogUnitState>();

        #endregion
        #region Properties

        /// <summary>
        ///   Gets an information block that describes the units for an <see cref="OpcDataItemNode" />
        ///   that represents an analog or discrete value.
        /// </summary>
        /// <value>
        ///   An information block that describes the units for this value.
        ///   The default is <see langword="null" />.
        /// </value>
        public OpcEngineeringUnitInfo EngineeringUnit
        {
            // Before initialization, only the cached field is returned. Afterwards, every read
            // resynchronizes the cache from the protocol property, so values changed on the
            // protocol side are seen here.
            get
            {
                if (this.IsInitialized)
                {
                    var engineeringUnitsUaProperty = this.GetContent<AnalogUnitState>()?.EngineeringUnits?.Value;

                    if (this.engineeringUnit.GetContent() != engineeringUnitsUaProperty)
                    {
                        // An implicit conversion wraps the stack's value in the library type. The
                        // cache is replaced only when the contents differ.
                        this.engineeringUnit = engineeringUnitsUaProperty;
                    }
                }

                return this.engineeringUnit;
            }
            // Before initialization, the value is only cached, and Create later writes it into the
            // property. After initialization, it is written through to the property if one exists;
            // otherwise it stays in the cache alone.
            set
            {
                if (this.IsInitialized)
                {
                    var engineeringUnitsUaProperty = this.GetContent<AnalogUnitState>()?.EngineeringUnits;

                    if (engineeringUnitsUaProperty != null)
                    {
                        engineeringUnitsUaProperty.Value = value.GetContent();
                    }
                }

                // The cache is updated in every case so that the getter has a value before
                // initialization.
                this.engineeringUnit = value;
            }
        }

        /// <summary>
        ///   Gets an underlying node that represents a mandatory
        ///   property of the OPC UA of type <b>EngineeringUnits</b>.
        /// </summary>
        /// <value>
        ///   An instance of <see cref="OpcEngineeringUnitInfoPropertyNode" />
        ///   that represents the underlying node.
        ///   The default is <see langword="null" />.
        /// </value>
        public OpcEngineeringUnitInfoPropertyNode EngineeringUnitNode
        {
            // This getter is not gated by IsInitialized. The wrapper is rebuilt whenever the
            // underlying property state differs from the one it wraps, and it becomes null when
            // the property is absent.
            get
            {
                var engineeringUnitsUaProperty = this.GetContent<AnalogUnitState>()?.EngineeringUnits;

                if (this.engineeringUnitNode.GetContent() != engineeringUnitsUaProperty)
                {
                    if (engineeringUnitsUaProperty == null)
                    {
                        this.engineeringUnitNode = null;
                    }
                    else
                    {
                        this.engineeringUnitNode = new OpcEngineeringUnitInfoPropertyNode(engineeringUnitsUaProperty);
                    }
                }

                return this.engineeringUnitNode;
            }
        }

        /// <summary>
        ///   Gets the lowest and highest value that can possibly be returned by the hardware for this node.
        /// </summary>
        /// <value>
        ///   The lowest and highest value that can possibly be returned by the hardware for this node.
        ///   The default is <see langword="null" />.
        /// </value>
        public OpcValueRange EngineeringUnitRange
        {
            // This follows the same sync rule as EngineeringUnit: the cache is used alone before
            // initialization and is refreshed from the EURange property afterwards.
            get
            {
                if (this.IsInitialized)
                {
                    var euRangeUaProperty = this.GetContent<AnalogUnitState>()?.EURange?.Value;

                    if (this.engineeringUnitRange.GetContent() != euRangeUaProperty)
                    {
                        this.engineeringUnitRange = euRangeUaProperty;
                    }
                }

                return this.engineeringUnitRange;
            }
            // This is the same write-through rule as EngineeringUnit; with no EURange property,
            // the range lives only in the cache.
            set
            {
                if (this.IsInitialized)
                {
                    var euRangeUaProperty = this.GetContent<AnalogUnitState>()?.EURange;

                    if (euRangeUaProperty != null)
                    {
                        euRangeUaProperty.Value = value.GetContent();
                    }
                }

                this.engineeringUnitRange = value;
            }
        }

        /// <summary>
        ///   Gets an underlying node that represents a mandatory 
        ///   property of the OPC UA of type <b>Range</b>.
        /// </summary>
        /// <value>
        ///   An instance of <see cref="OpcValueRangePropertyNode" />
        ///   that represents the underlying node.
        ///   The default is <see langword="null" />.
        /// </value>
        public OpcValueRangePropertyNode EngineeringUnitRangeNode
        {
            // The wrapper is rebuilt, or reset to null, whenever the EURange property state object
            // changes.
            get
            {
                var euRangeUaProperty = this.GetContent<AnalogUnitState>()?.EURange;

                if (this.engineeringUnitRangeNode.GetContent() != euRangeUaProperty)
                {
                    if (euRangeUaProperty == null)
                    {
                        this.engineeringUnitRangeNode = null;
                    }
                    else
                    {
                        this.engineeringUnitRangeNode = new OpcValueRangePropertyNode(euRangeUaProperty);
                    }
                }

                return this.engineeringUnitRangeNode;
            }
        }

        /// <summary>
        ///   Gets the highest and lowest value returned by a sensor or instrument.
        /// </summary>
        /// <value>
        ///   The lowest and highest value that can possibly be returned by a sensor or instrument connected
        ///   to this node in an OPC UA address space.
        ///   The default is <see langword="null" />.
        /// </value>
        public OpcValueRange InstrumentRange
        {
            // The cache is used alone before initialization and is refreshed from the
            // InstrumentRange property on every read afterwards.
            get
            {
                if (this.IsInitialized)
                {
                    var instrumentRangeUaProperty = this.GetContent<AnalogUnitState>()?.InstrumentRange?.Value;

                    if (this.instrumentRange.GetContent() != instrumentRangeUaProperty)
                    {
                        this.instrumentRange = instrumentRangeUaProperty;
                    }
                }

                return this.instrumentRange;
            }
            // The value is written through to the InstrumentRange property once initialized and is
            // cached in every case.
            set
            {
                if (this.IsInitialized)
                {
                    var instrumentRangeUaProperty = this.GetContent<AnalogUnitState>()?.InstrumentRange;

                    if (instrumentRangeUaProperty != null)
                    {
                        instrumentRangeUaProperty.Value = value.GetContent();
                    }
                }

                this.instrumentRange = value;
            }
        }

        /// <summary>
        ///   Gets an underlying node that represents a mandatory
        ///   property of the OPC UA of type <b>Range</b>.
        /// </summary>
        /// <value>
        ///   An instance of <see cref="OpcValueRangePropertyNode" />
        ///   that represents the underlying node.
        ///   The default is <see langword="null" />.
        /// </value>
        public OpcValueRangePropertyNode InstrumentRangeNode
        {
            // The wrapper follows the InstrumentRange property state object and is null while that
            // property is absent.
            get
            {
                var instrumentRangeUaProperty = this.GetContent<AnalogUnitState>()?.InstrumentRange;

                if (this.instrumentRangeNode.GetContent() != instrumentRangeUaProperty)
                {
                    if (instrumentRangeUaProperty == null)
                    {
                        this.instrumentRangeNode = null;
                    }
                    else
                    {
                        this.instrumentRangeNode = new OpcValueRangePropertyNode(instrumentRangeUaProperty);
                    }
                }

                return this.instrumentRangeNode;
            }
        }

        /// <summary>
        /// This type definition is used when none is given explicitly.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcVariableTypes.AnalogUnitId;

        #endregion
        #region Methods

        /// <summary>
        /// Create uses this when no range was set; the range comes from the node's DataTypeId. When
        /// Of returns null, both ranges keep their current values.
        /// </summary>
        internal void InitializeValueRanges()
        {
            var valueRange = OpcValueRange.Of(this.DataTypeId);

            if (valueRange != null)
            {
                // Both ranges receive the same result, so a new node reports equal engineering and
                // instrument ranges until one of them is set separately.
                this.EngineeringUnitRange = valueRange;
                this.InstrumentRange = valueRange;
            }
        }

        /// <summary>
        /// This overload is for callers that have a CLR type. The type selects the range instead of
        /// the data type id.
        /// </summary>
        internal void InitializeValueRanges(Type valueType)
        {
            var valueRange = OpcValueRange.Of(valueType);

            if (valueRange != null)
            {
                this.EngineeringUnitRange = valueRange;
                this.InstrumentRange = valueRange;
            }
        }

        /// <summary>
        /// The three property names resolve through the syncing node getters, so callers get a
        /// wrapper that matches the current property state. A matching name returns that getter's
        /// result even when it is null, and base is not asked.
        /// </summary>
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            if (name == ChildEngineeringUnitNodeName)
            {
                return this.EngineeringUnitNode;
            }
            if (name == ChildEngineeringUnitRangeNodeName)
            {
                return this.EngineeringUnitRangeNode;
            }
            if (name == ChildInstrumentRangeNodeName)
            {
                return this.InstrumentRangeNode;
            }

            return base.FindChildNode(context, name);
        }

        /// <summary>
        /// base.Create must run first so that the content and its property states exist before they
        /// are read below.
        /// </summary>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            // Ranges are derived from the data type id only when neither range was set beforehand.
            // Setting just one of them before creation suppresses the derivation for the other.
            if (this.engineeringUnitRange == null &&
                this.instrumentRange == null)
            {
                this.InitializeValueRanges();
            }

            var analogUnitUaState = this.GetContent<AnalogUnitState>();

            // EnsureModellingDirective may return null. In that case no wrapper node is built, and
            // the cached field keeps whatever it held.
            var engineeringUnitUaProperty = this.EnsureModellingDirective(analogUnitUaState.EngineeringUnits, ChildEngineeringUnitNodeName);
            if (engineeringUnitUaProperty != null)
            {
                // This wrapper gets the child model, browse name and child node id. The lazy
                // getter instead wraps the property state alone.
                this.engineeringUnitNode = new OpcEngineeringUnitInfoPropertyNode(engineeringUnitUaProperty, this.ChildModel(engineeringUnitUaProperty.BrowseName), engineeringUnitUaProperty.BrowseName, this.GetChildNodeId(engineeringUnitUaProperty));
                // A value set before creation wins and is written into the property. Otherwise,
                // the property's existing value is adopted into the cache.
                if (this.engineeringUnit == null)
                {
                    this.engineeringUnit = this.engineeringUnitNode.Value;
                }
                else
                {
                    this.engineeringUnitNode.Value = this.engineeringUnit;
                }
            }

            // The same rule applies to the engineering range. When the derivation above ran, the
            // field is already set, so the derived range is written into the property.
            var euRangeUaProperty = this.EnsureModellingDirective(analogUnitUaState.EURange, ChildEngineeringUnitRangeNodeName);
            if (euRangeUaProperty != null)
            {
                this.engineeringUnitRangeNode = new OpcValueRangePropertyNode(euRangeUaProperty, this.ChildModel(euRangeUaProperty.BrowseName), euRangeUaProperty.BrowseName, this.GetChildNodeId(euRangeUaProperty));
                if (this.engineeringUnitRange == null)
                {
                    this.engineeringUnitRange = this.engineeringUnitRangeNode.Value;
                }
                else
                {
                    this.engineeringUnitRangeNode.Value = this.engineeringUnitRange;
                }
            }

            // The instrument range follows the same rule. After a derivation, both properties
            // receive the same derived range.
            var instrumentRangeUaProperty = this.EnsureModellingDirective(analogUnitUaState.InstrumentRange, ChildInstrumentRangeNodeName);
            if (instrumentRangeUaProperty != null)
            {
                this.instrumentRangeNode = new OpcValueRangePropertyNode(instrumentRangeUaProperty, this.ChildModel(instrumentRangeUaProperty.BrowseName), instrumentRangeUaProperty.BrowseName, this.GetChildNodeId(instrumentRangeUaProperty));
                if (this.instrumentRange == null)
                {
                    this.instrumentRange = this.instrumentRangeNode.Value;
                }
                else
                {
                    this.instrumentRangeNode.Value = this.instrumentRange;
                }
            }
        }

        #endregion
        #region Nested Classes

        /// <summary>
        /// This is the protocol-side state behind the node. It adds the conversions between library
        /// wrapper types and the stack's types on every read and write of the value attribute.
        /// </summary>
        internal class OpcUaAnalogUnitNode : AnalogUnitState
        {
            /// <summary>
            /// The protocol parent comes from parent.GetNodeState(). The factories in the static
            /// constructor pass a null parent.
            /// </summary>
            public OpcUaAnalogUnitNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                // The type argument must be this exact nested type. The typed variant passes its
                // own nested type instead.
                this.EnsureAwaitingProxy<OpcAnalogUnitNode.OpcUaAnalogUnitNode>();
            }

            /// <summary>
            /// This runs after the stack has produced the value, so any index range and encoding
            /// that the base applies are already in effect. This override only unwraps library
            /// container types into their protocol content. It returns the base status unchanged
            /// even when it replaces the value.
            /// </summary>
            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                var statusCode = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                if (value != null)
                {
                    // Extract enclosed content if the internal type is wrapped by an OPC UA wrapper
                    var valueType = value.GetType();
                    var valueItemType = valueType;

                    // For arrays, the element type decides whether unwrapping applies. A scalar is
                    // checked by its own type.
                    if (valueType.IsArray)
                    {
                        valueItemType = valueType.GetElementType();
                    }

                    // The lookup uses the name of the open generic interface, so it matches
                    // whichever closed IOpcContainer<X> the item type implements. If a type
                    // implements two closed forms, GetInterface throws AmbiguousMatchException.
                    // Types without the interface pass through untouched.
                    var valueItemInterfaceType = valueItemType.GetInterface((typeof(IOpcContainer<>).FullName));

                    if (valueItemInterfaceType != null)
                    {
                        // The single generic argument is the content type. For example, a Foo[]
                        // whose items implement IOpcContainer<Bar> becomes a Bar[] of the same
                        // length.
                        valueItemType = valueItemInterfaceType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueItems = (Array)value;
                            // A new array is built with the content type as its element type, so
                            // clients never see the wrapper type. Each slot stays at the element
                            // default until it is filled below.
                            var outputValueItems = (Array)Activator.CreateInstance(valueItemType.MakeArrayType(), valueItems.Length);

                            for (int index = 0; index < valueItems.Length; index++)
                            {
                                // Null items, and items that fail the pattern match, leave their
                                // slot at the default, so the output always has the input's
                                // length. SetValue throws InvalidCastException if a content object
                                // does not fit the element type.
                                if (valueItems.GetValue(index) is IOpcContainer itemContainer)
                                {
                                    outputValueItems.SetValue(itemContainer.Content, index);
                                }
                            }

                            value = outputValueItems;
                        }
                        else
                        {
                            // A scalar that fails the cast becomes null here rather than staying
                            // as the original object.
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return statusCode;
            }

            /// <summary>
            /// Only variables whose DataType is the DataValue type id are rewritten. For every
            /// other data type, the value reaches the base untouched.
            /// </summary>
            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
            {
                if (this.DataType == DataTypeIds.DataValue)
                {
                    // An array of DataValue becomes an OpcValue array of the same length; for
                    // example, three DataValue items give an OpcValue[3]. Null items fail the
                    // pattern match and stay null in the new array.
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
                        // Any other object is wrapped as well, so a DataValue-typed variable only
                        // ever passes null, OpcValue instances, or arrays of them, to the base.
                        value = new OpcValue(value);
                    }
                }

                // The index range, status and timestamp are passed through as received; only the
                // value may have been replaced.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }
        }

        #endregion
    }
}

using System;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC node container of the type
    /// <see cref="DiscreteItemState"/>, <see cref="OpcUaDiscreteItemNode"/>
    /// or their assignable aliases.
    /// </summary>
    /// 
    /// <remarks>
    /// Do not inherit from this class, inherit from
    /// <see cref="OpcDiscreteItemNode{T}"/> instead.
    /// </remarks>
    ///
    /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
    [OpcNodeType(2372u)]
    public abstract class OpcDiscreteItemNode :
        OpcDataItemNode,
        IOpcNodeContainer<DiscreteItemState>
    {
        /// <summary>
        /// Registers how the node system builds the underlying state for this node type. The static
        /// constructor runs once, before the first instance is created or a static member is used.
        /// </summary>
        static OpcDiscreteItemNode()
        {
            // A request for a plain DiscreteItemState also yields the proxy subclass, so the read
            // and write conversions below apply to states the node system creates itself. These
            // factories supply no parent.
            OpcNode.RegisterFactory<DiscreteItemState>(
                context => new OpcUaDiscreteItemNode(null));

            // The proxy is registered under its own type as well, so a lookup by either type ends
            // in the same kind of state.
            OpcNode.RegisterFactory<OpcUaDiscreteItemNode>(
                context => new OpcUaDiscreteItemNode(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with a name but without a value.
        /// </summary>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The browse name that contains a namespace index and a browse name
        /// string of this node.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="model"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="name"/> is <see langword="null"/>.</para>
        /// </exception>
        ///
        /// <exception cref="OpcException">
        /// <paramref name="model"/> cannot be resolved from the <see cref="OpcContext.Current"/>.
        /// </exception>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, OpcName name)
            : this(model, name, default(OpcNodeId))
        {
            // resolve all values from base constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with a name and a value.
        /// </summary>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The browse name that contains a namespace index and a browse name
        /// string of this node.
        /// </param>
        ///
        /// <param name="value">
        /// The initial value of <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        /// property, or <see langword="null"/> if the default value of the
        /// generic type <typeparamref name="T"/> should be used.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="model"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="name"/> is <see langword="null"/>.</para>
        /// </exception>
        ///
        /// <exception cref="OpcException">
        /// <paramref name="model"/> cannot be resolved from the <see cref="OpcContext.Current"/>.
        /// </exception>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, OpcName name, object value)
            : this(model, name, default(OpcNodeId), value)
        {
            // resolve all values from base constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with a name and an identifier, but without a value.
        /// </summary>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The browse name that contains a namespace index and a browse name
        /// string of this node.
        /// </param>
        ///
        /// <param name="id">
        /// The node identifier, or <see langword="null"/> if the
        /// <see cref="OpcNodeId.Null"/> id should be used.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="model"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="name"/> is <see langword="null"/>.</para>
        /// </exception>
        ///
        /// <exception cref="OpcException">
        /// <paramref name="model"/> cannot be resolved from the <see cref="OpcContext.Current"/>.
        /// </exception>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.NodeId"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(model, name, id, null)
        {
            // resolve all values from base constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with a name, an identifier and a value.
        /// </summary>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The browse name that contains a namespace index and a browse name
        /// string of this node.
        /// </param>
        ///
        /// <param name="id">
        /// The node identifier, or <see langword="null"/> if the
        /// <see cref="OpcNodeId.Null"/> id should be used.
        /// </param>
        ///
        /// <param name="value">
        /// The initial value of <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        /// property, or <see langword="null"/> if the default value of the
        /// generic type <typeparamref name="T"/> should be used.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="model"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="name"/> is <see langword="null"/>.</para>
        /// </exception>
        ///
        /// <exception cref="OpcException">
        /// <paramref name="model"/> cannot be resolved from the <see cref="OpcContext.Current"/>.
        /// </exception>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.NodeId"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, OpcName name, OpcNodeId id, object value)
            : this(model, default(IOpcNode), name, id, value)
        {
            // resolve all values from base constructors
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with a parent and with a name but without a value.
        /// </summary>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="parent">
        /// The interface of the parent object that defines the value of the
        /// <see cref="Parent"/> property, or <see langword="null"/> if the
        /// current server should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The browse name that contains a namespace index and a browse name
        /// string of this node.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="model"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para><paramref name="name"/> is <see langword="null"/>.</para>
        /// </exception>
        ///
        /// <exception cref="OpcException">
        /// <paramref name="model"/> cannot be resolved from the <see cref="OpcContext.Current"/>.
        /// </exception>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(model, parent, name, default(object))
        {
            // resolve all values from base constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with a parent, with a name and with a value.
        /// </summary>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="parent">
        /// The interface of the parent object that defines the value of the
        /// <see cref="Parent"/> property, or <see langword="null"/> if the
        /// current server should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The browse name that contains a namespace index and a browse name
        /// string of this node.
        /// </param>
        ///
        /// <param name="value">
        /// The initial value of <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        /// property, or <see langword="null"/> if the default value of the
        /// generic type <typeparamref name="T"/> should be used.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// or <see langword="null"/>, such as <paramref name="model"/> or
        /// <paramref name="name"/>.
        /// </exception>
        ///
        /// <exception cref="OpcException">
        /// <paramref name="model"/> cannot be resolved from the <see cref="OpcContext.Current"/>.
        /// </exception>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, IOpcNode parent, OpcName name, object value)
            : this(model, parent, name, null, value)
        {
            // resolve all values from base constructors
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with a parent, with a name and with the identifier, but
        /// without a value.
        /// </summary>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="parent">
        /// The interface of the parent object that defines the value of the
        /// <see cref="Parent"/> property, or <see langword="null"/> if the
        /// current server should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The browse name that contains a namespace index and a browse name
        /// string of this node.
        /// </param>
        ///
        /// <param name="id">
        /// The node identifier, or <see langword="null"/> if the
        /// <see cref="OpcNodeId.Null"/> id should be used.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// or <see langword="null"/>, such as <paramref name="model"/> or
        /// <paramref name="name"/>.
        /// </exception>
        ///
        /// <exception cref="OpcException">
        /// <paramref name="model"/> cannot be resolved from the <see cref="OpcContext.Current"/>.
        /// </exception>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.NodeId"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(model, parent, name, id, null)
        {
            // resolve all values from base constructors
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with a parent, with a name, with an identifier and with a
        /// value.
        /// </summary>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="parent">
        /// The interface of the parent object that defines the value of the
        /// <see cref="Parent"/> property, or <see langword="null"/> if the
        /// current server should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The browse name that contains a namespace index and a browse name
        /// string of this node.
        /// </param>
        ///
        /// <param name="id">
        /// The node identifier, or <see langword="null"/> if the
        /// <see cref="OpcNodeId.Null"/> id should be used.
        /// </param>
        ///
        /// <param name="value">
        /// The initial value of <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        /// property, or <see langword="null"/> if the default value of the
        /// generic type <typeparamref name="T"/> should be used.
        /// </param>
        ///
        /// <exception cref="ArgumentNullException">
        /// or <see langword="null"/>, such as <paramref name="model"/> or
        /// <paramref name="name"/>.
        /// </exception>
        ///
        /// <exception cref="OpcException">
        /// <paramref name="model"/> cannot be resolved from the <see cref="OpcContext.Current"/>.
        /// </exception>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.NodeId"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : base(new OpcUaDiscreteItemNode(parent), model, parent, name, id)
        {
            // This runs only after the base constructor has attached the new OpcUaDiscreteItemNode
            // as content, so the initial value is applied to that state. The parent was already
            // handed to the state when it was created in the base call.
            this.InitializeVariableDefaultsByValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with the specified value of the Content property.
        /// </summary>
        ///
        /// <param name="content">
        /// The value of the <see cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        /// property.
        /// </param>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        protected internal OpcDiscreteItemNode(DiscreteItemState content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with the specified value of the Content, Node model properties.
        /// </summary>
        ///
        /// <param name="content">
        /// The value of the <see cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        /// property.
        /// </param>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="P:Opc.DaldaNix.OpcNode.Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        protected internal OpcDiscreteItemNode(DiscreteItemState content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with the specified value of the Content, Node model, Name
        /// properties.
        /// </summary>
        ///
        /// <param name="content">
        /// The value of the <see cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        /// property.
        /// </param>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="P:Opc.DaldaNix.OpcNode.Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The value of the <see cref="P:Opc.DaldaNix.OpcNode.Name"/> property.
        /// </param>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        protected internal OpcDiscreteItemNode(DiscreteItemState content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with the specified value of the Content, Node model, Name, Id
        /// properties.
        /// </summary>
        ///
        /// <param name="content">
        /// The value of the <see cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        /// property.
        /// </param>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="P:Opc.DaldaNix.OpcNode.Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The value of the <see cref="P:Opc.DaldaNix.OpcNode.Name"/> property.
        /// </param>
        ///
        /// <param name="id">
        /// The value of the <see cref="P:Opc.DaldaNix.OpcNode.Id"/> property.
        /// </param>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        protected internal OpcDiscreteItemNode(DiscreteItemState content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with the specified value of the Content, Node model, Parent
        /// interface, Name properties.
        /// </summary>
        ///
        /// <param name="content">
        /// The value of the <see cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        /// property.
        /// </param>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="P:Opc.DaldaNix.OpcNode.Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="parent">
        /// The interface of the parent object that defines the value of the
        /// <see cref="P:Opc.DaldaNix.OpcNode.Parent"/> property, or <see langword="null"/>
        /// if the current server should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The value of the <see cref="P:Opc.DaldaNix.OpcNode.Name"/> property.
        /// </param>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        protected internal OpcDiscreteItemNode(DiscreteItemState content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode"/>
        /// class with the specified value of the Content, Node model, Parent
        /// interface, Name, Id properties.
        /// </summary>
        ///
        /// <param name="content">
        /// The value of the <see cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        /// property.
        /// </param>
        ///
        /// <param name="model">
        /// The node model that defines the value of the <see cref="P:Opc.DaldaNix.OpcNode.Model"/>
        /// property, or <see langword="null"/> if the default node model of
        /// this node should be used.
        /// </param>
        ///
        /// <param name="parent">
        /// The interface of the parent object that defines the value of the
        /// <see cref="P:Opc.DaldaNix.OpcNode.Parent"/> property, or <see langword="null"/>
        /// if the current server should be used.
        /// </param>
        ///
        /// <param name="name">
        /// The value of the <see cref="P:Opc.DaldaNix.OpcNode.Name"/> property.
        /// </param>
        ///
        /// <param name="id">
        /// The value of the <see cref="P:Opc.DaldaNix.OpcNode.Id"/> property.
        /// </param>
        ///
        /// <seealso cref="T:Opc.DaldaNix.OpcDiscreteItemNode{T}"/>
        /// <seealso cref="P:Opc.DaldaNix.IOpcNodeContainer.Content"/>
        protected internal OpcDiscreteItemNode(DiscreteItemState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
            // this constructor exists because this class can be nested into
            // other classes
        }

        #region IOpcNodeContainer and IOpcContainer

        /// <summary>
        /// Explicit implementation, so this typed Content is visible only through
        /// IOpcContainer&lt;DiscreteItemState&gt;.
        /// </summary>
        DiscreteItemState IOpcContainer<DiscreteItemState>.Content
            => GetContent<DiscreteItemState>();

        #endregion

        /// <summary>
        /// Gets the identifier of the default type definition of this node.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcVariableTypes.DiscreteItemId;

        #region OpcUaDiscreteItemNode implementation

        /// <summary>
        /// This proxy state stands behind every OpcDiscreteItemNode. On read it turns IOpcContainer
        /// values into their UA content, and on write it wraps DataValue input in OpcValue, so the
        /// stack and the .NET side each get the form they handle.
        /// </summary>
        internal class OpcUaDiscreteItemNode : DiscreteItemState
        {
            #region Constructors and Destructors

            /// <summary>
            /// The parent's node state becomes the parent of this state. The factories above pass a
            /// null parent.
            /// </summary>
            public OpcUaDiscreteItemNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                this.EnsureAwaitingProxy<OpcUaDiscreteItemNode>();
            }

            #endregion

            #region Protected Methods

            /// <summary>
            /// The base read runs first, so the index range and data encoding are already applied
            /// and the status code is final. Only the value is rewritten afterwards, and the result
            /// is returned unchanged.
            /// </summary>
            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                // fixes reading for derived types that inherit from IOpcContainer
                if (value != null)
                {
                    // Arrays and single values are told apart by the runtime type of the value,
                    // not by the node's value rank.
                    var valueType = value.GetType();

                    // is the actual value a .NET array
                    var arrayType = valueType;
                    // For an array the element type decides whether a conversion is needed: an X[]
                    // is checked as X.
                    if (valueType.IsArray)
                        arrayType = valueType.GetElementType();

                    // The interface is looked up by its simple name, IOpcContainer`1, which
                    // matches any construction of the generic interface. A type that implements
                    // more than one construction makes GetInterface throw an
                    // AmbiguousMatchException.
                    var containerType = arrayType.GetInterface(typeof(IOpcContainer<>).Name);
                    // Values that are not containers, such as UA structures and scalars, pass
                    // through unchanged.
                    if (containerType != null)
                    {
                        // value is IOpcContainer for sure, however
                        // this node may expect the OPC UA Structure instead
                        arrayType = containerType.GetGenericArguments()[0];

                        // fix for nested OPC nodes / variables
                        if (valueType.IsArray)
                        {
                            // Only arrays reach this branch, so this cast always succeeds.
                            var fromArray = (Array)value;
                            // The new array is one-dimensional, of the content type, with the same
                            // length. For example, three X elements, where X implements
                            // IOpcContainer<S>, become an S[3].
                            var toArray = (Array)Activator.CreateInstance(arrayType.MakeArrayType(), fromArray.Length);

                            for (int i = 0; i < fromArray.Length; i++)
                            {
                                // Null elements, and elements that are not IOpcContainer, stay at
                                // the default of the new array, which is null for a reference
                                // content type.
                                if (fromArray.GetValue(i) is IOpcContainer item)
                                    toArray.SetValue(item.Content, i);
                            }

                            value = toArray;
                        }
                        else
                        {
                            // value is required to be the UA structure
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// Only a node whose DataType is DataValue is touched. For any other data type the
            /// value goes to the base write exactly as it came in.
            /// </summary>
            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
            {
                // fixes support for the OpcValue where there is
                // no implicit conversion from it to DataValue
                if (DataType == DataTypeIds.DataValue)
                {
                    // A DataValue array becomes an OpcValue array of equal length, element by
                    // element. For example, [dv0, null, dv2] becomes [OpcValue(dv0), null,
                    // OpcValue(dv2)].
                    if (value is DataValue[] fromArray)
                    {
                        var toArray = new OpcValue[fromArray.Length];
                        for (int i = 0; i < fromArray.Length; i++)
                        {
                            var item = fromArray[i];
                            // Null elements stay null instead of being wrapped.
                            if (item != null)
                                toArray[i] = new OpcValue(item);
                        }

                        value = toArray;
                    }
                    else if (value is DataValue fromValue)
                    {
                        // A single DataValue is wrapped on its own.
                        value = new OpcValue(fromValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Anything else, except null, OpcValue and OpcValue[], is wrapped in a new OpcValue.
                        // As a result, on a DataValue node the base write only ever receives null, an
                        // OpcValue or an OpcValue[].
                        value = new OpcValue(value);
                    }
                }

                // This runs for every data type, after any rewrapping above.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }

            #endregion
        }

        #endregion
    }
}

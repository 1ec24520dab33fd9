using System;

using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC node container of the type
    /// <see cref="DiscreteItemState{T}"/>, a nested class or their assignable
    /// aliases of the type <see cref="OpcUaDiscreteItemNode{T}"/>.
    /// </summary>
    ///
    /// <typeparam name="T">
    /// The .NET type that corresponds to the data type defined in the
    /// <see cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>. The default value of the
    /// <see cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/> property is defined
    /// by this type.
    /// </typeparam>
    public abstract class OpcDiscreteItemNode<T> :
        OpcDiscreteItemNode
    {
        /// <summary>
        /// A static constructor runs once per closed type, so each T registers its own pair of
        /// factories. For example, OpcDiscreteItemNode&lt;int&gt; and
        /// OpcDiscreteItemNode&lt;string&gt; each register once.
        /// </summary>
        static OpcDiscreteItemNode()
        {
            // A request for DiscreteItemState<T> yields the proxy closed over the same T, with no
            // parent.
            OpcNode.RegisterFactory<DiscreteItemState<T>>(
                context => new OpcUaDiscreteItemNode<T>(null));

            // The proxy is also registered under its own closed type, so a lookup by either type
            // ends in the same state class.
            OpcNode.RegisterFactory<OpcUaDiscreteItemNode<T>>(
                context => new OpcUaDiscreteItemNode<T>(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        protected internal OpcDiscreteItemNode(DiscreteItemState<T> content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        protected internal OpcDiscreteItemNode(DiscreteItemState<T> content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        protected internal OpcDiscreteItemNode(DiscreteItemState<T> content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        protected internal OpcDiscreteItemNode(DiscreteItemState<T> content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        protected internal OpcDiscreteItemNode(DiscreteItemState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
            // resolve all values from nested constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        protected internal OpcDiscreteItemNode(DiscreteItemState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
            // this constructor exists because this class can be nested into
            // other classes
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, OpcName name)
            : this(model, name, default(OpcNodeId))
        {
            // resolve all values from base constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        /// The initial value of <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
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
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, OpcName name, T value)
            : this(model, name, null, value)
        {
            // resolve all values from base constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(model, name, id, default(T))
        {
            // resolve all values from base constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        /// The initial value of <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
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
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, OpcName name, OpcNodeId id, T value)
            : this(model, null, name, id, value)
        {
            // resolve all values from base constructors
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(model, parent, name, default(T))
        {
            // resolve all values from base constructor
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        /// The initial value of <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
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
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, IOpcNode parent, OpcName name, T value)
            : this(model, parent, name, null, value)
        {
            // resolve all values from base constructors
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(model, parent, name, id, default(T))
        {
            // resolve all values from base constructors
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDiscreteItemNode{T}"/>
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
        /// The initial value of <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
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
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        protected OpcDiscreteItemNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(TypeExtensions.CreateUaGeneric<DiscreteItemState, T>(typeof(OpcDiscreteItemNode<>.OpcUaDiscreteItemNode<>), (typeof(IOpcNode), parent)), model, parent, name, id)
        {
            // This is applied after the chained constructors have attached the proxy state, so the
            // initial value lands on that state. When no value was given, default(T) arrives here,
            // e.g. 0 for int or null for a reference type.
            this.InitializeVariableDefaultsByValue(value);
        }

        /// <summary>
        /// Takes the non-generic DiscreteItemState because CreateUaGeneric&lt;DiscreteItemState,
        /// T&gt; returns that type, while the content constructors above require
        /// DiscreteItemState&lt;T&gt;. The parent reaches CreateUaGeneric together with its
        /// declared type IOpcNode, since a null parent carries no runtime type of its own.
        /// </summary>
        private OpcDiscreteItemNode(DiscreteItemState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }

        #region OpcDiscreteItemNode<T> overrides

        /// <summary>
        /// Gets or sets the OPC data type of the current OPC node
        /// that represents a variable or variable type.
        /// </summary>
        ///
        /// <returns>
        /// The OPC data type that identifies the type of the value,
        /// or the default value defined by the <typeparamref name="T"/>.
        /// </returns>
        ///
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        /// <seealso cref="Opc.DaldaNix.OpcDataType"/>
        public override OpcDataType DataType
        {
            // When no data type was set, the getter derives one from T on every read and never
            // stores it. A later assignment to base.DataType therefore takes effect at once.
            get
            {
                var entry = base.DataType;
                // default(OpcDataType) means "not set" here. For a T whose UA form is Int32,
                // TypeInfo.Construct reports BuiltInType.Int32, and that value is cast to
                // OpcDataType.
                if (entry == default(OpcDataType))
                    entry = (OpcDataType)TypeInfo.Construct(typeof(T).AsUaType()).BuiltInType;

                return entry;
            }
            // Setting default(OpcDataType) brings back the fallback derived from T.
            set => base.DataType = value;
        }

        /// <summary>
        /// Gets or sets the value of the current OPC node.
        /// </summary>
        ///
        /// <returns>
        /// The last value, or the value defined by the <typeparamref name="T"/>.
        /// </returns>
        public T Value
        {
            // The stored value must be a T. A value of another type throws InvalidCastException,
            // and for a non-nullable value type T a null value throws NullReferenceException when
            // unboxed.
            get => (T)base.Value;
            set => base.Value = value;
        }

        /// <summary>
        /// Reads the value of the current OPC node.
        /// </summary>
        ///
        /// <param name="context">
        /// Additional information about the OPC Read service.
        /// </param>
        ///
        /// <returns>
        /// The object that represents the value or lack of it.
        /// </returns>
        ///
        /// <seealso cref="P:Opc.DaldaNix.OpcContext.Server"/>
        /// <seealso cref="T:Opc.DaldaNix.OpcReadVariableValueContext"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        public T ReadGenericValue(OpcReadVariableValueContext context)
            => (T)ReadValue(context);

        /// <summary>
        /// Writes the value of the current OPC node.
        /// </summary>
        ///
        /// <param name="context">
        /// Additional information about the OPC Write service.
        /// </param>
        ///
        /// <param name="value">
        /// The object that represents the value or lack of it.
        /// </param>
        ///
        /// <seealso cref="P:Opc.DaldaNix.OpcContext.Server"/>
        /// <seealso cref="T:Opc.DaldaNix.OpcWriteVariableValueContext"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDiscreteItemNode{T}.Value"/>
        /// <seealso cref="P:Opc.DaldaNix.OpcDataItemNode.DataType"/>
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
            => WriteValue(context, value);

        /// <summary>
        /// Initializes this node with default values attributes.
        /// </summary>
        protected override void InitializeDefaults()
        {
            // Base defaults are applied first and the defaults for T after them. Where both set
            // the same attribute, the value derived from T is the one that remains.
            base.InitializeDefaults();
            this.InitializeVariableDefaults<T>();
        }

        /// <summary>
        /// Resolves the default data type defined by
        /// <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode.DataType"/> for
        /// this node.
        /// </summary>
        ///
        /// <returns>
        /// The <see cref="T:System.Type"/> that represents the default value
        /// for the <see cref="P:Opc.DaldaNix.OpcDiscreteItemNode.DataType"/>
        /// property.
        /// </returns>
        private protected override Type GetValueSystemType()
            => typeof(T);

        #endregion

        #region OpcUaDiscreteItemNode<TData> implementation

        /// <summary>
        /// The nested type declares its own TData, so its full name is
        /// OpcDiscreteItemNode&lt;T&gt;.OpcUaDiscreteItemNode&lt;TData&gt;. The factories above
        /// close both parameters with the same T.
        /// </summary>
        internal class OpcUaDiscreteItemNode<TData> : DiscreteItemState<TData>
        {
            #region Constructors and Destructors

            /// <summary>
            /// Parent handling matches the non-generic proxy: the parent's node state becomes this
            /// state's parent, and the factories pass a null parent.
            /// </summary>
            public OpcUaDiscreteItemNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                this.EnsureAwaitingProxy<OpcUaDiscreteItemNode<TData>>();
            }

            #endregion

            #region Protected Methods

            /// <summary>
            /// This is the same read conversion as in OpcDiscreteItemNode.OpcUaDiscreteItemNode.
            /// After the base read has applied the index range and encoding, container values are
            /// replaced by their Content, and the base result is returned unchanged.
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
                    if (valueType.IsArray)
                        arrayType = valueType.GetElementType();

                    // The lookup by the simple name IOpcContainer`1 matches any construction of
                    // the interface. A type implementing more than one construction makes
                    // GetInterface throw an AmbiguousMatchException.
                    var containerType = arrayType.GetInterface(typeof(IOpcContainer<>).Name);
                    // Values that are not containers pass through unchanged.
                    if (containerType != null)
                    {
                        // value is IOpcContainer for sure, however
                        // this node may expect the OPC UA Structure instead
                        arrayType = containerType.GetGenericArguments()[0];

                        // fix for nested OPC nodes / variables
                        if (valueType.IsArray)
                        {
                            var fromArray = (Array)value;
                            // This builds a one-dimensional array of the content type with the
                            // same length. For example, three X elements, where X implements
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
            /// Only a node whose DataType is DataValue is touched. Any other value goes to the base
            /// write as it came in.
            /// </summary>
            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
            {
                // fixes support for the OpcValue where there is
                // no implicit conversion from it to DataValue
                if (DataType == DataTypeIds.DataValue)
                {
                    // A DataValue array becomes an OpcValue array of equal length. For example,
                    // [dv0, null, dv2] becomes [OpcValue(dv0), null, OpcValue(dv2)].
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
                        value = new OpcValue(fromValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Anything else, except null, OpcValue and OpcValue[], is wrapped in a new
                        // OpcValue. The base write then receives only null, an OpcValue or an OpcValue[].
                        value = new OpcValue(value);
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }

            #endregion
        }

        #endregion
    }
}

namespace Opc.DaldaNix
{
    // Refer to base class for further information.
    public class OpcMultiStateDiscreteNode<T> : OpcMultiStateDiscreteNode
    {
        /// <summary>
        /// Registers factories so that a MultiStateDiscreteState&lt;T&gt; created by the stack, or
        /// the inner wrapper type, is built as OpcUaMultiStateDiscreteNode&lt;T&gt;. Reads and
        /// writes then go through the container unwrapping and wrapping below. Both factories pass
        /// no parent.
        /// </summary>
        static OpcMultiStateDiscreteNode()
        {
            OpcNode.RegisterFactory<Opc.Ua.MultiStateDiscreteState<T>>(context => new OpcUaMultiStateDiscreteNode<T>(null));
            OpcNode.RegisterFactory<OpcUaMultiStateDiscreteNode<T>>(context => new OpcUaMultiStateDiscreteNode<T>(null));
        }

        #region Constructors

        // Refer to base class for further information.
        public OpcMultiStateDiscreteNode(OpcName name)
            : this(name, default, default)
        {
        }

        // Refer to base class for further information.
        public OpcMultiStateDiscreteNode(OpcName name, T value)
            : this(name, default, value)
        {
        }

        // Refer to base class for further information.
        public OpcMultiStateDiscreteNode(OpcName name, OpcNodeId id)
            : this(name, id, default)
        {
        }

        /// <summary>
        /// The cast to IOpcNode selects the parent-based overload. An uncast null would also fit
        /// the protected overload that takes an OpcNodeModel first.
        /// </summary>
        public OpcMultiStateDiscreteNode(OpcName name, OpcNodeId id, T value)
            : this((IOpcNode)null, name, id, value)
        {
        }

        // Refer to base class for further information.
        public OpcMultiStateDiscreteNode(IOpcNode parent, OpcName name)
            : this(parent, name, default(T))
        {
        }

        // Refer to base class for further information.
        public OpcMultiStateDiscreteNode(IOpcNode parent, OpcName name, T value)
            : this(parent, name, default, value)
        {
        }

        // Refer to base class for further information.
        public OpcMultiStateDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default)
        {
        }

        /// <remarks>
        /// The parameter <paramref name="parent" /> is used to construct the underlying <see cref="Opc.Ua.MultiStateDiscreteState" />.
        /// </remarks>
        // Refer to base class for further information.
        public OpcMultiStateDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(typeof(OpcUaMultiStateDiscreteNode<>)
                .CreateUaGeneric<Opc.Ua.MultiStateDiscreteState, T>(
                    (typeof(IOpcNode), parent)
                ),
                  null, parent, name, id)
        {
            // Runs only after the chained constructor has wrapped the new state. Defaults taken
            // from the value are applied to a fully built node.
            this.InitializeVariableDefaultsByValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode{T}" /> class with the specified <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.</param>
        protected internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState<T> content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode{T}" /> class with the specified
        /// <see cref="Opc.Ua.MultiStateDiscreteState{T}" />, <see cref="OpcNodeModel" />.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.</param>
        /// <param name="model">The model of the node.</param>
        protected internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState<T> content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode{T}" /> class
        /// with the specified <see cref="Opc.Ua.MultiStateDiscreteState{T}" />, <see cref="OpcNodeModel" /> and name.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.</param>
        /// <param name="model">The model of the node.</param>
        /// <param name="name">The name of the node.</param>
        protected internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState<T> content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode{T}" /> class
        /// with the specified <see cref="Opc.Ua.MultiStateDiscreteState{T}" />, <see cref="OpcNodeModel" />, name and identifier.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.</param>
        /// <param name="model">The model of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        protected internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState<T> content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode{T}" /> class
        /// with the specified <see cref="Opc.Ua.MultiStateDiscreteState{T}" />, <see cref="OpcNodeModel" />, parent and name.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.</param>
        /// <param name="model">The model of the node.</param>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        protected internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode{T}" /> class
        /// with the specified <see cref="Opc.Ua.MultiStateDiscreteState{T}" />, <see cref="OpcNodeModel" />, parent, name and identifier.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.</param>
        /// <param name="model">The model of the node.</param>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        protected internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        /// Model-based overloads fill a missing id or value with default. They all end in the
        /// five-argument model constructor, which builds the state.
        /// </summary>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, OpcName name)
            : this(model, name, default, default)
        {
        }

        protected OpcMultiStateDiscreteNode(OpcNodeModel model, OpcName name, T value)
            : this(model, name, default, value)
        {
        }

        protected OpcMultiStateDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(model, name, id, default)
        {
        }

        /// <summary>
        /// A missing parent is passed as null to the state constructor.
        /// </summary>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id, T value)
            : this(model, null, name, id, value)
        {
        }

        protected OpcMultiStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(model, parent, name, default(T))
        {
        }

        protected OpcMultiStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, T value)
            : this(model, parent, name, default, value)
        {
        }

        protected OpcMultiStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(model, parent, name, id, default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode{T}" /> class
        /// with the specified <see cref="OpcNodeModel" />, parent, name and identifier.
        /// </summary>
        /// <param name="model">The model of the node.</param>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <remarks>
        /// The parameter <paramref name="parent" /> is used to construct the underlying <see cref="Opc.Ua.MultiStateDiscreteState" />.
        /// </remarks>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(typeof(OpcUaMultiStateDiscreteNode<>)
                .CreateUaGeneric<Opc.Ua.MultiStateDiscreteState, T>(
                    (typeof(IOpcNode), parent)
                ),
                            model, parent, name, id)
        {
            // Same as the public path: value-driven defaults are applied only once the wrapped
            // state exists.
            this.InitializeVariableDefaultsByValue(value);
        }
        #endregion

        #region Private Constructors

        // <summary>
        // Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode{T}" /> class
        // with the specified <see cref="Opc.Ua.MultiStateDiscreteState{T}" />, <see cref="OpcNodeModel" />, parent, name and identifier.
        // </summary>
        // <param name="content">The underlying <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.</param>
        // <param name="model">The model of the node.</param>
        // <param name="parent">The parent node of the node.</param>
        // <param name="name">The name of the node.</param>
        // <param name="id">The identifier of the node.</param>
        private OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState content, OpcNodeModel model,
            IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }
        #endregion

        #region Properties
        // Refer to base class for further information.
        public override OpcDataType DataType
        {
            // Falls back to the built-in type derived from T while no data type has been stored. A
            // node whose type was never set still reports one that matches Value.
            get
            {
                var dataType = base.DataType;

                if (dataType == OpcDataType.Null)
                    dataType = (OpcDataType)Opc.Ua.TypeInfo.Construct(typeof(T).AsUaType()).BuiltInType;

                return dataType;
            }
            // Stores the type unchanged. Storing OpcDataType.Null brings back the fallback derived
            // from T.
            set => base.DataType = value;
        }

        /// <summary>
        /// Gets or sets <see cref="T" /> value of the <see cref="OpcMultiStateDiscreteNode{T}" />.
        /// Represented as variable <c>0:Value</c> with data type <c>T</c>.
        /// </summary>
        /// <value>
        /// The <see cref="T" /> value that is represented
        /// by the underlying <see cref="Opc.Ua.MultiStateDiscreteState{T}" />.
        /// </value>
        /// <remarks>
        /// The <see cref="DataType" /> is updated automatically based on the data type of the <see cref="Value" />.
        /// </remarks>
        public T Value
        {
            // The unboxing cast requires the stored value to be a T. A null stored value casts
            // only when T is a reference or nullable type.
            get => (T)base.Value;
            set => base.Value = value;
        }
        #endregion

        // Refer to base class for further information.
        public T ReadGenericValue(OpcReadVariableValueContext context)
        {
            // Has the same cast rule as Value, applied to the value read through the context.
            return (T)ReadValue(context);
        }

        // Refer to base class for further information.
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
        {
            WriteValue(context, value);
        }

        #region Core Methods

        // Refer to base class for further information.
        protected override void InitializeDefaults()
        {
            // Base defaults run first so that the T-specific defaults can overwrite them.
            base.InitializeDefaults();

            this.InitializeVariableDefaults<T>();
        }

        // Refer to base class for further information.
        private protected override System.Type GetValueSystemType()
        {
            // Ties the resolved CLR type to the type argument rather than to the current value.
            return typeof(T);
        }
        #endregion

        #region Private Classes

        // <summary>
        // Represents the underlying node which unwraps container values when the value is read
        // and wraps data values when the value is written.
        // </summary>
        // <typeparam name="TData">The type of the <see cref="OpcMultiStateDiscreteNode{T}.Value" />.</typeparam>
        internal class OpcUaMultiStateDiscreteNode<TData> : Opc.Ua.MultiStateDiscreteState<TData>
        {
            // <summary>
            // Initializes a new instance of the <see cref="OpcUaMultiStateDiscreteNode{TData}" /> class.
            // </summary>
            // <param name="parent">The parent with which the new
            // <see cref="OpcUaMultiStateDiscreteNode{TData}" /> will be associated with.</param>
            public OpcUaMultiStateDiscreteNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                this.EnsureAwaitingProxy();
            }

            // Refer to base class for further information.
            protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref System.DateTime sourceTimestamp)
            {
                // The base read runs first. Only the value is rewritten afterwards; the status
                // result and timestamp pass through unchanged.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                if (value != null)
                {
                    var type = value.GetType();
                    var elementType = type;

                    if (type.IsArray)
                        elementType = type.GetElementType();

                    // Matching by the generic definition's name finds any closed IOpcContainer<X>.
                    // A type implementing two such closed interfaces makes the lookup throw an
                    // ambiguity error.
                    var containerInterface = elementType.GetInterface(typeof(IOpcContainer<>).Name);

                    if (containerInterface != null)
                    {
                        // The result uses X, the content type, so an array of containers is
                        // returned as X[].
                        elementType = containerInterface.GetGenericArguments()[0];

                        if (type.IsArray)
                        {
                            var valueArray = ((System.Array)value);
                            // Same length as the source. Slots not filled below keep the default
                            // of X.
                            var uaArray = (System.Array)System.Activator.CreateInstance(elementType.MakeArrayType(), valueArray.Length);

                            for (var i = 0; i < valueArray.Length; i++)
                            {
                                var item = valueArray.GetValue(i) as IOpcContainer;

                                // Null or non-container elements leave their slot empty. Example:
                                // [c0, null, c2] reads as [c0.Content, null, c2.Content].
                                if (item != null)
                                    uaArray.SetValue(item.Content, i);
                            }

                            value = uaArray;
                        }
                        else
                        {
                            var container = value as IOpcContainer;

                            // Yields null if the value doesn't also implement the non-generic
                            // IOpcContainer.
                            value = container?.Content;
                        }
                    }
                }

                return result;
            }

            // Refer to base class for further information.
            protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, object value, Opc.Ua.StatusCode statusCode, System.DateTime sourceTimestamp)
            {
                // Writes are wrapped in OpcValue only when the variable's data type is DataValue.
                // Every other type reaches the base write untouched.
                if (DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    if (value is Opc.Ua.DataValue[] dataValues)
                    {
                        var dataValuesArray = new OpcValue[dataValues.Length];

                        for (var i = 0; i < dataValues.Length; i++)
                        {
                            var dataValue = dataValues[i];

                            // Null entries stay null in the wrapped array, at the same index.
                            if (dataValue != null)
                                dataValuesArray[i] = new OpcValue(dataValue);
                        }

                        value = dataValuesArray;
                    }
                    else if (value is Opc.Ua.DataValue dataValue)
                    {
                        value = new OpcValue(dataValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Any other plain value is wrapped too; null and values already wrapped
                        // are stored as they are.
                        value = new OpcValue(value);
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }
        }
        #endregion
    }
}

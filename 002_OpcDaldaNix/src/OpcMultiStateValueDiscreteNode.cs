using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a variable node for instantiations of the <c>MultiStateValueDiscrete VariableType</c>.
    /// Defines the EnumValues used to present a contigious set of values each associated with a string.
    /// <para>
    /// Nodes of this node class can be instantiated in the address space with the default node id
    /// <c>i=11238</c> (<see cref="OpcVariableTypes.MultiStateValueDiscreteId" />).
    /// </para>
    /// </summary>
    [OpcNodeType(11238u)]
    public class OpcMultiStateValueDiscreteNode
        : OpcDiscreteItemNode
        , IOpcNodeContainer<Opc.Ua.MultiStateValueDiscreteState>
    {
        /// <summary>
        /// These caches hold values assigned before the node is initialized. Create pushes them
        /// into the state, and after initialization the getters resync them from the state.
        /// </summary>
        private OpcEnumValue[] enumValues;
        private OpcEnumValuesPropertyNode enumValuesNode;
        private OpcText valueAsText;
        private OpcTextPropertyNode valueAsTextNode;

        static OpcMultiStateValueDiscreteNode()
        {
            // Routes both the stack's MultiStateValueDiscreteState and the wrapper type to the
            // wrapper, so the read and write conversions below always apply.
            OpcNode.RegisterFactory<Opc.Ua.MultiStateValueDiscreteState>(context => new OpcUaMultiStateValueDiscreteNode(null));
            OpcNode.RegisterFactory<OpcUaMultiStateValueDiscreteNode>(context => new OpcUaMultiStateValueDiscreteNode(null));
        }

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with the specified <paramref name="name" />.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        public OpcMultiStateValueDiscreteNode(OpcName name)
            : this(name, default, default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="name" /> and <paramref name="value" />.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcMultiStateValueDiscreteNode(OpcName name, object value)
            : this(name, default, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="name" /> and <paramref name="id" />.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        public OpcMultiStateValueDiscreteNode(OpcName name, OpcNodeId id)
            : this(name, id, default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="name" />, <paramref name="id" /> and <paramref name="value" />.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcMultiStateValueDiscreteNode(OpcName name, OpcNodeId id, object value)
            : this((IOpcNode)null, name, id, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="name" /> and <paramref name="parent" />.
        /// </summary>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        public OpcMultiStateValueDiscreteNode(IOpcNode parent, OpcName name)
            : this(parent, name, default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="name" />, <paramref name="parent" /> and <paramref name="value" />.
        /// </summary>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The value of the node.</param>
        public OpcMultiStateValueDiscreteNode(IOpcNode parent, OpcName name, object value)
            : this(parent, name, default, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="name" />, <paramref name="parent" /> and <paramref name="id" />.
        /// </summary>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        public OpcMultiStateValueDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default)
        {
        }
            
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="name" />, <paramref name="parent" />, and <paramref name="id" />.
        /// </summary>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="value">The value of the node.</param>
        /// <remarks>
        /// The parameter <paramref name="parent" /> is used to construct the underlying <see cref="Opc.Ua.BaseVariableState" />.
        /// </remarks>
        public OpcMultiStateValueDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new OpcUaMultiStateValueDiscreteNode(parent),
                  null, parent, name, id)
        {
            // Applied after the chained constructor so that the wrapped state exists when
            // value-based defaults are set.
            this.InitializeVariableDefaultsByValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="content" />.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateValueDiscreteState" />.</param>
        protected internal OpcMultiStateValueDiscreteNode(Opc.Ua.MultiStateValueDiscreteState content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="content" /> and <paramref name="model" />.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateValueDiscreteState" />.</param>
        /// <param name="model">The model of the node.</param>
        protected internal OpcMultiStateValueDiscreteNode(Opc.Ua.MultiStateValueDiscreteState content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="content" />, <paramref name="model" /> and <paramref name="name" />.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateValueDiscreteState" />.</param>
        /// <param name="model">The model of the node.</param>
        /// <param name="name">The name of the node.</param>
        internal OpcMultiStateValueDiscreteNode(Opc.Ua.MultiStateValueDiscreteState content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="content" />, <paramref name="model" />, <paramref name="name" />, and <paramref name="id" />.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateValueDiscreteState" />.</param>
        /// <param name="model">The model of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        internal OpcMultiStateValueDiscreteNode(Opc.Ua.MultiStateValueDiscreteState content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="content" />, <paramref name="model" />, <paramref name="parent" />, and <paramref name="name" />.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateValueDiscreteState" />.</param>
        /// <param name="model">The model of the node.</param>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        internal OpcMultiStateValueDiscreteNode(Opc.Ua.MultiStateValueDiscreteState content, OpcNodeModel model,
            IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="content" />, <paramref name="model" />, <paramref name="parent" />,
        /// <paramref name="name" />, and <paramref name="id" />.
        /// </summary>
        /// <param name="content">The underlying <see cref="Opc.Ua.MultiStateValueDiscreteState" />.</param>
        /// <param name="model">The model of the node.</param>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        internal OpcMultiStateValueDiscreteNode(Opc.Ua.MultiStateValueDiscreteState content, OpcNodeModel model,
            IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        /// Model-based overloads default any missing id or value and end in the five-argument model
        /// constructor.
        /// </summary>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, OpcName name)
            : this(model, name, default, default)
        {
        }

        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, OpcName name, object value)
            : this(model, name, default, value)
        {
        }

        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(model, name, id, default)
        {
        }

        /// <summary>
        /// Passes no parent to the state constructor.
        /// </summary>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id, object value)
            : this(model, null, name, id, value)
        {
        }

        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(model, parent, name, default)
        {
        }

        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, object value)
            : this(model, parent, name, default, value)
        {
        }

        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(model, parent, name, id, default)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode" /> class with
        /// the specified <paramref name="model" />, <paramref name="parent" />, <paramref name="name" />, and <paramref name="id" />.
        /// </summary>
        /// <param name="model">The model of the node.</param>
        /// <param name="parent">The parent node of the node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <remarks>
        /// The parameter <paramref name="parent" /> is used to construct the underlying <see cref="Opc.Ua.BaseVariableState" />.
        /// </remarks>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new OpcUaMultiStateValueDiscreteNode(parent),
                            model, parent, name, id)
        {
            // Value-driven defaults need the wrapped state, so they run after chaining.
            this.InitializeVariableDefaultsByValue(value);
        }
        #endregion

        #region Properties
        // <summary>
        // Gets <see cref="Opc.Ua.MultiStateValueDiscreteState" /> container instance of the <see cref="OpcMultiStateValueDiscreteNode" />.
        // </summary>
        // <value>
        // The underlying <see cref="Opc.Ua.MultiStateValueDiscreteState" /> container instance.
        // </value>
        Opc.Ua.MultiStateValueDiscreteState IOpcContainer<Opc.Ua.MultiStateValueDiscreteState>.Content => base.GetContent<Opc.Ua.MultiStateValueDiscreteState>();

        /// <summary>
        /// Gets or sets the enum values defined in <see cref="Opc.Ua.MultiStateValueDiscreteState" />
        /// used to present a contigious set of values each associated with a string.
        /// </summary>
        public OpcEnumValue[] EnumValues
        {
            // Before initialization this returns the cache as last set. After it, the state is the
            // source of truth and the cache is corrected to match it.
            get
            {
                if (IsInitialized)
                {
                    var @base = GetContent<Opc.Ua.MultiStateValueDiscreteState>()?.EnumValues?.Value;
                    // The cached wrappers are compared by their unwrapped EnumValueType contents.
                    // Equal contents keep the same wrapper instances across reads.
                    var node = enumValues?.Select(enumValue
                        => enumValue.GetContent<Opc.Ua.EnumValueType>())?.ToArray();

                    // If both src and dest are different or unequal, replace its value entirely.
                    if (@base == null)
                        enumValues = default;
                    else if (node == null || !node.SequenceEqual(@base))
                        enumValues = @base.Select(value => new OpcEnumValue(value)).ToArray();
                }

                return enumValues;
            }

            set
            {
                // The state is updated only once initialized and only if it has the optional
                // EnumValues property. Assigning null clears the state's value.
                if (IsInitialized)
                {
                    var node = GetContent<Opc.Ua.MultiStateValueDiscreteState>()?.EnumValues;

                    if (node != null)
                        node.Value = value?.Select(enumValue
                            => enumValue.GetContent<Opc.Ua.EnumValueType>())?.ToArray();
                }

                // The cache is always written. A value set before creation is then applied by
                // Create instead of being lost.
                enumValues = value;
            }
        }

        /// <summary>
        /// Gets the enum values node defined in <see cref="Opc.Ua.MultiStateValueDiscreteState" />
        /// used to present a contigious set of values each associated with a string.
        /// </summary>
        public OpcEnumValuesPropertyNode EnumValuesNode
        {
            get
            {
                // The property node is rebuilt whenever the state's EnumValues child differs from
                // the one it wraps. It becomes null if the state lacks that child.
                var node = GetContent<Opc.Ua.MultiStateValueDiscreteState>()?.EnumValues;

                if (enumValuesNode.GetContent() != node)
                {
                    if (node == null)
                        enumValuesNode = default;
                    else
                        enumValuesNode = new OpcEnumValuesPropertyNode(node);
                }

                return enumValuesNode;
            }
        }

        /// <summary>
        /// Gets or sets the necessary text which is associated with the value.
        /// The clients should use this property to display the appropricate text
        /// if it is not <see langword="null" />, based on the current value.
        /// </summary>
        public OpcText ValueAsText
        {
            get
            {
                // After initialization the cache is replaced by the state's text whenever the two
                // differ. Before that, the value last assigned is returned as is.
                if (IsInitialized)
                {
                    var @base = GetContent<Opc.Ua.MultiStateValueDiscreteState>()?.ValueAsText?.Value;

                    // If both src and dest are different or unequal, replace its value entirely.
                    if (valueAsText.GetContent<Opc.Ua.LocalizedText>() != @base)
                        valueAsText = @base;
                }

                return valueAsText;
            }

            set
            {
                // Writes through to the state only after initialization and only if the optional
                // ValueAsText property exists. The cache is kept either way.
                if (IsInitialized)
                {
                    var node = GetContent<Opc.Ua.MultiStateValueDiscreteState>()?.ValueAsText;

                    if (node != null)
                        node.Value = value.GetContent<Opc.Ua.LocalizedText>();
                }

                valueAsText = value;
            }
        }

        /// <summary>
        /// Gets the necessary text node which is associated with the value.
        /// The clients should use this node to display the appropricate text
        /// if it is not <see langword="null" />, based on the current value.
        /// </summary>
        public OpcTextPropertyNode ValueAsTextNode
        {
            get
            {
                // The property node follows the state's ValueAsText child: it is rebuilt when that
                // child changes and is null when it is absent.
                var node = GetContent<Opc.Ua.MultiStateValueDiscreteState>()?.ValueAsText;

                if (valueAsTextNode.GetContent() != node)
                {
                    if (node == null)
                        valueAsTextNode = default;
                    else
                        valueAsTextNode = new OpcTextPropertyNode(node);
                }

                return valueAsTextNode;
            }
        }
        #endregion

        #region Core Methods

        // Refer to base class for further information.
        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.MultiStateValueDiscreteId;

        // Refer to base class for further information.
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // The two standard child names resolve to the property nodes so that they share the
            // instances cached here. Any other name goes to the base lookup.
            if (name == new OpcName(OpcQualifiedNames.EnumValues))
                return EnumValuesNode;

            if (name == new OpcName(OpcQualifiedNames.ValueAsText))
                return ValueAsTextNode;

            return base.FindChildNode(context, name);
        }

        // Refer to base class for further information.
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base creation runs first so the wrapped state and its children exist before the
            // property nodes are wrapped.
            base.PreserveAndCreate(context);

            // Initializes all nodes of the container.
            var content = GetContent<Opc.Ua.MultiStateValueDiscreteState>();

            var enumValuesContent = content.EnumValues;
            // EnumValues is optional on the state. Without it, no property node is created and the
            // cached array stays local.
            if (enumValuesContent != null)
            {
                // Create node for instance declaration 'MultiStateValueDiscrete 0:EnumValues'.
                enumValuesNode = new OpcEnumValuesPropertyNode(enumValuesContent, ChildModel(enumValuesContent.BrowseName), enumValuesContent.BrowseName, GetChildNodeId(enumValuesContent));

                // A value assigned before creation takes precedence and is written into the new
                // node. Otherwise the node's current value seeds the cache.
                if (enumValues == null)
                    enumValues = enumValuesNode.Value;
                else
                    enumValuesNode.Value = enumValues;
            }

            var valueAsTextContent = content.ValueAsText;
            // ValueAsText is optional as well; the same rule applies.
            if (valueAsTextContent != null)
            {
                // Create node for instance declaration 'MultiStateValueDiscrete 0:ValueAsText'.
                valueAsTextNode = new OpcTextPropertyNode(valueAsTextContent, ChildModel(valueAsTextContent.BrowseName), valueAsTextContent.BrowseName, GetChildNodeId(valueAsTextContent));

                // A text assigned before creation wins over the node's value. Otherwise the node's
                // text seeds the cache.
                if (valueAsText == null)
                    valueAsText = valueAsTextNode.Value;
                else
                    valueAsTextNode.Value = valueAsText;
            }
        }
        #endregion

        #region Opc.Ua Nodes
        // <summary>
        // Represents the underlying node which unwraps container values when the value is read
        // and wraps data values when the value is written.
        // </summary>
        internal class OpcUaMultiStateValueDiscreteNode : Opc.Ua.MultiStateValueDiscreteState
        {
            // <summary>
            // Initializes a new instance of the <see cref="OpcUaMultiStateValueDiscreteNode" /> class.
            // </summary>
            // <param name="parent">The parent with which the new
            // <see cref="OpcUaMultiStateValueDiscreteNode" /> will be associated with.</param>
            public OpcUaMultiStateValueDiscreteNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                this.EnsureAwaitingProxy();
            }

            // Refer to base class for further information.
            protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref System.DateTime sourceTimestamp)
            {
                // The base read runs first. Only the value is then converted from containers to
                // their contents; the result and timestamp are kept.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                if (value != null)
                {
                    var type = value.GetType();
                    var elementType = type;

                    if (type.IsArray)
                        elementType = type.GetElementType();

                    // Matches any closed IOpcContainer<X> by name. Two such interfaces on one type
                    // make the lookup throw.
                    var containerInterface = elementType.GetInterface(typeof(IOpcContainer<>).Name);

                    if (containerInterface != null)
                    {
                        elementType = containerInterface.GetGenericArguments()[0];

                        if (type.IsArray)
                        {
                            var valueArray = ((System.Array)value);
                            var uaArray = (System.Array)System.Activator.CreateInstance(elementType.MakeArrayType(), valueArray.Length);

                            for (var i = 0; i < valueArray.Length; i++)
                            {
                                var item = valueArray.GetValue(i) as IOpcContainer;

                                // Null or non-container elements leave a null slot at the same
                                // index in the X[] result.
                                if (item != null)
                                    uaArray.SetValue(item.Content, i);
                            }

                            value = uaArray;
                        }
                        else
                        {
                            var container = value as IOpcContainer;

                            // Becomes null if the value lacks the non-generic IOpcContainer.
                            value = container?.Content;
                        }
                    }
                }

                return result;
            }

            // Refer to base class for further information.
            protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, object value, Opc.Ua.StatusCode statusCode, System.DateTime sourceTimestamp)
            {
                // Wrapping into OpcValue applies only to DataValue-typed variables. Null array
                // entries stay null, and any other single value is wrapped as well.
                if (DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    if (value is Opc.Ua.DataValue[] dataValues)
                    {
                        var dataValuesArray = new OpcValue[dataValues.Length];

                        for (var i = 0; i < dataValues.Length; i++)
                        {
                            var dataValue = dataValues[i];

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
                        value = new OpcValue(value);
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }
        }
        #endregion
    }
}

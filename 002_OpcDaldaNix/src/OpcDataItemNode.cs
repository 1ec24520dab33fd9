using System;
using System.Diagnostics.CodeAnalysis;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node that contains a data value.
    /// </summary>
    public class OpcDataItemNode : OpcDataVariableNode, IStateHolder<DataItemState>, IOpcContainer<DataItemState>
    {
        private string definition;
        private OpcPropertyNode<string> definitionNode;
        private double valuePrecision;
        private OpcPropertyNode<double> valuePrecisionNode;

        static OpcDataItemNode()
        {
            // Both the stack state type and the wrapper map to the wrapper. Nodes the stack
            // creates therefore also use the value conversion done in the wrapper.
            RegisterFactory<DataItemState>(
                context => new OpcDataItemNode.DataItemStateWrapper(null));

            RegisterFactory<DataItemStateWrapper>(
                context => new OpcDataItemNode.DataItemStateWrapper(null));
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        public OpcDataItemNode(OpcName name)
            : this(name, null) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The default data value associated with the node.</param>
        public OpcDataItemNode(OpcName name, object value)
            : this(name, null, value) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        public OpcDataItemNode(OpcName name, OpcNodeId id)
            : this(name, id, null) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="name">The logical name of the node by which it is indexed in the parent node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="value">The default data value associated with the node.</param>
        public OpcDataItemNode(OpcName name, OpcNodeId id, object value)
            : this(null, name, id, value) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="parent">The node that contains this node.</param>
        /// <param name="name">The name of the node.</param>
        public OpcDataItemNode(IOpcNode parent, OpcName name)
            : this(parent, name, null) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="parent">The node that contains this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="value">The default data value associated with the node.</param>
        public OpcDataItemNode(IOpcNode parent, OpcName name, object value)
            : this(parent, name, null, value) { }
        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="parent">The node that contains this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        public OpcDataItemNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, null) { }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcDataItemNode"/> class.
        /// </summary>
        /// <param name="parent">The node that contains this node.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="id">The identifier of the node.</param>
        /// <param name="value">The default data value associated with the node.</param>
        public OpcDataItemNode(IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new OpcDataItemNode.DataItemStateWrapper(parent), parent, name, id)
        {
            // Dimensions and rank are taken from the given value before it is assigned. A null
            // value gets the type default in its place.
            this.ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            this.ValueRank = OpcDataTypes.GetValueRank(value);

            if (Equals(value, null))
            {
                this.Value = OpcDataTypes.GetDefaultValue(value);
            }
            else
            {
                this.Value = value;
            }
        }

        /// <summary>
        /// When content is null, the name and id also resolve to null and nothing is dereferenced.
        /// </summary>
        internal OpcDataItemNode(DataItemState content) 
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        { }

        internal OpcDataItemNode(DataItemState content, OpcName name)
            : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        { }

        internal OpcDataItemNode(DataItemState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id)
        { }

        internal OpcDataItemNode(DataItemState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        { }

        internal OpcDataItemNode(DataItemState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        /// <summary>
        /// The model is the one the node was made from; the node takes its children from the
        /// content, so the model is not read here.
        /// </summary>
        internal OpcDataItemNode(DataItemState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(content, parent, name, id)
        { }

        /// <summary>
        /// Gets or sets a descriptive string that is appropriate for annunciation.
        /// This string is not localized for the user.
        /// </summary>
        public string Definition
        {
            get
            {
                if (this.IsApplied())
                {
                    // Once the node is applied, the state's Definition property is the source. Its
                    // value is copied into the local field so it stays available later.
                    var node = this.GetState<DataItemState>()?.Definition;
                    if (node != null && this.definition != node.Value)
                    {
                        this.definition = node.Value;
                    }
                }

                return this.definition;
            }
            set
            {
                if (this.IsApplied())
                {
                    // Writes go to the applied property node when it exists. The local field is
                    // always updated so that it can seed that node when the node is created.
                    var node = this.GetState<DataItemState>()?.Definition;
                    if (node != null)
                    {
                        node.Value = value;
                    }
                }
                
                this.definition = value;
            }
        }

        /// <summary>
        /// Gets the Definition node.
        /// </summary>
        public OpcPropertyNode<string> DefinitionNode
        {
            get
            {
                var target = this.GetState<DataItemState>()?.Definition;
                // The cached wrapper is rebuilt only when the state's property node changes. It is
                // null while the state or the property does not exist.
                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(this.definitionNode), target))
                {
                    this.definitionNode = target != null
                        ? new OpcPropertyNode<string>(target)
                        : null;
                }

                return this.definitionNode;
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies the the number of digits after
        /// the decimal place that are supported by the value.
        /// </summary>
        public double ValuePrecision
        {
            get
            {
                if (this.IsApplied())
                {
                    var nodeValue = this.GetState<DataItemState>()?.ValuePrecision?.Value;
                    var cachedValue = this.valuePrecision;
                    if (cachedValue != nodeValue)
                    {
                        // A missing precision node keeps the cached value; it is never reset to
                        // zero.
                        if (nodeValue != null)
                        {
                            this.valuePrecision = nodeValue.Value;
                        }
                    }
                }

                return this.valuePrecision;
            }
            set
            {
                if (this.IsApplied())
                {
                    var node = this.GetState<DataItemState>()?.ValuePrecision;
                    if (node != null)
                    {
                        node.Value = value;
                    }
                }

                this.valuePrecision = value;
            }
        }

        /// <summary>
        /// Gets the ValuePrecision node.
        /// </summary>
        public OpcPropertyNode<double> ValuePrecisionNode
        {
            get
            {
                var target = this.GetState<DataItemState>()?.ValuePrecision;
                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault(this.valuePrecisionNode), target))
                {
                    this.valuePrecisionNode = target != null
                        ? new OpcPropertyNode<double>(target)
                        : null;
                }

                return this.valuePrecisionNode;
            }
        }

        /// <summary>
        /// Gets the type definition that is used
        /// for the node of this type.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.DataItemTypeId;

        /// <summary>
        /// Sets all optional properties to their default value.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            this.definition = string.Empty;
            // Precision defaults to 2 digits and the definition to an empty string until they are
            // set.
            this.valuePrecision = 2.0;
        }

        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // The two optional properties are resolved by browse name before the base lookup, so
            // their wrappers are returned.
            if (name == BrowseNames.Definition)
                return this.DefinitionNode;

            if (name == BrowseNames.ValuePrecision)
                return this.ValuePrecisionNode;

            return base.FindChildNode(context, name);
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base creates the state first. Values set before creation are then copied into
            // the property nodes that exist.
            base.PreserveAndCreate(context);

            var container = this.GetState<DataItemState>();
            
            var definitionContainer = container.Definition;
            if (definitionContainer != null)
            {
                this.definitionNode = new OpcPropertyNode<string>(definitionContainer, (OpcName)definitionContainer.BrowseName, OpcNodeId.Null);
                this.definitionNode.Value = this.definition;
            }

            var valuePrecisionContainer = container.ValuePrecision;
            if (valuePrecisionContainer != null)
            {
                this.valuePrecisionNode = new OpcPropertyNode<double>(valuePrecisionContainer, (OpcName)valuePrecisionContainer.BrowseName, OpcNodeId.Null);
                this.valuePrecisionNode.Value = this.valuePrecision;
            }
        }

        DataItemState IOpcContainer<DataItemState>.Content => this.GetState<DataItemState>();

        internal sealed class DataItemStateWrapper : Opc.Ua.DataItemState
        {
            public DataItemStateWrapper(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            { }

            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName encoding, ref object value, ref DateTime timestamp)
            {
                var result = base.ReadValueAttribute(context, indexRange, encoding, ref value, ref timestamp);

                // Values read from the state may be library containers. They are unwrapped to the
                // stack objects they hold so the stack can encode them.
                if (value != null)
                {
                    var valueType = value.GetType();
                    var itemType = valueType;

                    if (valueType.IsArray)
                    {
                        itemType = valueType.GetElementType();
                    }

                    var containerType = itemType.GetInterface(typeof(IOpcContainer<>).FullName);
                    if (containerType != null)
                    {
                        // The generic argument of the container interface is the stack type it
                        // wraps, and it becomes the element type of the new array.
                        itemType = containerType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueArray = (Array)value;
                            var itemArray = (Array)Activator.CreateInstance(
                                itemType.MakeArrayType(),
                                new object[] { valueArray.Length });

                            for (int i = 0; i < valueArray.Length; i++)
                            {
                                var container = valueArray.GetValue(i) as IOpcContainer;
                                // Entries that are not containers stay null in the new array.
                                if (container != null)
                                {
                                    itemArray.SetValue(container.Content, i);
                                }
                            }

                            value = itemArray;
                        }
                        else
                        {
                            var container = value as IOpcContainer;
                            if (container is null)
                            {
                                value = null;
                            }
                            else
                            {
                                value = container.Content;
                            }
                        }
                    }
                }

                return result;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // For variables of the DataValue type, incoming stack values are wrapped in
                // library values before they are stored. This is the reverse of the unwrapping
                // done on read.
                if (this.DataType == DataTypeIds.DataValue)
                {
                    if (!(value is DataValue[] dataValueArray))
                    {
                        if (!(value is DataValue dataValue))
                        {
                            // A plain value that is not a DataValue is wrapped; null and values
                            // already wrapped are stored as they are.
                            if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                                value = new OpcValue(value);
                        }
                        else
                        {
                            value = new OpcValue(dataValue);
                        }
                    }
                    else
                    {
                        var itemArray = new OpcValue[dataValueArray.Length];

                        for (int i = 0; i < dataValueArray.Length; i++)
                        {
                            var dataValue = dataValueArray[i];
                            // Null entries stay null in the wrapped array.
                            if (dataValue != null)
                            {
                                itemArray[i] = new OpcValue(dataValue);
                            }
                        }

                        value = itemArray;
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}

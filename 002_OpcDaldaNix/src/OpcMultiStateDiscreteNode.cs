using System;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///   Represents an OPC variable that contains an multi-state discrete item.
    /// </summary>
    [OpcNodeType(VariableTypes.MultiStateDiscreteType)]
    public class OpcMultiStateDiscreteNode : OpcDiscreteItemNode, IOpcNodeContainer<Opc.Ua.MultiStateDiscreteState>
    {
        #region Non-Public Fields

        /// <summary>
        /// Cache of wrapper texts. The getter reconciles it with the foundation property once the
        /// node is initialized. Before that, it is the only place the value lives.
        /// </summary>
        private OpcText[] enumStrings;
        /// <summary>
        /// Cache of the property wrapper. It is rebuilt whenever the wrapped EnumStrings property
        /// object changes.
        /// </summary>
        private OpcTextArrayPropertyNode enumStringsNode;

        /// <summary>
        /// Runs once, before the type is first used. Both factories create a node without a parent,
        /// so a parent must be attached afterwards by the caller of the factory.
        /// </summary>
        static OpcMultiStateDiscreteNode()
        {
            // Register a OPC UA factory to create instances of OPC nodes based on foundation nodes
            OpcNode.RegisterFactory<Opc.Ua.MultiStateDiscreteState>(context => new OpcUaMultiStateDiscreteNode(null));

            // Register a OPC UA factory to create instances from serialized data
            OpcNode.RegisterFactory<OpcUaMultiStateDiscreteNode>(context => new OpcUaMultiStateDiscreteNode(null));
        }

        #endregion

        #region Constructors

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="name">
        ///   The qualified name of the variable in current namespace.
        /// </param>
        public OpcMultiStateDiscreteNode(OpcName name)
            : this(name, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="name">
        ///   The qualified name of the variable in current namespace.
        /// </param>
        /// <param name="value">
        ///   The value of the variable of type <see cref="object"/>.
        /// </param>
        public OpcMultiStateDiscreteNode(OpcName name, object value)
            : this(name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="name">
        ///   The qualified name of the variable in current namespace.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the variable.
        /// </param>
        public OpcMultiStateDiscreteNode(OpcName name, OpcNodeId id)
            : this(name, id, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="name">
        ///   The qualified name of the variable in current namespace.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the variable.
        /// </param>
        /// <param name="value">
        ///   The value of the variable of type <see cref="object"/>.
        /// </param>
        public OpcMultiStateDiscreteNode(OpcName name, OpcNodeId id, object value)
            : this((IOpcNode)null, name, id, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node that contains the variable; otherwise <see langword="null"/> to create a root variable.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the variable.
        /// </param>
        public OpcMultiStateDiscreteNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node that contains the variable; otherwise <see langword="null"/> to create a root variable.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the variable.
        /// </param>
        /// <param name="value">
        ///   The value of the variable of type <see cref="object"/>.
        /// </param>
        public OpcMultiStateDiscreteNode(IOpcNode parent, OpcName name, object value)
            : this(parent, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node that contains the variable; otherwise <see langword="null"/> to create a root variable.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the variable.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the variable.
        /// </param>
        public OpcMultiStateDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///   The parent node that contains the variable; otherwise <see langword="null"/> to create a root variable.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the variable.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the variable.
        /// </param>
        /// <param name="value">
        ///   The value of the variable of type <see cref="object"/>.
        /// </param>
        public OpcMultiStateDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new OpcUaMultiStateDiscreteNode(parent), null, parent, name, id)
            => this.InitializeVariableDefaultsByValue(value);

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="content">
        ///   The original content to wrap in current instance.
        /// </param>
        protected internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="content">
        ///   The original content to wrap in current instance.
        /// </param>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        protected internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="content">
        ///   The original content to wrap in current instance.
        /// </param>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="content">
        ///   The original content to wrap in current instance.
        /// </param>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the node.
        /// </param>
        internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="content">
        ///   The original content to wrap in current instance.
        /// </param>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/>.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="content">
        ///   The original content to wrap in current instance.
        /// </param>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/>.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the node.
        /// </param>
        internal OpcMultiStateDiscreteNode(Opc.Ua.MultiStateDiscreteState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, OpcName name)
            : this(model, name, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        /// <param name="value">
        ///   The value of the variable of type <see cref="object"/>.
        /// </param>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, OpcName name, object value)
            : this(model, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the node.
        /// </param>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(model, name, id, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the node.
        /// </param>
        /// <param name="value">
        ///   The value of the variable of type <see cref="object"/>.
        /// </param>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id, object value)
            : this(model, null, name, id, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/>.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(model, parent, name, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/>.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        /// <param name="value">
        ///   The value of the variable of type <see cref="object"/>.
        /// </param>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, object value)
            : this(model, parent, name, null, value)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/>.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the node.
        /// </param>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(model, parent, name, id, null)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="OpcMultiStateDiscreteNode"/> class.
        /// </summary>
        /// <param name="model">
        ///   The node model that contains this node.
        /// </param>
        /// <param name="parent">
        ///   The parent node or <see langword="null"/>.
        /// </param>
        /// <param name="name">
        ///   The qualified name of the node.
        /// </param>
        /// <param name="id">
        ///   The node ID to identify the node.
        /// </param>
        /// <param name="value">
        ///   The value of the variable of type <see cref="object"/>.
        /// </param>
        protected OpcMultiStateDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new OpcUaMultiStateDiscreteNode(parent), model, parent, name, id)
            => this.InitializeVariableDefaultsByValue(value);

        #endregion

        #region Properties

        Opc.Ua.MultiStateDiscreteState IOpcContainer<Opc.Ua.MultiStateDiscreteState>.Content
            => GetContent<Opc.Ua.MultiStateDiscreteState>();

        /// <summary>
        ///   The possible enumeration texts of the current instance.
        /// </summary>
        /// <value>
        ///   An array of <see cref="OpcText"/> objects.
        /// </value>
        public OpcText[] EnumStrings {
            // Before initialization, whatever was last assigned is returned untouched.
            get {
                if (this.IsInitialized) {
                    var content = this.GetContent<Opc.Ua.MultiStateDiscreteState>()?.EnumStrings?.Value;

                    // Converts the cached wrappers back to stack texts so both sides can be
                    // compared in the stack's own type.
                    var localizedTexts = this.enumStrings?
                        .Select(enumString => enumString.GetContent())
                        .ToArray();

                    // A node without an EnumStrings property or value always reads as null, even
                    // if a value was assigned earlier.
                    if (content == null) {
                        this.enumStrings = null;
                    }
                    else if (localizedTexts == null || localizedTexts.SequenceEqual(content) == false) {
                        // The array is rebuilt only when the stack value differs element by
                        // element. For example, while the node still holds the same two texts, the
                        // same two wrappers are returned on every read. An empty stack array
                        // produces an empty result, not null.
                        this.enumStrings = content
                            .Select(value => new OpcText(value))
                            .ToArray();
                    }
                }

                return this.enumStrings;
            }
            set {
                // Before initialization only the field is set. Create later copies it into the new
                // node.
                if (this.IsInitialized) {
                    var content = this.GetContent<Opc.Ua.MultiStateDiscreteState>()?.EnumStrings;
                    // If the node has no EnumStrings property, the value is kept only in the
                    // field, and the next read after initialization resets it to null.
                    if (content != null) {
                        // Assigning null clears the property value as well.
                        content.Value = value?.Select(enumString => enumString.GetContent()).ToArray();
                    }
                }

                this.enumStrings = value;
            }
        }

        public OpcTextArrayPropertyNode EnumStringsNode {
            get {
                var content = this.GetContent<Opc.Ua.MultiStateDiscreteState>()?.EnumStrings;
                // The comparison is on the property object itself, not its texts. Changing texts
                // inside the same property keeps the existing wrapper.
                if (this.enumStringsNode ?.GetContent() != content) {
                    if (content == null) {
                        this.enumStringsNode = null;
                    }
                    else {
                        // This wrapper is built from the property alone, unlike the one built in
                        // Create with a child model, name and ID. It is only used when the
                        // property object was replaced after creation.
                        this.enumStringsNode = new OpcTextArrayPropertyNode(content);
                    }
                }

                return this.enumStringsNode;
            }
        }

        protected override OpcNodeId DefaultTypeDefinitionId
            => OpcVariableTypes.MultiStateDiscreteId;

        #endregion

        #region Non-Public Methods

        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Routes lookups of the EnumStrings child to the cached wrapper, so the same instance
            // is returned as from EnumStringsNode.
            if (name == nameof(Opc.Ua.MultiStateDiscreteState.EnumStrings)) {
                return EnumStringsNode;
            }

            return base.FindChildNode(context, name);
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base creation runs first; the wrapped content is read from this node only after
            // it.
            base.PreserveAndCreate(context);

            // No null check here: the content must be a MultiStateDiscreteState at this point.
            var enumStringsContent = this.GetContent<Opc.Ua.MultiStateDiscreteState>().EnumStrings;
            if (enumStringsContent != null) {
                this.enumStringsNode = new OpcTextArrayPropertyNode(enumStringsContent, ChildModel(enumStringsContent.BrowseName), enumStringsContent.BrowseName, GetChildNodeId(enumStringsContent));
                // Texts assigned before creation take precedence over the node's value. Only when
                // none were assigned is the node's value adopted.
                if (this.enumStrings == null) {
                    this.enumStrings = this.enumStringsNode.Value;
                }
                else {
                    this.enumStringsNode.Value = this.enumStrings;
                }
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Foundation node behind OpcMultiStateDiscreteNode. It adjusts values as they pass between
        /// the stack and the wrappers.
        /// </summary>
        internal class OpcUaMultiStateDiscreteNode : Opc.Ua.MultiStateDiscreteState
        {
            public OpcUaMultiStateDiscreteNode(IOpcNode parent)
                : base(parent.GetNodeState())
                => this.EnsureAwaitingProxy<OpcUaMultiStateDiscreteNode>();

            /// <summary>
            /// After the base read, any value whose type implements IOpcContainer of some X is
            /// replaced by its X content, so the stack sees only its own types. The status from the
            /// base read is returned unchanged.
            /// </summary>
            protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref System.DateTime sourceTimestamp)
            {
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);
                if (value != null) {
                    var valueType = value.GetType();
                    var elementType = valueType;

                    // For arrays, the element type decides whether unwrapping applies. For
                    // example, an array of three containers of X becomes an X array of length
                    // three.
                    if (valueType.IsArray) {
                        elementType = elementType.GetElementType();
                    }

                    // Looking the interface up by the open generic name matches any closed form. A
                    // type implementing more than one closed form makes GetInterface throw
                    // AmbiguousMatchException.
                    var elementTypeTypeInterface = elementType.GetInterface(typeof(IOpcContainer<>).FullName);
                    if (elementTypeTypeInterface != null) {
                        var elementTypeType = elementTypeTypeInterface.GetGenericArguments()[0];

                        if (valueType.IsArray) {
                            var elements = (Array)value;
                            // The new array has the same length, with elements of the wrapped type
                            // X.
                            var elementArray = (Array)Activator.CreateInstance(elementTypeType.MakeArrayType(), elements.Length);
                            for (var index = 0; index < elements.Length; index++) {
                                // Elements that are not containers, including null, stay at the
                                // default of X in the new array.
                                if (elements.GetValue(index) is IOpcContainer servicesContainer) {
                                    elementArray.SetValue(servicesContainer.Content, index);
                                }
                            }

                            value = elementArray;
                        }
                        else {
                            // A single value is replaced by its content; the type check above has
                            // already matched the container interface.
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return result;
            }

            protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, object value, Opc.Ua.StatusCode statusCode, System.DateTime sourceTimestamp)
            {
                // When the data type is 'DataValue', a single 'DataValue', an array of 'DataValue'
                // items or any other value except null and values already wrapped is wrapped by new
                // 'OpcValue' instances.
                if (this.DataType == Opc.Ua.DataTypeIds.DataValue) {
                    // Null entries stay null. For example, a DataValue array of two entries with
                    // the second one null becomes an OpcValue array whose second entry is also
                    // null.
                    if (value is Opc.Ua.DataValue[] dataValues) {
                        var dataValueItems = new OpcValue[dataValues.Length];
                        for (var index = 0; index < dataValues.Length; index++) {
                            var dataValue = dataValues[index];
                            if (dataValue != null) {
                                dataValueItems[index] = new OpcValue(dataValue);
                            }
                        }

                        value = dataValueItems;
                    }
                    else {
                        // A lone DataValue is wrapped as is. Null, an OpcValue or an OpcValue array
                        // is stored as it is; any other value becomes the content of a new OpcValue.
                        value = value is Opc.Ua.DataValue dataValue
                            ? new OpcValue(dataValue)
                            : value == null || value is OpcValue || value is OpcValue[] ? value : new OpcValue(value);
                    }
                }

                // The base write always receives the possibly rewrapped value, with all other
                // arguments unchanged.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }
        }

        #endregion
    }
}

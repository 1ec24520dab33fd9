using System;
using System.Linq.Expressions;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a multi-state value discrete variable in the address space of an OPC UA server.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the OPC UA variable.
    /// </typeparam>
    /// <seealso cref="OpcMultiStateValueDiscreteNode" />
    /// <seealso cref="MultiStateValueDiscreteState{T}"/>
    public class OpcMultiStateValueDiscreteNode<T> : OpcMultiStateValueDiscreteNode
    {
        /// <summary>
        /// Runs once for each closed T. It registers factories so that both the stack state type
        /// and the inner proxy type can be created for that T.
        /// </summary>
        static OpcMultiStateValueDiscreteNode()
        {
            // The factory passes null as the parent, so the created state starts with no parent
            // state.
            OpcNode.RegisterFactory<MultiStateValueDiscreteState<T>>(context =>
            {
                var node = new OpcUaMultiStateValueDiscreteNode<T>(null);
                return node;
            });

            // This is registered separately so that lookups keyed on the concrete inner type also
            // resolve. Without it, only the base state type would be found.
            OpcNode.RegisterFactory<OpcUaMultiStateValueDiscreteNode<T>>(context =>
            {
                var node = new OpcUaMultiStateValueDiscreteNode<T>(null);
                return node;
            });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="name">
        /// The browse name of the variable.
        /// </param>
        public OpcMultiStateValueDiscreteNode(OpcName name)
            : this(name, null)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="name">
        /// The browse name of the variable.
        /// </param>
        /// <param name="value">
        /// The value of the variable.
        /// </param>
        public OpcMultiStateValueDiscreteNode(OpcName name, T value)
            : this(name, null, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="name">
        /// The browse name of the variable.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        public OpcMultiStateValueDiscreteNode(OpcName name, OpcNodeId id)
            : this(name, id, default)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="name">
        /// The browse name of the variable.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        /// <param name="value">
        /// The value of the variable.
        /// </param>
        public OpcMultiStateValueDiscreteNode(OpcName name, OpcNodeId id, T value)
            : this(null as IOpcNode, name, id, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        public OpcMultiStateValueDiscreteNode(IOpcNode parent, OpcName name)
            : this(parent, name, default(T))
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="value">
        /// The value of the variable.
        /// </param>
        public OpcMultiStateValueDiscreteNode(IOpcNode parent, OpcName name, T value)
            : this(parent, name, null, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        public OpcMultiStateValueDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        /// <param name="value">
        /// The value of the variable.
        /// </param>
        public OpcMultiStateValueDiscreteNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(TypeExtensions.CreateUaGeneric<MultiStateValueDiscreteState, T>(typeof(OpcMultiStateValueDiscreteNode<>.OpcUaMultiStateValueDiscreteNode<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), null, parent, name, id)
        {
            // Runs after the whole constructor chain, so the content state already exists when
            // value-based defaults are applied to it.
            InitializeVariableDefaultsByValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        protected internal OpcMultiStateValueDiscreteNode(MultiStateValueDiscreteState<T> content)
            : this(content, null, content?.BrowseName.AsFixed())
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        protected internal OpcMultiStateValueDiscreteNode(MultiStateValueDiscreteState<T> content, OpcNodeModel model)
            : this(content, model, content?.BrowseName.AsFixed())
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        protected internal OpcMultiStateValueDiscreteNode(MultiStateValueDiscreteState<T> content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content?.NodeId.AsFixed())
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        protected internal OpcMultiStateValueDiscreteNode(MultiStateValueDiscreteState<T> content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        protected internal OpcMultiStateValueDiscreteNode(MultiStateValueDiscreteState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content?.NodeId.AsFixed())
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="content">
        /// The source of the node.
        /// </param>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        protected internal OpcMultiStateValueDiscreteNode(MultiStateValueDiscreteState<T> content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, OpcName name)
            : this(model, name, null)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="value">
        /// The value of the variable.
        /// </param>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, OpcName name, T value)
            : this(model, name, null, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(model, name, id, default)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The node identifier of the node.
        /// </param>
        /// <param name="value">
        /// The value of the variable.
        /// </param>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, OpcName name, OpcNodeId id, T value)
            : this(model, null, name, id, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(model, parent, name, default(T))
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="value">
        /// The value of the variable.
        /// </param>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, T value)
            : this(model, parent, name, null, value)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(model, parent, name, id, default)
        {
            /* NOOP */
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="model">
        /// The model for the node created.
        /// </param>
        /// <param name="parent">
        /// The node containing the node.
        /// </param>
        /// <param name="name">
        /// The display name of the node.
        /// </param>
        /// <param name="id">
        /// The instance identifier of the variable.
        /// </param>
        /// <param name="value">
        /// The value of the variable.
        /// </param>
        protected OpcMultiStateValueDiscreteNode(OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(TypeExtensions.CreateUaGeneric<MultiStateValueDiscreteState, T>(typeof(OpcMultiStateValueDiscreteNode<>.OpcUaMultiStateValueDiscreteNode<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), model, parent, name, id)
        {
            // As in the public constructor, value defaults are applied only once the content state
            // has been created and attached.
            InitializeVariableDefaultsByValue(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMultiStateValueDiscreteNode{T}"/>.
        /// </summary>
        /// <param name="content">
        /// the source of the node.
        /// </param>
        private OpcMultiStateValueDiscreteNode(MultiStateValueDiscreteState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
            /* NOOP */
        }

        /// <summary>
        /// Gets or sets the data type of the value.
        /// </summary>
        /// <value>
        /// The data type of the value.
        /// </value>
        public override OpcDataType DataType
        {
            // When no data type has been set explicitly, the getter falls back to the built-in
            // type derived from T.
            get
            {
                var dataType = base.DataType;

                // Unknown means no data type was set. The cast below assumes OpcDataType uses the
                // same numbering as the stack's BuiltInType.
                if (dataType == OpcDataType.Unknown)
                {
                    dataType = (OpcDataType)TypeInfo.Construct(typeof(T).AsUaType()).BuiltInType;
                }

                return dataType;
            }
            // Storing any value other than Unknown makes the getter return it instead of the
            // T-derived type.
            set => base.DataType = value;
        }

        /// <summary>
        /// Gets or sets the value of the variable.
        /// </summary>
        /// <value>
        /// The value of the variable.
        /// </value>
        public T Value
        {
            // Throws InvalidCastException if the stored object is not a T. A null stored for a
            // value-type T throws NullReferenceException on unboxing.
            get => (T)base.Value;
            // The value is stored untyped in the base, boxed when T is a value type.
            set => base.Value = value;
        }

        /// <summary>
        /// Returns the value from the data source in its original .NET representation.
        /// </summary>
        /// <param name="context">
        /// The context of the reading operation.
        /// </param> <returns>
        /// A .NET <see cref="Object"/> containing the value.
        /// </returns>
        public T ReadGenericValue(OpcReadVariableValueContext context)
        {
            // The same cast rules as the Value getter apply to whatever ReadValue returns.
            return (T)ReadValue(context);
        }

        /// <summary>
        /// Writes the new value supplied to the data source.
        /// </summary>
        /// <param name="context">
        /// The context of the writing operation.
        /// </param>
        /// <param name="value">
        /// A .NET <see cref="Object"/> containing the value that should be written to the data source.
        /// </param>
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
        {
            // No conversion happens here; the typed value goes to the untyped write path as is.
            WriteValue(context, value);
        }

        /// <summary>
        /// Initializes properties of the object to default values.
        /// </summary>
        protected override void InitializeDefaults()
        {
            // The base defaults are set first so the T-specific variable defaults can override
            // them.
            base.InitializeDefaults();

            InitializeVariableDefaults<T>();
        }

        /// <summary>
        /// Tells the base class that the .NET type of this variable is T.
        /// </summary>
        private protected override Type GetValueSystemType()
        {
            return typeof(T);
        }

        #region OpcUaMultiStateValueDiscreteNode - Class

        /// <summary>
        /// Stack-side state behind the wrapper node. It unwraps container objects on read and wraps
        /// DataValue input on write.
        /// </summary>
        internal class OpcUaMultiStateValueDiscreteNode<TData> : MultiStateValueDiscreteState<TData>
        {
            #region Constructors

            public OpcUaMultiStateValueDiscreteNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                // Clears the Proxy flag and sets AwaitingProxy, whatever flags the state had
                // before.
                this.EnsureAwaitingProxy();
            }

            #endregion

            #region Methods

            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                // The base read runs first, so index range and encoding are already applied to the
                // value unwrapped below.
                var serviceResult = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                if (value != null)
                {
                    var valueType = value.GetType();
                    var dataType = valueType;

                    // For arrays, the element type decides whether unwrapping is needed.
                    if (valueType.IsArray)
                    {
                        dataType = valueType.GetElementType();
                    }

                    // The first generic argument of this interface is taken as the type of the
                    // unwrapped content.
                    var dataTypeInterface = dataType.GetInterface(MC.Q(""));

                    if (dataTypeInterface != null)
                    {
                        dataType = dataTypeInterface.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueArray = (Array)value;
                            // The new array has the content type and the same length. Elements
                            // that are not containers stay at the type's default. Example: for
                            // three elements with only the middle one not a container, the result
                            // is [c0, default, c2].
                            var valueArrayResized = (Array)Activator.CreateInstance(dataType.MakeArrayType(), valueArray.Length);

                            for (int i = 0; i < valueArray.Length; i++)
                            {
                                var valueItem = valueArray.GetValue(i);
                                var valueItemContainer = valueItem as IOpcContainer;

                                if (valueItemContainer != null)
                                {
                                    valueArrayResized.SetValue(valueItemContainer.Content, i);
                                }
                            }

                            value = valueArrayResized;
                        }
                        else
                        {
                            // A scalar that is not a container becomes null, while the status
                            // returned by the base read is kept unchanged.
                            var valueContainer = value as IOpcContainer;

                            if (valueContainer != null)
                            {
                                value = valueContainer.Content;
                            }
                            else
                            {
                                value = null;
                            }
                        }
                    }
                }

                return serviceResult;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime sourceTimestamp)
            {
                // Conversion happens only when the variable's data type is DataValue. Any other
                // value goes to the base write unchanged.
                if (this.DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    if (value is DataValue[] dataValueArray)
                    {
                        // Null entries in the incoming array stay null in the converted array.
                        var valueArray = new OpcValue[dataValueArray.Length];

                        for (int i = 0; i < dataValueArray.Length; i++)
                        {
                            var dataValueItem = dataValueArray[i];

                            if (dataValueItem != null)
                            {
                                valueArray[i] = new OpcValue(dataValueItem);
                            }
                        }

                        value = valueArray;
                    }
                    else
                    {
                        var dataValueItem = value as DataValue;

                        if (dataValueItem != null)
                        {
                            value = new OpcValue(dataValueItem);
                        }
                        else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                        {
                            // Anything that is not a DataValue, null or already wrapped, is wrapped as is.
                            value = new OpcValue(value);
                        }
                    }
                }

                // The base write receives the converted value, not the original one.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }

            #endregion
        }

        #endregion
    }
}

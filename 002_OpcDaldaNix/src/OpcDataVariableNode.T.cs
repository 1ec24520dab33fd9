using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// A type-safe variable node that allows advanced application logic to be applied to the node's reads and writes.
    /// </summary>
    /// <typeparam name="T">The type of value the variable maintains.</typeparam>
    /// <seealso cref="OpcDataVariableNode" />
    public class OpcDataVariableNode<T>
        : OpcDataVariableNode
    {
        /// <summary>
        /// Registers factories so that a foundation state typed as BaseDataVariableState&lt;T&gt;,
        /// or the nested container state, is materialized as a ContainerVariableState&lt;T&gt;. The
        /// factories pass no parent node, so the state is created without a parent.
        /// </summary>
        static OpcDataVariableNode()
        {
            OpcNode.RegisterFactory<Opc.Ua.BaseDataVariableState<T>>(
                context => new OpcDataVariableNode<T>.ContainerVariableState<T>(default(IOpcNode)));

            // A second registration for the nested state type itself. Without it, nodes whose
            // state was already created as a container state would fall back to whatever factory
            // the base registration resolves to.
            OpcNode.RegisterFactory<ContainerVariableState<T>>(
                context => new OpcDataVariableNode<T>.ContainerVariableState<T>(default(IOpcNode)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataVariableNode{T}"/> class using it's name.
        /// </summary>
        /// <param name="name">The name of the <see cref="OpcDataVariableNode{T}"/> instance.</param>
        public OpcDataVariableNode(OpcName name)
            : this(name, default(OpcNodeId))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataVariableNode{T}" /> class using it's name and value.
        /// </summary>
        /// <param name="name">The name of the <see cref="OpcDataVariableNode{T}" /> instance.</param>
        /// <param name="value">The de <see cref="OpcDataVariableNode{T}" /> value.</param>
        public OpcDataVariableNode(OpcName name, T value)
            : this(name, default(OpcNodeId), value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataVariableNode{T}"/> class using it's name and
        /// identifier.
        /// </summary>
        /// <param name="name">The name of the <see cref="OpcDataVariableNode{T}"/> instance.</param>
        /// <param name="id">The unique identifier of the node.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="name" /> parameter cannot be <c>null</c>.
        /// <para>- or -</para>
        /// The specified <paramref name="id" /> parameter cannot be <c>null</c>.
        /// </exception>
        public OpcDataVariableNode(OpcName name, OpcNodeId id)
            : this(name, id, default(T))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataVariableNode{T}" /> class using it's name,
        /// identifier and value.
        /// </summary>
        /// <param name="name">The name of the <see cref="OpcDataVariableNode{T}" /> instance.</param>
        /// <param name="id">The unique identifier of the node.</param>
        /// <param name="value">The de <see cref="OpcObjectNode" /> value.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="name" /> parameter cannot be <c>null</c>.
        /// <para>- or -</para>
        /// The specified <paramref name="id" /> parameter cannot be <c>null</c>.
        /// </exception>
        public OpcDataVariableNode(OpcName name, OpcNodeId id, T value)
            : this(null, name, id, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataVariableNode{T}" /> class using it's
        /// parent node and name.
        /// </summary>
        /// <param name="parent">The parent node this node is a child of.</param>
        /// <param name="name">The name of the <see cref="OpcDataVariableNode{T}" /> instance.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="name" /> parameter cannot be <c>null</c>.
        /// </exception>
        public OpcDataVariableNode(IOpcNode parent, OpcName name)
            : this(parent, name, default(T))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataVariableNode{T}" /> class using it's
        /// parent node, name and value.
        /// </summary>
        /// <param name="parent">The parent node this node is a child of.</param>
        /// <param name="name">The name of the <see cref="OpcDataVariableNode{T}" /> instance.</param>
        /// <param name="value">The de <see cref="OpcDataVariableNode{T}" /> value.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="name" /> parameter cannot be <c>null</c>.
        /// </exception>
        public OpcDataVariableNode(IOpcNode parent, OpcName name, T value)
            : this(parent, name, default(OpcNodeId), value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataVariableNode{T}"/> class using it's parent
        /// node, name and identifier.
        /// </summary>
        /// <param name="parent">The parent node this node is a child of.</param>
        /// <param name="name">The name of the <see cref="OpcDataVariableNode{T}"/> instance.</param>
        /// <param name="id">The unique identifier of the node.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="name" /> parameter cannot be <c>null</c>.
        /// </exception>
        public OpcDataVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default(T))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataVariableNode{T}"/> class using it's parent
        /// node, name, identifier and value.
        /// </summary>
        /// <param name="parent">The parent node this node is a child of.</param>
        /// <param name="name">The name of the <see cref="OpcDataVariableNode{T}"/> instance.</param>
        /// <param name="id">The unique identifier of the node.</param>
        /// <param name="value">The de <see cref="OpcDataVariableNode{T}" /> value.</param>
        /// <exception cref="ArgumentNullException">
        /// The specified <paramref name="name" /> parameter cannot be <c>null</c>.
        /// </exception>
        public OpcDataVariableNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            // Initialize the base node with a new node state created for the generic type.
            : this(UaTypeConverter.CreateWithArguments<Opc.Ua.BaseDataVariableState, T>(
                    typeof(OpcDataVariableNode<>.ContainerVariableState<>),
                    new[] { (typeof(IOpcNode), (object)parent) }),
                  parent, name, id)
        {
            // Set the array dimensions and the value rank.
            ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>(value);
            // Array dimensions and value rank come from the passed value, not from T alone. For T
            // = int[] and a three-element value, the dimensions can reflect that length, which a
            // type-only lookup could not know.
            ValueRank = OpcDataTypes.GetValueRank<T>(value);

            // Verify that the value is actually the default value. If the value is the default
            // value, avoid assigning it again.
            T defaultValue = OpcDataTypes.GetDefaultValue<T>(value);

            // Assigning only when the value differs from the type default keeps the default
            // initialization from InitializeDefaults in place. It also avoids a redundant write
            // through the value attribute path.
            if (!Equals(value, defaultValue))
            {
                Value = value;
            }
        }

        /// <summary>
        /// Initializes an <see cref="OpcDataVariableNode{T}"/> from an existing foundation node state.
        /// </summary>
        internal OpcDataVariableNode(Opc.Ua.BaseDataVariableState<T> node)
            : this(node, (node != null) ? BrowseNameConverter.ToOpcName(node.BrowseName) : null)
        {
        }
        
        /// <summary>
        /// The internal constructors wrap an existing foundation state. Name and identifier are
        /// taken from the state's BrowseName and NodeId when they are not given, and stay null when
        /// the node is null.
        /// </summary>
        internal OpcDataVariableNode(Opc.Ua.BaseDataVariableState<T> node, OpcName name)
            : this(node, name, (node != null) ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }
        
        /// <summary>
        /// The parent is looked up from the state itself, so a wrapped state keeps its existing
        /// place in the address space.
        /// </summary>
        internal OpcDataVariableNode(Opc.Ua.BaseDataVariableState<T> node, OpcName name, OpcNodeId id)
            : this(node, NodeStateExtensions.GetParentNode(node), name, id)
        {
        }

        internal OpcDataVariableNode(Opc.Ua.BaseDataVariableState<T> node, IOpcNode parent, OpcName name)
            : this(node, parent, name, (node != null) ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }

        internal OpcDataVariableNode(Opc.Ua.BaseDataVariableState<T> node, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(node, parent, name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance for a derived node using the provided derived node sate.
        /// </summary>
        /// <param name="node">The node state for a node derived from <see cref="OpcDataVariableNode{T}"/>.</param>
        /// <param name="parent">The parent node we're initializing.</param>
        /// <param name="name">The name of the node to initialize.</param>
        /// <param name="id">The unique identifier of the node.</param>
        private OpcDataVariableNode(Opc.Ua.BaseDataVariableState node, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(node, parent, name, id)
        {
        }

        /// <summary>
        /// Gets or sets the node's data type.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcDataType"/> value that identifies the type an instance of this node represents.
        /// The default value is the well-known built-in type that represents <typeparamref name="T"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// The specified <paramref name="value"/> is not valid and cannot be assigned to the variable node.
        /// </exception>
        public override OpcDataType DataType
        {
            get {
                // An explicitly assigned data type always wins. The generic type is consulted only
                // while the base reports Unknown.
                OpcDataType dataType = base.DataType;

                // Check if we have the default data type.
                if (dataType == OpcDataType.Unknown)
                {
                    // Discover the data type from the generic type.
                    Opc.Ua.BuiltInType builtInType =
                        Opc.Ua.TypeInfo.Construct(UaTypeConverter.ToUaType(typeof(T))).BuiltInType;

                    // The built-in type number is cast directly to OpcDataType. This relies on
                    // both enumerations sharing the same numeric values.
                    dataType = (OpcDataType)builtInType;
                }

                return dataType;
            }
            set => base.DataType = value;
        }

        /// <summary>
        /// Gets or sets the value of the variable node.
        /// </summary>
        /// <returns>
        /// An <see cref="OpcValue"/> that represents the value of data maintained by the node.
        /// </returns>
        public T Value
        {
            // A direct cast: if the stored value is null and T is a value type, this throws rather
            // than returning default(T).
            get => (T)base.Value;
            set => base.Value = value;
        }

        /// <summary>
        /// Reads the value with an additional context when the variable node is being read.
        /// A custom method can use the value of the node at the time of the read or computes a new value. 
        /// </summary>
        /// <param name="context">The computing read context.</param>
        /// <returns>
        /// A value computed when the variable node is being read.
        /// </returns>
        public T ReadGenericValue(OpcReadVariableValueContext context)
        {
            // The result of ReadValue is cast unchecked, so any custom read logic must return a
            // value assignable to T.
            return (T)ReadValue(context);
        }

        /// <summary>
        /// Writes a value with an additional call context when the variable is being written.
        /// A custom method can use the written value or even blocks the variable node from
        /// actually being overwritten.
        /// </summary>
        /// <param name="context">The context in which the variable node is written.</param>
        /// <param name="value">The new value being written to the variable node.</param>
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
        {
            WriteValue(context, value);
        }

        /// <summary>
        /// Initializes the node definition of the variable node.
        /// </summary>
        protected override void InitializeDefaults()
        {
            // First call to base implementation of node definition.
            base.InitializeDefaults();

            // Resolve the data type identifier from the generic type.
            ResolveDataTypeIdFromType<T>(OpcContext.Empty);

            // Assign the default array dimensions, value rank and value of the
            // generic type if the node was not initialized yet or does not have
            // a value.
            if (!WasInitialized() || base.Value == null)
            {
                // Defaults are reapplied only for fresh nodes or nodes without a value. Re-running
                // initialization on a populated node must not reset its value.
                ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>();
                ValueRank = OpcDataTypes.GetValueRank<T>();

                // Runs after ArrayDimensions and ValueRank so that the default value matches the
                // shape just declared.
                Value = OpcDataTypes.GetDefaultValue<T>();
            }
        }

        /// <summary>
        /// Prepares the node within the specified context.
        /// </summary>
        /// <param name="context">The context in which the node is prepared.</param>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base must create the state first, because GetState and EnumStrings below read
            // the created state.
            base.PreserveAndCreate(context);

            var stateNode =
                GetState<Opc.Ua.BaseDataVariableState>();

            // Check if we need to assign the enumeration strings.
            var enumValues =
                stateNode.EnumStrings;

            // Enum strings are filled only once, and only when the node exposes an EnumStrings
            // property that is still empty. Values assigned explicitly are never overwritten.
            if (DataType == OpcDataType.Enumeration && enumValues != null && enumValues.Value == null)
            {
                // T may wrap the enum, for example in a container, so the contained type is
                // unwrapped before the IsEnum check.
                var enumType = ValueConversions.GetContainedType(typeof(T));

                if (enumType != null && enumType.IsEnum)
                {
                    stateNode.EnumStrings.Value = OpcDataTypes.GetEnumStrings(enumType);
                }
            }
                        
            // The data type identifier is resolved again with the real context. The call in
            // InitializeDefaults only had an empty context to work with.
            ResolveDataTypeIdFromType<T>(context);
        }
        
        private protected override Type GetValueSystemType()
        {
            return typeof(T);
        }

        /// <summary>
        /// A node state that stores container values internally but exposes their plain contents on
        /// reads. It also wraps DataValue writes into OpcValue containers.
        /// </summary>
        internal class ContainerVariableState<TValue> : Opc.Ua.BaseDataVariableState<TValue>
        {
            public ContainerVariableState(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            {
            }

            protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref DateTime timestamp)
            {
                // The base read runs first, so the index range and encoding are applied to the
                // stored container values before they are unwrapped.
                var result = base.ReadValueAttribute(
                    context,
                    indexRange,
                    dataEncoding,
                    ref value,
                    ref timestamp);

                if (value != null)
                {
                    Type valueType = value.GetType();
                    Type elementType = valueType;

                    // For arrays, the container interface is checked on the element type. A
                    // container array and a single container are unwrapped the same way.
                    if (valueType.IsArray)
                    {
                        elementType = elementType.GetElementType();
                    }

                    // Check if we're converting a data value container type to a data value type.
                    Type containerType = elementType.GetInterface(ResourceStringCache.Lookup(414791958));

                    if (containerType != null)
                    {
                        // The first generic argument of the container interface is the content
                        // type. For a container of DataValue, the unwrapped array becomes
                        // DataValue[].
                        elementType = containerType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueContainers = (Array)value;
                            var valueContents = (Array)Activator.CreateInstance(elementType.MakeArrayType(), valueContainers.Length);

                            // We need to walk all of the elements that are in the array and convert them
                            // from a container instance to the native data value type.
                            for (int i = 0; i < valueContainers.Length; i++)
                            {
                                var valueContainer = valueContainers.GetValue(i) as IOpcContainer;

                                if (valueContainer != null)
                                {
                                    // Elements that are null or are not containers are left at
                                    // their default in the new array, so the array length is
                                    // preserved.
                                    valueContents.SetValue(valueContainer.Content, i);
                                }
                            }

                            value = valueContents;
                        }
                        else
                        {
                            var valueContainer = value as IOpcContainer;

                            if (valueContainer == null)
                            {
                                // A non-container value whose type still matched the container
                                // interface check is reported as null.
                                value = null;
                            }
                            else
                            {
                                value = valueContainer.Content;
                            }
                        }
                    }
                }
                
                return result;
            }

            protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, object value, Opc.Ua.StatusCode statusCode, DateTime timestamp)
            {
                // Conversion applies only when the node's data type is DataValue. Writes to any
                // other data type pass through unchanged.
                if (DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    var valueCollection = value as Opc.Ua.DataValue[];

                    if (valueCollection == null)
                    {
                        // We have a single node, convert it to an OPC value for the
                        // native extension.
                        var valueCopy = value as Opc.Ua.DataValue;

                        if (valueCopy == null)
                        {
                            // A value that is not a DataValue is still wrapped unless it is null
                            // or already has the OpcValue container type.
                            if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                            {
                                value = new OpcValue(value);
                            }
                        }
                        else
                        {
                            value = new OpcValue(valueCopy);
                        }
                    }
                    else
                    {
                        OpcValue[] opcValues =
                            new OpcValue[valueCollection.Length];

                        // We have a collection, convert the data value to an OPC value.
                        for (int i = 0; i < valueCollection.Length; i++)
                        {
                            var valueCopy = valueCollection[i];

                            // Null entries stay null in the OpcValue array instead of being
                            // wrapped.
                            if (valueCopy != null)
                            {
                                opcValues[i] = new OpcValue(valueCopy);
                            }
                        }

                        value = opcValues;
                    }
                }
                
                return base
                    .WriteValueAttribute(
                        context,
                        indexRange,
                        value,
                        statusCode,
                        timestamp);
            }
        }
    }
}

using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node in the address space that is based on an <see cref="PropertyState{T}"/>.
    /// </summary>
    /// 
    /// <typeparam name="T">
    /// The type of the value that the property node represents.
    /// </typeparam>
    public class OpcPropertyNode<T> : OpcPropertyNode
    {
        /// <summary>
        /// Typed hooks run after the untyped hooks of the base class.
        /// </summary>
        private OpcReadPropertyValueCallback<T> readGenericValueCallback;
        private OpcWritePropertyValueCallback<T> writeGenericValueCallback;

        static OpcPropertyNode()
        {
            // Registers the generic container state for both PropertyState<T> and the container
            // type itself.
            RegisterFactory<PropertyState<T>>(context => new ContainerPropertyState<T>((NodeState)null));
            RegisterFactory<ContainerPropertyState<T>>(context => new ContainerPropertyState<T>((NodeState)null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode{T}"/> class.
        /// </summary>
        /// 
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// </param>
        public OpcPropertyNode(OpcName name)
            : this(name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode{T}"/> class.
        /// </summary>
        /// 
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// </param>
        /// <param name="value">
        /// The value of the node.
        /// </param>
        public OpcPropertyNode(OpcName name, T value)
            : this(name, null, value)
        { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="OpcPropertyNode{T}"/> class with the 
        /// specified <see cref="OpcName"/> and <see cref="OpcNodeId"/>.
        /// </summary>
        /// 
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// </param>
        /// <param name="id">
        /// An object that specifies the <see cref="OpcNodeId"/> of the node.
        /// </param>
        public OpcPropertyNode(OpcName name, OpcNodeId id)
            : this(name, id, default(T))
        { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="OpcPropertyNode{T}"/> class with the 
        /// specified <see cref="OpcName"/>
        /// and <see cref="OpcNodeId"/>.
        /// </summary>
        /// 
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// </param>
        /// <param name="id">
        /// An object that specifies the <see cref="OpcNodeId"/> of the node.
        /// </param>
        /// <param name="value">
        /// The value of the node.
        /// </param>
        public OpcPropertyNode(OpcName name, OpcNodeId id, T value)
            : this(null, name, id, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode{T}"/> class
        /// as a child node of the specified <see cref="IOpcNode"/>.
        /// </summary>
        /// 
        /// <param name="parent">
        /// An object that specifies the parent <see cref="IOpcNode"/> of the node to create.
        /// </param>
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        public OpcPropertyNode(IOpcNode parent, OpcName name)
            : this(parent, name, default(T))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode{T}"/> class 
        /// as a child node of the specified <see cref="IOpcNode"/>, 
        /// with the specified <see cref="OpcName"/> and <see cref="NodeId"/>.
        /// </summary>
        /// 
        /// <param name="parent">
        /// An object that specifies the parent <see cref="IOpcNode"/> of the node to create.
        /// </param>
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        /// <param name="value">
        /// The value of the node.
        /// </param>
        public OpcPropertyNode(IOpcNode parent, OpcName name, T value)
            : this(parent, name, null, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode{T}"/> class 
        /// as a child node of the specified <see cref="IOpcNode"/>, 
        /// with the specified <see cref="OpcName"/> and <see cref="NodeId"/>.
        /// </summary>
        /// 
        /// <param name="parent">
        /// An object that specifies the parent <see cref="IOpcNode"/> of the node to create.
        /// </param>
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        /// <param name="id">
        /// An object that specifies the <see cref="OpcNodeId"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        public OpcPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, default(T))
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode{T}"/> class 
        /// as a child node of the specified <see cref="IOpcNode"/>, 
        /// with the specified <see cref="OpcName"/> and <see cref="NodeId"/>.
        /// </summary>
        /// 
        /// <param name="parent">
        /// An object that specifies the parent <see cref="IOpcNode"/> of the node to create.
        /// </param>
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        /// <param name="id">
        /// An object that specifies the <see cref="OpcNodeId"/> of the node.
        /// It must be unique in the <paramref name="parent"/> node.
        /// </param>
        /// <param name="value">
        /// The value of the node.
        /// </param>
        public OpcPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, T value)
            : this(TypeNameHelper.CreateWithArguments<PropertyState, T>(typeof(OpcPropertyNode<>.ContainerPropertyState<>), new (Type, object)[] { (typeof(IOpcNode), parent) }), parent, name, id)
        {
            // Unlike the untyped constructor, a value equal to the type default is not assigned,
            // leaving InitializeDefaults to set it.
            ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            ValueRank = OpcDataTypes.GetValueRank(value);

            var defaultValue = OpcDataTypes.GetDefaultValue<T>(value);
            if (!object.Equals(value, defaultValue))
            {
                Value = value;
            }
        }

        internal OpcPropertyNode(PropertyState<T> content)
            : this(content, (content != null) ? content.BrowseName.ToOpcName() : null)
        { }
        
        internal OpcPropertyNode(PropertyState<T> content, OpcName name)
            : this(content, name, (content != null) ? content.NodeId.ToOpcNodeId() : null)
        { }

        internal OpcPropertyNode(PropertyState<T> content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        { }

        internal OpcPropertyNode(PropertyState<T> content, IOpcNode parent, OpcName name)
            : this(content, parent, name, (content != null) ? content.NodeId.ToOpcNodeId() : null)
        { }

        internal OpcPropertyNode(PropertyState<T> content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        /// <summary>
        /// Takes the untyped state built by reflection for the public constructor chain.
        /// </summary>
        private OpcPropertyNode(PropertyState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        /// <summary>
        /// Gets or sets the data type of the value of the variable.
        /// </summary>
        /// 
        /// <value>
        /// An object that specifies the data type; or <c>null</c> if 
        /// the data type could not be detected.
        /// </value>
        public override OpcDataType DataType
        {
            get
            {
                // Falls back to the built-in type derived from T when no data type was set.
                var dataType = base.DataType;
                if (dataType == default(OpcDataType))
                {
                    dataType = (OpcDataType)global::Opc.Ua.TypeInfo.Construct(TypeNameHelper.MakeGenericWithArgument(typeof(T))).BuiltInType;
                }

                return dataType;
            }
            set
            {
                base.DataType = value;
            }
        }

        /// <summary>
        /// Gets or sets a callback that is raised when the 
        /// value of the property is read from the address space.
        /// </summary>
        /// 
        /// <value>
        /// The read callback or <c>null</c> if no callback is registered.
        /// </value>
        public OpcReadPropertyValueCallback<T> ReadPropertyGenericValueCallback
        {
            get
            {
                return readGenericValueCallback;
            }
            set
            {
                readGenericValueCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets the current value of the property.
        /// </summary>
        /// 
        /// <value>
        /// The value of the value.
        /// </value>
        public T Value
        {
            // Throws InvalidCastException when the stored value is not a T.
            get => (T)base.Value;
            set => base.Value = value;
        }

        /// <summary>
        /// Gets or sets a callback that is raised when the 
        /// value of the property is written to the address space.
        /// </summary>
        /// 
        /// <value>
        /// The write callback or <c>null</c> if no callback is registered.
        /// </value>
        public OpcWritePropertyValueCallback<T> WritePropertyGenericValueCallback
        {
            get
            {
                return writeGenericValueCallback;
            }
            set
            {
                writeGenericValueCallback = value;
            }
        }

        /// <inheritdoc/>
        internal override bool IsChildAttachable()
            => ContainerUnwrapper.ContentOrDefault(this) is ContainerPropertyState<T>;

        /// <summary>
        /// Reads the value of the variable in a generic typed manner.
        /// </summary>
        /// 
        /// <param name="context">
        /// An object that specifies the context in which the value 
        /// should be read.
        /// </param>
        /// 
        /// <returns>
        /// An general typed object that specifies value of the variable.
        /// </returns>
        public T ReadGenericValue(OpcReadVariableValueContext context)
            => (T)ReadValue(context);

        /// <summary>
        /// Writes the value of the variable in a generic typed manner.
        /// </summary>
        /// 
        /// <param name="context">
        /// An object that specifies the context in which the value 
        /// should be written.
        /// </param>
        /// <param name="value">
        /// An general typed object that specifies value to write.
        /// </param>
        public void WriteGenericValue(OpcWriteVariableValueContext context, T value)
            => WriteValue(context, value);

        /// <inheritdoc/>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            // The data type id follows T even when the state was created without one.
            ResolveDataTypeIdFromType<T>(OpcContext.Empty);

            // Defaults are applied on first initialization or when no value is stored, so an
            // existing value is kept.
            if (!WasInitialized() || base.Value == null)
            {
                ArrayDimensions = OpcDataTypes.GetArrayDimensions<T>();
                ValueRank = OpcDataTypes.GetValueRank<T>();
                Value = OpcDataTypes.GetDefaultValue<T>();
            }
        }

        /// <summary>
        /// Raises the method that handles the <see cref="ReadPropertyGenericValueCallback"/> event.
        /// </summary>
        /// 
        /// <param name="context">
        /// The <see cref="OpcReadPropertyValueContext{Object}"/> object of the method 
        /// that would read the value of this <see cref="OpcPropertyNode{T}"/> from the address space.
        /// </param>
        /// <param name="value">
        /// The value that was read from the address space.
        /// </param>
        /// 
        /// <returns>
        /// The provided <paramref name="value"/> or a new <see cref="OpcVariableValue{Object}"/> 
        /// instance if the provided value should be modified.
        /// </returns>
        protected virtual OpcPropertyValue<T> ReadPropertyGenericValueCore(OpcReadPropertyValueContext<OpcPropertyNode<T>> context, OpcPropertyValue<T> value)
        {
            // Local copy so the callback cannot change between the check and the call.
            var readCallback = readGenericValueCallback;
            if (readCallback != null)
            {
                value = readCallback(context, value);
            }

            return value;
        }

        /// <inheritdoc/>
        protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(OpcReadPropertyValueContext context, OpcPropertyValue<object> value)
        {
            // Untyped hooks run first; the typed hook receives their result.
            value = base.ReadPropertyValueCore(context, value);

            var contextAdapter = new OpcReadPropertyValueContext<OpcPropertyNode<T>>(context.Owner, ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), this, context.Range);
            // A value that is not a T reaches the typed hook as default(T), e.g. a string on an
            // int property becomes 0.
            var propertyValue = new OpcPropertyValue<T>((value.Value is T) ? (T)value.Value : default(T), value.Timestamp ?? DateTime.MinValue, value.Status);

            var nextValue = ReadPropertyGenericValueCore(contextAdapter, propertyValue);
            // Only a new instance from the typed hook replaces the value; the same instance leaves
            // the untyped result.
            if (!ReferenceEquals(propertyValue, nextValue))
            {
                value = new OpcPropertyValue<object>(nextValue.Value, nextValue.Timestamp ?? DateTime.MinValue, nextValue.Status);
            }

            return value;
        }

        /// <summary>
        /// Raises the method that handles the <see cref="WritePropertyGenericValueCallback"/> event.
        /// </summary>
        /// 
        /// <param name="context">
        /// The <see cref="OpcWritePropertyValueContext{Object}"/> object of the method 
        /// that would write the value of this <see cref="OpcPropertyNode{T}"/> to the address space.
        /// </param>
        /// <param name="value">
        /// The value that is written to the address space.
        /// </param>
        /// 
        /// <returns>
        /// The provided <paramref name="value"/> or a new <see cref="OpcVariableValue{Object}"/> 
        /// instance if the provided value should be modified.
        /// </returns>
        protected virtual OpcPropertyValue<T> WritePropertyGenericValueCore(OpcWritePropertyValueContext<OpcPropertyNode<T>> context, OpcPropertyValue<T> value)
        {
            var writeCallback = writeGenericValueCallback;
            if (writeCallback != null)
            {
                value = writeCallback(context, value);
            }

            return value;
        }

        /// <inheritdoc/>
        protected sealed override OpcPropertyValue<object> WritePropertyValueCore(OpcWritePropertyValueContext context, OpcPropertyValue<object> value)
        {
            // Same order as reading: untyped hooks first, then the typed hook.
            value = base.WritePropertyValueCore(context, value);

            var contextAdapter = new OpcWritePropertyValueContext<OpcPropertyNode<T>>(context.Owner, ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), this, context.Range);
            // Non-T values become default(T) for the typed hook, as on read.
            var propertyValue = new OpcPropertyValue<T>((value.Value is T) ? (T)value.Value : default(T), value.Timestamp ?? DateTime.MinValue, value.Status);

            var nextValue = WritePropertyGenericValueCore(contextAdapter, propertyValue);
            if (!ReferenceEquals(propertyValue, nextValue))
            {
                value = new OpcPropertyValue<object>(nextValue.Value, nextValue.Timestamp ?? DateTime.MinValue, nextValue.Status);
            }

            return value;
        }

        /// <inheritdoc/>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            base.PreserveAndCreate(context);

            // Resolved again after creation so the created state carries the data type of T.
            ResolveDataTypeIdFromType<T>(context);
        }

        /// <inheritdoc/>
        private protected override Type GetValueSystemType()
            => typeof(T);

        /// <summary>
        /// Generic counterpart of ContainerPropertyState with the same read unwrapping and write
        /// wrapping.
        /// </summary>
        internal sealed class ContainerPropertyState<T1> : PropertyState<T1>
        {
            public ContainerPropertyState(IOpcNode node)
                : base(NodeStateBinder.ToNodeState(node))
            { }

            public ContainerPropertyState(NodeState content)
                : base(content)
            { }

            protected override global::Opc.Ua.ServiceResult ReadValueAttribute(
                ISystemContext context,
                NumericRange indexRange,
                QualifiedName encoding,
                ref object value,
                ref DateTime timestamp)
            {
                // Unwrapping happens after the base read; the status is passed through unchanged.
                var status = base.ReadValueAttribute(context, indexRange, encoding, ref value, ref timestamp);
                if (value != null)
                {
                    var valueType = value.GetType();

                    var itemType = valueType;
                    if (valueType.IsArray)
                    {
                        itemType = valueType.GetElementType();
                    }

                    // The single generic argument of the container interface is the content type.
                    var itemContainerType = itemType.GetInterface(StringTable.Lookup(414791958));
                    if (itemContainerType != null)
                    {
                        itemType = itemContainerType.GetGenericArguments()[0];
                        if (valueType.IsArray)
                        {
                            var values = (Array)value;
                            var contents = (Array)Activator.CreateInstance(itemType.MakeArrayType(), values.Length);

                            for (int a = 0; a < values.Length; a++)
                            {
                                // Non-container elements stay at the default of the content array.
                                if (values.GetValue(a) is IOpcContainer valueContainer)
                                {
                                    contents.SetValue(valueContainer.Content, a);

                                }
                            }

                            value = contents;
                        }
                        else
                        {
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return status;
            }

            protected override global::Opc.Ua.ServiceResult WriteValueAttribute(
                ISystemContext context,
                NumericRange indexRange,
                object value,
                StatusCode statusCode,
                DateTime timestamp)
            {
                // Only DataValue-typed properties wrap written values into OpcValue.
                if (DataType == global::Opc.Ua.DataTypeIds.DataValue)
                {
                    if (value is global::Opc.Ua.DataValue[] dataValues)
                    {
                        var opcValues = new OpcValue[dataValues.Length];

                        for (int a = 0; a < dataValues.Length; a++)
                        {
                            var dataValue = dataValues[a];
                            // Null entries stay null in the resulting array.
                            if (dataValue != null)
                            {
                                opcValues[a] = new OpcValue(dataValue);
                            }
                        }

                        value = opcValues;
                    }
                    else if (value is global::Opc.Ua.DataValue dataValue)
                    {
                        value = new OpcValue(dataValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        value = new OpcValue(value);
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}

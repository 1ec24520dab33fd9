using Opc.Ua;
using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a node in the address space that is based on an <see cref="PropertyState"/>.
    /// </summary>
    public class OpcPropertyNode : OpcVariableNode, IStateBacked<PropertyState>, IOpcContainer<PropertyState>, IOpcContainer
    {
        /// <summary>
        /// Returns a value indicating whether this <see cref="OpcPropertyNode"/>  
        /// is castable to an <see cref="OpcPropertyNode{Object}"/> depending on
        /// how this instance created and initialized.
        /// </summary>
        /// 
        /// <returns>
        /// <c>true</c> if it could be cast; otherwise, <c>false</c>.
        /// </returns>
        internal override bool IsChildAttachable()
            => ContainerUnwrapper.ContentOrDefault(this) is ContainerPropertyState;

        /// <summary>
        /// Untyped hooks run before the typed hooks of OpcPropertyNode&lt;T&gt;.
        /// </summary>
        private OpcReadPropertyValueCallback readValueCallback;
        private OpcWritePropertyValueCallback writeValueCallback;

        static OpcPropertyNode()
        {
            // Both the plain and the container state type map to ContainerPropertyState, so
            // created nodes can unwrap container values.
            RegisterFactory<PropertyState>(context => new ContainerPropertyState((NodeState)null));
            RegisterFactory<ContainerPropertyState>(context => new ContainerPropertyState((NodeState)null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode"/> class.
        /// </summary>
        /// 
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// </param>
        public OpcPropertyNode(OpcName name)
            : this(name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode"/> class.
        /// </summary>
        /// 
        /// <param name="name">
        /// An object that specifies the <see cref="OpcName"/> of the node.
        /// </param>
        /// <param name="value">
        /// The value of the node.
        /// </param>
        public OpcPropertyNode(OpcName name, object value)
            : this(name, null, value)
        { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="OpcPropertyNode"/> class with the 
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
            : this(name, id, null)
        { }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="OpcPropertyNode"/> class with the 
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
        public OpcPropertyNode(OpcName name, OpcNodeId id, object value)
            : this(null, name, id, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode"/> class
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
            : this(parent, name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode"/> class 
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
        public OpcPropertyNode(IOpcNode parent, OpcName name, object value)
            : this(parent, name, null, value)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode"/> class 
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
            : this(parent, name, id, null)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcPropertyNode"/> class 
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
        public OpcPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new ContainerPropertyState(parent), parent, name, id)
        {
            // Array shape and rank are taken from the value before it is assigned.
            ArrayDimensions = OpcDataTypes.GetArrayDimensions<object>(value);
            ValueRank = OpcDataTypes.GetValueRank<object>(value);

            // A null value is replaced by a default value rather than stored as null.
            if (object.Equals(value, null))
            {
                Value = OpcDataTypes.GetDefaultValue<object>(value);
            }
            else
            {
                Value = value;
            }
        }

        internal OpcPropertyNode(PropertyState content)
            : this(content, (content != null) ? content.BrowseName.ToOpcName() : null)
        { }

        internal OpcPropertyNode(PropertyState content, OpcName name)
            : this(content, name, (content != null) ? content.NodeId.ToOpcNodeId() : null)
        { }

        internal OpcPropertyNode(PropertyState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        { }

        internal OpcPropertyNode(PropertyState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, (content != null) ? content.NodeId.ToOpcNodeId() : null)
        { }

        internal OpcPropertyNode(PropertyState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        /// <summary>
        /// The model is the one the node was made from; the node takes its children from the
        /// content, so the model is not read here.
        /// </summary>
        internal OpcPropertyNode(PropertyState content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(content, parent, name, id)
        { }

        PropertyState IOpcContainer<PropertyState>.Content
            => GetState<PropertyState>();

        /// <summary>
        /// Gets or sets a callback that is raised when the 
        /// value of the property is read from the address space.
        /// </summary>
        /// 
        /// <value>
        /// The read callback or <c>null</c> if no callback is registered.
        /// </value>
        public OpcReadPropertyValueCallback ReadPropertyValueCallback
        {
            get
            {
                return readValueCallback;
            }
            set
            {
                readValueCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets a callback that is raised when the 
        /// value of the property is written to the address space.
        /// </summary>
        /// 
        /// <value>
        /// The write callback or <c>null</c> if no callback is registered.
        /// </value>
        public OpcWritePropertyValueCallback WritePropertyValueCallback
        {
            get
            {
                return writeValueCallback;
            }
            set
            {
                writeValueCallback = value;
            }
        }

        /// <inheritdoc/>
        protected override OpcNodeId DefaultReferenceTypeId
            => OpcReferenceTypes.HasProperty;

        /// <inheritdoc/>
        protected sealed override OpcNodeId DefaultTypeDefinitionId
            => OpcVariableTypes.PropertyId;

        /// <summary>
        /// Raises the method that handles the <see cref="ReadPropertyValueCallback"/> event.
        /// </summary>
        /// 
        /// <param name="context">
        /// The <see cref="OpcReadPropertyValueContext"/> of the method that would read
        /// the value of this <see cref="OpcPropertyNode"/> from the from
        /// the address space.
        /// </param>
        /// <param name="value">
        /// The value that was read from the address space.
        /// </param>
        /// 
        /// <returns>
        /// The provided <paramref name="value"/> or a new <see cref="OpcVariableValue{Object}"/> 
        /// instance if the provided value should be modified.
        /// </returns>
        protected virtual OpcPropertyValue<object> ReadPropertyValueCore(OpcReadPropertyValueContext context, OpcPropertyValue<object> value)
        {
            // Read once into a local so a concurrent change of the callback cannot null it between
            // the check and the call.
            var readCallback = readValueCallback;
            if (readCallback != null)
            {
                value = readCallback(context, value);
            }

            return value;
        }

        /// <inheritdoc/>
        protected sealed override OpcVariableValue<object> ReadVariableValueCore(OpcReadVariableValueContext context, OpcVariableValue<object> value)
        {
            value = base.ReadVariableValueCore(context, value);
            
            // Adapts the variable context into a property context carrying the same owner, system
            // context and range.
            var contextAdapter = new OpcReadPropertyValueContext(context.Owner, ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), this, context.Range);
            // A missing timestamp becomes DateTime.MinValue.
            var propertyValue = new OpcPropertyValue<object>(value.Value, value.Timestamp ?? DateTime.MinValue, value.Status);

            var nextValue = ReadPropertyValueCore(contextAdapter, propertyValue);
            // A callback signals a change by returning a new instance; returning the same object
            // keeps the original value untouched.
            if (!ReferenceEquals(propertyValue, nextValue))
            {
                value = new OpcVariableValue<object>(nextValue.Value, nextValue.Timestamp ?? DateTime.MinValue, nextValue.Status);
            }

            return value;
        }

        /// <summary>
        /// Raises the method that handles the <see cref="WritePropertyValueCallback"/> event.
        /// </summary>
        /// 
        /// <param name="context">
        /// The <see cref="OpcWritePropertyValueContext"/> of the method that would write
        /// the value of this <see cref="OpcPropertyNode"/> to
        /// the address space.
        /// </param>
        /// <param name="value">
        /// The value that is written to the address space.
        /// </param>
        /// 
        /// <returns>
        /// The provided <paramref name="value"/> or a new <see cref="OpcVariableValue{Object}"/> 
        /// instance if the provided value should be modified.
        /// </returns>
        protected virtual OpcPropertyValue<object> WritePropertyValueCore(OpcWritePropertyValueContext context, OpcPropertyValue<object> value)
        {
            // Read once into a local for the same reason as the read hook.
            var writeCallback = writeValueCallback;
            if (writeCallback != null)
            {
                value = writeCallback(context, value);
            }

            return value;
        }

        /// <inheritdoc/>
        protected sealed override OpcVariableValue<object> WriteVariableValueCore(OpcWriteVariableValueContext context, OpcVariableValue<object> value)
        {
            // The base write hook runs first; the property hooks then see its result.
            value = base.WriteVariableValueCore(context, value);

            var contextAdapter = new OpcWritePropertyValueContext(context.Owner, ContainerUnwrapper.ContentOrDefault<ISystemContext>(context), this, context.Range);
            var propertyValue = new OpcPropertyValue<object>(value.Value, value.Timestamp ?? DateTime.MinValue, value.Status);

            var nextValue = WritePropertyValueCore(contextAdapter, propertyValue);
            if (!ReferenceEquals(propertyValue, nextValue))
            {
                value = new OpcVariableValue<object>(nextValue.Value, nextValue.Timestamp ?? DateTime.MinValue, nextValue.Status);
            }

            return value;
        }

        /// <summary>
        /// State type that unwraps container values on read and wraps DataValue payloads on write.
        /// </summary>
        internal sealed class ContainerPropertyState : PropertyState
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
                // Conversion runs after the base read, on the value it returned; the status is
                // passed through unchanged.
                var status = base.ReadValueAttribute(context, indexRange, encoding, ref value, ref timestamp);
                if (value != null)
                {
                    // For arrays the element type decides whether unwrapping applies.
                    var valueType = value.GetType();

                    var itemType = valueType;
                    if (valueType.IsArray)
                    {
                        itemType = valueType.GetElementType();
                    }

                    // Looks up a generic container interface on the item type; its single type
                    // argument is the content type.
                    var itemContainerType = itemType.GetInterface(StringTable.Lookup(414791958));
                    if (itemContainerType != null)
                    {
                        itemType = itemContainerType.GetGenericArguments()[0];
                        if (valueType.IsArray)
                        {
                            var values = (Array)value;
                            // Builds a typed array of the content type with the same length, e.g.
                            // 3 containers give a 3-element content array.
                            var contents = (Array)Activator.CreateInstance(itemType.MakeArrayType(), values.Length);

                            for (int a = 0; a < values.Length; a++)
                            {
                                // Elements that are not containers stay at the default of the
                                // content array.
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
                // Only properties typed as DataValue convert values on write; all others pass
                // through.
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
                        // Other non-DataValue input is wrapped so the stored value is an OpcValue;
                        // null and values already wrapped are stored as they are.
                        value = new OpcValue(value);
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}

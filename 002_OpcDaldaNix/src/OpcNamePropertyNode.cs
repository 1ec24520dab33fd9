using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a property node that contains an <see cref="OpcName"/>
    /// value.
    /// </summary>
    public class OpcNamePropertyNode : OpcPropertyNode, IStateHolder<PropertyState<QualifiedName>>, IOpcContainer<PropertyState<QualifiedName>>, IOpcContainer
    {
        private OpcReadNamePropertyValueCallback _readNamePropertyValueCallback;
        private OpcName _value;
        private OpcWriteNamePropertyValueCallback _writeNamePropertyValueCallback;

        /// <summary>
        /// Initializes the class.
        /// </summary>
        static OpcNamePropertyNode()
        {
            // Registers factory methods that create the managed node state of a
            // name property node.
            OpcNode.RegisterFactory<PropertyState<QualifiedName>>(context => new NamePropertyState(null));
            // Both the generic property state and the concrete state type map to the managed
            // state, so a node created through either becomes attachable.
            OpcNode.RegisterFactory<NamePropertyState>(context => new NamePropertyState(null));
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="name">
        /// An <see cref="OpcName"/> that represents the name of the property
        /// node.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> has a <see cref="OpcName.Value"/> is not
        /// set.
        /// </exception>
        public OpcNamePropertyNode(OpcName name)
            : this(name, default(OpcNodeId))
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="name">
        /// An <see cref="OpcName"/> that represents the name of the property
        /// node.
        /// </param>
        /// <param name="value">
        /// A <see cref="OpcName"/> that represents the value of the property
        /// node.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> has a <see cref="OpcName.Value"/> is not
        /// set.
        /// </exception>
        public OpcNamePropertyNode(OpcName name, OpcName value)
            : this(name, default(OpcNodeId), value)
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="name">
        /// An <see cref="OpcName"/> that represents the name of the property
        /// node.
        /// </param>
        /// <param name="id">
        /// An <see cref="OpcNodeId"/> that represents the unique identifier of
        /// the property node; or <see langword="null"/> to let the OPC UA
        /// server generate a unique identifier.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> has a <see cref="OpcName.Value"/> is not
        /// set.
        /// </exception>
        public OpcNamePropertyNode(OpcName name, OpcNodeId id)
            : this(name, id, OpcName.Null)
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="name">
        /// An <see cref="OpcName"/> that represents the name of the property
        /// node.
        /// </param>
        /// <param name="id">
        /// An <see cref="OpcNodeId"/> that represents the unique identifier of
        /// the property node; or <see langword="null"/> to let the OPC UA
        /// server generate a unique identifier.
        /// </param>
        /// <param name="value">
        /// A <see cref="OpcName"/> that represents the value of the property
        /// node.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> has a <see cref="OpcName.Value"/> is not
        /// set.
        /// </exception>
        public OpcNamePropertyNode(OpcName name, OpcNodeId id, OpcName value)
            : this(null, name, id, value)
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">
        /// An <see cref="IOpcNode"/> instance that owns this node; otherwise
        /// null.
        /// </param>
        /// <param name="name">
        /// An <see cref="OpcName"/> that represents the name of the property
        /// node.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> has a <see cref="OpcName.Value"/> is not
        /// set.
        /// </exception>
        public OpcNamePropertyNode(IOpcNode parent, OpcName name)
            : this(parent, name, OpcName.Null)
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">
        /// An <see cref="IOpcNode"/> instance that owns this node; otherwise
        /// null.
        /// </param>
        /// <param name="name">
        /// An <see cref="OpcName"/> that represents the name of the property
        /// node.
        /// </param>
        /// <param name="value">
        /// A <see cref="OpcName"/> that represents the value of the property
        /// node.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> has a <see cref="OpcName.Value"/> is not
        /// set.
        /// </exception>
        public OpcNamePropertyNode(IOpcNode parent, OpcName name, OpcName value)
            : this(parent, name, null, value)
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">
        /// An <see cref="IOpcNode"/> instance that owns this node; otherwise
        /// null.
        /// </param>
        /// <param name="name">
        /// An <see cref="OpcName"/> that represents the name of the property
        /// node.
        /// </param>
        /// <param name="id">
        /// An <see cref="OpcNodeId"/> that represents the unique identifier of
        /// the property node; or <see langword="null"/> to let the OPC UA
        /// server generate a unique identifier.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> has a <see cref="OpcName.Value"/> is not
        /// set.
        /// </exception>
        public OpcNamePropertyNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, OpcName.Null)
        {
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="parent">
        /// An <see cref="IOpcNode"/> instance that owns this node; otherwise
        /// null.
        /// </param>
        /// <param name="name">
        /// An <see cref="OpcName"/> that represents the name of the property
        /// node.
        /// </param>
        /// <param name="id">
        /// An <see cref="OpcNodeId"/> that represents the unique identifier of
        /// the property node; or <see langword="null"/> to let the OPC UA
        /// server generate a unique identifier.
        /// </param>
        /// <param name="value">
        /// A <see cref="OpcName"/> that represents the value of the property
        /// node.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/> has a <see cref="OpcName.Value"/> is not
        /// set.
        /// </exception>
        public OpcNamePropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcName value)
            : this(new NamePropertyState(parent), parent, name, id)
        {
            // The value rank and data type are set before the value so the node state is typed as
            // a scalar qualified name when the value first reaches it.
            ValueRank = ValueRanks.Scalar;

            // A null value is stored as OpcName.Null, so the value passed to the node state is
            // never a null reference.
            if (value == null)
                _value = OpcName.Null;
            else
                _value = value;

            DataTypeId = OpcDataTypes.QualifiedName;
            Value = _value;
        }

        internal OpcNamePropertyNode(PropertyState<QualifiedName> node)
            : this(node, node != null ? BrowseNameConverter.ToOpcName(node.BrowseName) : null)
        {
        }

        internal OpcNamePropertyNode(PropertyState<QualifiedName> node, OpcName name)
            : this(node, name, node != null ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }

        internal OpcNamePropertyNode(PropertyState<QualifiedName> node, OpcName name, OpcNodeId id)
            : this(node, NodeStateExtensions.GetParentNode(node), name, id)
        {
        }

        internal OpcNamePropertyNode(PropertyState<QualifiedName> node, IOpcNode parent, OpcName name)
            : this(node, parent, name, node != null ? NodeIdExtensions.ToOpcNodeId(node.NodeId) : null)
        {
        }


        internal OpcNamePropertyNode(PropertyState<QualifiedName> node, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(node, parent, name, id)
        {
        }


        PropertyState<QualifiedName> IOpcContainer<PropertyState<QualifiedName>>.Content => GetState<PropertyState<QualifiedName>>();

        /// <summary>
        /// Gets or sets a <see cref="OpcReadNamePropertyValueCallback"/> that
        /// handles read operations for the property node.
        /// </summary>
        public OpcReadNamePropertyValueCallback ReadNamePropertyValueCallback
        {
            get { return _readNamePropertyValueCallback; }
            set { _readNamePropertyValueCallback = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="OpcName"/> of the property node.
        /// </summary>
        public OpcName Value
        {
            get
            {
                var content = GetState<PropertyState<QualifiedName>>();

                // Re-reads from the node state because the server can write the value directly,
                // leaving the cached name out of date.
                if (OpcContainerExtensions.ContentOrDefault<QualifiedName>(_value) != content.Value)
                    _value = (OpcName)content.Value;

                return _value;
            }
            set
            {
                var content = GetState<PropertyState<QualifiedName>>();

                _value = value;
                // The cached name and the node state are set together so the getter finds them
                // equal and does not replace the name.
                content.Value = OpcContainerExtensions.ContentOrDefault<QualifiedName>(value);
            }
        }

        /// <summary>
        /// Gets or sets the callback for write operations of the property node.
        /// </summary>
        public OpcWriteNamePropertyValueCallback WriteNamePropertyValueCallback
        {
            get { return _writeNamePropertyValueCallback; }
            set { _writeNamePropertyValueCallback = value; }
        }

        /// <summary>
        /// Returns a value that indicates whether the node state of the current
        /// instance is the managed name property state.
        /// </summary>
        /// <returns>
        /// A value that is <see langword="true"/> when the node state of the
        /// current instance is a managed name property state; otherwise
        /// <see langword="false"/>.
        /// </returns>
        internal override bool IsChildAttachable()
        {
            // Only the managed state created by this class accepts child nodes; states that came
            // from elsewhere do not.
            return OpcContainerExtensions.ContentOrDefault(this) is NamePropertyState;
        }

        /// <summary>
        /// Reads the current value of the property and returns it.
        /// </summary>
        /// <param name="context">
        /// Information about the context in which a read operation is performed.
        /// </param>
        /// <returns>The current value of the variable.</returns>
        public OpcName ReadNameValue(OpcReadVariableValueContext context)
        {
            return (OpcName)ReadValue(context);
        }

        /// <summary>
        /// Writes a <see cref="OpcName"/> value as the current value of the property.
        /// </summary>
        /// <param name="context">
        /// Information about the context in which a write operation is performed.
        /// </param>
        /// <param name="value">
        /// The value that shall be written.
        /// </param>
        public void WriteNameValue(OpcWriteVariableValueContext context, OpcName value)
        {
            WriteValue(context, value);
        }

        /// <summary>
        /// Invokes the <see cref="ReadNamePropertyValueCallback"/>.
        /// </summary>
        /// <param name="context">
        /// An <see cref="OpcReadPropertyValueContext"/> that provides
        /// additional information about the custom conversion.
        /// </param>
        /// <param name="value">
        /// An <see cref="OpcPropertyValue{OpcName}"/> that should be read from
        /// the property node.
        /// </param>
        /// <returns>
        /// The <see cref="OpcPropertyValue{OpcName}"/> to be read from the
        /// property node.
        /// </returns>
        protected virtual OpcPropertyValue<OpcName> ReadNamePropertyValueCore(OpcReadPropertyValueContext<OpcNamePropertyNode> context, OpcPropertyValue<OpcName> value)
        {
            // The field is copied once so a callback swapped from another thread cannot become
            // null between the check and the call.
            var delegateCallback = _readNamePropertyValueCallback;
            if (delegateCallback != null)
                value = delegateCallback(context, value);

            return value;
        }


        /// <summary>
        /// Converts the value read to an <see cref="OpcPropertyValue{OpcName}"/>
        /// and passes it to <see cref="ReadNamePropertyValueCore"/>.
        /// </summary>
        /// <param name="context">
        /// An <see cref="OpcReadPropertyValueContext"/> that provides
        /// additional information about the custom conversion.
        /// </param>
        /// <param name="value">
        /// An <see cref="OpcPropertyValue{Object}"/> that should be read from
        /// the property node.
        /// </param>
        /// <returns>
        /// The <see cref="OpcPropertyValue{Object}"/> to be read from the
        /// property node.
        /// </returns>
        protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(OpcReadPropertyValueContext context, OpcPropertyValue<object> value)
        {
            value = base.ReadPropertyValueCore(context, value);

            var fullcontext = new OpcReadPropertyValueContext<OpcNamePropertyNode>(
                context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this, context.Range);

            var plainValue = new OpcPropertyValue<OpcName>(
                value.Value as OpcName, value.Timestamp ?? DateTime.MinValue, value.Status);

            var newPlainValue =
                ReadNamePropertyValueCore(fullcontext, plainValue);

            // The object value is rebuilt only when the callback returned a new instance; changing
            // fields of the passed instance has no effect after this.
            if (!ReferenceEquals(plainValue, newPlainValue))
                value = new OpcPropertyValue<object>(
                    newPlainValue.Value, newPlainValue.Timestamp ?? DateTime.MinValue, newPlainValue.Status);

            return value;
        }

        /// <summary>
        /// Invokes the <see cref="WriteNamePropertyValueCallback"/>.
        /// </summary>
        /// <param name="context">
        /// An <see cref="OpcWritePropertyValueContext"/> that provides
        /// additional information about the custom conversion.
        /// </param>
        /// <param name="value">
        /// An <see cref="OpcPropertyValue{OpcName}"/> that should be written to
        /// the property node.
        /// </param>
        /// <returns>
        /// The <see cref="OpcPropertyValue{OpcName}"/> to be written to the
        /// property node.
        /// </returns>
        protected virtual OpcPropertyValue<OpcName> WriteNamePropertyValueCore(OpcWritePropertyValueContext<OpcNamePropertyNode> context, OpcPropertyValue<OpcName> value)
        {
            var delegateCallback = _writeNamePropertyValueCallback;
            if (delegateCallback != null)
                value = delegateCallback(context, value);

            return value;
        }

        /// <summary>
        /// Converts the value to write to an <see cref="OpcPropertyValue{OpcName}"/>
        /// and passes it to <see cref="WriteNamePropertyValueCore"/>.
        /// </summary>
        /// <param name="context">
        /// An <see cref="OpcWritePropertyValueContext"/> that provides
        /// additional information about the custom conversion.
        /// </param>
        /// <param name="value">
        /// An <see cref="OpcPropertyValue{Object}"/> that should be written to
        /// the property node.
        /// </param>
        /// <returns>
        /// The <see cref="OpcPropertyValue{Object}"/> to be written to the
        /// property node.
        /// </returns>
        protected sealed override OpcPropertyValue<object> WritePropertyValueCore(OpcWritePropertyValueContext context, OpcPropertyValue<object> value)
        {
            value = base.WritePropertyValueCore(context, value);

            var fullcontext = new OpcWritePropertyValueContext<OpcNamePropertyNode>(
                context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this, context.Range);

            var plainValue = new OpcPropertyValue<OpcName>(
                value.Value as OpcName, value.Timestamp ?? DateTime.MinValue, value.Status);

            var newPlainValue =
                WriteNamePropertyValueCore(fullcontext, plainValue);

            // As on read, only a replaced instance is written back, so a callback must return a
            // new value to change what is written.
            if (!ReferenceEquals(plainValue, newPlainValue))
                value = new OpcPropertyValue<object>(
                    newPlainValue.Value, newPlainValue.Timestamp ?? DateTime.MinValue, newPlainValue.Status);

            return value;
        }

        /// <summary>
        /// Represents the node state of the property node as managed by the OPC server.
        /// </summary>
        internal sealed class NamePropertyState : PropertyState<QualifiedName>
        {
            public NamePropertyState(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            {
            }


            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange range, QualifiedName encoding, ref object value, ref DateTime timestamp)
            {
                var result = base.ReadValueAttribute(context, range, encoding, ref value, ref timestamp);

                if (value != null)
                {
                    var type = value.GetType();
                    var itemType = type;
                    if (type.IsArray)
                        itemType = itemType.GetElementType();
                    // Values whose item type is a container are unwrapped to their content so the
                    // client receives stack types rather than wrapper objects.
                    var itemContainerType = itemType.GetInterface(ResourceStringCache.Lookup(414791958));

                    if (itemContainerType != null)
                    {
                        itemType = itemContainerType.GetGenericArguments()[0];

                        if (type.IsArray)
                        {
                            var oldArrayValue = (Array)value;
                            var newArrayValue = (Array)Activator.CreateInstance(itemType.MakeArrayType(), oldArrayValue.Length);

                            for (var ai = 0; ai < oldArrayValue.Length; ai++)
                            {
                                // Array items that are not containers are left as the element
                                // type's default in the new array.
                                if (oldArrayValue.GetValue(ai) is IOpcContainer item)
                                    newArrayValue.SetValue(item.Content, ai);
                            }

                            value = newArrayValue;
                        }
                        else
                        {
                            if (value is IOpcContainer valueContainer)
                                value = valueContainer.Content;
                            else
                                value = null;
                        }
                    }
                }

                return result;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange range, object value, StatusCode status, DateTime timestamp)
            {
                // Only a node whose data type is DataValue wraps incoming values; every other data
                // type passes the value through unchanged.
                if (DataType == DataTypeIds.DataValue)
                {
                    if (value is DataValue[] dataValues)
                    {
                        var opcValues = new OpcValue[dataValues.Length];

                        for (var i = 0; i < dataValues.Length; i++)
                        {
                            var dataValue = dataValues[i];
                            // Null entries stay null in the result array instead of being wrapped.
                            if (dataValue != null)
                                opcValues[i] = new OpcValue(dataValue);
                        }

                        value = opcValues;
                    }
                    else
                    if (value is DataValue dataValue)
                        value = new OpcValue(dataValue);
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                        value = new OpcValue(value);
                }

                return base.WriteValueAttribute(context, range, value, status, timestamp);
            }
        }
    }
}

using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC server property node that provides a value range.
    /// </summary>
    public class OpcValueRangePropertyNode : OpcPropertyNode, IStateHolder<PropertyState<Range>>, IOpcContainer<PropertyState<Range>>, IOpcContainer
    {
        /// <summary>
        /// Called to read the value of the <see cref="OpcValueRangePropertyNode"/> instance.
        /// </summary>
        private OpcReadValueRangePropertyValueCallback readValueRangePropertyValueCallback;

        /// <summary>
        /// Holds the value range of the <see cref="OpcValueRangePropertyNode"/> instance.
        /// </summary>
        private OpcValueRange value;

        /// <summary>
        /// Called to write the value of the <see cref="OpcValueRangePropertyNode"/> instance.
        /// </summary>
        private OpcWriteValueRangePropertyValueCallback writeValueRangePropertyValueCallback;


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRangePropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> that identifies the property.
        /// </param>
        public OpcValueRangePropertyNode(OpcName name) : this(name, (OpcNodeId) null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRangePropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> that identifies the property.
        /// </param>
        /// <param name="value">
        /// The value range.
        /// </param>
        public OpcValueRangePropertyNode(OpcName name, OpcValueRange value) : this(name, null, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRangePropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> that identifies the property.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> of the property.
        /// </param>
        public OpcValueRangePropertyNode(OpcName name, OpcNodeId id) : this(name, id, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRangePropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The <see cref="OpcName"/> that identifies the property.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> of the property.
        /// </param>
        /// <param name="value">
        /// The value range.
        /// </param>
        public OpcValueRangePropertyNode(OpcName name, OpcNodeId id, OpcValueRange value) : this(null, name, id, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRangePropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent node of the property.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> that identifies the property.
        /// </param>
        public OpcValueRangePropertyNode(IOpcNode parent, OpcName name) : this(parent, name, (OpcValueRange) null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRangePropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent node of the property.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> that identifies the property.
        /// </param>
        /// <param name="value">
        /// The value range.
        /// </param>
        public OpcValueRangePropertyNode(IOpcNode parent, OpcName name, OpcValueRange value) : this(parent, name, null, value) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRangePropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent node of the property.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> that identifies the property.
        /// </param>
        /// <param name="id">
        /// The <see cref="OpcNodeId"/> of the property.
        /// </param>
        public OpcValueRangePropertyNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, null) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcValueRangePropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent node of the property.
        /// </param>
        /// <param name="name">
        /// The <see cref="OpcName"/> that identifies the property.
        /// </param>
        /// <param name="value">
        /// The value range.
        /// </param>
        public OpcValueRangePropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcValueRange value) : this(new RangeNodeState(parent), parent, name, id)
        {
            // The node holds a single range, not an array of ranges.
            ValueRank = ValueRanks.Scalar;
            // A null range is replaced by an empty OpcValueRange, so a node built through this
            // constructor never starts with a null cached value.
            this.value = value ?? new OpcValueRange();
            DataTypeId = OpcDataTypes.ValueRange;
            // Going through the Value setter keeps the cached wrapper and the state's Range in
            // step from the start.
            Value = this.value;
        }

        /// <summary>
        /// Name and id are taken from the wrapped state when they are not given. A null state
        /// yields a null name and a null id instead of throwing here.
        /// </summary>
        internal OpcValueRangePropertyNode(PropertyState<Range> content) : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null) { }

        internal OpcValueRangePropertyNode(PropertyState<Range> content, OpcName name) : this(content, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

        /// <summary>
        /// The parent is resolved from the wrapped state's own parent link.
        /// </summary>
        internal OpcValueRangePropertyNode(PropertyState<Range> content, OpcName name, OpcNodeId id) : this(content, NodeStateExtensions.GetParentNode(content), name, id) { }

        internal OpcValueRangePropertyNode(PropertyState<Range> content, IOpcNode parent, OpcName name) : this(content, parent, name, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

        internal OpcValueRangePropertyNode(PropertyState<Range> content, IOpcNode parent, OpcName name, OpcNodeId id) : base(content, parent, name, id) { }


        /// <summary>
        /// Exposes the backing state through the container interface without a public member. This
        /// is the same state object the Value property reads and writes.
        /// </summary>
        PropertyState<Range> IOpcContainer<PropertyState<Range>>.Content => GetState<PropertyState<Range>>();


        /// <summary>
        /// Gets or sets the callback of type <see cref="OpcReadValueRangePropertyValueCallback"/> to read the value.
        /// </summary>
        public OpcReadValueRangePropertyValueCallback ReadValueRangePropertyValueCallback
        {
            get { return readValueRangePropertyValueCallback; }
            set { readValueRangePropertyValueCallback = value; }
        }

        /// <summary>
        /// Gets or sets the value range of the <see cref="OpcValueRangePropertyNode"/> instance.
        /// </summary>
        public OpcValueRange Value
        {
            get
            {
                var content = GetState<PropertyState<Range>>();
                // The state's Range can be replaced by a write that does not go through this
                // property. A reference comparison detects this and re-wraps the new Range. While
                // the state still holds the same Range object, the same cached wrapper instance is
                // returned on every read. If both sides are null, the cached null is returned.
                if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault<Range>(value), content.Value))
                {
                    value = (OpcValueRange) content.Value;
                }
                return value;
            }
            set
            {
                var content = GetState<PropertyState<Range>>();
                // The cache is set before the state so the getter's reference check finds the two
                // matching and does not re-wrap.
                this.value = value;
                content.Value = OpcContainerExtensions.ContentOrDefault<Range>(value);
            }
        }

        /// <summary>
        /// Gets or sets the callback of type <see cref="OpcWriteValueRangePropertyValueCallback"/> to write the value.
        /// </summary>
        public OpcWriteValueRangePropertyValueCallback WriteValueRangePropertyValueCallback
        {
            get { return writeValueRangePropertyValueCallback; }
            set { writeValueRangePropertyValueCallback = value; }
        }


        /// <summary>
        /// Children can be attached only when the backing state is a RangeNodeState. A state
        /// created by this class or its registered factories is one. A foreign
        /// PropertyState&lt;Range&gt; passed to an internal constructor is not.
        /// </summary>
        internal override bool IsChildAttachable() => OpcContainerExtensions.ContentOrDefault(this) is RangeNodeState;


        /// <summary>
        /// Implements <see cref="OpcReadValueRangePropertyValueCallback"/> as virtual method.
        /// </summary>
        protected virtual OpcPropertyValue<OpcValueRange> ReadValueRangePropertyValueCore(OpcReadPropertyValueContext<OpcValueRangePropertyNode> context, OpcPropertyValue<OpcValueRange> value)
        {
            // The field is copied to a local so that clearing the callback between the null check
            // and the call cannot cause a null invocation.
            var callback = readValueRangePropertyValueCallback;
            if (callback != null)
            {
                value = callback(context, value);
            }
            return value;
        }

        /// <summary>
        /// Implements <see cref="OpcWriteValueRangePropertyValueCallback"/> as virtual method.
        /// </summary>
        protected virtual OpcPropertyValue<OpcValueRange> WriteValueRangePropertyValueCore(OpcWritePropertyValueContext<OpcValueRangePropertyNode> context, OpcPropertyValue<OpcValueRange> value)
        {
            // The field is copied to a local for the same reason as in the read path.
            var callback = writeValueRangePropertyValueCallback;
            if (callback != null)
            {
                value = callback(context, value);
            }
            return value;
        }


        /// <summary>
        /// Reads the value of the node as <see cref="OpcValueRange"/>.
        /// </summary>
        public OpcValueRange ReadValueRangeValue(
            OpcReadVariableValueContext context)
        {
            return (OpcValueRange) ReadValue(context);
        }

        /// <summary>
        /// Writes the given <see cref="OpcValueRange"/> as the value of the node.
        /// </summary>
        public void WriteValueRangeValue(
            OpcWriteVariableValueContext context,
            OpcValueRange value)
        {
            WriteValue(context, value);
        }


        /// <inheritdoc/>
        protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(
            OpcReadPropertyValueContext context,
            OpcPropertyValue<object> value)
        {
            // The base read runs first, so the typed callback sees its result, including status
            // and timestamp.
            value = base.ReadPropertyValueCore(context, value);

            var typedContext = new OpcReadPropertyValueContext<OpcValueRangePropertyNode>(
                context.Owner,
                OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                this,
                context.Range
            );
            // A value that is not an OpcValueRange reaches the callback as null. A missing
            // timestamp reaches it as DateTime.MinValue.
            var typedValue = new OpcPropertyValue<OpcValueRange>(value.Value as OpcValueRange, value.Timestamp ?? DateTime.MinValue, value.Status);
            var typedGivenValue = ReadValueRangePropertyValueCore(typedContext, typedValue);
            // Only a different instance returned by the callback replaces the base result.
            // Returning the given instance leaves the base result as it was.
            if (!ReferenceEquals(typedValue, typedGivenValue)) value = new OpcPropertyValue<object>(typedGivenValue.Value, typedGivenValue.Timestamp ?? DateTime.MinValue, typedGivenValue.Status);

            return value;
        }

        /// <inheritdoc/>
        protected sealed override OpcPropertyValue<object> WritePropertyValueCore(
            OpcWritePropertyValueContext context,
            OpcPropertyValue<object> value)
        {
            // The base write runs first, and the typed callback receives its outcome.
            value = base.WritePropertyValueCore(context, value);

            var typedContext = new OpcWritePropertyValueContext<OpcValueRangePropertyNode>(
                context.Owner,
                OpcContainerExtensions.ContentOrDefault<ISystemContext>(context),
                this,
                context.Range
            );
            // Same conversion as on read: a non-range value becomes null and a missing timestamp
            // becomes DateTime.MinValue.
            var typedValue = new OpcPropertyValue<OpcValueRange>(value.Value as OpcValueRange, value.Timestamp ?? DateTime.MinValue, value.Status);
            var typedGivenValue = WriteValueRangePropertyValueCore(typedContext, typedValue);
            // As on read, the untyped result is rebuilt only when the callback returns a new
            // instance.
            if (!ReferenceEquals(typedValue, typedGivenValue)) value = new OpcPropertyValue<object>(typedGivenValue.Value, typedGivenValue.Timestamp ?? DateTime.MinValue, typedGivenValue.Status);

            return value;
        }


        /// <summary>
        /// These registrations let the library create backing state for both the generic
        /// PropertyState&lt;Range&gt; and RangeNodeState. Both are created without a parent.
        /// </summary>
        static OpcValueRangePropertyNode()
        {
            OpcNode.RegisterFactory<PropertyState<Range>>(context => new RangeNodeState(null));
            OpcNode.RegisterFactory<RangeNodeState>(context => new RangeNodeState(null));
        }


        internal sealed class RangeNodeState : PropertyState<Range>
        {
            public RangeNodeState(IOpcNode parent) : base(NodeStateExtensions.ToNodeState(parent)) { }


            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime valueTimestamp)
            {
                // The base read fills value first. The code below only rewrites value and never
                // changes the returned result.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref valueTimestamp);

                if (value != null)
                {
                    var typeOfValue = value.GetType();
                    var baseTypeOfValue = typeOfValue;
                    // For an array, the element type decides whether unwrapping applies.
                    if (typeOfValue.IsArray)
                    {
                        baseTypeOfValue = typeOfValue.GetElementType();
                    }

                    // When the element type implements the generic interface looked up here, its
                    // first generic argument becomes the type that is sent out.
                    var valueInterface = baseTypeOfValue.GetInterface(ResourceStringCache.Lookup(414791958));
                    if (valueInterface != null)
                    {
                        baseTypeOfValue = valueInterface.GetGenericArguments()[0];

                        if (typeOfValue.IsArray)
                        {
                            var array = (Array) value;
                            // A fresh array of the unwrapped type is built. An element that is not
                            // an IOpcContainer keeps that type's default value in its slot, which
                            // is null for reference types.
                            var copiedArray = (Array) Activator.CreateInstance(
                                baseTypeOfValue.MakeArrayType(), array.Length);
                            for (var i = 0; i < array.Length; i++)
                            {
                                var container = array.GetValue(i) as IOpcContainer;
                                if (container != null)
                                {
                                    copiedArray.SetValue(container.Content, i);
                                }
                            }
                            value = copiedArray;
                        }
                        else
                        {
                            // A scalar that is not an IOpcContainer is dropped to null rather than
                            // sent in its wrapper type.
                            var container = value as IOpcContainer;
                            if (container != null)
                            {
                                value = container.Content;
                            }
                            else
                            {
                                value = null;
                            }
                        }
                    }
                }

                return result;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // The comparison uses references, so it matches only when DataType is the
                // DataTypeIds.DataValue instance itself.
                if (ReferenceEquals(DataType, DataTypeIds.DataValue))
                {
                    if (value is DataValue[] arrayOfDataValues)
                    {
                        // Null entries in the incoming array stay null in the converted array.
                        var arrayOfOpcValues = new OpcValue[arrayOfDataValues.Length];
                        for (var i = 0; i < arrayOfDataValues.Length; i++)
                        {
                            var dataValue = arrayOfDataValues[i];
                            if (dataValue != null)
                            {
                                arrayOfOpcValues[i] = new OpcValue(dataValue);
                            }
                        }
                        value = arrayOfOpcValues;
                    }
                    else
                    {
                        // A raw DataValue keeps its own timestamps and status. Null and values
                        // already wrapped are kept; any other value is wrapped as a plain value.
                        value = value is DataValue dataValue ? new OpcValue(dataValue)
                            : value == null || value is OpcValue || value is OpcValue[] ? value : new OpcValue(value);
                    }
                }

                // The base store always runs, with the converted value when a conversion applied
                // and the original otherwise.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}

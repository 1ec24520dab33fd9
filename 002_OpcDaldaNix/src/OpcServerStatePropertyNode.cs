/*
 * Defines a property node whose value is a server state, converting between the library's
 * OpcServerState enum and the stack's PropertyState<ServerState>. Public constructors create a
 * WrappedPropertyState owned by the node and set it up as a scalar enumeration. Internal
 * constructors wrap an existing stack state and take name, id and parent from it. A read or write
 * first passes through the base property pipeline, then through a typed hook that calls an
 * optional user callback. The result is converted back to an object value only when the callback
 * returned a new value. WrappedPropertyState reshapes values at the stack boundary: it unwraps
 * container objects on read and wraps DataValue as OpcValue on write.
 */
using System;
using Opc.Ua;
using Opc.DaldaNix.Server;

namespace Opc.DaldaNix
{
    public class OpcServerStatePropertyNode : OpcPropertyNode, IStateBacked<PropertyState<ServerState>>, IOpcContainer<PropertyState<ServerState>>
    {
        static OpcServerStatePropertyNode()
        {
            // Both the generic stack type and the wrapper type are registered to produce a
            // WrappedPropertyState with no host.
            RegisterFactory<PropertyState<ServerState>>((OpcContext context) => new WrappedPropertyState(null));
            RegisterFactory<WrappedPropertyState>((OpcContext context) => new WrappedPropertyState(null));
        }

        public OpcServerStatePropertyNode(OpcName name)
            : this(name, null)
        { }

        public OpcServerStatePropertyNode(OpcName name, OpcServerState value)
            : this(name, null, value)
        { }

        public OpcServerStatePropertyNode(OpcName name, OpcNodeId id)
            : this(name, id, OpcServerState.Unknown)
        { }

        public OpcServerStatePropertyNode(OpcName name, OpcNodeId id, OpcServerState value)
            : this(null, name, id, value)
        { }

        public OpcServerStatePropertyNode(IOpcNode parent, OpcName name)
            : this(parent, name, OpcServerState.Unknown)
        { }

        public OpcServerStatePropertyNode(IOpcNode parent, OpcName name, OpcServerState value)
            : this(parent, name, null, value)
        { }

        public OpcServerStatePropertyNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, OpcServerState.Unknown)
        { }

        /// <summary>
        /// The owned state is created first and attached to the parent's node state, and the
        /// settings below are written into it.
        /// </summary>
        public OpcServerStatePropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcServerState value)
            : this(new WrappedPropertyState(parent), parent, name, id)
        {
            ValueRank = ValueRanks.Scalar;
            DataTypeId = OpcDataTypes.Enumeration;
            Value = value;
        }

        /// <summary>
        /// A null instance passes a null name and id down the chain instead of failing here.
        /// </summary>
        internal OpcServerStatePropertyNode(PropertyState<ServerState> instance)
            : this(instance, instance != null ? BrowseNameConverter.ToOpcName(instance.BrowseName) : null)
        { }

        internal OpcServerStatePropertyNode(PropertyState<ServerState> instance, OpcName name)
            : this(instance, name, instance != null ? NodeIdConverter.ToOpcNodeId(instance.NodeId) : null)
        { }

        /// <summary>
        /// The parent is resolved from the wrapped state through NodeStateBinder.
        /// </summary>
        internal OpcServerStatePropertyNode(PropertyState<ServerState> instance, OpcName name, OpcNodeId id)
            : this(instance, NodeStateBinder.GetParentNode(instance), name, id)
        { }

        internal OpcServerStatePropertyNode(PropertyState<ServerState> instance, IOpcNode parent, OpcName name)
            : this(instance, parent, name, instance != null ? NodeIdConverter.ToOpcNodeId(instance.NodeId) : null)
        { }

        internal OpcServerStatePropertyNode(PropertyState<ServerState> instance, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(instance, parent, name, id)
        { }

        PropertyState<ServerState> IOpcContainer<PropertyState<ServerState>>.Content => GetState<PropertyState<ServerState>>();

        public OpcReadServerStatePropertyValueCallback ReadServerStatePropertyValueCallback { get; set; }

        public OpcServerState Value
        {
            // Both directions convert by cast, so the two enums must share numeric values, and an
            // undefined number passes through unchanged.
            get => (OpcServerState)GetState<PropertyState<ServerState>>().Value;
            set => GetState<PropertyState<ServerState>>().Value = (ServerState)value;
        }

        public OpcWriteServerStatePropertyValueCallback WriteServerStatePropertyValueCallback { get; set; }

        internal override bool IsChildAttachable()
        {
            // Only a node backed by WrappedPropertyState accepts child nodes. A node wrapping some
            // other PropertyState<ServerState> does not.
            return ContainerUnwrapper.Unwrap((IOpcContainer)this) is WrappedPropertyState;
        }

        public OpcServerState ReadServerStateValue(OpcReadVariableValueContext context)
        {
            // The cast unboxes the base result, so that result must be an OpcServerState or its
            // underlying integer.
            return (OpcServerState)ReadValue(context);
        }

        public void WriteServerStateValue(OpcWriteVariableValueContext context, OpcServerState value)
        {
            WriteValue(context, value);
        }

        protected virtual OpcPropertyValue<OpcServerState> ReadServerStatePropertyValueCore(
            OpcReadPropertyValueContext<OpcServerStatePropertyNode> context,
            OpcPropertyValue<OpcServerState> value)
        {
            // The callback is read into a local once, so the check and the call use the same
            // delegate. Without a callback the same object is returned, which the caller detects
            // by reference.
            var callback = ReadServerStatePropertyValueCallback;
            if (callback != null) {
                value = callback(context, value);
            }
            return value;
        }

        protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(OpcReadPropertyValueContext context, OpcPropertyValue<object> value)
        {
            // The base pipeline runs first, and the typed callback sees its result.
            value = base.ReadPropertyValueCore(context, value);

            var typedContext = new OpcReadPropertyValueContext<OpcServerStatePropertyNode>(
                context.Owner,
                ContainerUnwrapper.Unwrap<ISystemContext>(context),
                this,
                context.Range);

            // The base result is recast as a typed value, with a missing timestamp becoming
            // DateTime.MinValue. A null or non-enum Value makes the cast throw.
            var converted = new OpcPropertyValue<OpcServerState>(
                (OpcServerState)value.Value,
                value.Timestamp ?? DateTime.MinValue,
                value.Status);
            var convertBack = ReadServerStatePropertyValueCore(typedContext, converted);

            // If the callback returned the very same object, the base result is kept untouched,
            // including a null timestamp. Only a replaced value is converted back, and its null
            // timestamp becomes DateTime.MinValue.
            if (!ReferenceEquals(converted, convertBack)) {
                value = new OpcPropertyValue<object>(
                    convertBack.Value,
                    convertBack.Timestamp ?? DateTime.MinValue,
                    convertBack.Status);
            }

            return value;
        }

        protected virtual OpcPropertyValue<OpcServerState> WriteServerStatePropertyValueCore(
            OpcWritePropertyValueContext<OpcServerStatePropertyNode> context,
            OpcPropertyValue<OpcServerState> value)
        {
            // Same pattern as the read hook: the callback is read once, and the value is returned
            // unchanged when no callback is set.
            var callback = WriteServerStatePropertyValueCallback;
            if (callback != null) {
                value = callback(context, value);
            }
            return value;
        }

        protected sealed override OpcPropertyValue<object> WritePropertyValueCore(OpcWritePropertyValueContext context, OpcPropertyValue<object> value)
        {
            // Same flow as the read path: base pipeline first, then the typed callback, and only a
            // replaced value is converted back.
            value = base.WritePropertyValueCore(context, value);

            var typedContext = new OpcWritePropertyValueContext<OpcServerStatePropertyNode>(
                context.Owner,
                ContainerUnwrapper.Unwrap<ISystemContext>(context),
                this,
                context.Range);

            var converted = new OpcPropertyValue<OpcServerState>(
                (OpcServerState)value.Value,
                value.Timestamp ?? DateTime.MinValue,
                value.Status);
            var convertBack = WriteServerStatePropertyValueCore(typedContext, converted);

            // Keeping the base object when nothing was replaced preserves its original, possibly
            // null, timestamp.
            if (!ReferenceEquals(converted, convertBack)) {
                value = new OpcPropertyValue<object>(
                    convertBack.Value,
                    convertBack.Timestamp ?? DateTime.MinValue,
                    convertBack.Status);
            }

            return value;
        }

        internal sealed class WrappedPropertyState : PropertyState<ServerState>
        {
            /// <summary>
            /// The host's node state becomes the parent, and the registered factories pass null
            /// here.
            /// </summary>
            public WrappedPropertyState(IOpcNode host)
                : base(NodeStateBinder.ToNodeState(host))
            {
            }

            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime timestamp)
            {
                // The base read fills value, and the rest only reshapes it while keeping the
                // status from the base read.
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);

                if (value != null) {
                    var valueType = value.GetType();
                    var elementType = valueType;
                    if (valueType.IsArray) {
                        elementType = valueType.GetElementType();
                    }

                    // Looks up an interface on the element type by a name taken from StringTable.
                    // When that interface is implemented, its first generic argument becomes the
                    // element type to produce.
                    var elementContainerType = elementType.GetInterface(StringTable.Lookup(414791958));
                    if (elementContainerType != null) {
                        elementType = elementContainerType.GetGenericArguments()[0];
                        if (valueType.IsArray) {
                            // An array is rebuilt as an array of that generic argument type with
                            // the same length, holding each element's Content. Elements that are
                            // not IOpcContainer leave their slot at the default value.
                            var values = (Array)value;
                            var converted = (Array)Activator.CreateInstance(elementType.MakeArrayType(), values.Length);

                            for (int i = 0; i < values.Length; i++) {
                                if (values.GetValue(i) is IOpcContainer element) {
                                    converted.SetValue(element.Content, i);
                                }   
                            }

                            value = converted;
                        }
                        else {
                            // A single value is replaced by its Content, or by null if it is not
                            // an IOpcContainer.
                            value = value is IOpcContainer element ? element.Content : null;
                        }
                    }
                }

                return result;
            }

            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // Conversion applies only when the node's data type is DataValue, and all other
                // writes reach the base unchanged.
                if (DataType == DataTypeIds.DataValue) {
                    if (!(value is DataValue[] valueArray)) {
                        // A single DataValue is wrapped in an OpcValue. Null, an OpcValue or an
                        // OpcValue array pass through as they are, and anything else is wrapped in
                        // a new OpcValue.
                        value = value is DataValue valueItem ? new OpcValue(valueItem)
                            : value == null || value is OpcValue || value is OpcValue[] ? value : new OpcValue(value);
                    }
                    else {
                        // A DataValue array becomes an OpcValue array of the same length, and null
                        // entries stay null.
                        var convert = new OpcValue[valueArray.Length];

                        for (int i = 0; i < valueArray.Length; i++) {
                            if (valueArray[i] is DataValue valueItem) {
                                convert[i] = new OpcValue(valueItem);
                            }
                        }

                        value = convert;
                    }
                }

                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}

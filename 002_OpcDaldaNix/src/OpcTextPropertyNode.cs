/*
 * Presents an OPC UA property holding localized text as a node whose Value is an OpcText, and lets
 * callers hook reads and writes of it. The node's state is a PropertyStateAdapter from the public
 * constructors or the registered factories, or an existing state handed to the internal
 * constructors. Value keeps m_value and the state's LocalizedText in step. Property reads and
 * writes first run the base processing. They then pass an OpcText-typed view through a virtual
 * core method that invokes the matching callback, rebuilding the untyped value only if the core
 * returned a different one.
 */
using System;
using UAPropertyState = Opc.Ua.PropertyState<Opc.Ua.LocalizedText>;

namespace Opc.DaldaNix
{
    public class OpcTextPropertyNode : OpcPropertyNode, IStateHolder<UAPropertyState>, IOpcContainer<UAPropertyState>, IOpcContainer
    {
        /// <summary>
        /// Optional hook called by ReadTextPropertyValueCore on each property read; null lets the
        /// value pass through unchanged.
        /// </summary>
        private OpcReadTextPropertyValueCallback m_onReadTextValue;
        /// <summary>
        /// Cached OpcText for the state's value, refreshed by the Value getter when the two
        /// disagree.
        /// </summary>
        private OpcText m_value;
        /// <summary>
        /// Optional hook called by WriteTextPropertyValueCore on each property write; null leaves
        /// the value as is.
        /// </summary>
        private OpcWriteTextPropertyValueCallback m_onWriteTextValue;

        /// <summary>
        /// Maps both the state type and the adapter type to a new parentless adapter, so nodes
        /// OpcNode creates from either type get the adapter's conversions.
        /// </summary>
        static OpcTextPropertyNode()
        {
            OpcNode.RegisterFactory<UAPropertyState>(context => new PropertyStateAdapter(null));
            OpcNode.RegisterFactory<PropertyStateAdapter>(context => new PropertyStateAdapter(null));
        }

        public OpcTextPropertyNode(OpcName name) : this(name, (OpcNodeId)null) { }

        public OpcTextPropertyNode(OpcName name, OpcText value) : this(name, null, value) { }
        
        public OpcTextPropertyNode(OpcName name, OpcNodeId id) : this(name, id, OpcText.Null) { }
        
        public OpcTextPropertyNode(OpcName name, OpcNodeId id, OpcText value) : this(null, name, id, value) { }
        
        public OpcTextPropertyNode(IOpcNode parent, OpcName name) : this(parent, name, OpcText.Null) { }
        
        public OpcTextPropertyNode(IOpcNode parent, OpcName name, OpcText value) : this(parent, name, null, value) { }
        
        public OpcTextPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id) : this(parent, name, id, OpcText.Null) { }
        
        /// <summary>
        /// The adapter is created for parent and handed to the base constructor before this body
        /// runs, which the final Value assignment relies on; ValueRank -1 (scalar) and DataTypeId
        /// LocalizedText are set directly here.
        /// </summary>
        public OpcTextPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcText value) : this(new PropertyStateAdapter(parent), parent, name, id)
        {
            this.ValueRank = -1;
            // A null value is stored as OpcText.Null, so the cache does not hold null after
            // construction.
            this.m_value = value == null ? OpcText.Null : value;
            this.DataTypeId = OpcDataTypes.LocalizedText;
            this.Value = this.m_value;
        }

        /// <summary>
        /// Wraps an existing state, taking name and id from BrowseName and NodeId; with a null
        /// content both stay null.
        /// </summary>
        internal OpcTextPropertyNode(UAPropertyState content)
            : this(content, (content != null) ? BrowseNameConverter.ToOpcName(content.BrowseName) : null) { }
        
        internal OpcTextPropertyNode(UAPropertyState content, OpcName name)
            : this(content, name, (content != null) ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

        internal OpcTextPropertyNode(UAPropertyState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id) { }

        internal OpcTextPropertyNode(UAPropertyState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, (content != null) ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null) { }

        internal OpcTextPropertyNode(UAPropertyState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id) { }

        UAPropertyState IOpcContainer<UAPropertyState>.Content
        {
            get { return this.GetState<UAPropertyState>(); }
        }

        public OpcReadTextPropertyValueCallback ReadTextPropertyValueCallback
        {
            get { return m_onReadTextValue; }
            set { m_onReadTextValue = value; }
        }

        public OpcText Value
        {
            get
            {
                var content = this.GetState<UAPropertyState>();

                // Equality is checked on the LocalizedText, so a value changed directly on the
                // state replaces the cache with a fresh OpcText cast; otherwise the same cached
                // object comes back.
                if (OpcContainerExtensions.ContentOrDefault<Opc.Ua.LocalizedText>(this.m_value) != content.Value)
                {
                    this.m_value = (OpcText)content.Value;
                }

                return this.m_value;
            }
            // Writes the wrapper to the cache and its LocalizedText to the state in one step,
            // keeping the getter's comparison equal.
            set
            {
                var content = this.GetState<UAPropertyState>();

                this.m_value = value;
                content.Value = OpcContainerExtensions.ContentOrDefault<Opc.Ua.LocalizedText>(value);
            }
        }

        public OpcWriteTextPropertyValueCallback WriteTextPropertyValueCallback
        {
            get
            {
                return this.m_onWriteTextValue;
            }
            set
            {
                this.m_onWriteTextValue = value;
            }
        }

        /// <summary>
        /// True only when the wrapped state is a PropertyStateAdapter, as with nodes from the
        /// public constructors or the factories; any other PropertyState&lt;LocalizedText&gt; given
        /// to an internal constructor yields false.
        /// </summary>
        internal override bool IsChildAttachable()
        {
            return OpcContainerExtensions.ContentOrDefault(this) is PropertyStateAdapter;
        }

        public OpcText ReadTextValue(OpcReadVariableValueContext context)
        {
            return (OpcText)base.ReadValue(context);
        }

        public void WriteTextValue(OpcWriteVariableValueContext context, OpcText value)
        {
            base.WriteValue(context, value);
        }

        /// <summary>
        /// Default typed read step: hands the value to ReadTextPropertyValueCallback if set and
        /// returns whatever it gives; overrides can replace or extend this.
        /// </summary>
        protected virtual OpcPropertyValue<OpcText> ReadTextPropertyValueCore(OpcReadPropertyValueContext<OpcTextPropertyNode> context, OpcPropertyValue<OpcText> value)
        {
            var callback = m_onReadTextValue;

            if (callback != null)
            {
                value = callback(context, value);
            }

            return value;
        }

        /// <summary>
        /// Being sealed, subclasses customize reads through the typed core instead. After the base
        /// step, the untyped value is viewed as OpcText, so non-text content becomes null, and a
        /// missing timestamp becomes DateTime.MinValue. When no callback or override substitutes
        /// the value, the base result is returned as is with its own timestamp. Example: a callback
        /// returning a new value with Timestamp null yields an untyped value stamped
        /// DateTime.MinValue.
        /// </summary>
        protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(OpcReadPropertyValueContext context, OpcPropertyValue<object> value)
        {
            value = base.ReadPropertyValueCore(context, value);

            var tempContext = new OpcReadPropertyValueContext<OpcTextPropertyNode>(context.Owner, OpcContainerExtensions.ContentOrDefault<Opc.Ua.ISystemContext>(context), this, context.Range);
            var tempValue = new OpcPropertyValue<OpcText>(value.Value as OpcText, value.Timestamp ?? DateTime.MinValue, value.Status);
            var resultValue = this.ReadTextPropertyValueCore(tempContext, tempValue);

            if (tempValue != resultValue)
            {
                value = new OpcPropertyValue<object>(resultValue.Value, resultValue.Timestamp ?? DateTime.MinValue, resultValue.Status);
            }

            return value;
        }

        /// <summary>
        /// Default typed write step: passes the value through WriteTextPropertyValueCallback when
        /// one is set, so the callback can change or substitute what is written.
        /// </summary>
        protected virtual OpcPropertyValue<OpcText> WriteTextPropertyValueCore(OpcWritePropertyValueContext<OpcTextPropertyNode> context, OpcPropertyValue<OpcText> value)
        {
            var callback = this.m_onWriteTextValue;

            if (callback != null)
            {
                value = callback(context, value);
            }

            return value;
        }

        /// <summary>
        /// Mirrors ReadPropertyValueCore for writes: base step first, then the OpcText view through
        /// WriteTextPropertyValueCore, rebuilding the untyped value only when a different one comes
        /// back; a non-text value reaches the callback with a null Value.
        /// </summary>
        protected sealed override OpcPropertyValue<object> WritePropertyValueCore(OpcWritePropertyValueContext context, OpcPropertyValue<object> value)
        {
            value = base.WritePropertyValueCore(context, value);

            var tempContext = new OpcWritePropertyValueContext<OpcTextPropertyNode>(context.Owner, OpcContainerExtensions.ContentOrDefault<Opc.Ua.ISystemContext>(context), this, context.Range);
            var tempValue = new OpcPropertyValue<OpcText>(value.Value as OpcText, value.Timestamp ?? DateTime.MinValue, value.Status);
            var resultValue = this.WriteTextPropertyValueCore(tempContext, tempValue);

            if (tempValue != resultValue)
            {
                value = new OpcPropertyValue<object>(resultValue.Value, resultValue.Timestamp ?? DateTime.MinValue, resultValue.Status);
            }

            return value;
        }

        internal sealed class PropertyStateAdapter : UAPropertyState
        {
            public PropertyStateAdapter(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent)) { }

            protected override Opc.Ua.ServiceResult ReadValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, Opc.Ua.QualifiedName dataEncoding, ref object value, ref DateTime timestamp)
            {
                Opc.Ua.ServiceResult result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref timestamp);

                if (value != null)
                {
                    Type valueType = value.GetType();
                    Type valueElementType = valueType;

                    if (valueType.IsArray)
                    {
                        valueElementType = valueType.GetElementType();
                    }

                    // GetInterface by full name matches any closed IOpcContainer<T>; the T found
                    // here becomes the element type of the rebuilt array, and the call throws
                    // AmbiguousMatchException if several closed forms are implemented.
                    Type valueInterface = valueElementType.GetInterface(typeof(IOpcContainer<>).FullName);

                    if (valueInterface != null)
                    {
                        valueElementType = valueInterface.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            Array temporaryValue = (Array)value;
                            // For example, two containers in give a T[2] out holding each Content;
                            // a null or non-container entry leaves its slot at default.
                            Array closedValue = (Array)Activator.CreateInstance(valueElementType.MakeArrayType(), temporaryValue.Length);

                            for (int i = 0; i < temporaryValue.Length; i++)
                            {
                                IOpcContainer temporaryItemValue = temporaryValue.GetValue(i) as IOpcContainer;

                                if (temporaryItemValue != null)
                                {
                                    closedValue.SetValue(temporaryItemValue.Content, i);
                                }
                            }

                            value = closedValue;
                        }
                        else
                        {
                            // A single container is replaced by its Content, or by null if it is
                            // not a non-generic IOpcContainer.
                            IOpcContainer temporaryItemValue = value as IOpcContainer;

                            if (temporaryItemValue == null)
                            {
                                value = null;
                            }
                            else
                            {
                                value = temporaryItemValue.Content;
                            }
                        }
                    }
                }

                return result;
            }
            
            protected override Opc.Ua.ServiceResult WriteValueAttribute(Opc.Ua.ISystemContext context, Opc.Ua.NumericRange indexRange, object value, Opc.Ua.StatusCode statusCode, DateTime timestamp)
            {
                // Only DataValue-typed properties are converted: DataValue[] to an equally long
                // OpcValue[] with null entries kept null, DataValue to OpcValue, and other
                // non-null values not already OpcValue or OpcValue[] to a new OpcValue; anything
                // else reaches the base write unchanged.
                if (base.DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    if (value is Opc.Ua.DataValue[] temporaryValues)
                    {
                        OpcValue[] temporaryClosedValues = new OpcValue[temporaryValues.Length];

                        for (int i = 0; i < temporaryValues.Length; i++)
                        {
                            Opc.Ua.DataValue temporaryItemValue = temporaryValues[i];

                            if (temporaryItemValue != null)
                            {
                                temporaryClosedValues[i] = new OpcValue(temporaryItemValue);
                            }
                        }

                        value = temporaryClosedValues;
                    }
                    else if (value is Opc.Ua.DataValue temporaryValue)
                    {
                        value = new OpcValue(temporaryValue);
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

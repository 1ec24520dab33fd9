using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    ///     Represents an OPC property with the <see cref="DataType"/> <see cref="OpcDataTypes.LocalizedText"/>.
    /// </summary>
    public class OpcTextArrayPropertyNode : OpcPropertyNode, IStateBacked<PropertyState<LocalizedText[]>>, IOpcContainer<PropertyState<LocalizedText[]>>, IOpcContainer
    {
        static OpcTextArrayPropertyNode()
        {
            // Both the generic PropertyState<LocalizedText[]> and TextArrayState resolve to
            // TextArrayState. Any state created through these factories therefore gets the
            // wrapping and unwrapping overrides.
            RegisterFactory<PropertyState<LocalizedText[]>>(context => new TextArrayState(null));
            RegisterFactory<TextArrayState>                (context => new TextArrayState(null));
        }
        
        private OpcReadTextArrayPropertyValueCallback readPropertyValueCallback;
        private OpcText[]                             value;

        
        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTextArrayPropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        ///     The name of the property.
        /// </param>
        public OpcTextArrayPropertyNode(OpcName name)
            : this(name, (OpcNodeId) null)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTextArrayPropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        ///     The name of the property.
        /// </param>
        /// <param name="value">
        ///     A collection of values to be stored in the property.
        /// </param>
        public OpcTextArrayPropertyNode(OpcName name, params OpcText[] value)
            : this(name, null, value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTextArrayPropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        ///     The name of the property.
        /// </param>
        /// <param name="id">
        ///     The node ID of the property.
        /// </param>
        public OpcTextArrayPropertyNode(OpcName name, OpcNodeId id)
            : this(name, id, null)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTextArrayPropertyNode"/> class.
        /// </summary>
        /// /// <param name="name">
        ///     The name of the property.
        /// </param>
        /// <param name="id">
        ///     The node ID of the property.
        /// </param>
        /// <param name="value">
        ///     A collection of values to be stored in the property.
        /// </param>
        public OpcTextArrayPropertyNode(OpcName name, OpcNodeId id, params OpcText[] value)
            : this(null, name, id, value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTextArrayPropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///     The parent of the property being initialized.
        /// </param>
        /// <param name="name">
        ///     The name of the property.
        /// </param>
        public OpcTextArrayPropertyNode(IOpcNode parent, OpcName name)
            : this(parent, name, (OpcText[]) null)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTextArrayPropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///     The parent of the property being initialized.
        /// </param>
        /// <param name="name">
        ///     The name of the property.
        /// </param>
        /// <param name="value">
        ///     A collection of values to be stored in the property.
        /// </param>
        public OpcTextArrayPropertyNode(IOpcNode parent, OpcName name, params OpcText[] value)
            : this(parent, name, null, value)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTextArrayPropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///     The parent of the property being initialized.
        /// </param>
        /// <param name="name">
        ///     The name of the property.
        /// </param>
        /// <param name="id">
        ///     The node ID of the property.
        /// </param>
        public OpcTextArrayPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, null)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="OpcTextArrayPropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        ///     The parent of the property being initialized.
        /// </param>
        /// <param name="name">
        ///     The name of the property.
        /// </param>
        /// <param name="id">
        ///     The node ID of the property.
        /// </param>
        /// <param name="value">
        ///     A collection of values to be stored in the property.
        /// </param>
        public OpcTextArrayPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, params OpcText[] value)
            : this(new TextArrayState(parent), parent, name, id)
        {
            // ValueRank and DataTypeId are set before Value. The Value setter writes straight into
            // the state, so the state is already configured as a one-dimensional LocalizedText
            // array when the first value arrives.
            ValueRank = ValueRanks.OneDimension;
            
            // A null argument becomes an empty array, so a newly constructed property reads as
            // zero texts, not as no value.
            this.value  = value ?? new OpcText[0];
            DataTypeId  = OpcDataTypes.LocalizedText;
            Value       = this.value;
        }

        /// <summary>
        /// A null content gives a null name and id here, and the chain still reaches the base
        /// constructor.
        /// </summary>
        internal OpcTextArrayPropertyNode(PropertyState<LocalizedText[]> content)
            : this(content, content == null ? null : BrowseNameConverter.ToOpcName(content.BrowseName))
        {
        }
        
        internal OpcTextArrayPropertyNode(PropertyState<LocalizedText[]> content, OpcName name)
            : this(content, name, content == null ? null : NodeIdExtensions.ToOpcNodeId(content.NodeId))
        {
        }
        
        internal OpcTextArrayPropertyNode(PropertyState<LocalizedText[]> content, OpcName name, OpcNodeId id)
            : this(content, NodeStateExtensions.GetParentNode(content), name, id)
        {
        }
        
        internal OpcTextArrayPropertyNode(PropertyState<LocalizedText[]> content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content == null ? null : NodeIdExtensions.ToOpcNodeId(content.NodeId))
        {
        }
        
        /// <summary>
        /// These constructors wrap an existing state. They do not set ValueRank, DataTypeId or
        /// Value, so those come from the supplied content as they are.
        /// </summary>
        internal OpcTextArrayPropertyNode(PropertyState<LocalizedText[]> content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        {
        }
        
        PropertyState<LocalizedText[]> IOpcContainer<PropertyState<LocalizedText[]>>.Content => GetState<PropertyState<LocalizedText[]>>();

        /// <summary>
        ///     Gets or sets the callback to be invoked for reading the value of the property.
        /// </summary>
        /// <remarks>
        ///     If the callback is not <see langword="null"/>, it is invoked by the method
        ///     <see cref="ReadTextArrayPropertyValueCore"/> to read the property value.
        /// </remarks>
        public OpcReadTextArrayPropertyValueCallback ReadTextPropertyValueCallback
        {
            get => this.readPropertyValueCallback;
            set => this.readPropertyValueCallback = value;
        }

        /// <summary>
        ///     Gets or sets the property value.
        /// </summary>
        public new OpcText[] Value
        {
            get
            {
                // Gets the underlying content of the node.
                var content = GetState<PropertyState<LocalizedText[]>>();

                // Get the current values of the property.
                var values = content.Value;
                // The native LocalizedText[] in the state is the source of truth. This getter
                // rebuilds or patches the OpcText wrapper array from it on every read, so changes
                // made directly to the state are seen here.
                if (values == null)
                {
                    // Remove any lingering value.
                    this.value = null;
                }
                else if (this.value == null)
                {
                    // Create a new wrapper array.
                    this.value = new OpcText[values.Length];

                    for (int i = 0; i < values.Length; i++)
                    {
                        this.value[i] = new OpcText(values[i]);
                    }
                }
                else
                {
                    // Reuse and update the wrapper array.
                    if (this.value.Length != values.Length)
                    {
                        // Adjust the dimension.
                        Array.Resize(ref this.value, values.Length);
                    }

                    for (int i = 0; i < values.Length; i++)
                    {
                        // Only slots whose native text differs from the stored one get a new
                        // wrapper, so an unchanged element keeps the same OpcText instance across
                        // reads. Slots added by the resize above start as null, and
                        // ContentOrDefault on a null slot is compared against the native value, so
                        // a non-null native value always gets a wrapper there.
                        if (OpcContainerExtensions.ContentOrDefault<LocalizedText>(this.value[i]) != values[i])
                        {
                            this.value[i] = new OpcText(values[i]);
                        }
                    }
                }

                return this.value;
            }
            set
            {
                // The caller's array is kept as the wrapper cache, so later reads through the
                // getter return and patch this same instance rather than a copy.
                this.value = value;

                // Gets the underlying content of the node.
                var content = GetState<PropertyState<LocalizedText[]>>();

                // Get the current values of the property.
                var values = content.Value;
                // A null wrapper array clears the native value too, so both sides agree that the
                // property has no value.
                if (this.value == null)
                {
                    // Remove any lingering value.
                    values = null;
                }
                else if (values == null)
                {
                    // Create a new value array.
                    values = new LocalizedText[this.value.Length];

                    for (int i = 0; i < this.value.Length; i++)
                    {
                        // A null OpcText element becomes the default LocalizedText content, so the
                        // native array has the same length as the wrapper array.
                        values[i] = OpcContainerExtensions.ContentOrDefault<LocalizedText>(this.value[i]);
                    }
                }
                else
                {
                    // Reuse and update the value array.
                    if (values.Length != this.value.Length)
                    {
                        // Adjust the dimension.
                        Array.Resize(ref values, this.value.Length);
                    }

                    // The native array is updated slot by slot. Slots that already hold an equal
                    // LocalizedText are left untouched, and only changed elements are replaced.
                    for (int i = 0; i < this.value.Length; i++)
                    {
                        var element = OpcContainerExtensions.ContentOrDefault<LocalizedText>(this.value[i]);
                        if (values[i] != element)
                        {
                            values[i] = element;
                        }
                    }
                }

                // The state's Value is always assigned, even when the existing array was only
                // patched in place, so the state sees the write.
                content.Value = values;
            }
        }
        
        /// <summary>
        ///     Gets or sets the callback to be invoked for writing the value of the property.
        /// </summary>
        /// <remarks>
        ///     If the callback is not <see langword="null"/>, it is invoked by the method
        ///     <see cref="WriteTextArrayPropertyValueCore"/> to write the property value.
        /// </remarks>
        public OpcWriteTextArrayPropertyValueCallback WriteTextArrayPropertyValueCallback { get; set; }

        internal override bool IsChildAttachable()
        {
            // Children can be attached only when the backing state is TextArrayState. States
            // created elsewhere as plain PropertyState do not allow it.
            return OpcContainerExtensions.ContentOrDefault(this) is TextArrayState;
        }

        /// <summary>
        ///     Reads the property value.
        /// </summary>
        /// <param name="context">
        ///     An object that indicates the operation context for reading the property value.
        /// </param>
        /// <returns>
        ///     The value of the property. The default value is <see langword="null"/>.
        /// </returns>
        public OpcText[] ReadTextArrayValue(OpcReadVariableValueContext context)
        {
            // ReadValue's result is cast directly. A handler that returns a non-OpcText[] value
            // makes this throw InvalidCastException, while null passes through as null.
            return (OpcText[])ReadValue(context);
        }
        
        /// <summary>
        ///     Writes the property value.
        /// </summary>
        /// <param name="context">
        ///     An object that indicates the operation context for writing the property value.
        /// </param>
        /// <param name="value">
        ///     An array that specifies the new value of the property.
        /// </param>
        public void WriteTextValue(OpcWriteVariableValueContext context, params OpcText[] value)
        {
            WriteValue(context, value);
        }

        /// <summary>
        ///     Performs the actual read-operation for <see cref="ReadTextArrayValue(OpcReadVariableValueContext)"/>
        ///     by invoking <see cref="ReadTextPropertyValueCallback"/> if it is not <see langword="null"/>.
        ///     This method can be overridden in derived classes to perform custom read operations
        ///     for the property value and accordingly provide a return value other than
        ///     <paramref name="value"/>.
        /// </summary>
        /// <param name="context">
        ///     An object that indicates the operation context for reading the property value.
        /// </param>
        /// <param name="value">
        ///     The contextual value of the operation according to the property value context.
        /// </param>
        /// <returns>
        ///     The value of the property.
        /// </returns>
        protected virtual OpcPropertyValue<OpcText[]> ReadTextArrayPropertyValueCore(OpcReadPropertyValueContext<OpcTextArrayPropertyNode> context, OpcPropertyValue<OpcText[]> value)
        {
            // The field is copied to a local once, so a callback swapped concurrently cannot be
            // null between the check and the call.
            var callback = this.readPropertyValueCallback;
            if (callback != null)
            {
                value = callback(context, value);
            }
            
            return value;
        }
        
        /// <summary>
        ///     Performs the actual read-operation for <see cref="OpcPropertyNode.ReadValue(OpcReadPropertyValueContext)"/>.
        ///     This method can be overridden in derived classes to perform custom read operations
        ///     for the property value and accordingly provide a return value other than
        ///     <paramref name="value"/>.
        /// </summary>
        /// <param name="context">
        ///     An object that indicates the operation context for reading the property value.
        /// </param>
        /// <param name="value">
        ///     The contextual value of the operation according to the property value context.
        /// </param>
        /// <returns>
        ///     The value of the property.
        /// </returns>
        protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(OpcReadPropertyValueContext context, OpcPropertyValue<object> value)
        {
            // Invoke suplemantary read-operation logic.
            value = base.ReadPropertyValueCore(context, value);
            
            // Create respective context for this type of node/content.
            var propertyValueContext = new OpcReadPropertyValueContext<OpcTextArrayPropertyNode>(context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this, context.Range);

            // Create typed values and perform the invocation.
            var typedValue  = new OpcPropertyValue<OpcText[]>(value.Value as OpcText[], value.Timestamp ?? DateTime.MinValue, value.Status);
            var newValue    = ReadTextArrayPropertyValueCore(propertyValueContext, typedValue);
            // Return original value (no allocation) if property value has not been updated.
            if (typedValue != newValue)
            {
                // The handler's timestamp is normalised the same way, so null becomes
                // DateTime.MinValue in the result.
                value = new OpcPropertyValue<object>(newValue.Value, newValue.Timestamp ?? DateTime.MinValue, newValue.Status);
            }

            return value;
        }
        
        /// <summary>
        ///     Performs the actual write-operation for <see cref="WriteTextValue(OpcWriteVariableValueContext,OpcText[])"/>
        ///     by invoking <see cref="WriteTextArrayPropertyValueCallback"/> if it is not <see langword="null"/>.
        ///     This method can be overridden in derived classes to perform custom write operations
        ///     for the property value and accordingly provide a return value other than
        ///     <paramref name="value"/>.
        /// </summary>
        /// <param name="context">
        ///     An object that indicates the operation context for writing the property value.
        /// </param>
        /// <param name="value">
        ///     The contextual value of the operation according to the property value context.
        /// </param>
        /// <returns>
        ///     The value of the property.
        /// </returns>
        protected virtual OpcPropertyValue<OpcText[]> WriteTextArrayPropertyValueCore(OpcWritePropertyValueContext<OpcTextArrayPropertyNode> context, OpcPropertyValue<OpcText[]> value)
        {
            // The callback is read into a local so that the null check and the invocation use the
            // same delegate.
            var callback = this.WriteTextArrayPropertyValueCallback;
            if (callback != null)
            {
                value = callback(context, value);
            }
            
            return value;
        }
        
        /// <summary>
        ///     Performs the actual write-operation for <see cref="OpcPropertyNode.WriteValue(OpcWritePropertyValueContext,object)"/>.
        ///     This method can be overridden in derived classes to perform custom write operations
        ///     for the property value and accordingly provide a return value other than
        ///     <paramref name="value"/>.
        /// </summary>
        /// <param name="context">
        ///     An object that indicates the operation context for writing the property value.
        /// </param>
        /// <param name="value">
        ///     The contextual value of the operation according to the property value context.
        /// </param>
        /// <returns>
        ///     The value of the property.
        /// </returns>
        protected sealed override OpcPropertyValue<object> WritePropertyValueCore(OpcWritePropertyValueContext context, OpcPropertyValue<object> value)
        {
            // Invoke suplemantary write-operation logic.
            value = base.WritePropertyValueCore(context, value);
            
            // Create respective context for this type of node/content.
            var propertyValueContext = new OpcWritePropertyValueContext<OpcTextArrayPropertyNode>(context.Owner, OpcContainerExtensions.ContentOrDefault<ISystemContext>(context), this, context.Range);

            // Create typed values and perform the invocation.
            var typedValue  = new OpcPropertyValue<OpcText[]>(value.Value as OpcText[], value.Timestamp ?? DateTime.MinValue, value.Status);
            var newValue    = WriteTextArrayPropertyValueCore(propertyValueContext, typedValue);
            // Return original value (no allocation) if property value has not been updated.
            if (typedValue != newValue)
            {
                value = new OpcPropertyValue<object>(newValue.Value, newValue.Timestamp ?? DateTime.MinValue, newValue.Status);
            }

            return value;
        }
        
        internal sealed class TextArrayState : PropertyState<LocalizedText[]>
        {
            public TextArrayState(IOpcNode node)
                : base(NodeStateExtensions.ToNodeState(node))
            {
            }

            /// <summary>
            /// Clients must get plain protocol values, never wrapper objects. After the base read,
            /// any IOpcContainer&lt;T&gt; value or array of them is replaced by its content of type
            /// T.
            /// </summary>
            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName key, ref object value, ref DateTime timestamp)
            {
                var status = base.ReadValueAttribute(context, indexRange, key, ref value, ref timestamp);
                if (value != null)
                {
                    var valueType = value.GetType();

                    // Try to get the data type of an array.
                    var dataType = valueType;
                    if (valueType.IsArray)
                    {
                        dataType = valueType.GetElementType();
                    }
                    
                    // Try to get an interface that implements the interface of IOpcContainer<T>.
                    var containerType = dataType.GetInterface("Opc.DaldaNix.IOpcContainer`1");
                    if (containerType != null)
                    {
                        // Try to get the element type of the container.
                        dataType = containerType.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            // VALUE IS ARRAY

                            // Create a value array to store the values of the extensible array.
                            var valueArray  = (Array)value;
                            // The result array is typed to the container's generic argument. For
                            // example, an OpcText[] of length 3 becomes a LocalizedText[] of
                            // length 3.
                            var resultArray = (Array)Activator.CreateInstance(dataType.MakeArrayType(), valueArray.Length);
                
                            // Unwrap the values of the wrapper objects.
                            for (int i = 0; i < valueArray.Length; i++)
                            {
                                var element = valueArray.GetValue(i);
                                // Elements that are not containers, including null, leave their
                                // slot at the element type's default. A mixed array therefore
                                // loses those entries rather than failing.
                                if (element is IOpcContainer container)
                                {
                                    resultArray.SetValue(container.Content, i);
                                }
                            }

                            value = resultArray;
                        }
                        else
                        {
                            // VALUE IS WRAPPER

                            // Unwrap the underlying object of the wrapper if possible.
                            var container = value as IOpcContainer;
                            if (container != null)
                            {
                                value = container.Content;
                            }
                            else
                            {
                                // The value's type implements IOpcContainer<T> but the value is
                                // not an IOpcContainer, so nothing can be unwrapped and null is
                                // returned instead of the raw object.
                                value = null;
                            }
                        }
                    }
                }
                
                // Only the value is rewritten. The status from the base read is passed through
                // unchanged, and that includes failure codes.
                return status;
            }

            /// <summary>
            /// The DataType is compared by reference, not by value, so only the shared
            /// DataTypeIds.DataValue instance triggers wrapping into OpcValue.
            /// </summary>
            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                if (ReferenceEquals(DataType, DataTypeIds.DataValue))
                {
                    switch (value)
                    {
                        case DataValue[] valueArray:
                        {
                            // Wrap each native DataValue object in an OpcValue.
                            var resultArray = new OpcValue[valueArray.Length];
                    
                            for (int i = 0; i < valueArray.Length; i++)
                            {
                                var element = (DataValue) valueArray.GetValue(i);
                                // Null DataValue entries stay null in the result rather than being
                                // wrapped.
                                if (element != null)
                                {
                                    resultArray[i] = new OpcValue(element);
                                }
                            }
                    
                            // Created wrapped values.
                            value = resultArray;
                            break;
                        }
                        case DataValue valueElement:
                            value = new OpcValue(valueElement);
                            break;
                        default:
                            // Any other value, except null and values already wrapped, is wrapped
                            // as a single OpcValue, so the stored value is never a bare
                            // non-DataValue object in this mode.
                            if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                                value = new OpcValue(value);
                            break;
                    }
                }
                
                return base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);
            }
        }
    }
}

using System;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC property that contains an array child nodes of a parent OPC node.
    /// </summary>
    public class OpcEnumValuesPropertyNode : OpcPropertyNode, IOpcNodeContainer<Ua.PropertyState<Ua.EnumValueType[]>>
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public OpcEnumValuesPropertyNode(OpcName name)
            : this(name, id: null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="value">
        /// The array containing all the initial enumeration values of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public OpcEnumValuesPropertyNode(OpcName name, OpcEnumValue[] value)
            : this(name, id: null, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="id">
        /// The id of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public OpcEnumValuesPropertyNode(OpcName name, OpcNodeId id)
            : this(name, id, value: null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="name">
        /// The name of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="id">
        /// The id of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="value">
        /// The array containing all the initial enumeration values of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public OpcEnumValuesPropertyNode(OpcName name, OpcNodeId id, OpcEnumValue[] value)
            : this(null, name, id, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="name">
        /// The name of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public OpcEnumValuesPropertyNode(IOpcNode parent, OpcName name)
            : this(parent, name, value: null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="name">
        /// The name of this <see cref="OpcPropertyNode"/>.
        /// </param>
        /// <param name="value">
        /// The array containing all the initial enumeration values of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public OpcEnumValuesPropertyNode(IOpcNode parent, OpcName name, OpcEnumValue[] value)
            : this(parent, name, id: null, value)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="name">
        /// The name of this <see cref="OpcPropertyNode"/>.
        /// </param>
        /// <param name="id">
        /// The id of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public OpcEnumValuesPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, value: null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="parent">
        /// The parent of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="name">
        /// The name of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="id">
        /// The id of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <param name="value">
        /// The array containing all the initial enumeration values of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public OpcEnumValuesPropertyNode(IOpcNode parent, OpcName name, OpcNodeId id, OpcEnumValue[] value)
            : this(new OpcUaEnumValuesPropertyNode(parent), model: null, parent, name, id)
        {
            // A value rank of 1 declares a one-dimensional array, matching the array of
            // enumeration values.
            ValueRank = 1;

            // A null array is kept as null rather than replaced by an empty array.
            if (value == null)
            {
                this.value = null;
            }
            else
            {
                this.value = value;
            }

            // Declares the standard EnumValueType structure as the element type, so clients decode
            // each element as such.
            DataTypeId = Ua.DataTypeIds.EnumValueType;

            // Assigning through the property also stores the stack objects in the content. Setting
            // only the field would leave the content without a value.
            Value = this.value;
        }

        #endregion

        #region Protected Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class with an existing
        /// content object.
        /// </summary>
        /// <param name="content">
        /// The existing content object.
        /// </param>
        protected internal OpcEnumValuesPropertyNode(Ua.PropertyState<Ua.EnumValueType[]> content)
            : this(content, model: null, content != null ? content.BrowseName.AsFixed() : null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class with an existing
        /// content object.
        /// </summary>
        /// <param name="content">
        /// The existing content object.
        /// </param>
        /// <param name="model">
        /// The model containing this node.
        /// </param>
        protected internal OpcEnumValuesPropertyNode(Ua.PropertyState<Ua.EnumValueType[]> content, OpcNodeModel model)
            : this(content, model, content != null ? content.BrowseName.AsFixed() : null)
        {
        }

        #endregion

        #region Internal Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="content">
        /// The <see cref="Ua.PropertyState{T}"/> object containing the data for this property node.
        /// </param>
        internal OpcEnumValuesPropertyNode(Ua.PropertyState<Ua.EnumValueType[]> content, OpcNodeModel model, OpcName name)
            : this(content, model, name, content != null ? content.NodeId.AsFixed() : null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="content">
        /// The <see cref="Ua.PropertyState{T}"/> object containing the data for this property node.
        /// </param>
        internal OpcEnumValuesPropertyNode(Ua.PropertyState<Ua.EnumValueType[]> content, OpcNodeModel model, OpcName name, OpcNodeId id)
            : this(content, model, content.GetParentNode(), name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="content">
        /// The <see cref="Ua.PropertyState{T}"/> object containing the data for this property node.
        /// </param>
        internal OpcEnumValuesPropertyNode(Ua.PropertyState<Ua.EnumValueType[]> content, OpcNodeModel model, IOpcNode parent, OpcName name)
            : this(content, model, parent, name, content != null ? content.NodeId.AsFixed() : null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class.
        /// </summary>
        /// <param name="content">
        /// The <see cref="Ua.PropertyState{T}"/> object containing the data for this property node.
        /// </param>
        internal OpcEnumValuesPropertyNode(Ua.PropertyState<Ua.EnumValueType[]> content, OpcNodeModel model, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, model, parent, name, id)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcEnumValuesPropertyNode"/> class with no model,
        /// as a child of the specified parent.
        /// </summary>
        internal OpcEnumValuesPropertyNode(Ua.PropertyState<Ua.EnumValueType[]> content, IOpcNode parent, OpcName name, OpcNodeId id)
            : this(content, null, parent, name, id)
        {
        }

        #endregion
        #region Private Fields

        private OpcReadEnumValuesPropertyValueCallback readEnumValuesPropertyValueCallback;
        /// <summary>
        /// Cache of wrappers for the content array. The Value getter rebuilds it whenever the two
        /// no longer match.
        /// </summary>
        private OpcEnumValue[] value;
        private OpcWriteEnumValuesPropertyValueCallback writeEnumValuesPropertyValueCallback;

        #endregion
        #region Class Constructor

        /// <summary>
        /// Registers how to create the stack node for both the generic property state type and the
        /// nested type. Either way the node is created without a parent.
        /// </summary>
        static OpcEnumValuesPropertyNode()
        {
            RegisterFactory<Ua.PropertyState<Ua.EnumValueType[]>>(
                context => new OpcUaEnumValuesPropertyNode(parent: null));

            RegisterFactory<OpcUaEnumValuesPropertyNode>(
                context => new OpcUaEnumValuesPropertyNode(parent: null));
        }

        #endregion
        #region Protected Properties

        Ua.PropertyState<Ua.EnumValueType[]> IOpcContainer<Ua.PropertyState<Ua.EnumValueType[]>>.Content
        {
            get { return GetContent<Ua.PropertyState<Ua.EnumValueType[]>>(); }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the callback that is used to read the data of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </summary>
        /// <value>
        /// The callback that is used to read data of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </value>
        public OpcReadEnumValuesPropertyValueCallback ReadEnumValuesPropertyValueCallback
        {
            get { return readEnumValuesPropertyValueCallback; }
            set { readEnumValuesPropertyValueCallback = value; }
        }

        /// <summary>
        /// Gets or sets all the enumeration values of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </summary>
        /// <value>
        /// The enumeration values of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </value>
        public OpcEnumValue[] Value
        {
            get
            {
                // Content may be null; then the cache is cleared and null is returned.
                var content = GetContent<Ua.PropertyState<Ua.EnumValueType[]>>();

                var contentValue = content?.Value;

                // Stack objects of the cached wrappers, used to check whether the cache still
                // reflects the content.
                var actual = this.value?.Select(item => item.GetContent()).ToArray();

                if (contentValue == null)
                {
                    this.value = null;
                }
                else if ((actual == null) || (!actual.SequenceEqual(contentValue)))
                {
                    this.value = contentValue.Select(value => new OpcEnumValue(value)).ToArray();
                }

                return this.value;
            }
            set
            {
                var content = GetContent<Ua.PropertyState<Ua.EnumValueType[]>>();

                // The cache is set first, then the content. A null array clears both.
                this.value = value;

                content.Value = value
                    ?.Select(enumValue => enumValue.GetContent())
                    ?.ToArray();
            }
        }

        /// <summary>
        /// Gets or sets the callback that is used to write the data of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </summary>
        /// <value>
        /// The callback that is used to write data of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </value>
        public OpcWriteEnumValuesPropertyValueCallback WriteEnumValuesPropertyValueCallback
        {
            get { return writeEnumValuesPropertyValueCallback; }
            set { writeEnumValuesPropertyValueCallback = value; }
        }

        #endregion
        #region Internal Properties

        /// <summary>
        /// Only nodes built by this class's own constructors, whose content is the nested type, are
        /// added to their parent automatically. A node that wraps an existing property state is
        /// not.
        /// </summary>
        internal override bool IsChildAttachable() =>
            ((IOpcContainer)this).GetContent() is OpcUaEnumValuesPropertyNode;

        #endregion

        #region Public Methods

        #region Read and Write Methods for Variables

        /// <summary>
        /// Reads the value of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcReadVariableValueContext"/> with the parameters used to read the value.
        /// </param>
        /// <returns>
        /// The value of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </returns>
        public OpcEnumValue[] ReadEnumValues(OpcReadVariableValueContext context)
        {
            // The cast passes null through and throws InvalidCastException when the read value is
            // not an OpcEnumValue array.
            return (OpcEnumValue[])ReadValue(context);
        }

        /// <summary>
        /// Writes the value of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcWriteVariableValueContext"/> with the parameters used to write the value.
        /// </param>
        /// <param name="value">
        /// The value to write for this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        public void WriteEnumValues(OpcWriteVariableValueContext context, OpcEnumValue[] value)
        {
            WriteValue(context, value);
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Reads the value of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcReadPropertyValueContext{OpcEnumValuesPropertyNode}"/> with the parameters used to read the value.
        /// </param>
        /// <param name="value">
        /// The value of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <returns>
        /// The value of this <see cref="OpcEnumValuesPropertyNode"/> after overriding this method.
        /// </returns>
        protected virtual OpcPropertyValue<OpcEnumValue[]> ReadEnumValuesPropertyValueCore(
            OpcReadPropertyValueContext<OpcEnumValuesPropertyNode> context,
            OpcPropertyValue<OpcEnumValue[]> value)
        {
            // The callback is read once into a local so that clearing the property between the
            // null check and the call cannot cause a null invocation.
            var readCallback = readEnumValuesPropertyValueCallback;

            if (readCallback != null)
            {
                value = readCallback(context, value);
            }

            return value;
        }

        /// <summary>
        /// Reads the value of this <see cref="OpcPropertyNode"/>.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcReadPropertyValueContext"/> with the parameters used to read the value.
        /// </param>
        /// <param name="value">
        /// The value to read for this <see cref="OpcVariableNode"/>.
        /// </param>
        /// <returns>
        /// The value of this <see cref="OpcPropertyNode"/>
        /// after overriding this method.
        /// </returns>
        protected sealed override OpcPropertyValue<object> ReadPropertyValueCore(
            OpcReadPropertyValueContext context,
            OpcPropertyValue<object> value)
        {
            // The base read runs first; the typed hook sees its result and may replace it.
            value = base.ReadPropertyValueCore(context, value);

            var enumValuesReadContext = new OpcReadPropertyValueContext<OpcEnumValuesPropertyNode>(
                context.Owner, context.GetContent(), this, context.Range);
            // A value that is not an OpcEnumValue array reaches the hook as null, and a missing
            // timestamp becomes DateTime.MinValue.
            var enumValuesValue = new OpcPropertyValue<OpcEnumValue[]>(
                value.Value as OpcEnumValue[], value.Timestamp ?? DateTime.MinValue, value.Status);
            // Kept to tell whether the hook returned a different instance.
            var enumValuesValueOrg = enumValuesValue;

            enumValuesValue = ReadEnumValuesPropertyValueCore(enumValuesReadContext, enumValuesValue);

            // Only a new instance from the hook rebuilds the untyped result. If the hook returns
            // the same instance, the base result passes through unchanged, including a value that
            // was not an OpcEnumValue array.
            if (!ReferenceEquals(enumValuesValue, enumValuesValueOrg))
            {
                // A missing timestamp from the hook is passed on as DateTime.MinValue.
                value = new OpcPropertyValue<object>(
                    enumValuesValue.Value, enumValuesValue.Timestamp ?? DateTime.MinValue, enumValuesValue.Status);
            }

            return value;
        }

        /// <summary>
        /// Writes the value of this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcWritePropertyValueContext{OpcEnumValuesPropertyNode}"/> with the parameters used to write the value.
        /// </param>
        /// <param name="value">
        /// The value to write for this <see cref="OpcEnumValuesPropertyNode"/>.
        /// </param>
        /// <returns>
        /// The value of this <see cref="OpcEnumValuesPropertyNode"/> after overriding this method.
        /// </returns>
        protected virtual OpcPropertyValue<OpcEnumValue[]> WriteEnumValuesPropertyValueCore(
            OpcWritePropertyValueContext<OpcEnumValuesPropertyNode> context,
            OpcPropertyValue<OpcEnumValue[]> value)
        {
            // Read once into a local for the same reason as in the read path.
            var writeCallback = writeEnumValuesPropertyValueCallback;

            if (writeCallback != null)
            {
                value = writeCallback(context, value);
            }

            return value;
        }

        /// <summary>
        /// Writes the value of this <see cref="OpcPropertyNode"/>.
        /// </summary>
        /// <param name="context">
        /// The <see cref="OpcWritePropertyValueContext"/> with the parameters used to write the value.
        /// </param>
        /// <param name="value">
        /// The value to write for this <see cref="OpcPropertyNode"/>.
        /// </param>
        /// <returns>
        /// The value of this <see cref="OpcPropertyNode"/>
        /// after overriding this method.
        /// </returns>
        protected sealed override OpcPropertyValue<object> WritePropertyValueCore(
            OpcWritePropertyValueContext context,
            OpcPropertyValue<object> value)
        {
            // Same order as the read path: base first, then the typed hook. The hook's result
            // replaces the base value only when it is a new instance.
            value = base.WritePropertyValueCore(context, value);

            var enumValuesWriteContext = new OpcWritePropertyValueContext<OpcEnumValuesPropertyNode>(
                context.Owner, context.GetContent(), this, context.Range);
            // Here too a non-array value appears as null and a missing timestamp as
            // DateTime.MinValue.
            var enumValuesValue = new OpcPropertyValue<OpcEnumValue[]>(
                value.Value as OpcEnumValue[], value.Timestamp ?? DateTime.MinValue, value.Status);
            var enumValuesValueOrg = enumValuesValue;

            enumValuesValue = WriteEnumValuesPropertyValueCore(enumValuesWriteContext, enumValuesValue);

            if (!ReferenceEquals(enumValuesValue, enumValuesValueOrg))
            {
                value = new OpcPropertyValue<object>(
                    enumValuesValue.Value, enumValuesValue.Timestamp ?? DateTime.MinValue, enumValuesValue.Status);
            }

            return value;
        }

        #endregion

        #endregion
        #region Nested Classes

        /// <summary>
        /// Stack node that turns toolkit wrappers into stack objects on read and wraps incoming
        /// DataValues on write.
        /// </summary>
        internal class OpcUaEnumValuesPropertyNode : Ua.PropertyState<Ua.EnumValueType[]>
        {
            #region Public Constructors

            /// <summary>
            /// The stack node is attached to the node state of the parent.
            /// </summary>
            public OpcUaEnumValuesPropertyNode(IOpcNode parent)
                : base(parent.GetNodeState())
            {
                OpcNodeExtension.EnsureAwaitingProxy<OpcEnumValuesPropertyNode.OpcUaEnumValuesPropertyNode>(this);
            }

            #endregion

            #region Protected Methods

            protected override Ua.ServiceResult ReadValueAttribute(Ua.ISystemContext context, Ua.NumericRange indexRange, Ua.QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                // After the base read, a value holding toolkit wrappers is replaced by their stack
                // objects so the stack can encode it. The status from the base read is returned
                // unchanged.
                if (value != null)
                {
                    var valueType = value.GetType();
                    var itemType = valueType;

                    // For an array the element type decides, so an array declared as object[] is
                    // left as is even if it holds wrappers.
                    if (valueType.IsArray)
                    {
                        itemType = itemType.GetElementType();
                    }

                    // "IOpcContainer`1" is the CLR name of the one-parameter generic interface.
                    // Null means the type is no wrapper, and the value stays as read.
                    var itemInterface = itemType.GetInterface("IOpcContainer`1");

                    if (itemInterface != null)
                    {
                        // The type argument becomes the element type of the new array, e.g. an
                        // OpcEnumValue array of length 3 becomes an EnumValueType array of length
                        // 3.
                        itemType = itemInterface.GetGenericArguments()[0];

                        if (valueType.IsArray)
                        {
                            var valueArray = (Array)value;
                            var itemArray = (Array)Activator.CreateInstance(itemType.MakeArrayType(), valueArray.Length);

                            for (int index = 0; index < valueArray.Length; index++)
                            {
                                // Null elements, and elements that are no containers, stay null in
                                // the new array.
                                if (valueArray.GetValue(index) is IOpcContainer itemContainer)
                                {
                                    itemArray.SetValue(itemContainer.Content, index);
                                }
                            }

                            value = itemArray;
                        }
                        else
                        {
                            // A single wrapper is replaced by its stack object.
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return result;
            }

            protected override Ua.ServiceResult WriteValueAttribute(Ua.ISystemContext context, Ua.NumericRange indexRange, object value, Ua.StatusCode statusCode, DateTime sourceTimestamp)
            {
                // Matches only when DataType is the very NodeId instance of the stack constant. An
                // equal NodeId held as another instance takes the plain path.
                if (ReferenceEquals(DataType, Ua.DataTypeIds.DataValue))
                {
                    if (value is Ua.DataValue[] dataValueArray)
                    {
                        var opcValueArray = new OpcValue[dataValueArray.Length];

                        for (int index = 0; index < dataValueArray.Length; index++)
                        {
                            var dataValue = dataValueArray[index];

                            // Null entries stay null in the converted array.
                            if (dataValue != null)
                            {
                                opcValueArray[index] = new OpcValue(dataValue);
                            }
                        }

                        value = opcValueArray;
                    }
                    else if (value is Ua.DataValue dataValue)
                    {
                        value = new OpcValue(dataValue);
                    }
                    else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                    {
                        // Any other value, except null and values already wrapped, is wrapped as a
                        // single OpcValue.
                        value = new OpcValue(value);
                    }
                }

                // Range, status and timestamp are passed on unchanged; only the value may have
                // been converted.
                return base.WriteValueAttribute(context, indexRange, value, statusCode, sourceTimestamp);
            }

            #endregion
        }

        #endregion
    }
}

using System;
using Opc.Ua;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an OPC UA variable node the value of which is a float, <see cref="Double"/>,
    /// <see cref="Int16"/>, <see cref="Int32"/>, <see cref="Int64"/>, or a one-dimensional array
    /// of these value types.
    /// </summary>
    public class OpcAnalogItemNode : OpcDataItemNode, IStateHolder<AnalogItemState>, IOpcContainer<AnalogItemState>
    {
        /// <summary>
        /// Cached wrapper for the EngineeringUnits property value; getters resync it with the bound
        /// state once the node is applied, and before that it is the only copy.
        /// </summary>
        private OpcEngineeringUnitInfo engineeringUnit;
        private OpcEngineeringUnitInfoPropertyNode engineeringUnitNode;

        /// <summary>
        /// Cached EURange value, kept in step with the bound state in the same way as the
        /// engineering unit.
        /// </summary>
        private OpcValueRange engineeringUnitRange;
        private OpcValueRangePropertyNode engineeringUnitRangeNode;

        /// <summary>
        /// Cached InstrumentRange value, kept in step with the bound state in the same way as the
        /// engineering unit.
        /// </summary>
        private OpcValueRange instrumentRange;
        private OpcValueRangePropertyNode instrumentRangeNode;


        static OpcAnalogItemNode()
        {
            // Registers factories so that requests for either the stack's AnalogItemState or this
            // BoundState produce a BoundState, which adds the value wrapping and unwrapping on
            // reads and writes; the parent is not known at that point, so null is passed.
            RegisterFactory<AnalogItemState>(c => new BoundState(null));
            RegisterFactory<BoundState>(c => new BoundState(null));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode"/> class
        /// with the specified property name.
        /// </summary>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(OpcName name)
            : this(name, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode"/> class
        /// with the specified property name and value.
        /// </summary>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="value">
        /// The initial cached value of this node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(OpcName name, object value)
            : this(name, null, value)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode"/> class
        /// with the specified property name and node ID.
        /// </summary>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="id">
        /// The node ID used to map the created variable node to an existing variable node
        /// in the address space.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(OpcName name, OpcNodeId id)
            : this(name, id, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode"/> class
        /// with the specified property name, node ID and value.
        /// </summary>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="id">
        /// The node ID used to map the created variable node to an existing variable node
        /// in the address space.
        /// </param>
        /// <param name="value">
        /// The initial cached value of this node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(OpcName name, OpcNodeId id, object value)
            : this(null, name, id, value)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode"/> class
        /// with the specified property name.
        /// </summary>
        /// <param name="parent">
        /// The parent node.
        /// </param>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(IOpcNode parent, OpcName name)
            : this(parent, name, (object)null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode"/> class
        /// with the specified property name and value.
        /// </summary>
        /// <param name="parent">
        /// The parent node.
        /// </param>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="value">
        /// The initial cached value of this node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(IOpcNode parent, OpcName name, object value)
            : this(parent, name, null, value)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode"/> class
        /// with the specified property name and node ID.
        /// </summary>
        /// <param name="parent">
        /// The parent node.
        /// </param>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="id">
        /// The node ID used to map the created variable node to an existing variable node
        /// in the address space.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent, name, id, null)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAnalogItemNode"/> class
        /// with the specified property name, node ID and value.
        /// </summary>
        /// <param name="parent">
        /// The parent node.
        /// </param>
        /// <param name="name">
        /// The node name. This determines the node's browse path in the address space.
        /// If the <paramref name="name"/> begins with assignment character ("ns=x;"),
        /// it will be asssigned to the <see cref="OpcDataItemNode.Id"/> property.
        /// </param>
        /// <param name="id">
        /// The node ID used to map the created variable node to an existing variable node
        /// in the address space.
        /// </param>
        /// <param name="value">
        /// The initial cached value of this node.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="name"/>contains an unexpected format and is, therefore, invalid.
        /// </exception>
        public OpcAnalogItemNode(IOpcNode parent, OpcName name, OpcNodeId id, object value)
            : this(new BoundState(parent), parent, name, id)
        {
            // Array dimensions and value rank are derived from the value passed in before Value is
            // assigned, so a null value gets the scalar defaults from OpcDataTypes.
            ArrayDimensions = OpcDataTypes.GetArrayDimensions<object>(value);
            ValueRank = OpcDataTypes.GetValueRank<object>(value);

            // A null value is replaced by the default from OpcDataTypes, so the node never begins
            // with a null cached value.
            if (Equals(value, null))
            {
                Value = OpcDataTypes.GetDefaultValue<object>(value);
            }
            else
            {
                Value = value;
            }

            // When the value is null there is no runtime type to derive ranges from; the ranges
            // then stay null until PreserveAndCreate falls back to the DataTypeId.
            var type = value?.GetType();
            if (type != null)
            {
                InitializeValueRanges(type);
            }
        }


        /// <summary>
        /// Wraps an existing stack state; the name is taken from its BrowseName, and a null content
        /// passes a null name down the chain.
        /// </summary>
        internal OpcAnalogItemNode(AnalogItemState content)
            : this(content, content != null ? BrowseNameConverter.a(content.BrowseName) : null)
        {
        }


        internal OpcAnalogItemNode(AnalogItemState content, OpcName effectiveName)
            : this(content, effectiveName, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        {
        }


        /// <summary>
        /// The parent is found from the state itself, so a wrapped state keeps the parent it
        /// already has in the address space.
        /// </summary>
        internal OpcAnalogItemNode(AnalogItemState content, OpcName effectiveName, OpcNodeId effectiveId)
            : this(content, NodeStateExtensions.GetParentNode(content), effectiveName, effectiveId)
        {
        }


        internal OpcAnalogItemNode(AnalogItemState content, IOpcNode parent, OpcName effectiveName)
            : this(content, parent, effectiveName, content != null ? NodeIdExtensions.ToOpcNodeId(content.NodeId) : null)
        {
        }


        internal OpcAnalogItemNode(AnalogItemState content, IOpcNode parent, OpcName effectiveName, OpcNodeId effectiveId)
            : base(content, parent, effectiveName, effectiveId)
        {
        }


        /// <summary>
        /// The model is the one the node was made from; the node takes its children from the
        /// content, so the model is not read here.
        /// </summary>
        internal OpcAnalogItemNode(AnalogItemState content, OpcNodeModel model, IOpcNode parent, OpcName effectiveName, OpcNodeId effectiveId)
            : this(content, parent, effectiveName, effectiveId)
        {
        }


        // <inheritdoc/>
        AnalogItemState IOpcContainer<AnalogItemState>.Content
        {
            get { return GetState<AnalogItemState>(); }
        }


        /// <summary>
        /// Gets or sets the measurement unit for the node's value.
        /// </summary>
        /// <remarks>
        /// Manually declaring the engineering unit can be done with either a literal, hard-coded, declaration
        /// during instantiation, or with setting this property after the node is created. Both instances yield
        /// to the same and cause the engineering unit to be defined statically. In contrast, if the engineering
        /// unit is stored as a variable, then the server application can change its value if the engineering
        /// unit changes.
        /// </remarks>
        public OpcEngineeringUnitInfo EngineeringUnit
        {
            get
            {
                if (IsApplied())
                {
                    // Once applied, the state's property value is authoritative; the wrapper is
                    // rebuilt only when the state holds a different EUInformation instance, so
                    // repeated reads return the same wrapper object.
                    var value = GetState<AnalogItemState>()?.EngineeringUnits?.Value;
                    if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault<EUInformation>(engineeringUnit), value))
                    {
                        engineeringUnit = (OpcEngineeringUnitInfo)value;
                    }
                }
                return engineeringUnit;
            }
            set
            {
                if (IsApplied())
                {
                    // A null property is skipped silently and only the local field changes, so the
                    // value is not published until the property exists.
                    var property = GetState<AnalogItemState>()?.EngineeringUnits;
                    if (property != null)
                    {
                        property.Value = OpcContainerExtensions.ContentOrDefault<EUInformation>(value);
                    }
                }
                engineeringUnit = value;
            }
        }


        /// <summary>
        /// Gets the node for the measurement unit of the node's value.
        /// </summary>
        public OpcEngineeringUnitInfoPropertyNode EngineeringUnitNode
        {
            get
            {
                var property = GetState<AnalogItemState>()?.EngineeringUnits;
                // The property node wrapper is rebuilt whenever the state's property instance
                // changes, and becomes null if the property is gone, so it never wraps a stale
                // property.
                if (OpcContainerExtensions.ContentOrDefault(engineeringUnitNode) != property)
                {
                    engineeringUnitNode = property != null
                        ? new OpcEngineeringUnitInfoPropertyNode(property)
                        : null;
                }
                return engineeringUnitNode;
            }
        }


        /// <summary>
        /// Gets or sets the range of the node's value expected by an OPC UA client.
        /// </summary>
        public OpcValueRange EngineeringUnitRange
        {
            get
            {
                if (IsApplied())
                {
                    // Same resync rule as EngineeringUnit: the wrapper is replaced only when the
                    // state holds a different Range instance.
                    var value = GetState<AnalogItemState>()?.EURange?.Value;
                    if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault<Range>(engineeringUnitRange), value))
                    {
                        engineeringUnitRange = (OpcValueRange)value;
                    }
                }
                return engineeringUnitRange;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<AnalogItemState>()?.EURange;
                    if (property != null)
                    {
                        property.Value = OpcContainerExtensions.ContentOrDefault<Range>(value);
                    }
                }
                engineeringUnitRange = value;
            }
        }


        /// <summary>
        /// Gets the node for the range of the node's value expected by an OPC UA client.
        /// </summary>
        public OpcValueRangePropertyNode EngineeringUnitRangeNode
        {
            get
            {
                var property = GetState<AnalogItemState>()?.EURange;
                if (OpcContainerExtensions.ContentOrDefault(engineeringUnitRangeNode) != property)
                {
                    engineeringUnitRangeNode = property != null
                        ? new OpcValueRangePropertyNode(property)
                        : null;
                }
                return engineeringUnitRangeNode;
            }
        }


        /// <summary>
        /// Gets or sets the range of the node's value available from the instrument.
        /// </summary>
        public OpcValueRange InstrumentRange
        {
            get
            {
                if (IsApplied())
                {
                    // Same resync rule as EngineeringUnit, applied to the InstrumentRange
                    // property.
                    var value = GetState<AnalogItemState>()?.InstrumentRange?.Value;
                    if (!ReferenceEquals(OpcContainerExtensions.ContentOrDefault<Range>(instrumentRange), value))
                    {
                        instrumentRange = (OpcValueRange)value;
                    }
                }
                return instrumentRange;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<AnalogItemState>()?.InstrumentRange;
                    if (property != null)
                    {
                        property.Value = OpcContainerExtensions.ContentOrDefault<Range>(value);
                    }
                }
                instrumentRange = value;
            }
        }


        /// <summary>
        /// Gets the node for the range of the node's value availabe from the instrument.
        /// </summary>
        public OpcValueRangePropertyNode InstrumentRangeNode
        {
            get
            {
                var property = GetState<AnalogItemState>()?.InstrumentRange;
                if (OpcContainerExtensions.ContentOrDefault(instrumentRangeNode) != property)
                {
                    instrumentRangeNode = property != null
                        ? new OpcValueRangePropertyNode(property)
                        : null;
                }
                return instrumentRangeNode;
            }
        }


        /// <summary>
        /// Gets the URI for analog data items.
        /// </summary>
        protected override OpcNodeId DefaultTypeDefinitionId => OpcVariableTypes.AnalogItemId;


        /// <summary>
        /// Falls back to ranges derived from the declared DataTypeId. Both ranges are overwritten
        /// only when OpcValueRange.Of returns one, and are left as they are otherwise.
        /// </summary>
        internal void ResolveContext()
        {
            var typeValueRange = OpcValueRange.Of(DataTypeId);
            if (typeValueRange != null)
            {
                EngineeringUnitRange = typeValueRange;
                InstrumentRange = typeValueRange;
            }
        }


        /// <summary>
        /// Derives both ranges from a CLR type. The engineering unit range and the instrument range
        /// start out identical, and a type with no known range leaves both untouched.
        /// </summary>
        internal void InitializeValueRanges(Type type)
        {
            var typeValueRange = OpcValueRange.Of(type);
            if (typeValueRange != null)
            {
                EngineeringUnitRange = typeValueRange;
                InstrumentRange = typeValueRange;
            }
        }


        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Child lookups by browse name are resolved to the typed property nodes ahead of the
            // base search, so callers get the specialised wrappers.
            if (name == (OpcName)ResourceStringCache.Lookup(415010232))
            {
                return EngineeringUnitNode;
            }

            if (name == (OpcName)ResourceStringCache.Lookup(415010190))
            {
                return EngineeringUnitRangeNode;
            }

            if (name == (OpcName)ResourceStringCache.Lookup(415010276))
            {
                return InstrumentRangeNode;
            }

            return base.FindChildNode(context, name);
        }


        /// <summary>
        /// The base call must run first so that the state and its property children exist before
        /// they are read below.
        /// </summary>
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // create this node's property nodes after the instance has been initialized.

            base.PreserveAndCreate(context);

            // Ranges are resolved from the data type only when neither one was set, so a range
            // supplied by the caller is never overwritten here.
            if (engineeringUnitRange == null && instrumentRange == null)
            {
                ResolveContext();
            }

            var content = GetState<AnalogItemState>();

            var propertyEU = content.EngineeringUnits;
            if (propertyEU != null)
            {
                // The property nodes are recreated here over the freshly created state, and the
                // cached values are pushed into them because earlier setters could not reach state
                // that did not yet exist.
                engineeringUnitNode = new OpcEngineeringUnitInfoPropertyNode(propertyEU, (OpcName)propertyEU.BrowseName, OpcNodeId.Null);
                engineeringUnitNode.Value = engineeringUnit;
            }

            var propertyERange = content.EURange;
            if (propertyERange != null)
            {
                engineeringUnitRangeNode = new OpcValueRangePropertyNode(propertyERange, (OpcName)propertyERange.BrowseName, OpcNodeId.Null);
                engineeringUnitRangeNode.Value = engineeringUnitRange;
            }

            var propertyIRange = content.InstrumentRange;
            if (propertyIRange != null)
            {
                instrumentRangeNode = new OpcValueRangePropertyNode(propertyIRange, (OpcName)propertyIRange.BrowseName, OpcNodeId.Null);
                instrumentRangeNode.Value = instrumentRange;
            }
        }


        /// <summary>
        /// State bound to this node: reads hand out the content held by IOpcContainer wrappers, and
        /// writes to DataValue-typed nodes wrap values in OpcValue.
        /// </summary>
        internal sealed class BoundState : AnalogItemState
        {
            public BoundState(IOpcNode parent)
                : base(NodeStateExtensions.ToNodeState(parent))
            {
            }


            protected override ServiceResult ReadValueAttribute(ISystemContext context, NumericRange indexRange, QualifiedName dataEncoding, ref object value, ref DateTime sourceTimestamp)
            {
                var result = base.ReadValueAttribute(context, indexRange, dataEncoding, ref value, ref sourceTimestamp);

                // Post-processes the value the base read produced. Values whose element type
                // implements the looked-up interface are replaced by their Content; all other
                // values pass through unchanged.
                if (value != null)
                {
                    var type = value.GetType();
                    var typeQuery = type;

                    if (type.IsArray)
                    {
                        typeQuery = type.GetElementType();
                    }

                    var typeInterface = typeQuery.GetInterface(ResourceStringCache.Lookup(414791958));
                    if (typeInterface != null)
                    {
                        // The generic argument of the matched interface becomes the element type
                        // of the output array, so clients receive plain content objects rather
                        // than wrappers.
                        typeQuery = typeInterface.GetGenericArguments()[0];

                        if (type.IsArray)
                        {
                            var valuesIn = (Array)value;
                            var valuesOut = (Array)Activator.CreateInstance(typeQuery.MakeArrayType(), valuesIn.Length);

                            for (var i = 0; i < valuesIn.Length; i++)
                            {
                                // Elements that are not IOpcContainer are left as the default in
                                // the new array rather than copied. A wrapped array of 3 with one
                                // null element yields an array of 3 with that slot left at its
                                // default.
                                var content = valuesIn.GetValue(i) as IOpcContainer;
                                if (content != null)
                                {
                                    valuesOut.SetValue(content.Content, i);
                                }
                            }

                            value = valuesOut;
                        }
                        else
                        {
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return result;
            }


            protected override ServiceResult WriteValueAttribute(ISystemContext context, NumericRange indexRange, object value, StatusCode statusCode, DateTime timestamp)
            {
                // Only nodes whose DataType is DataValue are rewritten; any other write goes to
                // the base unchanged.
                if (DataType == DataTypeIds.DataValue)
                {
                    // wrap incoming OPC UA DataValue objects inside an OpcValue object because this
                    // structure encapsulates more OPC UA relevant information like the source
                    // timestamp. otherwise we would lose information ...

                    if (!(value is DataValue[] valuesIn))
                    {
                        var valueInSingle = value as DataValue;
                        if (valueInSingle == null)
                        {
                            // A value that is not a DataValue is wrapped as well, except null and
                            // values already wrapped, which are stored as they are.
                            if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                                value = new OpcValue(value);
                        }
                        else
                        {
                            value = new OpcValue(valueInSingle);
                        }
                    }
                    else
                    {
                        // Null elements stay null in the output; array length and positions are
                        // kept, so index ranges still line up.
                        var valuesOut = new OpcValue[valuesIn.Length];
                        for (var i = 0; i < valuesIn.Length; i++)
                        {
                            var valueIn = valuesIn[i];
                            if (valueIn != null)
                            {
                                valuesOut[i] = new OpcValue(valueIn);
                            }
                        }
                        value = valuesOut;
                    }
                }

                var result = base.WriteValueAttribute(context, indexRange, value, statusCode, timestamp);

                return result;
            }
        }
    }
}

/*
 * Adapts an OPC UA stack variable state to a managed node model: nearly every property reads and
 * writes the wrapped `BaseVariableState` returned by `GetState`, while `innerValue` keeps a
 * managed copy of the current value. Stack attribute reads and writes arrive through the explicit
 * provider interface methods, which convert stack types to managed types, pass through
 * `ReadAttribute` or `WriteAttribute2`, and convert the result back. For the six variable
 * attributes, `ReadAttributeValueCore` and `WriteAttributeValueCore` hand the value to an optional
 * per-attribute callback and otherwise fall back to the base handling. Value reads and writes go
 * through `ReadVariableValueCore` and `WriteVariableValueCore`, and a non-good node `Status`
 * overrides a good result. The nested `VariableNodeState` adjusts values on the stack side: it
 * unwraps container objects after a read and wraps values in `OpcValue` before a write for
 * DataValue-typed variables.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using OpcStatus = Opc.DaldaNix.OpcStatus;

namespace Opc.DaldaNix
{
    using ArrayDimensions = System.Collections.Generic.IList<UInt32>;
    using ReadOnlyArrayDimensions = Opc.Ua.ReadOnlyList<UInt32>;

    /// <summary>
    ///   Provides a base implementation for variable nodes in OPC
    ///   UA server applications built with the <b>OPC UA .NET Core
    ///   SDK</b>.
    /// </summary>
    [DebuggerDisplay("{DisplayName} = {Value}")]
    public abstract partial class OpcVariableNode
        : OpcInstanceNode
        , IStateBacked<Opc.Ua.BaseVariableState>
        , IOpcContainer<Opc.Ua.BaseVariableState>
        , IOpcContainer
        , Opc.Ua.INodeAccessLevelProvider
        , Opc.Ua.INodeArrayDimensionsProvider
        , Opc.Ua.INodeDataTypeProvider
        , Opc.Ua.INodeUserAccessLevelProvider
        , Opc.Ua.INodeHistorizingProvider
        , Opc.Ua.INodeValueRankProvider
        , Opc.Ua.INodeValueProvider
    {
        /// <summary>
        /// Cached wrapper around the state's `ArrayDimensions` list; the getter rebuilds it
        /// whenever the state holds a different list than the one this wrapper unwraps to.
        /// </summary>
        private OpcArrayDimensions arrayDimensions;
        /// <summary>
        /// Managed value returned by `Value`. It is set by the `Value` setter to the exact object
        /// passed in, and by `ChangeValue` to a copy converted to `GetValueSystemType()`.
        /// </summary>
        private Object              innerValue;
        /// <summary>
        /// True only while the `Value` setter is writing to the state, so any `ChangeValue` call
        /// made during that write is ignored and `innerValue` ends as the caller's own object.
        /// </summary>
        private Boolean             innerValueChanging;
        /// <summary>
        /// Created the first time `IsHistorizing` becomes true, then kept, so it can be attached
        /// again or detached as the flag changes and its settings carry over.
        /// </summary>
        private OpcHistoryConfigurationNode     historyNode;
        /// <summary>
        /// Per-attribute read hooks. A null hook makes `ReadAttributeValueCore` use the base
        /// handling for that attribute.
        /// </summary>
        private OpcReadAttributeValueCallback<OpcAccessLevel>   readAccessLevelCallback;
        private OpcReadAttributeValueCallback<OpcArrayDimensions> readArrayDimensionsCallback;
        private OpcReadAttributeValueCallback<OpcNodeId>        readDataTypeCallback;
        private OpcReadAttributeValueCallback<Boolean>          readIsHistorizingCallback;
        private OpcReadAttributeValueCallback<OpcAccessLevel>   readUserAccessLevelCallback;
        private OpcReadAttributeValueCallback<Int32>            readValueRankCallback;
        /// <summary>
        /// Optional hook applied by `ReadVariableValueCore` to every value read that comes through
        /// the stack provider path.
        /// </summary>
        private OpcReadVariableValueCallback readVariableValueCallback;
        /// <summary>
        /// An `OpcNodeStatus` built in the final internal constructor. Its `Changed` event copies
        /// the code into the state's `StatusCode`, and the value read and write paths use it to
        /// replace a good status code with this one when it is not good.
        /// </summary>
        private readonly OpcStatus     status;
        /// <summary>
        /// Per-attribute write hooks. A null hook makes `WriteAttributeValueCore` use the base
        /// handling for that attribute.
        /// </summary>
        private OpcWriteAttributeValueCallback<OpcAccessLevel>  writeAccessLevelCallback;
        private OpcWriteAttributeValueCallback<OpcArrayDimensions> writeArrayDimensionsCallback;
        private OpcWriteAttributeValueCallback<OpcNodeId>      writeDataTypeCallback;
        private OpcWriteAttributeValueCallback<Boolean>        writeIsHistorizingCallback;
        private OpcWriteAttributeValueCallback<OpcAccessLevel>  writeUserAccessLevelCallback;
        private OpcWriteAttributeValueCallback<Int32>          writeValueRankCallback;
        /// <summary>
        /// Optional hook applied by `WriteVariableValueCore` to every value write that comes
        /// through the stack provider path.
        /// </summary>
        private OpcWriteVariableValueCallback writeVariableValueCallback;

        #region ■ Constructors

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="OpcVariableNode"/>
        ///   class with the specified browse <paramref name="name"/>.
        /// </summary>
        /// <seealso cref="OpcNode.BrowseName"/>
        protected OpcVariableNode(OpcName name)
            : this(name,
            null) {}

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="OpcVariableNode"/>
        ///   class with the specified browse <paramref name="name"/>
        ///   and variable <paramref name="value"/>.
        /// </summary>
        /// <seealso cref="OpcNode.BrowseName"/>
        /// <seealso cref="OpcVariableNode.Value"/>
        protected OpcVariableNode(OpcName name, Object value)
            : this(name,
            null,
            value) {}

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="OpcVariableNode"/>
        ///   class with the specified browse <paramref name="name"/>
        ///   and node <paramref name="id"/>.
        /// </summary>
        /// <seealso cref="OpcNode.BrowseName"/>
        /// <seealso cref="OpcNode.NodeId"/>
        protected OpcVariableNode(OpcName name, OpcNodeId id)
            : this(name,
            id,
            null) {}

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="OpcVariableNode"/>
        ///   class with the specified browse <paramref name="name"/>,
        ///   node <paramref name="id"/>, and variable
        ///   <paramref name="value"/>.
        /// </summary>
        /// <remarks>
        ///   This <b>protected</b> constructor initializes a
        ///   variable node without a parent node.
        /// </remarks>
        /// <seealso cref="OpcNode.BrowseName"/>
        /// <seealso cref="OpcNode.NodeId"/>
        /// <seealso cref="OpcVariableNode.Value"/>
        protected OpcVariableNode(OpcName name, OpcNodeId id, Object value)
            : this(null, name, id, value) {}

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="OpcVariableNode"/>
        ///   class with the specified parent node and browse
        ///   <paramref name="name"/>.
        /// </summary>
        /// <seealso cref="OpcNode.Parent"/>
        /// <seealso cref="OpcNode.BrowseName"/>
        protected OpcVariableNode(IOpcNode parent, OpcName name)
            : this(parent,
            name,
            null) {}

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="OpcVariableNode"/>
        ///   class with the specified parent node, browse
        ///   <paramref name="name"/>, and variable
        ///   <paramref name="value"/>.
        /// </summary>
        /// <seealso cref="OpcNode.Parent"/>
        /// <seealso cref="OpcNode.BrowseName"/>
        /// <seealso cref="OpcVariableNode.Value"/>
        protected OpcVariableNode(IOpcNode parent, OpcName name, Object value)
            : this(parent,
            name,
            null,
            value) {}

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="OpcVariableNode"/>
        ///   class with the specified parent node, browse
        ///   <paramref name="name"/>, and node
        ///   <paramref name="id"/>.
        /// </summary>
        /// <seealso cref="OpcNode.Parent"/>
        /// <seealso cref="OpcNode.BrowseName"/>
        /// <seealso cref="OpcNode.NodeId"/>
        protected OpcVariableNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(parent,
            name,
            id,
            null) {}

        /// <summary>
        ///   Initializes a new instance of the
        ///   <see cref="OpcVariableNode"/>
        ///   class with the specified parent node, browse
        ///   <paramref name="name"/>, node <paramref name="id"/>,
        ///   and variable <paramref name="value"/>.
        /// </summary>
        /// <seealso cref="OpcNode.Parent"/>
        /// <seealso cref="OpcNode.BrowseName"/>
        /// <seealso cref="OpcNode.NodeId"/>
        /// <seealso cref="OpcVariableNode.Value"/>
        protected OpcVariableNode(
            IOpcNode   parent,
            OpcName name,
            OpcNodeId  id,
            Object    value)
            : this(new VariableNodeState(parent),
            parent, name, id)
        {
            // The chained internal constructor has already assigned `Value` from the fresh state.
            // The dimensions and rank are now derived from the caller's value before `Value` is
            // overwritten, so rank-dependent logic sees them. For example, an `Int32[]` value sets
            // the rank and dimensions that `OpcDataTypes` reports for it.
            this.ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            this.ValueRank = OpcDataTypes.GetValueRank(value);

            // `Object.Equals` tolerates null. A null initial value is replaced by whatever
            // `OpcDataTypes.GetDefaultValue` returns for that null argument, and any non-null
            // value is stored unchanged.
            if (Object.Equals(value, null))
            {
                this.Value = OpcDataTypes.GetDefaultValue(value);
            }
            else
            {
                this.Value = value;
            }

        }

        #endregion
        #region ■ Internal Constructors

        /// <summary>
        /// Wraps an existing stack state. The browse name is converted from the state's
        /// `BrowseName`, or left null when no state is given.
        /// </summary>
        private protected OpcVariableNode(Opc.Ua.BaseVariableState content)
            : this(content,
            content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null) {}

        /// <summary>
        /// Takes the node id from the state's `NodeId` when no explicit id is supplied.
        /// </summary>
        private protected OpcVariableNode(
            Opc.Ua.BaseVariableState content,
            OpcName browseName)
            : this(content,
            browseName,
            content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null) {}

        /// <summary>
        /// Finds the managed parent through `NodeStateBinder` from the state itself, for callers
        /// that know only the stack state.
        /// </summary>
        private protected OpcVariableNode(
            Opc.Ua.BaseVariableState content,
            OpcName browseName,
            OpcNodeId  id)
            : this(content,
            NodeStateBinder.GetParentNode(content),
            browseName, id) {}

        /// <summary>
        /// Takes an explicit parent but still reads the node id from the state.
        /// </summary>
        private protected OpcVariableNode(
            Opc.Ua.BaseVariableState content,
            IOpcNode    parent,
            OpcName browseName)
            : this(content,
            parent,
            browseName,
            content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null) {}

        /// <summary>
        /// Every constructor, public or internal, ends here. It needs a non-null content, because
        /// the state's `Value` is read below.
        /// </summary>
        private protected OpcVariableNode(
            Opc.Ua.BaseVariableState content,
            IOpcNode    parent,
            OpcName browseName,
            OpcNodeId  id)
            : base(content, parent, browseName, id)
        {
            // The status is created and subscribed before `Value` is assigned, so status changes
            // reach the state's `StatusCode` from the start.
            var status = new OpcNodeStatus(this);
            status.Changed += this.OnChildStatusChanged;

            this.status = status;
            // At this point `innerValue` is still null, so `GetValueSystemType` can derive a type
            // only from `DataTypeId`. The state's current value is converted to that type, or
            // passed with a null type when `DataTypeId` has no mapping.
            this.Value = VariantConverter.AsType<Object>(
                    content.Value,
                    GetValueSystemType());
        }

        #endregion
        #region ■ Public Properties

        /// <summary>
        ///   Gets or sets a value indicating the dimension lengths
        ///   for each variable value.
        /// </summary>
        public OpcArrayDimensions ArrayDimensions
        {
            get
            {
                // The state list may be replaced by stack code without going through this
                // property, so the cache is checked against it on every read.
                ReadOnlyArrayDimensions contentValue =
                    GetState<Opc.Ua.BaseVariableState>().ArrayDimensions;
                // A null list in the state clears the cache, so the getter returns null rather
                // than a stale wrapper.
                if (contentValue == null)
                {
                    this.arrayDimensions = null;
                }
                else
                if (ContainerUnwrapper.ContentOrDefault<ReadOnlyArrayDimensions>(this.arrayDimensions) !=
                    contentValue)
                {
                    // A new wrapper is built only when the state's list differs from the cached
                    // one; repeated reads with an unchanged list return the same wrapper instance.
                    this.arrayDimensions =
                        new OpcArrayDimensions(
                            contentValue);
                }

                return this.arrayDimensions;
            }
            set
            {
                // Both the cache and the state are updated, so the next get sees matching lists
                // and keeps this wrapper.
                this.arrayDimensions = value;
                GetState<Opc.Ua.BaseVariableState>().ArrayDimensions =
                    ContainerUnwrapper.ContentOrDefault<ReadOnlyArrayDimensions>(value);
            }

        }

        /// <summary>
        ///   Gets or sets the access level for this variable node.
        /// </summary>
        public OpcAccessLevel AccessLevel
        {
            get
            {
                // The stored byte is reinterpreted as the `OpcAccessLevel` flags enum; the setter
                // narrows back to `Byte` the same way.
                return ((OpcAccessLevel)GetState<Opc.Ua.BaseVariableState>().AccessLevel);
            }
            set
            {
                GetState<Opc.Ua.BaseVariableState>().AccessLevel = ((Byte)value);
            }
        }

        /// <summary>
        ///   Gets the OPC UA stack content for this object.
        /// </summary>
        Opc.Ua.BaseVariableState IOpcContainer<Opc.Ua.BaseVariableState>.Content
        {
            // Exposes the underlying state object without a copy, through the `IOpcContainer`
            // contract.
            get { return GetState<Opc.Ua.BaseVariableState>(); }
        }

        /// <summary>
        ///   Gets or sets the OPC UA data type associated with this
        ///   variable node.
        /// </summary>
        public virtual OpcDataType DataType
        {
            get
            {
                // The data type is first looked up from the state's `DataType` node id.
                var content = GetState<Opc.Ua.BaseVariableState>();
                var dataType = OpcDataTypes.GetDataType((OpcNodeId)content.DataType);
                // When the id maps to `Unknown`, the type is inferred from the runtime value. For
                // example, an unmapped id with a boxed `Double` value yields the built-in type
                // `Double`, carried over to `OpcDataType` by numeric cast.
                if (dataType == OpcDataType.Unknown)
                {
                    dataType = (OpcDataType)Opc.Ua.TypeInfo
                        .Construct(content.Value)
                        .BuiltInType;
                }

                return dataType;
            }
            set
            {
                // Stores the node id that `OpcDataTypes` maps the enum to. The getter may still
                // infer a different type if that id maps back to `Unknown`.
                GetState<Opc.Ua.BaseVariableState>().DataType = (Opc.Ua.NodeId)OpcDataTypes.GetNodeId(value);
            }

        }

        /// <summary>
        ///   Gets or sets a unique identifier for the data type
        ///   associated with this variable node.
        /// </summary>
        public OpcNodeId DataTypeId
        {
            get
            {
                // Returns the raw state id converted to `OpcNodeId`, with no inference from the
                // value, unlike `DataType`.
                return (OpcNodeId)GetState<Opc.Ua.BaseVariableState>().DataType;
            }
            set
            {
                // A null id, or one that is not a container of a stack `NodeId`, leaves the
                // state's `DataType` null because of the null-conditional access.
                GetState<Opc.Ua.BaseVariableState>().DataType =
                    ContainerLookup.Get<IOpcContainer<Opc.Ua.NodeId>>(value)?.Content;
            }
        }

        /// <summary>
        ///   Gets the node history configuration associated with this
        ///   variable node.
        /// </summary>
        public OpcHistoryConfigurationNode HistoryConfiguration
        {
            get { return this.historyNode; }
            private set { this.historyNode = value; }
        }

        /// <summary>
        ///   Gets a value indicating whether this node is part of an
        ///   array.
        /// </summary>
        public bool IsArray
        {
            get
            {
                // Counts only the ranks OneDimension (1), TwoDimensions (2) and
                // OneOrMoreDimensions (0) as arrays. Scalar (-1), Any (-2), ScalarOrOneDimension
                // (-3) and ranks above two give false.
                Int32 rank = GetState<Opc.Ua.BaseVariableState>().ValueRank;
                return (rank == Opc.Ua.ValueRanks.OneDimension ||
                        rank == Opc.Ua.ValueRanks.TwoDimensions ||
                        rank == Opc.Ua.ValueRanks.OneOrMoreDimensions);
            }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether server events are
        ///   historized for this node.
        /// </summary>
        public bool IsHistorizing
        {
            get
            {
                return GetState<Opc.Ua.BaseVariableState>().Historizing;
            }
            set
            {
                var content = GetState<Opc.Ua.BaseVariableState>();
                // Acts only on an actual change, so setting the same value twice neither creates
                // nor attaches the history node twice.
                if (content.Historizing != value)
                {
                    content.Historizing = value;
                    var historyNode = this.HistoryConfiguration;
                    if (value)
                    {
                        if (historyNode == null)
                        {
                            // First activation creates the configuration node with this node as
                            // its owner and caches it.
                            historyNode = new OpcHistoryConfigurationNode(this);
                            this.HistoryConfiguration = historyNode;
                        }
                        else
                        {
                            // Later activations attach the existing node again, so its earlier
                            // configuration is reused.
                            this.AttachChild(historyNode);
                        }
                    }
                    else
                    {
                        // Deactivation detaches the cached node but keeps it in `historyNode` for
                        // later reuse.
                        this.DetachChild(historyNode);
                    }
                }
            }
        }

        /// <summary>
        ///   Gets or sets the read access level callback.
        /// </summary>
        public OpcReadAttributeValueCallback<OpcAccessLevel> ReadAccessLevelCallback
        {
            get { return this.readAccessLevelCallback; }
            set { this.readAccessLevelCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the read array dimensions callback.
        /// </summary>
        public OpcReadAttributeValueCallback<OpcArrayDimensions> ReadArrayDimensionsCallback
        {
            get { return this.readArrayDimensionsCallback; }
            set { this.readArrayDimensionsCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the read data type callback.
        /// </summary>
        public OpcReadAttributeValueCallback<OpcNodeId> ReadDataTypeCallback
        {
            get { return this.readDataTypeCallback; }
            set { this.readDataTypeCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the read is historizing callback.
        /// </summary>
        public OpcReadAttributeValueCallback<Boolean> ReadIsHistorizingCallback
        {
            get { return this.readIsHistorizingCallback; }
            set { this.readIsHistorizingCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the read user access level callback.
        /// </summary>
        public OpcReadAttributeValueCallback<OpcAccessLevel> ReadUserAccessLevelCallback
        {
            get { return this.readUserAccessLevelCallback; }
            set { this.readUserAccessLevelCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the read value rank callback.
        /// </summary>
        public OpcReadAttributeValueCallback<Int32> ReadValueRankCallback
        {
            get { return this.readValueRankCallback; }
            set { this.readValueRankCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the read value callback.
        /// </summary>
        public OpcReadVariableValueCallback ReadVariableValueCallback
        {
            get { return this.readVariableValueCallback; }
            set { this.readVariableValueCallback = value; }
        }

        /// <summary>
        ///   Gets the status of this node.
        /// </summary>
        public OpcStatus Status
        {
            get { return this.status; }
        }

        /// <summary>
        ///   Gets or sets the date and time when the variable value
        ///   or status code changed.
        /// </summary>
        public DateTime? Timestamp
        {
            get
            {
                var content = GetState<Opc.Ua.BaseVariableState>();
                var value = content.Timestamp;
                // `DateTime.MinValue` serves as the "no timestamp" marker in both directions: a
                // stored MinValue reads as null, and assigning null stores MinValue.
                if (value == DateTime.MinValue)
                {
                    return null;
                }

                return value;
            }
            set { GetState<Opc.Ua.BaseVariableState>().Timestamp = value ?? DateTime.MinValue; }
        }

        /// <summary>
        ///   Gets or sets the access level for this variable node for
        ///   the current user.
        /// </summary>
        public OpcAccessLevel UserAccessLevel
        {
            get
            {
                return ((OpcAccessLevel)GetState<Opc.Ua.BaseVariableState>().UserAccessLevel);
            }
            set
            {
                GetState<Opc.Ua.BaseVariableState>().UserAccessLevel = ((Byte)value);
            }
        }

        /// <summary>
        ///   Gets or sets the data value for this variable node.
        /// </summary>
        public Object Value
        {
            get { return this.innerValue; }
            set
            {
                // Raised before the state is touched, so a `ChangeValue` call made during the
                // state update cannot overwrite `innerValue` with a converted copy.
                this.innerValueChanging = true;
                try
                {
                    var content = GetState<Opc.Ua.BaseVariableState>();
                    // Converts the managed value to its stack form. A `Variant` result goes to
                    // `WrappedValue` so its type information is kept; any other result is stored
                    // as the plain `Value`.
                    var newValue = VariantConverter.AsValue<Object>(value);

                    if (newValue is Opc.Ua.Variant)
                    {
                        var wrappedValue = (Opc.Ua.Variant)newValue;
                        content.WrappedValue = wrappedValue;
                    }
                    else
                    {
                        content.Value = newValue;
                    }

                    // The original object is kept, not the converted one, so the getter returns
                    // exactly what was assigned.
                    this.innerValue =  value;
                }
                finally
                {
                    // Cleared in `finally` so a throw from the state does not leave `ChangeValue`
                    // switched off for good.
                    this.innerValueChanging = false;
                }
            }

        }

        /// <summary>
        ///   Gets or sets the number of dimensions for each value
        ///   this variable node contains.
        /// </summary>
        public Int32 ValueRank
        {
            get
            {
                // Rank is stored only in the state; changing it updates neither `ArrayDimensions`
                // nor the current value.
                return GetState<Opc.Ua.BaseVariableState>().ValueRank;
            }
            set
            {
                GetState<Opc.Ua.BaseVariableState>().ValueRank =
                    value;
            }
        }

        /// <summary>
        ///   Gets or sets the writer access level callback.
        /// </summary>
        public OpcWriteAttributeValueCallback<OpcAccessLevel> WriteAccessLevelCallback
        {
            get { return this.writeAccessLevelCallback; }
            set { this.writeAccessLevelCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the write array dimensions callback.
        /// </summary>
        public OpcWriteAttributeValueCallback<OpcArrayDimensions> WriteArrayDimensionsCallback
        {
            get { return this.writeArrayDimensionsCallback; }
            set { this.writeArrayDimensionsCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the write data type callback.
        /// </summary>
        public OpcWriteAttributeValueCallback<OpcNodeId> WriteDataTypeCallback
        {
            get { return this.writeDataTypeCallback; }
            set { this.writeDataTypeCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the write is historizing callback.
        /// </summary>
        public OpcWriteAttributeValueCallback<Boolean> WriteIsHistorizingCallback
        {
            get { return this.writeIsHistorizingCallback; }
            set { this.writeIsHistorizingCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the write user access level callback.
        /// </summary>
        public OpcWriteAttributeValueCallback<OpcAccessLevel> WriteUserAccessLevelCallback
        {
            get { return this.writeUserAccessLevelCallback; }
            set { this.writeUserAccessLevelCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the write value rank callback.
        /// </summary>
        public OpcWriteAttributeValueCallback<Int32> WriteValueRankCallback
        {
            get { return this.writeValueRankCallback; }
            set { this.writeValueRankCallback = value; }
        }

        /// <summary>
        ///   Gets or sets the write value callback.
        /// </summary>
        public OpcWriteVariableValueCallback WriteVariableValueCallback
        {
            get { return this.writeVariableValueCallback; }
            set { this.writeVariableValueCallback = value; }
        }

        #endregion
        #region ■ Protected Properties

        /// <summary>
        ///   Gets the OPC UA reference type <see cref="OpcNodeId"/> to
        ///   assign to the <see cref="OpcNode.ReferenceTypeId"/>
        ///   during initializations.
        /// </summary>
        /// <returns>
        ///   The OPC UA reference type <see cref="OpcNodeId"/> to
        ///   assign as the <see cref="OpcNode.ReferenceTypeId"/>
        ///   during initializations.
        /// </returns>
        protected override OpcNodeId DefaultReferenceTypeId
        {
            // Variable nodes are linked to their parent as components by default.
            get { return OpcReferenceTypes.HasComponent; }
        }

        /// <summary>
        ///   Gets the OPC UA type <see cref="OpcNodeId"/> to assign
        ///   to the <see cref="OpcNode.TypeDefinitionId"/> during
        ///   initializations.
        /// </summary>
        /// <returns>
        ///   The OPC UA type <see cref="OpcNodeId"/> to assign to the
        ///   <see cref="OpcNode.TypeDefinitionId"/> during
        ///   initializations.
        /// </returns>
        protected override OpcNodeId DefaultTypeDefinitionId
        {
            // Nodes that set no type definition get the base variable type.
            get { return OpcVariableTypes.BaseVariableId; }
        }

        #endregion
        #region ■ Public Methods

        /// <summary>
        ///   Reads the value of this node from a data source.
        /// </summary>
        /// <param name="context">
        ///   The context with variable value data.
        /// </param>
        /// <returns>
        ///   An <see cref="Object"/> representing the value of the
        ///   data source.
        /// </returns>
        public Object ReadValue(OpcReadVariableValueContext context)
        {
            // Reads the value, status and timestamp, and keeps only the value.
            return ReadVariableValue(context).Value;
        }

        /// <summary>
        ///   Reads the value and status of this node from a data
        ///   source.
        /// </summary>
        /// <param name="context">
        ///   The context with variable value data.
        /// </param>
        /// <returns>
        ///   An <see cref="OpcVariableValue{T}"/> containing the value and
        ///   status of the data source.
        /// </returns>
        public OpcVariableValue<Object> ReadVariableValue(OpcReadVariableValueContext context)
        {
            // The context is required, because it supplies both the stack system context and the
            // index range.
            ArgumentValidator.NotNull(context, "context", false);

            var content = GetState<Opc.Ua.BaseVariableState>();
            var systemContext = ContainerUnwrapper.ContentOrDefault<Opc.Ua.ISystemContext>(context);
            var contentValue = new Opc.Ua.DataValue();

            // Reads through the state's own `ReadAttribute` for the Value attribute with the
            // context's range and no data encoding. The filled `DataValue` carries the value,
            // source timestamp and status code.
            content.ReadAttribute(systemContext,
                Opc.Ua.Attributes.Value,
                context.Range, null, contentValue);

            // The stack value is converted to the node's managed type, such as an `Int32[]` for a
            // one-dimensional Int32 variable, before it is packaged with timestamp and status.
            var convertedValue = VariantConverter.AsType<Object>(
                contentValue.Value,
                GetValueSystemType());
            return new OpcVariableValue<Object>(convertedValue,
                contentValue.SourceTimestamp,
                (OpcStatus)contentValue.StatusCode);
        }

        /// <summary>
        ///   Writes the specified value for this node to a data
        ///   source.
        /// </summary>
        /// <param name="context">
        ///   The context with variable value data.
        /// </param>
        /// <param name="value">
        ///   The value to write to the data source.
        /// </param>
        public void WriteValue(OpcWriteVariableValueContext context, Object value)
        {
            ArgumentValidator.NotNull(context, "context", false);

            // Whatever the value, a `Variant` is written. A value already converted to a `Variant`
            // is used as is, and any other value is wrapped.
            var variantValue = VariantConverter.AsValue<Object>(value);
            Opc.Ua.Variant contentValue;
            if (variantValue is Opc.Ua.Variant)
            {
                contentValue = (Opc.Ua.Variant)variantValue;
            }
            else
            {
                contentValue = new Opc.Ua.Variant(variantValue);
            }

            var content = GetState<Opc.Ua.BaseVariableState>();
            var systemContext = ContainerUnwrapper.ContentOrDefault<Opc.Ua.ISystemContext>(context);
            // Only the value is passed in the `DataValue`, so its status and timestamp keep their
            // `DataValue` defaults.
            content.WriteAttribute(systemContext,
                Opc.Ua.Attributes.Value,
                context.Range,
                new Opc.Ua.DataValue(contentValue));
        }

        /// <summary>
        ///   Writes the specified value and status for this node to a
        ///   data source.
        /// </summary>
        /// <param name="context">
        ///   The context with variable value data.
        /// </param>
        /// <param name="value">
        ///   The value and status to write to the data source.
        /// </param>
        public void WriteVariableValue(OpcWriteVariableValueContext context, OpcVariableValue<Object> value)
        {
            ArgumentValidator.NotNull(context, "context", false);

            // `value` itself is dereferenced here and below, so it has to be non-null.
            var variantValue = VariantConverter.AsValue<Object>(
                value.Value);
            Opc.Ua.Variant contentValue;
            if (variantValue is Opc.Ua.Variant)
            {
                contentValue = (Opc.Ua.Variant)variantValue;
            }
            else
            {
                contentValue = new Opc.Ua.Variant(variantValue);
            }

            var content = GetState<Opc.Ua.BaseVariableState>();
            var systemContext = ContainerUnwrapper.ContentOrDefault<Opc.Ua.ISystemContext>(context);
            // The status code goes from the managed status through `UInt32` into a stack
            // `StatusCode`. A null timestamp becomes `DateTime.MinValue`, which the `Timestamp`
            // property reads back as null.
            content.WriteAttribute(systemContext,
                Opc.Ua.Attributes.Value,
                context.Range,
                new Opc.Ua.DataValue(contentValue,
                    (Opc.Ua.StatusCode)(UInt32)value.Status.Code,
                    value.Timestamp ?? DateTime.MinValue));
        }

        #endregion

        /// <summary>
        ///   Overridden to set the initial values of customizable
        ///   node properties and variables.
        /// </summary>
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            var content = GetState<Opc.Ua.BaseVariableState>();
            // Defaults apply only before first initialization, so values restored or set earlier
            // are not overwritten on later calls.
            if (!this.WasInitialized())
            {
                content.Historizing = false;
                // A fresh node starts with status Good and a UTC timestamp of now.
                content.StatusCode = Opc.Ua.StatusCodes.Good;
                content.Timestamp = DateTime.UtcNow;
                this.AccessLevel = OpcAccessLevel.CurrentReadOrWrite;
                this.UserAccessLevel = OpcAccessLevel.CurrentReadOrWrite;
                // Clients may write only the Description and DisplayName attributes by default,
                // for both the general and the current-user write mask.
                this.UserWriteAccess =
                    OpcAttributeWriteAccess.Description |
                    OpcAttributeWriteAccess.DisplayName;
                this.WriteAccess =
                    OpcAttributeWriteAccess.Description |
                    OpcAttributeWriteAccess.DisplayName;
                // Derives a data type id from the current value when none specific is set yet. The
                // empty context means `Resolve` has no server context to work with.
                this.ResolveDataTypeIdFromType(OpcContext.Empty);
            }

        }

        /// <summary>
        ///   Overridden to read the requested attribute value.
        /// </summary>
        protected override OpcAttributeValue<T> ReadAttributeValueCore<T>(OpcReadAttributeValueContext context, OpcAttributeValue<T> value)
        {
            // Only the six variable-specific attributes have hooks; every other attribute keeps
            // `callback` null and goes straight to the base handling.
            Delegate callback = null;

            if (value.Attribute == OpcAttribute.AccessLevel)
            {
                callback = ReadAccessLevelCallback;
            }
            else if (value.Attribute == OpcAttribute.ArrayDimensions)
            {
                callback = ReadArrayDimensionsCallback;
            }
            else if (value.Attribute == OpcAttribute.DataType)
            {
                callback = ReadDataTypeCallback;
            }
            else if (value.Attribute == OpcAttribute.IsHistorizing)
            {
                callback = ReadIsHistorizingCallback;
            }
            else if (value.Attribute == OpcAttribute.UserAccessLevel)
            {
                callback = ReadUserAccessLevelCallback;
            }
            else if (value.Attribute == OpcAttribute.ValueRank)
            {
                callback = ReadValueRankCallback;
            }

            // With no hook for the attribute, the base class produces the value.
            if (callback == null)
            {
                value = base.ReadAttributeValueCore(context, value);
            }
            else
            {
                // A hook is called only when its delegate type matches `T`; for example, an
                // AccessLevel read with `T` as `OpcAccessLevel` runs `ReadAccessLevelCallback`. On
                // a mismatch, the value is returned as passed in and the base is not consulted.
                if (callback is OpcReadAttributeValueCallback<T> callbackT)
                {
                    value = callbackT(context, value);
                }
            }

            return value;
        }

        /// <summary>
        ///   Invokes ReadVariableValueCallback.
        /// </summary>
        protected virtual OpcVariableValue<Object> ReadVariableValueCore(OpcReadVariableValueContext context, OpcVariableValue<Object> value)
        {
            // Without a hook, the value built from the stack inputs is returned unchanged. The
            // method is virtual, so a subclass can replace it entirely.
            var callback = ReadVariableValueCallback;
            if (callback != null)
            {
                value = callback(context, value);
            }
            return value;
        }

        /// <summary>
        ///   Overridden to write the specified attribute value.
        /// </summary>
        protected override OpcAttributeValue<T> WriteAttributeValueCore<T>(OpcWriteAttributeValueContext context, OpcAttributeValue<T> value)
        {
            // Picks the write hook for the same six attributes as the read side; all other
            // attributes use the base write handling.
            Delegate callback = null;

            if (value.Attribute == OpcAttribute.AccessLevel)
            {
                callback = WriteAccessLevelCallback;
            }
            else if (value.Attribute == OpcAttribute.ArrayDimensions)
            {
                callback = WriteArrayDimensionsCallback;
            }
            else if (value.Attribute == OpcAttribute.DataType)
            {
                callback = WriteDataTypeCallback;
            }
            else if (value.Attribute == OpcAttribute.IsHistorizing)
            {
                callback = WriteIsHistorizingCallback;
            }
            else if (value.Attribute == OpcAttribute.UserAccessLevel)
            {
                callback = WriteUserAccessLevelCallback;
            }
            else if (value.Attribute == OpcAttribute.ValueRank)
            {
                callback = WriteValueRankCallback;
            }

            if (callback == null)
            {
                value = base.WriteAttributeValueCore(context, value);
            }
            else
            {
                // As on the read side, a hook whose delegate type does not match `T` leaves the
                // value unchanged and skips the base write handling.
                if (callback is OpcWriteAttributeValueCallback<T> callbackT)
                {
                    value = callbackT(context, value);
                }
            }

            return value;
        }

        /// <summary>
        /// Rank and dimensions are taken from the initial value before it is stored; a null value
        /// gets the type's default.
        /// </summary>
        private protected void InitializeVariableDefaultsByValue<T>(T value)
        {
            this.ArrayDimensions = OpcDataTypes.GetArrayDimensions(value);
            this.ValueRank = OpcDataTypes.GetValueRank(value);
            // For a value type `T`, `default(T)` is never null, so `0` or `false` is stored as
            // given; only a null reference gets the default value.
            this.Value = Object.Equals(value, null) ? OpcDataTypes.GetDefaultValue(value) : value;
        }

        /// <summary>
        ///   Invokes WriteVariableValueCallback.
        /// </summary>
        protected virtual OpcVariableValue<Object> WriteVariableValueCore(OpcWriteVariableValueContext context, OpcVariableValue<Object> value)
        {
            // Without a hook, the value built from the stack inputs passes through unchanged to
            // the provider `Write` method.
            var callback = WriteVariableValueCallback;
            if (callback != null)
            {
                value = callback(context, value);
            }
            return value;
        }

        #region ■ Internal Methods

        private protected override IOpcNode FindChildNode(OpcContext context, OpcName browseName)
        {
            // The browse name "HA" always maps to the history configuration, even while it is
            // detached. It gives null if historizing was never turned on.
            if (browseName == "HA")
            {
                return this.HistoryConfiguration;
            }
            else
            {
                return base.FindChildNode(context, browseName);
            }
        }

        private protected override void PreserveAndCreate(OpcContext context)
        {
            // Backup and restore some content variables because
            // these variables cannot be reset at this point in time.

            var content = GetState<Opc.Ua.BaseVariableState>();
            // These attributes are read into locals before the base call and written back after
            // it, so they survive re-creation.
            var arrayDimensions = content.ArrayDimensions;
            var dataType = content.DataType;
            var value = content.Value;
            var valueRank = content.ValueRank;
            var accessLevel = content.AccessLevel;
            var userAccessLevel = content.UserAccessLevel;
            var historizing = content.Historizing;
            var timestamp = content.Timestamp;

            // The base creation logic runs between the snapshot and the restore.
            base.PreserveAndCreate(context);

            content.ArrayDimensions = arrayDimensions;
            content.DataType = dataType;
            content.Value = value;
            content.ValueRank = valueRank;
            content.AccessLevel = accessLevel;
            content.UserAccessLevel = userAccessLevel;
            content.Historizing = historizing;
            content.Timestamp = timestamp;
            // Runs after the restore, so type resolution sees the preserved `DataType` and value
            // and can resolve the id with the creation context.
            this.ResolveDataTypeIdFromType(context);
        }

        #endregion
        #region ■ Private Methods

        private protected void ResolveDataTypeIdFromType(OpcContext context)
        {
            // The current id is the fallback whenever no new id can be derived or resolved.
            var currentDataTypeId = this.DataTypeId;
            OpcNodeId newDataTypeId = null;
            // An id is derived from the value only if a value exists and the node is not yet
            // initialized.
            if (this.innerValue != null)
            {
                if (!this.WasInitialized())
                {
                    var contentDataTypeId =
                        ContainerLookup.Get<IOpcContainer<Opc.Ua.NodeId>>(currentDataTypeId)?.Content;
                    // Replaces only a missing id or one of the generic ids Enumeration, Structure
                    // or BaseDataType. For example, a new node with BaseDataType and a boxed
                    // `Int32` value gets the id `OpcDataTypes` maps `Int32` to, while an explicit
                    // Double id is kept.
                    if (Opc.Ua.NodeId.IsNull(contentDataTypeId) ||
                        contentDataTypeId == Opc.Ua.DataTypeIds.Enumeration ||
                        contentDataTypeId == Opc.Ua.DataTypeIds.Structure ||
                        contentDataTypeId == Opc.Ua.DataTypeIds.BaseDataType)
                    {
                        newDataTypeId = OpcDataTypes.GetNodeId(this.innerValue);
                    }
                }
            }

            // If the new id cannot be resolved in the context, the current id is resolved instead,
            // and `OpcNodeId.Null` is used when that is also null.
            var resolvedDataTypeId = newDataTypeId?.Resolve(context);
            if (resolvedDataTypeId is null)
            {
                resolvedDataTypeId = currentDataTypeId?.Resolve(context)
                    ?? OpcNodeId.Null;
            }

            // The id is always written back, even when it did not change, and a null result lands
            // as `OpcNodeId.Null`.
            this.DataTypeId = resolvedDataTypeId;
        }

        private protected virtual Type GetValueSystemType()
        {
            // The declared data type id takes precedence; the value's runtime type is used only
            // when the id has no mapped .NET type.
            var type = OpcDataTypes.GetUnderlyingType(this.DataTypeId);
            if (type == null)
            {
                // The runtime type is passed through `TypeNameHelper.UnwrapElementType` first, so
                // the array shape comes only from `ValueRank` below and is not doubled.
                var valueType = this.innerValue?.GetType();
                if (valueType != null)
                {
                    type = TypeNameHelper.UnwrapElementType(valueType);
                }
            }

            // A null type is returned as is. Callers then pass null to `VariantConverter.AsType`.
            if (type != null && this.IsArray)
            {
                var valueRank = this.ValueRank;
                // A OneDimension rank gives a vector type such as Int32[], because
                // MakeArrayType(1) would create a multi-dimensional rank-1 type. Other array ranks
                // are passed as the rank, e.g. TwoDimensions yields Int32[,]. OneOrMoreDimensions
                // also yields a vector type.
                if (valueRank == Opc.Ua.ValueRanks.OneDimension ||
                    valueRank == Opc.Ua.ValueRanks.OneOrMoreDimensions)
                {
                    type = type.MakeArrayType();
                }
                else
                {
                    type = type.MakeArrayType(valueRank);
                }
            }

            return type;
        }

        private protected void ResolveDataTypeIdFromType<T>(OpcContext context)
        {
            // Unlike the value-based overload, this one takes the id from `T` and does not need a
            // value to exist.
            var currentDataTypeId = this.DataTypeId;
            OpcNodeId newDataTypeId = null;
            // A missing id is always filled from `T`, even on an already initialized node.
            if (currentDataTypeId == null)
            {
                newDataTypeId = OpcDataTypes.GetNodeId<T>();
            }
            else
            if (!this.WasInitialized())
            {
                var contentDataTypeId =
                    ContainerLookup.Get<IOpcContainer<Opc.Ua.NodeId>>(currentDataTypeId)?.Content;
                // Otherwise, as in the value-based overload, only a null or generic id is
                // replaced, and only before initialization. For example, `T` = `Boolean` replaces
                // BaseDataType with the id mapped for `Boolean`.
                if (Opc.Ua.NodeId.IsNull(contentDataTypeId) ||
                    contentDataTypeId == Opc.Ua.DataTypeIds.Enumeration ||
                    contentDataTypeId == Opc.Ua.DataTypeIds.Structure ||
                    contentDataTypeId == Opc.Ua.DataTypeIds.BaseDataType)
                {
                    newDataTypeId = OpcDataTypes.GetNodeId<T>();
                }
            }

            // The same resolve-and-fallback as the value-based overload: the new id if it
            // resolves, then the current one, then `OpcNodeId.Null`.
            var resolvedDataTypeId = newDataTypeId?.Resolve(context);
            if (resolvedDataTypeId is null)
            {
                resolvedDataTypeId = currentDataTypeId?.Resolve(context)
                    ?? OpcNodeId.Null;
            }

            this.DataTypeId = resolvedDataTypeId;
        }

        private void OnChildStatusChanged(Object sender, EventArgs e)
        {
            // The sender has to be the node's `OpcStatus`; its code is copied bit for bit through
            // `UInt32` into the stack status code.
            var status = (OpcStatus)sender;
            GetState<Opc.Ua.BaseVariableState>().StatusCode =
                (Opc.Ua.StatusCode)(UInt32)status.Code;
        }

        #endregion
        #region ■ IVariableProvider

        void Opc.Ua.INodeValueProvider.ChangeValue(Object value)
        {
            // Ignored while this node's own `Value` setter is running. Otherwise the stack value
            // is converted to the managed type; the state is not written back.
            if (this.innerValueChanging) return;
            this.innerValue = VariantConverter.AsType<Object>(
                    value,
                    GetValueSystemType());
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeAccessLevelProvider.Read(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Byte value)
        {
            // Bridges the stack's byte to the managed enum, runs the attribute read pipeline, and
            // narrows the possibly changed enum back into the ref byte.
            OpcAccessLevel nodeValue = (OpcAccessLevel)value;
            var result = this.ReadAttribute(systemContext,
                node, OpcAttribute.AccessLevel,
                ref nodeValue);
            value = ((Byte)nodeValue);
            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeArrayDimensionsProvider.Read(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref ArrayDimensions value)
        {
            // The incoming list is wrapped directly if it is a read-only list, copied via
            // `ToArray` if it is any other list, and left null if it is null.
            OpcArrayDimensions nodeValue = null;
            var readOnlyListValue = value as ReadOnlyArrayDimensions;
            if (readOnlyListValue != null)
            {
                nodeValue =
                    new OpcArrayDimensions(
                        readOnlyListValue);
            }
            else
            {
                var listValue = value;
                if (listValue != null)
                {
                    nodeValue =
                        new OpcArrayDimensions(
                            listValue.ToArray());
                }
            }

            var result = this.ReadAttribute(systemContext,
                node, OpcAttribute.ArrayDimensions,
                ref nodeValue);
            // The result goes back to the stack as a new mutable `List`, or null when the pipeline
            // leaves no dimensions.
            value =
                ContainerUnwrapper.ContentOrDefault<ReadOnlyArrayDimensions>(nodeValue)?.ToList();
            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeDataTypeProvider.Read(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Opc.Ua.NodeId value)
        {
            OpcNodeId nodeValue = (OpcNodeId)value;
            var result = this.ReadAttribute(systemContext,
                node, OpcAttribute.DataType,
                ref nodeValue);
            // A null or non-container result leaves the ref `NodeId` null.
            value = ContainerLookup.Get<IOpcContainer<Opc.Ua.NodeId>>(nodeValue)?.Content;
            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeHistorizingProvider.Read(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Boolean value)
        {
            // The Boolean passes through unchanged in type, so no conversion is needed around the
            // attribute pipeline.
            return this.ReadAttribute(systemContext, node,
                OpcAttribute.IsHistorizing, ref value);
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeUserAccessLevelProvider.Read(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Byte value)
        {
            // The same byte and enum round trip as the AccessLevel read, for the current user's
            // level.
            OpcAccessLevel nodeValue = (OpcAccessLevel)value;
            var result = this.ReadAttribute(systemContext,
                node, OpcAttribute.UserAccessLevel,
                ref nodeValue);
            value = ((Byte)nodeValue);
            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeValueRankProvider.Read(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Int32 value)
        {
            // The rank is an `Int32` on both sides and is passed through directly.
            return this.ReadAttribute(systemContext, node,
                OpcAttribute.ValueRank, ref value);
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeValueProvider.Read(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, Opc.Ua.NumericRange range,
            Opc.Ua.QualifiedName dataEncoding, ref Object value,
            ref Opc.Ua.StatusCode statusCode, ref DateTime timestamp)
        {
            OpcVariableValue<Object> nodeValue;
            Opc.Ua.ServiceResult result = Opc.Ua.ServiceResult.Good;
            try
            {
                // Builds the managed read context from the context's owner, the stack context,
                // this node and the requested index range.
                var context =
                    new OpcReadVariableValueContext(
                        OpcContext.ForContext(systemContext).Owner,
                        systemContext, this, range);

                // The incoming stack value is converted to the node's managed type, so the hook
                // receives a value of that type together with the incoming timestamp and status.
                var valueType = this.GetValueSystemType();
                nodeValue =
                    new OpcVariableValue<Object>(
                        VariantConverter.AsType<Object>(
                            value, valueType),
                        timestamp,
                        (OpcStatus)statusCode);

                nodeValue = ReadVariableValueCore(context, nodeValue);
                // A null result from the hook leaves all ref outputs unchanged, and the incoming
                // status code becomes the service result.
                if (nodeValue != null)
                {
                    statusCode =
                        (Opc.Ua.StatusCode)(UInt32)nodeValue.Status.Code;

                    // A good result is overridden by a non-good node status. For example, the hook
                    // returns Good while `Status` holds a Bad code, and the client receives the
                    // Bad code.
                    var status = (UInt32)this.Status.Code;
                    if (Opc.Ua.StatusCode.IsGood(statusCode) &&
                        Opc.Ua.StatusCode.IsNotGood((Opc.Ua.StatusCode)status))
                    {
                        statusCode = (Opc.Ua.StatusCode)status;
                    }

                    // The timestamp falls back in order: the result's timestamp, then the node's
                    // `Timestamp`, then `DateTime.MinValue`.
                    timestamp =
                        nodeValue.Timestamp ??
                        this.Timestamp ??
                        DateTime.MinValue;

                    value = VariantConverter.AsValue<Object>(nodeValue.Value);
                }

                // The service result mirrors the final status code, so a Bad code from the hook or
                // from `Status` surfaces as a failed read.
                result = new Opc.Ua.ServiceResult(statusCode);
            }
            catch (Opc.Ua.ServiceResultException ex)
            {
                // Each of the three exception kinds is turned into a `ServiceResult` instead of
                // propagating: stack results as they are, `OpcException` results unwrapped, and
                // all others wrapped.
                result = ex.Result;
            }
            catch (OpcException ex)
            {
                result = ContainerUnwrapper.ContentOrDefault<Opc.Ua.ServiceResult>(ex.Result);
            }
            catch (Exception ex)
            {
                result = new Opc.Ua.ServiceResult(ex);
            }

            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeAccessLevelProvider.Write(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Byte value)
        {
            // Same byte and enum bridging as the read side, but through `WriteAttribute2`; the
            // possibly adjusted value is returned to the stack.
            OpcAccessLevel nodeValue = (OpcAccessLevel)value;
            var result = this.WriteAttribute2(systemContext,
                node, OpcAttribute.AccessLevel,
                ref nodeValue);
            value = ((Byte)nodeValue);
            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeArrayDimensionsProvider.Write(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref ArrayDimensions value)
        {
            // Converts the list exactly as the read side does, so a hook sees the same wrapper
            // type on reads and writes.
            OpcArrayDimensions nodeValue = null;
            var readOnlyListValue = value as ReadOnlyArrayDimensions;
            if (readOnlyListValue != null)
            {
                nodeValue =
                    new OpcArrayDimensions(
                        readOnlyListValue);
            }
            else
            {
                var listValue = value;
                if (listValue != null)
                {
                    nodeValue =
                        new OpcArrayDimensions(
                            listValue.ToArray());
                }
            }

            var result = this.WriteAttribute2(systemContext,
                node, OpcAttribute.ArrayDimensions,
                ref nodeValue);
            value =
                ContainerUnwrapper.ContentOrDefault<ReadOnlyArrayDimensions>(nodeValue)?.ToList();
            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeDataTypeProvider.Write(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Opc.Ua.NodeId value)
        {
            OpcNodeId nodeValue = (OpcNodeId)value;
            var result = this.WriteAttribute2(systemContext,
                node, OpcAttribute.DataType,
                ref nodeValue);
            // A null or non-container result clears the ref `NodeId`.
            value = ContainerLookup.Get<IOpcContainer<Opc.Ua.NodeId>>(nodeValue)?.Content;
            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeHistorizingProvider.Write(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Boolean value)
        {
            // The Boolean is passed to the write pipeline without conversion.
            return this.WriteAttribute2(systemContext, node,
                OpcAttribute.IsHistorizing, ref value);
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeUserAccessLevelProvider.Write(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Byte value)
        {
            // Same byte and enum round trip as the AccessLevel write, for the user access level.
            OpcAccessLevel nodeValue = (OpcAccessLevel)value;
            var result = this.WriteAttribute2(systemContext,
                node, OpcAttribute.UserAccessLevel,
                ref nodeValue);
            value = ((Byte)nodeValue);
            return result;
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeValueRankProvider.Write(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, ref Int32 value)
        {
            // The rank passes straight into the write pipeline.
            return this.WriteAttribute2(systemContext, node,
                OpcAttribute.ValueRank, ref value);
        }

        Opc.Ua.ServiceResult Opc.Ua.INodeValueProvider.Write(
            Opc.Ua.ISystemContext systemContext,
            Opc.Ua.NodeState node, Opc.Ua.NumericRange range,
            Opc.Ua.QualifiedName dataEncoding, ref Object value,
            ref Opc.Ua.StatusCode statusCode, ref DateTime timestamp)
        {
            OpcVariableValue<Object> nodeValue;
            Opc.Ua.ServiceResult result = Opc.Ua.ServiceResult.Good;
            try
            {
                // Mirrors the value read path: a managed write context, the incoming value
                // converted to the node's type, then the write hook.
                var context =
                    new OpcWriteVariableValueContext(
                        OpcContext.ForContext(systemContext).Owner,
                        systemContext, this, range);

                var valueType = this.GetValueSystemType();
                nodeValue =
                    new OpcVariableValue<Object>(
                        VariantConverter.AsType<Object>(
                            value, valueType),
                        timestamp,
                        (OpcStatus)statusCode);

                nodeValue = WriteVariableValueCore(context, nodeValue);
                if (nodeValue != null)
                {
                    statusCode =
                        (Opc.Ua.StatusCode)(UInt32)nodeValue.Status.Code;

                    // As in reads, a good result gives way to a non-good node status.
                    var status = (UInt32)this.Status.Code;

                    if (Opc.Ua.StatusCode.IsGood(statusCode) &&
                        Opc.Ua.StatusCode.IsNotGood((Opc.Ua.StatusCode)status))
                    {
                        statusCode = (Opc.Ua.StatusCode)status;
                    }

                    // Unlike reads, there is no fallback to the node's `Timestamp`; a missing
                    // timestamp becomes `DateTime.MinValue`.
                    timestamp =
                        nodeValue.Timestamp ??
                        DateTime.MinValue;

                    value = VariantConverter.AsValue<Object>(nodeValue.Value);
                    // Unless the node's data type is Variant, `Variant` wrappers are stripped so
                    // the state receives plain values. For example, `Variant(5)` becomes `5`, and
                    // `Variant[]{1, 2}` becomes an `Object[]` holding `1` and `2`.
                    if (this.DataType != OpcDataType.Variant)
                    {
                        var valueValue = value;
                        if (valueValue is Opc.Ua.Variant)
                        {
                            var valueVariant = (Opc.Ua.Variant)valueValue;
                            value = valueVariant.Value;
                        }
                        else
                        {
                            if (value is Opc.Ua.Variant[] valueVariants)
                            {
                                value = valueVariants.Select(x => x.Value).ToArray();
                            }
                        }
                    }
                }

                // The returned result carries the final status code, so a non-good override turns
                // the write into a failure result.
                result = new Opc.Ua.ServiceResult(statusCode);
            }
            catch (Opc.Ua.ServiceResultException ex)
            {
                result = ex.Result;
            }
            catch (OpcException ex)
            {
                result = ContainerUnwrapper.ContentOrDefault<Opc.Ua.ServiceResult>(ex.Result);
            }
            catch (Exception ex)
            {
                result = new Opc.Ua.ServiceResult(ex);
            }

            return result;
        }

        #endregion
        #region ■ Nested Types

        /// <summary>
        /// Stack state used by the public constructors. It adjusts values in both directions
        /// between stack form and managed containers.
        /// </summary>
        internal sealed class VariableNodeState : Opc.Ua.BaseVariableState
        {
            /// <summary>
            /// The managed parent is converted to its stack state so the base class receives the
            /// parent in stack form.
            /// </summary>
            public VariableNodeState(IOpcNode parent)
                : base(NodeStateBinder.ToNodeState(parent))
            {
            }

            protected override Opc.Ua.ServiceResult ReadValueAttribute(
                Opc.Ua.ISystemContext context,
                Opc.Ua.NumericRange indexRange,
                Opc.Ua.QualifiedName dataEncoding,
                ref Object value,
                ref DateTime sourceTimestamp)
            {
                // The base read runs first; only a non-null result value is post-processed.
                var result = base.ReadValueAttribute(context,
                    indexRange, dataEncoding,
                    ref value, ref sourceTimestamp);

                if (value != null)
                {
                    var valueType = value.GetType();
                    var elementType = valueType;
                    // For arrays, the element type decides whether the container handling below
                    // applies.
                    if (valueType.IsArray)
                    {
                        elementType = valueType.GetElementType();
                    }

                    // Looks up an interface by a name from `StringTable` on the element type. Its
                    // first generic argument becomes the target element type when it is found.
                    var containerType = elementType.GetInterface(StringTable.Lookup(414791958));
                    if (containerType == null)
                    {
                        // Elements without that interface are converted to their stack form
                        // through `VariantConverter.AsValue`.
                        value = VariantConverter.AsValue<Object>(value);
                    }
                    else
                    {
                        elementType = containerType.GetGenericArguments()[0];
                        if (valueType.IsArray)
                        {
                            var sourceArray = (Array)value;
                            // A new array of the same length is created for the unwrapped element
                            // type.
                            var targetArray = (Array)Activator.CreateInstance(
                                elementType.MakeArrayType(),
                                new Object[] { sourceArray.Length });

                            for (int index = 0; index < sourceArray.Length; index++)
                            {
                                // Only container elements are copied as their `Content`; any other
                                // element leaves the default at that index. For example, a
                                // three-element array whose middle item is not a container gets a
                                // default in slot 1.
                                if (sourceArray.GetValue(index) is IOpcContainer container)
                                {
                                    targetArray.SetValue(container.Content, index);
                                }
                            }

                            value = targetArray;
                        }
                        else
                        {
                            // A single value is replaced by its `Content`, or by null if it is not
                            // a container.
                            value = (value as IOpcContainer)?.Content;
                        }
                    }
                }

                return result;
            }

            protected override Opc.Ua.ServiceResult WriteValueAttribute(
                Opc.Ua.ISystemContext context,
                Opc.Ua.NumericRange indexRange,
                Object value,
                Opc.Ua.StatusCode statusCode,
                DateTime sourceTimestamp)
            {
                // For DataValue-typed variables, incoming values are wrapped in OpcValue before
                // the base write. Null entries in a DataValue[] stay null, null and values already
                // wrapped are stored as they are, and any other value is wrapped as a whole.
                if (this.DataType == Opc.Ua.DataTypeIds.DataValue)
                {
                    // `DataType` here is the stack node id held by this state, compared with the
                    // well-known DataValue type id.
                    if (value is Opc.Ua.DataValue[] dataValues)
                    {
                        // The wrapped array has the same length, and null entries remain null, so
                        // index positions are kept.
                        var values = new OpcValue[dataValues.Length];
                        for (int index = 0; index < dataValues.Length; index++)
                        {
                            var dataValue = dataValues[index];
                            if (dataValue != null)
                            {
                                values[index] = new OpcValue(dataValue);
                            }
                        }

                        value = values;
                    }
                    else
                    {
                        if (value is Opc.Ua.DataValue dataValue)
                        {
                            value = new OpcValue(dataValue);
                        }
                        else if (value != null && !(value is OpcValue) && !(value is OpcValue[]))
                        {
                            value = new OpcValue(value);
                        }
                    }
                }

                // The base write receives the possibly wrapped value along with the caller's
                // range, status and timestamp.
                return base.WriteValueAttribute(context,
                    indexRange, value,
                    statusCode, sourceTimestamp);
            }
        }

        #endregion
    }
}

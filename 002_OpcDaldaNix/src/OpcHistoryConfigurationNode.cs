using Opc.Ua;
using System;
using System.Linq;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the container or a hierarchy of containers for Historical Configuration items.
    /// </summary>
    /// <category>Nodes</category>
    public class OpcHistoryConfigurationNode : OpcObjectNode, IStateBacked<HistoricalDataConfigurationState>, IOpcContainer<HistoricalDataConfigurationState>, IOpcContainer
    {
        #region Fields

        /// <summary>
        /// Each child property keeps a wrapper cache next to its value cache. The wrapper is
        /// rebuilt only when the underlying state object changes identity.
        /// </summary>
        private OpcAggregateConfigurationNode aggregateConfigurationNodeCache;
        private OpcFolderNode aggregateFunctionsNodeCache;

        /// <summary>
        /// The value caches hold what the caller set before the node is applied, so
        /// PreserveAndCreate can push those values into the created state.
        /// </summary>
        private string definitionCache;
        private OpcPropertyNode<string> definitionNodeCache;

        private double exceptionDeviationCache;
        private OpcPropertyNode<double> exceptionDeviationNodeCache;

        private OpcExceptionDeviationFormat exceptionDeviationFormatCache;
        private OpcPropertyNode<Opc.Ua.ExceptionDeviationFormat> exceptionDeviationFormatNodeCache;

        private double maxTimeIntervalCache;
        private OpcPropertyNode<double> maxTimeIntervalNodeCache;

        private double minTimeIntervalCache;
        private OpcPropertyNode<double> minTimeIntervalNodeCache;

        private DateTime startOfArchiveCache;
        private OpcPropertyNode<DateTime> startOfArchiveNodeCache;

        private DateTime startOfOnlineArchiveCache;
        private OpcPropertyNode<DateTime> startOfOnlineArchiveNodeCache;

        private bool steppedCache;
        private OpcPropertyNode<bool> steppedNodeCache;
        #endregion

        #region Static Constructor

        /// <summary>
        /// This registers a factory that yields a parentless HistoricalDataConfigurationState, the
        /// same pattern the folder node uses.
        /// </summary>
        static OpcHistoryConfigurationNode()
        {
            RegisterFactory<HistoricalDataConfigurationState>((c) => new HistoricalDataConfigurationState(null));
        }

        #endregion

        #region Constructors

        /// <overloads>Initializes a new instance of the object.</overloads>
        /// <summary>
        /// Initializes a new instance of the object with the default name.
        /// </summary>
        public OpcHistoryConfigurationNode()
            : this(new OpcName(StringTable.Lookup(415051736)).SetFlagOne())
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name.
        /// </summary>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        public OpcHistoryConfigurationNode(OpcName name)
            : this(name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name and
        /// identifier.
        /// </summary>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node. 
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/> 
        /// identifier is used.
        /// </param>
        public OpcHistoryConfigurationNode(OpcName name, OpcNodeId id)
            : this((IOpcNode)null, name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent.
        /// </summary>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        public OpcHistoryConfigurationNode(IOpcNode parent)
            : this(parent, new OpcName(StringTable.Lookup(415051736)).SetFlagOne())
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent and
        /// name.
        /// </summary>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        public OpcHistoryConfigurationNode(IOpcNode parent, OpcName name)
            : this(parent, name, null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent,
        /// name and identifier.
        /// </summary>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        public OpcHistoryConfigurationNode(IOpcNode parent, OpcName name, OpcNodeId id)
            : this(new HistoricalDataConfigurationState(NodeStateBinder.ToNodeState(parent)), parent, name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the object for the specified node instance.
        /// </summary>
        /// <param name="content">
        /// The node instance representing the server node.
        /// </param>
        internal OpcHistoryConfigurationNode(HistoricalDataConfigurationState content)
            : this(content, content != null ? BrowseNameConverter.ToOpcName(content.BrowseName) : null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name for the
        /// given node instance.
        /// </summary>
        /// <param name="content">
        /// The node instance representing the server node.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        internal OpcHistoryConfigurationNode(HistoricalDataConfigurationState content, OpcName name)
            : this(content, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified name and
        /// identifier for the given node instance.
        /// </summary>
        /// <param name="content">
        /// The node instance representing the server node.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        internal OpcHistoryConfigurationNode(HistoricalDataConfigurationState content, OpcName name, OpcNodeId id)
            : this(content, NodeStateBinder.GetParentNode(content), name, id)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent and
        /// name for the given node instance.
        /// </summary>
        /// <param name="content">
        /// The node instance representing the server node.
        /// </param>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        internal OpcHistoryConfigurationNode(HistoricalDataConfigurationState content, IOpcNode parent, OpcName name)
            : this(content, parent, name, content != null ? NodeIdConverter.ToOpcNodeId(content.NodeId) : null)
        { }

        /// <summary>
        /// Initializes a new instance of the object with the specified parent,
        /// name and identifier for the given node instance.
        /// </summary>
        /// <param name="content">
        /// The node instance representing the server node.
        /// </param>
        /// <param name="parent">
        /// The object to assign as the parent of the new node. The value 
        /// <see langword="null"/> is assigned by default.
        /// </param>
        /// <param name="name">
        /// The browse name that uniquely identifies the node within the server.
        /// </param>
        /// <param name="id">
        /// The unique identifier for the node.
        /// If this value is <see langword="null"/> then the <see cref="OpcId.Default"/>
        /// identifier is used.
        /// </param>
        internal OpcHistoryConfigurationNode(HistoricalDataConfigurationState content, IOpcNode parent, OpcName name, OpcNodeId id)
            : base(content, parent, name, id)
        { }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a container or a hierarchy of containers for Aggregate 
        /// Configuration items.
        /// </summary>
        /// <returns>
        /// The container or a hierarchy of containers for Aggregate Configuration items.
        /// </returns>
        public OpcAggregateConfigurationNode AggregateConfiguration
        {
            // The getter compares the cached wrapper's content by reference with the current state
            // child. It builds a new wrapper only when they differ, so repeated reads return the
            // same instance.
            get
            {
                var content = GetState<HistoricalDataConfigurationState>()?.AggregateConfiguration;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(aggregateConfigurationNodeCache), content) == false)
                {
                    // If the state has no aggregate configuration child, the cache is cleared, and
                    // the property returns null rather than a stale wrapper.
                    if (content == null)
                    {
                        aggregateConfigurationNodeCache = null;
                    }
                    else
                    {
                        aggregateConfigurationNodeCache = new OpcAggregateConfigurationNode(content);
                    }
                }

                return aggregateConfigurationNodeCache;
            }
        }

        /// <summary>
        /// Gets a container or a hierarchy of containers containing the Aggregate 
        /// Functions that can be applied to the tag.
        /// </summary>
        /// <returns>
        /// The container or a hierarchy of containers containing the Aggregate 
        /// Functions that can be applied to the tag.
        /// </returns>
        public OpcFolderNode AggregateFunctions
        {
            get
            {
                // This uses the same identity check as AggregateConfiguration. A null state or a
                // missing child yields null.
                var content = GetState<HistoricalDataConfigurationState>()?.AggregateFunctions;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(aggregateFunctionsNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        aggregateFunctionsNodeCache = null;
                    }
                    else
                    {
                        aggregateFunctionsNodeCache = new OpcFolderNode(content);
                    }
                }

                return aggregateFunctionsNodeCache;
            }
        }

        /// <inheritdoc />
        HistoricalDataConfigurationState IOpcContainer<HistoricalDataConfigurationState>.Content { get { return GetState<HistoricalDataConfigurationState>(); } }

        /// <summary>
        /// Gets or sets a human-readable text that describes the 
        /// exception deviation heuristic that was used to store data in the historical archive.
        /// </summary>
        /// <returns>
        /// The human-readable text that describes the 
        /// exception deviation heuristic that was used to store data in the historical archive.
        /// </returns>
        public string Definition
        {
            get
            {
                // Before the node is applied there is no live state to read, so the getter returns
                // the last value that was set, or the default from InitializeDefaults.
                if (IsApplied())
                {
                    var value = GetState<HistoricalDataConfigurationState>()?.Definition?.Value;
                    // The cache is refreshed from the state on every read while applied, and the
                    // state value is taken as the source of truth.
                    if (definitionCache != value)
                    {
                        definitionCache = value;
                    }
                }
                return definitionCache;
            }
            set
            {
                // The value reaches the state only when the node is applied and the property child
                // exists. The cache is updated in every case, so the value survives until
                // PreserveAndCreate copies it.
                if (IsApplied())
                {
                    var property = GetState<HistoricalDataConfigurationState>()?.Definition;
                    if (property != null)
                    {
                        property.Value = value;
                    }
                }
                definitionCache = value;
            }
        }

        /// <summary>
        /// Gets the container for the Definition item.
        /// </summary>
        /// <returns>
        /// The container for the Definition item.
        /// </returns>
        public OpcPropertyNode<string> DefinitionNode
        {
            get
            {
                // A null state, or a missing Definition child, yields null, and the previous
                // wrapper is dropped.
                var content = GetState<HistoricalDataConfigurationState>()?.Definition;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(definitionNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        definitionNodeCache = null;
                    }
                    else
                    {
                        definitionNodeCache = new OpcPropertyNode<string>(content);
                    }
                }

                return definitionNodeCache;
            }
        }

        /// <summary>
        /// Gets or sets the current exception deviation used for storing values in the 
        /// historical archive.
        /// </summary>
        /// <returns>
        /// The current exception deviation used for storing values in the 
        /// historical archive.
        /// </returns>
        public double ExceptionDeviation
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<HistoricalDataConfigurationState>()?.ExceptionDeviation?.Value;
                    // A lifted comparison is used, so a null state value differs from any cache
                    // value. The inner null check then keeps the cached number instead of
                    // overwriting it.
                    if (exceptionDeviationCache != value)
                    {
                        // A missing or null property value leaves the cache unchanged, so the
                        // getter falls back to the last known deviation.
                        if (value != null) exceptionDeviationCache = value.Value;
                    }
                }

                return exceptionDeviationCache;
            }
            set
            {
                // As with Definition, the state is written only when applied and the child exists,
                // and the cache always takes the value.
                if (IsApplied())
                {
                    var property = GetState<HistoricalDataConfigurationState>()?.ExceptionDeviation;
                    if (property != null)
                    {
                        property.Value = value;
                    }
                }
                exceptionDeviationCache = value;
            }
        }

        /// <summary>
        /// Gets the container for the exception deviation item.
        /// </summary>
        /// <returns>
        /// The container for the exception deviation item.
        /// </returns>
        public OpcPropertyNode<double> ExceptionDeviationNode
        {
            get
            {
                var content = GetState<HistoricalDataConfigurationState>()?.ExceptionDeviation;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(exceptionDeviationNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        exceptionDeviationNodeCache = null;
                    }
                    else
                    {
                        exceptionDeviationNodeCache = new OpcPropertyNode<double>(content);
                    }
                }

                return exceptionDeviationNodeCache;
            }
        }

        /// <summary>
        /// Gets or sets the current exception deviation format used for storing values 
        /// in the historical archive.
        /// </summary>
        /// <returns>
        /// The current exception deviation format used for storing values 
        /// in the historical archive.
        /// </returns>
        public OpcExceptionDeviationFormat ExceptionDeviationFormat
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<HistoricalDataConfigurationState>()?.ExceptionDeviationFormat?.Value;
                    // The enum values are compared as integers because the cache and the state use
                    // two different enum types. A null state value compares as different but is
                    // then skipped.
                    if ((int)exceptionDeviationFormatCache != (int?)value)
                    {
                        // The cast relies on OpcExceptionDeviationFormat sharing numeric values
                        // with Opc.Ua.ExceptionDeviationFormat. Reordering either enum would
                        // corrupt the mapping.
                        if (value != null) exceptionDeviationFormatCache = (OpcExceptionDeviationFormat)value.Value;
                    }
                }

                return exceptionDeviationFormatCache;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<HistoricalDataConfigurationState>()?.ExceptionDeviationFormat;
                    if (property != null)
                    {
                        // The reverse cast carries the same requirement that both enums keep
                        // matching numeric values.
                        property.Value = (Opc.Ua.ExceptionDeviationFormat)value;
                    }
                }
                exceptionDeviationFormatCache = value;
            }
        }

        /// <summary>
        /// Gets the container for the exception deviation format item.
        /// </summary>
        /// <returns>
        /// The container for the exception deviation format item.
        /// </returns>
        public OpcPropertyNode<Opc.Ua.ExceptionDeviationFormat> ExceptionDeviationFormatNode
        {
            get
            {
                var content = GetState<HistoricalDataConfigurationState>()?.ExceptionDeviationFormat;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(exceptionDeviationFormatNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        exceptionDeviationFormatNodeCache = null;
                    }
                    else
                    {
                        exceptionDeviationFormatNodeCache = new OpcPropertyNode<Opc.Ua.ExceptionDeviationFormat>(content);
                    }
                }

                return exceptionDeviationFormatNodeCache;
            }
        }

        /// <summary>
        /// Gets or sets the current maximum time interval in milliseconds used for storing values 
        /// in the historical archive.
        /// </summary>
        /// <returns>
        /// The current maximum time interval in milliseconds used for storing values
        /// in the historical archive.
        /// </returns>
        public double MaxTimeInterval
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<HistoricalDataConfigurationState>()?.MaxTimeInterval?.Value;
                    // A null state value keeps the cached interval. Before the node is applied,
                    // this is the default of 10000 from InitializeDefaults.
                    if (maxTimeIntervalCache != value)
                    {
                        if (value != null) maxTimeIntervalCache = value.Value;
                    }
                }

                return maxTimeIntervalCache;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<HistoricalDataConfigurationState>()?.MaxTimeInterval;
                    if (property != null)
                    {
                        property.Value = value;
                    }
                }
                maxTimeIntervalCache = value;
            }
        }

        /// <summary>
        /// Gets the container for the maximum time interval item.
        /// </summary>
        /// <returns>
        /// The container for the maximum time interval item.
        /// </returns>
        public OpcPropertyNode<double> MaxTimeIntervalNode
        {
            get
            {
                var content = GetState<HistoricalDataConfigurationState>()?.MaxTimeInterval;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(maxTimeIntervalNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        maxTimeIntervalNodeCache = null;
                    }
                    else
                    {
                        maxTimeIntervalNodeCache = new OpcPropertyNode<double>(content);
                    }
                }

                return maxTimeIntervalNodeCache;
            }
        }

        /// <summary>
        /// Gets or sets the current minimum time interval in milliseconds used for storing values
        /// in the historical archive.
        /// </summary>
        /// <returns>
        /// The current minimum time interval in milliseconds used for storing values
        /// in the historical archive.
        /// </returns>
        public double MinTimeInterval
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<HistoricalDataConfigurationState>()?.MinTimeInterval?.Value;
                    // This follows the same refresh rule as MaxTimeInterval. A null state value
                    // never resets the cache.
                    if (minTimeIntervalCache != value)
                    {
                        if (value != null) minTimeIntervalCache = value.Value;
                    }
                }

                return minTimeIntervalCache;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<HistoricalDataConfigurationState>()?.MinTimeInterval;
                    if (property != null)
                    {
                        property.Value = value;
                    }
                }
                minTimeIntervalCache = value;
            }
        }

        /// <summary>
        /// Gets the container for the minimum time interval item.
        /// </summary>
        /// <returns>
        /// The container for the minimum time interval item.
        /// </returns>
        public OpcPropertyNode<double> MinTimeIntervalNode
        {
            get
            {
                var content = GetState<HistoricalDataConfigurationState>()?.MinTimeInterval;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(minTimeIntervalNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        minTimeIntervalNodeCache = null;
                    }
                    else
                    {
                        minTimeIntervalNodeCache = new OpcPropertyNode<double>(content);
                    }
                }

                return minTimeIntervalNodeCache;
            }
        }

        /// <summary>
        /// Gets or sets the timestamp of the start of the historical archive.
        /// </summary>
        /// <returns>
        /// The timestamp of the start of the historical archive.
        /// </returns>
        public DateTime StartOfArchive
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<HistoricalDataConfigurationState>()?.StartOfArchive?.Value;
                    // DateTime is compared as nullable here. A missing archive start leaves the
                    // cached timestamp, which is DateTime.MinValue unless it was set.
                    if (startOfArchiveCache != value)
                    {
                        if (value != null) startOfArchiveCache = value.Value;
                    }
                }

                return startOfArchiveCache;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<HistoricalDataConfigurationState>()?.StartOfArchive;
                    if (property != null)
                    {
                        property.Value = value;
                    }
                }
                startOfArchiveCache = value;
            }
        }

        /// <summary>
        /// Gets the container for the start of archive item.
        /// </summary>
        /// <returns>
        /// The container for the start of archive item.
        /// </returns>
        public OpcPropertyNode<DateTime> StartOfArchiveNode
        {
            get
            {
                var content = GetState<HistoricalDataConfigurationState>()?.StartOfArchive;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(startOfArchiveNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        startOfArchiveNodeCache = null;
                    }
                    else
                    {
                        startOfArchiveNodeCache = new OpcPropertyNode<DateTime>(content);
                    }
                }

                return startOfArchiveNodeCache;
            }
        }

        /// <summary>
        /// Gets or sets the timestamp of the start of the online historical archive.
        /// </summary>
        /// <returns>
        /// The timestamp of the start of the online historical archive.
        /// </returns>
        /// <remarks>
        /// This value is the youngest time from when it is acceptable to look for historical
        /// data in the online archive.
        /// </remarks>
        public DateTime StartOfOnlineArchive
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<HistoricalDataConfigurationState>()?.StartOfOnlineArchive?.Value;
                    // This follows the same rule as StartOfArchive. A null state value keeps the
                    // cached timestamp.
                    if (startOfOnlineArchiveCache != value)
                    {
                        if (value != null) startOfOnlineArchiveCache = value.Value;
                    }
                }

                return startOfOnlineArchiveCache;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<HistoricalDataConfigurationState>()?.StartOfOnlineArchive;
                    if (property != null)
                    {
                        property.Value = value;
                    }
                }
                startOfOnlineArchiveCache = value;
            }
        }

        /// <summary>
        /// Gets the container for the start of online archive item.
        /// </summary>
        /// <returns>
        /// The container for the start of online archive item.
        /// </returns>
        public OpcPropertyNode<DateTime> StartOfOnlineArchiveNode
        {
            get
            {
                var content = GetState<HistoricalDataConfigurationState>()?.StartOfOnlineArchive;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(startOfOnlineArchiveNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        startOfOnlineArchiveNodeCache = null;
                    }
                    else
                    {
                        startOfOnlineArchiveNodeCache = new OpcPropertyNode<DateTime>(content);
                    }
                }

                return startOfOnlineArchiveNodeCache;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the stepped 
        /// interpretation mode for the 
        /// <see cref="P:Opc.Ua.HistoricalDataConfigurationState.Definition"/> 
        /// property is true.
        /// </summary>
        /// <returns>
        /// The value <see langword="true"/> if the stepped 
        /// interpretation mode for the 
        /// <see cref="P:Opc.Ua.HistoricalDataConfigurationState.Definition"/> 
        /// property is true; otherwise <see langword="false"/>
        /// </returns>
        public bool Stepped
        {
            get
            {
                if (IsApplied())
                {
                    var value = GetState<HistoricalDataConfigurationState>()?.Stepped?.Value;
                    // The comparison is on nullable bool. A missing Stepped value keeps the cache,
                    // which is false by default.
                    if (steppedCache != value)
                    {
                        if (value != null) steppedCache = value.Value;
                    }
                }

                return steppedCache;
            }
            set
            {
                if (IsApplied())
                {
                    var property = GetState<HistoricalDataConfigurationState>()?.Stepped;
                    if (property != null)
                    {
                        property.Value = value;
                    }
                }
                steppedCache = value;
            }
        }

        /// <summary>
        /// Gets the container for the stepped indicator item.
        /// </summary>
        /// <returns>
        /// The container for the stepped indicator item.
        /// </returns>
        public OpcPropertyNode<bool> SteppedNode
        {
            get
            {
                var content = GetState<HistoricalDataConfigurationState>()?.Stepped;
                if (ReferenceEquals(ContainerUnwrapper.ContentOrDefault(steppedNodeCache), content) == false)
                {
                    if (content == null)
                    {
                        steppedNodeCache = null;
                    }
                    else
                    {
                        steppedNodeCache = new OpcPropertyNode<bool>(content);
                    }
                }

                return steppedNodeCache;
            }
        }

        #endregion

        #region Non-Public Members

        /// <inheritdoc />
        protected override OpcNodeId DefaultTypeDefinitionId { get { return (OpcNodeId)ObjectTypeIds.HistoricalDataConfigurationType; } }

        /// <inheritdoc />
        protected override void InitializeDefaults()
        {
            base.InitializeDefaults();

            // Definition starts as an empty string, not null, so a value copied into the state
            // before any set is never null.
            definitionCache = string.Empty;

            // Both intervals default to 10000 milliseconds, which is 10 seconds. These are the
            // values PreserveAndCreate writes into the state when the caller set nothing.
            maxTimeIntervalCache = 10000;
            minTimeIntervalCache = 10000;
        }

        /// <inheritdoc />
        private protected override IOpcNode FindChildNode(OpcContext context, OpcName name)
        {
            // Lookups by browse name return the typed wrappers, so callers get the same cached
            // instances as the public properties. Any other name goes to the base lookup.
            if (name == "Definition") return DefinitionNode;
            if (name == "ExceptionDeviationFormat") return ExceptionDeviationFormatNode;
            if (name == "ExceptionDeviation") return ExceptionDeviationNode;
            if (name == "MaxTimeInterval") return MaxTimeIntervalNode;
            if (name == "MinTimeInterval") return MinTimeIntervalNode;
            if (name == "StartOfArchive") return StartOfArchiveNode;
            if (name == "StartOfOnlineArchive") return StartOfOnlineArchiveNode;
            if (name == "Stepped") return SteppedNode;

            return base.FindChildNode(context, name);
        }

        /// <inheritdoc />
        private protected override void PreserveAndCreate(OpcContext context)
        {
            // The base call must run first, because it creates the state that the code below
            // reads. Calling GetState before it could return a state without these children.
            base.PreserveAndCreate(context);

            HistoricalDataConfigurationState content = GetState<HistoricalDataConfigurationState>();

            // The reference from the parent is forced to HasHistoricalConfiguration, whatever
            // reference type the base assigned.
            if (content.ReferenceTypeId != Opc.Ua.ReferenceTypeIds.HasHistoricalConfiguration)
            {
                content.ReferenceTypeId = Opc.Ua.ReferenceTypeIds.HasHistoricalConfiguration;
            }

            PropertyState<string> definitionNodeValue = content.Definition;
            if (definitionNodeValue != null)
            {
                // Each child found in the state gets a fresh wrapper bound to it, replacing any
                // earlier cache. The value cached before creation is then written into it. An
                // absent child is skipped, and its cached value is not kept.
                definitionNodeCache = new OpcPropertyNode<string>(definitionNodeValue, (OpcName)definitionNodeValue.BrowseName, OpcNodeId.Null);

                definitionNodeCache.Value = definitionCache;
            }

            PropertyState<double> exceptionDeviationNodeValue = content.ExceptionDeviation;
            if (exceptionDeviationNodeValue != null)
            {
                exceptionDeviationNodeCache = new OpcPropertyNode<double>(exceptionDeviationNodeValue, (OpcName)exceptionDeviationNodeValue.BrowseName, OpcNodeId.Null);

                // The deviation, whose default is 0, is copied even if it was never set, so the
                // state always ends up matching the cache.
                exceptionDeviationNodeCache.Value = exceptionDeviationCache;
            }

            PropertyState<Opc.Ua.ExceptionDeviationFormat> exceptionDeviationFormatNodeValue = content.ExceptionDeviationFormat;
            if (exceptionDeviationFormatNodeValue != null)
            {
                exceptionDeviationFormatNodeCache = new OpcPropertyNode<Opc.Ua.ExceptionDeviationFormat>(exceptionDeviationFormatNodeValue, (OpcName)exceptionDeviationFormatNodeValue.BrowseName, OpcNodeId.Null);

                // The value is cast back to the library enum on the way into the state, which
                // relies on the same shared numeric values as the property setter.
                exceptionDeviationFormatNodeCache.Value = (Opc.Ua.ExceptionDeviationFormat)exceptionDeviationFormatCache;
            }

            PropertyState<double> maxTimeIntervalNodeValue = content.MaxTimeInterval;
            if (maxTimeIntervalNodeValue != null)
            {
                maxTimeIntervalNodeCache = new OpcPropertyNode<double>(maxTimeIntervalNodeValue, (OpcName)maxTimeIntervalNodeValue.BrowseName, OpcNodeId.Null);

                maxTimeIntervalNodeCache.Value = maxTimeIntervalCache;
            }

            PropertyState<double> minTimeIntervalNodeValue = content.MinTimeInterval;
            if (minTimeIntervalNodeValue != null)
            {
                minTimeIntervalNodeCache = new OpcPropertyNode<double>(minTimeIntervalNodeValue, (OpcName)minTimeIntervalNodeValue.BrowseName, OpcNodeId.Null);

                minTimeIntervalNodeCache.Value = minTimeIntervalCache;
            }

            PropertyState<DateTime> startOfArchiveNodeValue = content.StartOfArchive;
            if (startOfArchiveNodeValue != null)
            {
                startOfArchiveNodeCache = new OpcPropertyNode<DateTime>(startOfArchiveNodeValue, (OpcName)startOfArchiveNodeValue.BrowseName, OpcNodeId.Null);

                startOfArchiveNodeCache.Value = startOfArchiveCache;
            }

            PropertyState<DateTime> startOfOnlineArchiveNodeValue = content.StartOfOnlineArchive;
            if (startOfOnlineArchiveNodeValue != null)
            {
                startOfOnlineArchiveNodeCache = new OpcPropertyNode<DateTime>(startOfOnlineArchiveNodeValue, (OpcName)startOfOnlineArchiveNodeValue.BrowseName, OpcNodeId.Null);

                startOfOnlineArchiveNodeCache.Value = startOfOnlineArchiveCache;
            }

            PropertyState<bool> steppedNodeValue = content.Stepped;
            if (steppedNodeValue != null)
            {
                steppedNodeCache = new OpcPropertyNode<bool>(steppedNodeValue, (OpcName)steppedNodeValue.BrowseName, OpcNodeId.Null);

                steppedNodeCache.Value = steppedCache;
            }
        }

        #endregion
    }
}

// Stand-in of the OPC UA stack, written from this project's callers (not the stack's source):
// files, history configuration, server capabilities, PubSub groups, event snapshots and node collections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Opc.Ua
{
    #region Files
    /// <summary>A file object: its size, access and the methods to read and write it.</summary>
    public partial class FileState : BaseObjectState
    {
        public FileState(NodeState parent) : base(parent) { }
        public PropertyState<ulong> Size { get => GetChild<PropertyState<ulong>>(); set => SetChild(value); }
        public PropertyState<bool> Writable { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        public PropertyState<bool> UserWritable { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        public PropertyState<ushort> OpenCount { get => GetChild<PropertyState<ushort>>(); set => SetChild(value); }
        public PropertyState<string> MimeType { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public OpenMethodState Open { get => GetChild<OpenMethodState>(); set => SetChild(value); }
        public CloseMethodState Close { get => GetChild<CloseMethodState>(); set => SetChild(value); }
        public ReadMethodState Read { get => GetChild<ReadMethodState>(); set => SetChild(value); }
        public WriteMethodState Write { get => GetChild<WriteMethodState>(); set => SetChild(value); }
        public GetPositionMethodState GetPosition { get => GetChild<GetPositionMethodState>(); set => SetChild(value); }
        public SetPositionMethodState SetPosition { get => GetChild<SetPositionMethodState>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.FileType;

        protected override void Initialize(ISystemContext context)
        {
            if (Size == null) Size = new PropertyState<ulong>(this);
            if (Writable == null) Writable = new PropertyState<bool>(this);
            if (UserWritable == null) UserWritable = new PropertyState<bool>(this);
            if (OpenCount == null) OpenCount = new PropertyState<ushort>(this);
            if (Open == null) Open = new OpenMethodState(this);
            if (Close == null) Close = new CloseMethodState(this);
            if (Read == null) Read = new ReadMethodState(this);
            if (Write == null) Write = new WriteMethodState(this);
            if (GetPosition == null) GetPosition = new GetPositionMethodState(this);
            if (SetPosition == null) SetPosition = new SetPositionMethodState(this);
            base.Initialize(context);
        }
    }

    /// <summary>Open(Mode Byte) -> FileHandle UInt32.</summary>
    public partial class OpenMethodState : MethodState
    {
        public OpenMethodState(NodeState parent) : base(parent)
        {
            InputArguments = FileMethodArguments.Create(this, ("Mode", DataTypeIds.Byte));
            OutputArguments = FileMethodArguments.Create(this, ("FileHandle", DataTypeIds.UInt32));
        }
    }

    /// <summary>Close(FileHandle UInt32).</summary>
    public partial class CloseMethodState : MethodState
    {
        public CloseMethodState(NodeState parent) : base(parent)
        {
            InputArguments = FileMethodArguments.Create(this, ("FileHandle", DataTypeIds.UInt32));
        }
    }

    /// <summary>Read(FileHandle UInt32, Length Int32) -> Data ByteString.</summary>
    public partial class ReadMethodState : MethodState
    {
        public ReadMethodState(NodeState parent) : base(parent)
        {
            InputArguments = FileMethodArguments.Create(this, ("FileHandle", DataTypeIds.UInt32), ("Length", DataTypeIds.Int32));
            OutputArguments = FileMethodArguments.Create(this, ("Data", DataTypeIds.ByteString));
        }
    }

    /// <summary>Write(FileHandle UInt32, Data ByteString).</summary>
    public partial class WriteMethodState : MethodState
    {
        public WriteMethodState(NodeState parent) : base(parent)
        {
            InputArguments = FileMethodArguments.Create(this, ("FileHandle", DataTypeIds.UInt32), ("Data", DataTypeIds.ByteString));
        }
    }

    /// <summary>GetPosition(FileHandle UInt32) -> Position UInt64.</summary>
    public partial class GetPositionMethodState : MethodState
    {
        public GetPositionMethodState(NodeState parent) : base(parent)
        {
            InputArguments = FileMethodArguments.Create(this, ("FileHandle", DataTypeIds.UInt32));
            OutputArguments = FileMethodArguments.Create(this, ("Position", DataTypeIds.UInt64));
        }
    }

    /// <summary>SetPosition(FileHandle UInt32, Position UInt64).</summary>
    public partial class SetPositionMethodState : MethodState
    {
        public SetPositionMethodState(NodeState parent) : base(parent)
        {
            InputArguments = FileMethodArguments.Create(this, ("FileHandle", DataTypeIds.UInt32), ("Position", DataTypeIds.UInt64));
        }
    }

    /// <summary>The argument properties of the FileType methods, with the standard's scalar arguments.</summary>
    internal static class FileMethodArguments
    {
        public static PropertyState<Argument[]> Create(MethodState method, params (string Name, NodeId DataType)[] arguments)
        {
            return new PropertyState<Argument[]>(method)
            {
                DataType = DataTypeIds.Argument,
                Value = arguments.Select(argument => new Argument { Name = argument.Name, DataType = argument.DataType, ValueRank = ValueRanks.Scalar }).ToArray(),
                ValueRank = ValueRanks.OneDimension,
                ArrayDimensions = new ReadOnlyList<uint>(new List<uint> { (uint)arguments.Length }),
            };
        }
    }
    #endregion

    #region History configuration
    /// <summary>How a variable's history is kept.</summary>
    public partial class HistoricalDataConfigurationState : BaseObjectState
    {
        public HistoricalDataConfigurationState(NodeState parent) : base(parent) { }
        public AggregateConfigurationState AggregateConfiguration { get => GetChild<AggregateConfigurationState>(); set => SetChild(value); }
        public FolderState AggregateFunctions { get => GetChild<FolderState>(); set => SetChild(value); }
        public PropertyState<bool> Stepped { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        public PropertyState<string> Definition { get => GetChild<PropertyState<string>>(); set => SetChild(value); }
        public PropertyState<double> MaxTimeInterval { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        public PropertyState<double> MinTimeInterval { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        public PropertyState<double> ExceptionDeviation { get => GetChild<PropertyState<double>>(); set => SetChild(value); }
        public PropertyState<ExceptionDeviationFormat> ExceptionDeviationFormat { get => GetChild<PropertyState<ExceptionDeviationFormat>>(); set => SetChild(value); }
        public PropertyState<DateTime> StartOfArchive { get => GetChild<PropertyState<DateTime>>(); set => SetChild(value); }
        public PropertyState<DateTime> StartOfOnlineArchive { get => GetChild<PropertyState<DateTime>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.HistoricalDataConfigurationType;

        protected override void Initialize(ISystemContext context)
        {
            if (AggregateConfiguration == null) AggregateConfiguration = new AggregateConfigurationState(this);
            if (Stepped == null) Stepped = new PropertyState<bool>(this);
            base.Initialize(context);
        }
    }

    /// <summary>How aggregates over a variable's history are worked out.</summary>
    public partial class AggregateConfigurationState : BaseObjectState
    {
        public AggregateConfigurationState(NodeState parent) : base(parent) { }
        public PropertyState<bool> TreatUncertainAsBad { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        public PropertyState<byte> PercentDataBad { get => GetChild<PropertyState<byte>>(); set => SetChild(value); }
        public PropertyState<byte> PercentDataGood { get => GetChild<PropertyState<byte>>(); set => SetChild(value); }
        public PropertyState<bool> UseSlopedExtrapolation { get => GetChild<PropertyState<bool>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.AggregateConfigurationType;

        protected override void Initialize(ISystemContext context)
        {
            if (TreatUncertainAsBad == null) TreatUncertainAsBad = new PropertyState<bool>(this);
            if (PercentDataBad == null) PercentDataBad = new PropertyState<byte>(this);
            if (PercentDataGood == null) PercentDataGood = new PropertyState<byte>(this);
            if (UseSlopedExtrapolation == null) UseSlopedExtrapolation = new PropertyState<bool>(this);
            base.Initialize(context);
        }
    }
    #endregion

    #region Server capabilities
    /// <summary>The limits of one call a server accepts.</summary>
    public partial class OperationLimitsState : FolderState
    {
        public OperationLimitsState(NodeState parent) : base(parent) { }
        public PropertyState<uint> MaxNodesPerRead { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerHistoryReadData { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerHistoryReadEvents { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerWrite { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerHistoryUpdateData { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerHistoryUpdateEvents { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerMethodCall { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerBrowse { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerRegisterNodes { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerTranslateBrowsePathsToNodeIds { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxNodesPerNodeManagement { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxMonitoredItemsPerCall { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.OperationLimitsType;

        /// <summary>
        /// Every public property typed PropertyState&lt;uint&gt; that is still null gets created
        /// here, so all the limits exist after initialization. In the real stack, all properties of
        /// OperationLimitsType are optional, and the generated class leaves any that were not
        /// supplied as null.
        /// </summary>
        protected override void Initialize(ISystemContext context)
        {
            foreach (var property in GetType().GetProperties().Where(p => p.PropertyType == typeof(PropertyState<uint>)))
            {
                if (property.GetValue(this) == null) property.SetValue(this, new PropertyState<uint>(this));
            }

            base.Initialize(context);
        }
    }

    /// <summary>What a server supports.</summary>
    public partial class ServerCapabilitiesState : BaseObjectState
    {
        public ServerCapabilitiesState(NodeState parent) : base(parent) { }
        public PropertyState<uint> MaxArrayLength { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxStringLength { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public PropertyState<uint> MaxByteStringLength { get => GetChild<PropertyState<uint>>(); set => SetChild(value); }
        public OperationLimitsState OperationLimits { get => GetChild<OperationLimitsState>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => ObjectTypeIds.ServerCapabilitiesType;

        /// <summary>
        /// MaxArrayLength, MaxStringLength, MaxByteStringLength and OperationLimits are created
        /// when null, although the standard ServerCapabilitiesType makes all four optional and the
        /// real class leaves them null unless supplied. The type's mandatory children, such as
        /// ServerProfileArray and LocaleIdArray, are not declared in this stub at all.
        /// </summary>
        protected override void Initialize(ISystemContext context)
        {
            if (MaxArrayLength == null) MaxArrayLength = new PropertyState<uint>(this);
            if (MaxStringLength == null) MaxStringLength = new PropertyState<uint>(this);
            if (MaxByteStringLength == null) MaxByteStringLength = new PropertyState<uint>(this);
            if (OperationLimits == null) OperationLimits = new OperationLimitsState(this);
            base.Initialize(context);
            OperationLimits.Create(context, null, OperationLimits.BrowseName, null, false);
        }
    }
    #endregion

    #region PubSub
    public partial class PubSubGroupState : BaseObjectState
    {
        public PubSubGroupState(NodeState parent) : base(parent) { }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(14232u);
    }

    public partial class PubSubConnectionState : BaseObjectState
    {
        public PubSubConnectionState(NodeState parent) : base(parent) { }
        public PropertyState<object> PublisherId { get => GetChild<PropertyState<object>>(); set => SetChild(value); }
        protected override NodeId GetDefaultTypeDefinitionId(NamespaceTable namespaceUris) => new NodeId(14209u);
    }

    public partial class DataSetWriterTransportState : BaseObjectState
    {
        public DataSetWriterTransportState(NodeState parent) : base(parent) { }
    }

    public partial class DataSetReaderTransportState : BaseObjectState
    {
        public DataSetReaderTransportState(NodeState parent) : base(parent) { }
    }

    public partial class BrokerGroupState
    {
        public BrokerGroupState(NodeState parent) : base(parent) { }
        public PropertyState<string> QueueName { get => m_queueName; set => SetChild(ref m_queueName, value); }
        public PropertyState<string> ResourceUri { get => m_resourceUri; set => SetChild(ref m_resourceUri, value); }
        public PropertyState<string> AuthenticationProfileUri { get => m_authenticationProfileUri; set => SetChild(ref m_authenticationProfileUri, value); }

        private PropertyState<string> m_queueName;
        private PropertyState<string> m_resourceUri;
        private PropertyState<string> m_authenticationProfileUri;
    }

    public partial class BrokerConnectionState
    {
        public BrokerConnectionState(NodeState parent) : base(parent) { }
        public PropertyState<string> ResourceUri { get => m_resourceUri; set => SetChild(ref m_resourceUri, value); }

        private PropertyState<string> m_resourceUri;
    }

    public partial class BrokerReaderTransportState
    {
        public BrokerReaderTransportState(NodeState parent) : base(parent) { }
        public PropertyState<string> QueueName { get => m_queueName; set => SetChild(ref m_queueName, value); }
        public PropertyState<string> ResourceUri { get => m_resourceUri; set => SetChild(ref m_resourceUri, value); }
        public PropertyState<string> AuthenticationProfileUri { get => m_authenticationProfileUri; set => SetChild(ref m_authenticationProfileUri, value); }

        private PropertyState<string> m_queueName;
        private PropertyState<string> m_resourceUri;
        private PropertyState<string> m_authenticationProfileUri;
    }

    public partial class BrokerWriterTransportState
    {
        public BrokerWriterTransportState(NodeState parent) : base(parent) { }
        public PropertyState<string> QueueName { get => m_queueName; set => SetChild(ref m_queueName, value); }
        public PropertyState<string> ResourceUri { get => m_resourceUri; set => SetChild(ref m_resourceUri, value); }
        public PropertyState<string> AuthenticationProfileUri { get => m_authenticationProfileUri; set => SetChild(ref m_authenticationProfileUri, value); }
        public PropertyState<BrokerTransportQualityOfService> RequestedDeliveryGuarantee { get => m_requestedDeliveryGuarantee; set => SetChild(ref m_requestedDeliveryGuarantee, value); }
        public PropertyState<string> MetaDataQueueName { get => m_metaDataQueueName; set => SetChild(ref m_metaDataQueueName, value); }

        private PropertyState<string> m_queueName;
        private PropertyState<string> m_resourceUri;
        private PropertyState<string> m_authenticationProfileUri;
        private PropertyState<BrokerTransportQualityOfService> m_requestedDeliveryGuarantee;
        private PropertyState<string> m_metaDataQueueName;
    }

    public partial class BuildInfoVariableState
    {
        public BuildInfoVariableState(NodeState parent) : base(parent) { }
        public BaseDataVariableState<string> ProductUri { get => m_productUri; set => SetChild(ref m_productUri, value); }
        public BaseDataVariableState<string> ManufacturerName { get => m_manufacturerName; set => SetChild(ref m_manufacturerName, value); }
        public BaseDataVariableState<string> ProductName { get => m_productName; set => SetChild(ref m_productName, value); }
        public BaseDataVariableState<string> SoftwareVersion { get => m_softwareVersion; set => SetChild(ref m_softwareVersion, value); }
        public BaseDataVariableState<string> BuildNumber { get => m_buildNumber; set => SetChild(ref m_buildNumber, value); }
        public BaseDataVariableState<DateTime> BuildDate { get => m_buildDate; set => SetChild(ref m_buildDate, value); }

        private BaseDataVariableState<string> m_productUri;
        private BaseDataVariableState<string> m_manufacturerName;
        private BaseDataVariableState<string> m_productName;
        private BaseDataVariableState<string> m_softwareVersion;
        private BaseDataVariableState<string> m_buildNumber;
        private BaseDataVariableState<DateTime> m_buildDate;
    }

    /// <summary>Makes the data set content mask of a UADP writer.</summary>
    [Flags]
    public enum DataSetContentMask : uint
    {
        None = 0
    }
    #endregion

    #region Snapshots and collections
    /// <summary>A list of nodes.</summary>
    public partial class NodeStateCollection : List<NodeState>
    {
        public NodeStateCollection()
        {
        }

        public NodeStateCollection(IEnumerable<NodeState> nodes) : base(nodes)
        {
        }

        /// <summary>
        /// Loads the nodes of an embedded encoded node set. The stand-in embeds none, so it loads
        /// the standard types of namespace 0 instead: one type node for each id of the id tables,
        /// named after it, with the super type the standard type table knows.
        /// </summary>
        public void LoadFromBinaryResource(ISystemContext context, string resourcePath, Assembly assembly, bool updateTables)
        {
            // resourcePath, assembly and updateTables are never read here. The real stack reads
            // the named resource from the given assembly and decodes the node set it holds, so its
            // nodes carry the attributes, children and references given there, while these carry
            // only an id, names, a symbolic name and a super type.
            var tables = new[]
            {
                (typeof(ObjectTypeIds), NodeClass.ObjectType), (typeof(VariableTypeIds), NodeClass.VariableType),
                (typeof(DataTypeIds), NodeClass.DataType), (typeof(ReferenceTypeIds), NodeClass.ReferenceType)
            };

            foreach (var (table, nodeClass) in tables)
            {
                foreach (var field in table.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(NodeId)))
                {
                    var nodeId = (NodeId)field.GetValue(null);
                    var node = (BaseTypeState)context?.NodeStateFactory?.CreateInstance(context, null, nodeClass, null, null, null)
                        ?? (nodeClass == NodeClass.ObjectType ? new BaseObjectTypeState()
                            : nodeClass == NodeClass.VariableType ? new BaseVariableTypeState()
                            : nodeClass == NodeClass.DataType ? new DataTypeState() : new ReferenceTypeState());

                    node.NodeId = nodeId;
                    node.BrowseName = new QualifiedName(field.Name);
                    node.DisplayName = new LocalizedText(field.Name);
                    node.SymbolicName = field.Name;
                    node.SuperTypeId = TypeTable.Standard.FindSuperType(nodeId);
                    node.Initialized = true;
                    Add(node);
                }
            }
        }
    }
    #endregion
}

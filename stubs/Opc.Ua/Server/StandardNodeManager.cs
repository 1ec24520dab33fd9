// Stand-in of the OPC UA stack, written from this project's callers.
// The standard address space in its plainest working form (the stack's predefined-nodes resource is
// not available): Root with Objects, Types and Views; the Server object with its arrays, status and
// capabilities; and the standard type and reference-type hierarchy, with the node ids of the
// specification.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Ua.Server
{
    /// <summary>The node manager of namespace 0.</summary>
    internal partial class StandardNodeManager : CustomNodeManager2
    {
        // "id name superTypeId [abstract]" per type; a super type comes before its sub types.
        private const string ReferenceTypes =
            "31 References 0 a;32 NonHierarchicalReferences 31 a;33 HierarchicalReferences 31 a;34 HasChild 33 a;35 Organizes 33;" +
            "36 HasEventSource 33;44 Aggregates 34 a;45 HasSubtype 34;46 HasProperty 44;47 HasComponent 44;48 HasNotifier 36;" +
            "49 HasOrderedComponent 47;56 HasHistoricalConfiguration 44;117 HasSubStateMachine 47;37 HasModellingRule 32;" +
            "38 HasEncoding 32;39 HasDescription 32;40 HasTypeDefinition 32;41 GeneratesEvent 32;51 FromState 32;52 ToState 32;" +
            "53 HasCause 32;54 HasEffect 32";

        private const string ObjectTypes =
            "58 BaseObjectType 0;61 FolderType 58;75 DataTypeSystemType 58;76 DataTypeEncodingType 58;77 ModellingRuleType 58;" +
            "2004 ServerType 58;2013 ServerCapabilitiesType 58;11564 OperationLimitsType 61;2299 StateMachineType 58;" +
            "2771 FiniteStateMachineType 2299 a;11575 FileType 58;2041 BaseEventType 58 a;2052 AuditEventType 2041 a;" +
            "2130 SystemEventType 2041 a;2787 RefreshStartEventType 2130;2788 RefreshEndEventType 2130;2132 BaseModelChangeEventType 2041 a;2782 ConditionType 2041 a;" +
            "2830 DialogConditionType 2782;2881 AcknowledgeableConditionType 2782;2915 AlarmConditionType 2881;" +
            "2955 LimitAlarmType 2915;9341 ExclusiveLimitAlarmType 2955;9906 NonExclusiveLimitAlarmType 2955;" +
            "10523 DiscreteAlarmType 2915;10637 OffNormalAlarmType 10523;2929 ShelvedStateMachineType 2771;" +
            "9318 ExclusiveLimitStateMachineType 2771";

        private const string VariableTypes =
            "62 BaseVariableType 0 a;63 BaseDataVariableType 62;68 PropertyType 62;69 DataTypeDescriptionType 63;" +
            "72 DataTypeDictionaryType 63;2138 ServerStatusType 63;3051 BuildInfoType 63;2365 DataItemType 63;" +
            "2368 AnalogItemType 2365;2372 DiscreteItemType 2365 a;2373 TwoStateDiscreteType 2372;" +
            "2376 MultiStateDiscreteType 2372;11238 MultiStateValueDiscreteType 2372;12021 ArrayItemType 2365 a;" +
            "2755 StateVariableType 63;2760 FiniteStateVariableType 2755;8995 TwoStateVariableType 2755;" +
            "2762 TransitionVariableType 63;2767 FiniteTransitionVariableType 2762";

        private const string DataTypes =
            "24 BaseDataType 0 a;1 Boolean 24;26 Number 24 a;27 Integer 26 a;28 UInteger 26 a;2 SByte 27;3 Byte 28;4 Int16 27;" +
            "5 UInt16 28;6 Int32 27;7 UInt32 28;8 Int64 27;9 UInt64 28;10 Float 26;11 Double 26;290 Duration 11;50 Decimal 26;" +
            "12 String 24;295 LocaleId 12;291 NumericRange 12;13 DateTime 24;294 UtcTime 13;14 Guid 24;15 ByteString 24;" +
            "30 Image 15;16 XmlElement 24;17 NodeId 24;18 ExpandedNodeId 24;19 StatusCode 24;20 QualifiedName 24;" +
            "21 LocalizedText 24;22 Structure 24 a;23 DataValue 24;25 DiagnosticInfo 24;29 Enumeration 24 a;" +
            "296 Argument 22;884 Range 22;887 EUInformation 22;338 BuildInfo 22;862 ServerStatusDataType 22;" +
            "7594 EnumValueType 22;8912 TimeZoneDataType 22;852 ServerState 29";

        // "parentId id name kind" per field of the event types (kind: p a property, v<typeId> a variable, o<typeId> an
        // object, m a method); a parent comes before its children.
        private const string EventFields =
            "2041 2042 EventId p;2041 2043 EventType p;2041 2044 SourceNode p;2041 2045 SourceName p;2041 2046 Time p;" +
            "2041 2047 ReceiveTime p;2041 3190 LocalTime p;2041 2050 Message p;2041 2051 Severity p;" +
            "2782 11112 ConditionClassId p;2782 11113 ConditionClassName p;2782 9009 ConditionName p;2782 9010 BranchId p;" +
            "2782 3874 Retain p;2782 9011 EnabledState v8995;9011 9012 Id p;2782 9020 Quality v9002;9020 9021 SourceTimestamp p;" +
            "2782 9022 LastSeverity v9002;9022 9023 SourceTimestamp p;2782 9024 Comment v9002;9024 9025 SourceTimestamp p;" +
            "2782 9026 ClientUserId p;2782 9028 Disable m;2782 9027 Enable m;2782 9029 AddComment m;2782 3875 ConditionRefresh m;" +
            "2830 9035 DialogState v8995;9035 9036 Id p;2830 2831 Prompt p;2830 9064 ResponseOptionSet p;2830 9065 DefaultResponse p;" +
            "2830 9066 OkResponse p;2830 9067 CancelResponse p;2830 9068 LastResponse p;2830 9069 Respond m;" +
            "2881 9093 AckedState v8995;9093 9094 Id p;2881 9102 ConfirmedState v8995;9102 9103 Id p;2881 9111 Acknowledge m;" +
            "2881 9113 Confirm m;2915 9118 ActiveState v8995;9118 9119 Id p;2915 9160 InputNode p;2915 9169 SuppressedState v8995;" +
            "9169 9170 Id p;2915 9178 ShelvingState o2929;9178 9179 CurrentState v2760;9179 9180 Id p;9178 9189 UnshelveTime p;" +
            "9178 9211 Unshelve m;9178 9212 OneShotShelve m;9178 9213 TimedShelve m;2915 9215 SuppressedOrShelved p;" +
            "2915 9216 MaxTimeShelved p;2955 11124 HighHighLimit p;2955 11125 HighLimit p;2955 11126 LowLimit p;" +
            "2955 11127 LowLowLimit p;9341 9455 LimitState o9318;9455 9456 CurrentState v2760;9456 9457 Id p";

        private DateTime startTime;

        public StandardNodeManager(IServerInternal server, ApplicationConfiguration configuration)
            : base(server, configuration, Namespaces.OpcUa)
        {
        }

        /// <summary>The Server object.</summary>
        public ServerObjectState ServerObject { get; private set; }

        public override void CreateAddressSpace(IDictionary<NodeId, IList<IReference>> externalReferences)
        {
            base.CreateAddressSpace(externalReferences);
            var context = SystemContext;
            startTime = DateTime.UtcNow;

            var root = Folder(null, 84, "Root", null);
            var objects = Folder(root, 85, "Objects", ReferenceTypeIds.Organizes);
            var types = Folder(root, 86, "Types", ReferenceTypeIds.Organizes);
            Folder(root, 87, "Views", ReferenceTypeIds.Organizes);
            var objectTypes = Folder(types, 88, "ObjectTypes", ReferenceTypeIds.Organizes);
            var variableTypes = Folder(types, 89, "VariableTypes", ReferenceTypeIds.Organizes);
            var dataTypes = Folder(types, 90, "DataTypes", ReferenceTypeIds.Organizes);
            var referenceTypes = Folder(types, 91, "ReferenceTypes", ReferenceTypeIds.Organizes);
            var eventTypes = Folder(types, 3048, "EventTypes", ReferenceTypeIds.Organizes);
            // the type systems the data type dictionaries of the managers are organized under; the
            // binary one holds the dictionary of the standard types (Opc.Ua).
            var binarySchema = TypeSystem(dataTypes, 93, "OPC Binary");
            TypeSystem(dataTypes, 92, "XML Schema");
            Dictionary(binarySchema, 7617, "Opc.Ua", "Opc.Ua.Types.bsd.xml");
            AddPredefinedNode(context, root);

            AddTypes(context, ReferenceTypes, referenceTypes, () => new ReferenceTypeState());
            AddTypes(context, ObjectTypes, objectTypes, () => new BaseObjectTypeState());
            AddEventFields(context);
            AddTypes(context, VariableTypes, variableTypes, () => new BaseVariableTypeState());
            AddTypes(context, DataTypes, dataTypes, () => new DataTypeState());
            eventTypes.AddReference(ReferenceTypeIds.Organizes, false, ObjectTypeIds.BaseEventType);

            ServerObject = CreateServerObject(objects);
            AddPredefinedNode(context, ServerObject);

            // the managers that build their address space next link their notifiers to it.
            var data = Server as ServerInternalData;
            if (data != null) {
                data.ServerObject = ServerObject;
            }
        }

        #region Building
        private static FolderState Folder(NodeState parent, uint id, string name, NodeId referenceTypeId)
        {
            var folder = new FolderState(parent);
            folder.NodeId = new NodeId(id);
            folder.BrowseName = new QualifiedName(name);
            folder.DisplayName = new LocalizedText(name);
            folder.TypeDefinitionId = ObjectTypeIds.FolderType;
            if (parent != null) {
                folder.ReferenceTypeId = referenceTypeId;
                parent.AddChild(folder);
            }
            return folder;
        }

        private static BaseObjectState TypeSystem(FolderState dataTypes, uint id, string name)
        {
            var typeSystem = new BaseObjectState(dataTypes);
            typeSystem.NodeId = new NodeId(id);
            typeSystem.BrowseName = new QualifiedName(name);
            typeSystem.DisplayName = new LocalizedText(name);
            typeSystem.TypeDefinitionId = new NodeId(75u);
            typeSystem.ReferenceTypeId = ReferenceTypeIds.Organizes;
            dataTypes.AddChild(typeSystem);
            return typeSystem;
        }

        /// <summary>A data type dictionary of the type system: its value is the schema of the embedded resource.</summary>
        private static void Dictionary(BaseObjectState typeSystem, uint id, string name, string resourceName)
        {
            var dictionary = new BaseDataVariableState<byte[]>(typeSystem);
            dictionary.NodeId = new NodeId(id);
            dictionary.BrowseName = new QualifiedName(name);
            dictionary.DisplayName = new LocalizedText(name);
            dictionary.TypeDefinitionId = VariableTypeIds.DataTypeDictionaryType;
            dictionary.ReferenceTypeId = ReferenceTypeIds.HasComponent;
            using (var stream = typeof(StandardNodeManager).Assembly.GetManifestResourceStream(resourceName))
            using (var buffer = new System.IO.MemoryStream()) {
                stream.CopyTo(buffer);
                dictionary.Value = buffer.ToArray();
            }
            typeSystem.AddChild(dictionary);
        }

        /// <summary>Adds the types of the table; the top type is organized by the folder.</summary>
        private void AddTypes(ISystemContext context, string table, FolderState folder, Func<BaseTypeState> create)
        {
            foreach (var entry in table.Split(';')) {
                var parts = entry.Split(' ');
                var type = create();
                type.NodeId = new NodeId(UInt32.Parse(parts[0]));
                type.BrowseName = new QualifiedName(parts[1]);
                type.DisplayName = new LocalizedText(parts[1]);
                var superTypeId = UInt32.Parse(parts[2]);
                if (superTypeId != 0) {
                    type.SuperTypeId = new NodeId(superTypeId);
                }
                else {
                    type.AddReference(ReferenceTypeIds.Organizes, true, folder.NodeId);
                }
                type.IsAbstract = parts.Length > 3;
                AddPredefinedNode(context, type);
            }
        }

        /// <summary>Adds the fields of the event types (the children a select clause names), then adds the types again with them.</summary>
        private void AddEventFields(ISystemContext context)
        {
            var nodes = new Dictionary<uint, NodeState>();
            var types = new List<NodeState>();
            foreach (var entry in EventFields.Split(';')) {
                var parts = entry.Split(' ');
                var parentId = UInt32.Parse(parts[0]);
                NodeState parent;
                if (!nodes.TryGetValue(parentId, out parent)) {
                    parent = Find(new NodeId(parentId));
                    types.Add(parent);
                }
                var kind = parts[3];
                BaseInstanceState field;
                if (kind == "m") {
                    field = new MethodState(parent) { ReferenceTypeId = ReferenceTypeIds.HasComponent };
                }
                else if (kind[0] == 'o') {
                    field = new BaseObjectState(parent) { ReferenceTypeId = ReferenceTypeIds.HasComponent, TypeDefinitionId = new NodeId(UInt32.Parse(kind.Substring(1))) };
                }
                else if (kind[0] == 'v') {
                    field = new BaseDataVariableState(parent) { ReferenceTypeId = ReferenceTypeIds.HasComponent, TypeDefinitionId = new NodeId(UInt32.Parse(kind.Substring(1))) };
                }
                else {
                    field = new PropertyState(parent) { ReferenceTypeId = ReferenceTypeIds.HasProperty, TypeDefinitionId = VariableTypeIds.PropertyType };
                }
                Child(parent, UInt32.Parse(parts[1]), parts[2], field);
                parent.AddChild(field);
                nodes[UInt32.Parse(parts[1])] = field;
            }
            // ConditionRefresh (on ConditionType) sends the retained conditions to a subscription again.
            var conditionRefresh = (MethodState)nodes[3875];
            conditionRefresh.InputArguments = new PropertyState<Argument[]>(conditionRefresh) { NodeId = new NodeId(3876), Value = new[] { new Argument { Name = "SubscriptionId", DataType = DataTypeIds.UInt32, ValueRank = ValueRanks.Scalar } } };
            conditionRefresh.OnCallMethod2 = OnConditionRefresh;
            foreach (var type in types) {
                AddPredefinedNode(context, type);
            }
        }

        /// <summary>Refreshes the conditions of the caller's subscription with the id given.</summary>
        private ServiceResult OnConditionRefresh(ISystemContext context, MethodState method, NodeId objectId, IList<object> inputArguments, IList<object> outputArguments)
        {
            var subscriptionId = inputArguments.Count > 0 && inputArguments[0] is uint ? (uint)inputArguments[0] : 0;
            var subscription = Server.SubscriptionManager?.GetSubscriptions().FirstOrDefault(s => s.Id == subscriptionId && (s.Session == null || context.SessionId == null || s.Session.Id == context.SessionId));
            if (subscription == null) {
                return new ServiceResult(StatusCodes.BadSubscriptionIdInvalid);
            }
            return subscription.ConditionRefresh((context as SystemContext)?.OperationContext as OperationContext);
        }

        private T Child<T>(NodeState parent, uint id, string name, T child) where T : BaseInstanceState
        {
            child.NodeId = new NodeId(id);
            child.BrowseName = new QualifiedName(name);
            child.DisplayName = new LocalizedText(name);
            return child;
        }

        private PropertyState<TValue> Property<TValue>(NodeState parent, uint id, string name, TValue value)
        {
            var property = Child(parent, id, name, new PropertyState<TValue>(parent));
            property.TypeDefinitionId = VariableTypeIds.PropertyType;
            property.Value = value;
            return property;
        }

        private BaseDataVariableState<TValue> Variable<TValue>(NodeState parent, uint id, string name, TValue value)
        {
            var variable = Child(parent, id, name, new BaseDataVariableState<TValue>(parent));
            variable.TypeDefinitionId = VariableTypeIds.BaseDataVariableType;
            variable.Value = value;
            return variable;
        }

        private ServerObjectState CreateServerObject(FolderState objects)
        {
            var server = Child(objects, 2253, "Server", new ServerObjectState(objects));
            server.TypeDefinitionId = ObjectTypeIds.ServerType;
            server.ReferenceTypeId = ReferenceTypeIds.Organizes;
            server.EventNotifier = EventNotifiers.SubscribeToEvents;
            objects.AddChild(server);

            server.ServerArray = Property(server, 2254, "ServerArray", Server.ServerUris.ToArray());
            server.ServerArray.OnSimpleReadValue = ReadServerArray;
            server.NamespaceArray = Property(server, 2255, "NamespaceArray", Server.NamespaceUris.ToArray());
            server.NamespaceArray.OnSimpleReadValue = ReadNamespaceArray;

            var status = Child(server, 2256, "ServerStatus", new ServerStatusState(server));
            status.TypeDefinitionId = VariableTypeIds.ServerStatusType;
            server.ServerStatus = status;
            status.StartTime = Variable(status, 2257, "StartTime", startTime);
            status.CurrentTime = Variable(status, 2258, "CurrentTime", startTime);
            status.CurrentTime.OnSimpleReadValue = ReadCurrentTime;
            status.State = Variable(status, 2259, "State", ServerState.Shutdown);

            var properties = Server.ServerDescription ?? new ServerProperties();
            var buildInfo = new BuildInfo();
            buildInfo.ProductUri = properties.ProductUri;
            buildInfo.ManufacturerName = properties.ManufacturerName;
            buildInfo.ProductName = properties.ProductName;
            buildInfo.SoftwareVersion = properties.SoftwareVersion;
            buildInfo.BuildNumber = properties.BuildNumber;
            buildInfo.BuildDate = properties.BuildDate;
            var build = Child(status, 2260, "BuildInfo", new BuildInfoVariableState(status));
            build.TypeDefinitionId = VariableTypeIds.BuildInfoType;
            build.Value = buildInfo;
            status.BuildInfo = build;
            build.ProductName = Variable(build, 2261, "ProductName", buildInfo.ProductName);
            build.ProductUri = Variable(build, 2262, "ProductUri", buildInfo.ProductUri);
            build.ManufacturerName = Variable(build, 2263, "ManufacturerName", buildInfo.ManufacturerName);
            build.SoftwareVersion = Variable(build, 2264, "SoftwareVersion", buildInfo.SoftwareVersion);
            build.BuildNumber = Variable(build, 2265, "BuildNumber", buildInfo.BuildNumber);
            build.BuildDate = Variable(build, 2266, "BuildDate", buildInfo.BuildDate);

            server.ServiceLevel = Property(server, 2267, "ServiceLevel", (byte)255);

            var capabilities = Child(server, 2268, "ServerCapabilities", new ServerCapabilitiesState(server));
            capabilities.TypeDefinitionId = ObjectTypeIds.ServerCapabilitiesType;
            server.ServerCapabilities = capabilities;
            // These three limits are fixed values in this stub; the stack takes the array, string
            // and byte string limits from the transport quotas of the configuration.
            capabilities.MaxArrayLength = Property(capabilities, 11702, "MaxArrayLength", 65535u);
            capabilities.MaxStringLength = Property(capabilities, 11703, "MaxStringLength", 65535u);
            capabilities.MaxByteStringLength = Property(capabilities, 12911, "MaxByteStringLength", 5242880u);

            var limits = Child(capabilities, 11704, "OperationLimits", new OperationLimitsState(capabilities));
            limits.TypeDefinitionId = ObjectTypeIds.OperationLimitsType;
            capabilities.OperationLimits = limits;
            limits.MaxNodesPerRead = Property(limits, 11705, "MaxNodesPerRead", 0u);
            limits.MaxNodesPerHistoryReadData = Property(limits, 12165, "MaxNodesPerHistoryReadData", 0u);
            limits.MaxNodesPerHistoryReadEvents = Property(limits, 12166, "MaxNodesPerHistoryReadEvents", 0u);
            limits.MaxNodesPerWrite = Property(limits, 11707, "MaxNodesPerWrite", 0u);
            limits.MaxNodesPerHistoryUpdateData = Property(limits, 12167, "MaxNodesPerHistoryUpdateData", 0u);
            limits.MaxNodesPerHistoryUpdateEvents = Property(limits, 12168, "MaxNodesPerHistoryUpdateEvents", 0u);
            limits.MaxNodesPerMethodCall = Property(limits, 11709, "MaxNodesPerMethodCall", 0u);
            limits.MaxNodesPerBrowse = Property(limits, 11710, "MaxNodesPerBrowse", 0u);
            limits.MaxNodesPerRegisterNodes = Property(limits, 11711, "MaxNodesPerRegisterNodes", 0u);
            limits.MaxNodesPerTranslateBrowsePathsToNodeIds = Property(limits, 11712, "MaxNodesPerTranslateBrowsePathsToNodeIds", 0u);
            limits.MaxNodesPerNodeManagement = Property(limits, 11713, "MaxNodesPerNodeManagement", 0u);
            limits.MaxMonitoredItemsPerCall = Property(limits, 11714, "MaxMonitoredItemsPerCall", 0u);

            return server;
        }
        #endregion

        #region Values read when asked for
        private ServiceResult ReadNamespaceArray(ISystemContext context, NodeState node, ref object value)
        {
            value = Server.NamespaceUris.ToArray();
            return ServiceResult.Good;
        }

        private ServiceResult ReadServerArray(ISystemContext context, NodeState node, ref object value)
        {
            value = Server.ServerUris.ToArray();
            return ServiceResult.Good;
        }

        private ServiceResult ReadCurrentTime(ISystemContext context, NodeState node, ref object value)
        {
            value = DateTime.UtcNow;
            return ServiceResult.Good;
        }
        #endregion
    }
}

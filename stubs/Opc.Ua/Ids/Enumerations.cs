// Stand-in of the OPC UA stack, written from this project's callers and the public OPC UA specification.
using System;

namespace Opc.Ua
{
    /// <summary>The namespace URIs of the OPC UA specification.</summary>
    public static partial class Namespaces
    {
        public const string OpcUa = "http://opcfoundation.org/UA/";
        public const string OpcUaXsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";
        public const string OpcUaConfig = "http://opcfoundation.org/UA/SDK/Configuration.xsd";
    }

    /// <summary>The value ranks with a meaning of their own.</summary>
    public static partial class ValueRanks
    {
        public const int ScalarOrOneDimension = -3;
        public const int Any = -2;
        public const int Scalar = -1;
        public const int OneOrMoreDimensions = 0;
        public const int OneDimension = 1;
        public const int TwoDimensions = 2;
    }

    /// <summary>The classes of nodes.</summary>
    [Flags]
    public enum NodeClass
    {
        Unspecified = 0,
        Object = 1,
        Variable = 2,
        Method = 4,
        ObjectType = 8,
        VariableType = 16,
        ReferenceType = 32,
        DataType = 64,
        View = 128
    }

    /// <summary>Helpers for node classes.</summary>
    public static partial class NodeClassExtensions
    {
        /// <summary>True for the instance classes that have a type definition (objects and variables).</summary>
        public static bool IsNode(this NodeClass nodeClass) => nodeClass == NodeClass.Object || nodeClass == NodeClass.Variable;
    }

    /// <summary>The attributes given when nodes are added.</summary>
    [Flags]
    public enum NodeAttributesMask : uint
    {
        None = 0,
        AccessLevel = 1,
        ArrayDimensions = 2,
        BrowseName = 4,
        ContainsNoLoops = 8,
        DataType = 16,
        Description = 32,
        DisplayName = 64,
        EventNotifier = 128,
        Executable = 256,
        Historizing = 512,
        InverseName = 1024,
        IsAbstract = 2048,
        MinimumSamplingInterval = 4096,
        NodeClass = 8192,
        NodeId = 16384,
        Symmetric = 32768,
        UserAccessLevel = 65536,
        UserExecutable = 131072,
        UserWriteMask = 262144,
        ValueRank = 524288,
        WriteMask = 1048576,
        Value = 2097152,
        DataTypeDefinition = 4194304,
        RolePermissions = 8388608,
        AccessRestrictions = 16777216,
        All = 33554431
    }

    /// <summary>The attributes that may be written.</summary>
    [Flags]
    public enum AttributeWriteMask : uint
    {
        None = 0,
        AccessLevel = 1,
        ArrayDimensions = 2,
        BrowseName = 4,
        ContainsNoLoops = 8,
        DataType = 16,
        Description = 32,
        DisplayName = 64,
        EventNotifier = 128,
        Executable = 256,
        Historizing = 512,
        InverseName = 1024,
        IsAbstract = 2048,
        MinimumSamplingInterval = 4096,
        NodeClass = 8192,
        NodeId = 16384,
        Symmetric = 32768,
        UserAccessLevel = 65536,
        UserExecutable = 131072,
        UserWriteMask = 262144,
        ValueRank = 524288,
        WriteMask = 1048576,
        ValueForVariableType = 2097152,
        DataTypeDefinition = 4194304,
        RolePermissions = 8388608,
        AccessRestrictions = 16777216,
        AccessLevelEx = 33554432
    }

    public enum TimestampsToReturn { Source = 0, Server = 1, Both = 2, Neither = 3, Invalid = 4 }

    public enum FilterOperator
    {
        Equals = 0, IsNull = 1, GreaterThan = 2, LessThan = 3, GreaterThanOrEqual = 4, LessThanOrEqual = 5, Like = 6, Not = 7, Between = 8,
        InList = 9, And = 10, Or = 11, Cast = 12, InView = 13, OfType = 14, RelatedTo = 15, BitwiseAnd = 16, BitwiseOr = 17
    }

    public enum ServerState { Running = 0, Failed = 1, NoConfiguration = 2, Suspended = 3, Shutdown = 4, Test = 5, CommunicationFault = 6, Unknown = 7 }

    /// <summary>The diagnostics a client asks for.</summary>
    [Flags]
    public enum DiagnosticsMasks
    {
        None = 0,
        ServiceSymbolicId = 1,
        ServiceLocalizedText = 2,
        ServiceAdditionalInfo = 4,
        ServiceInnerStatusCode = 8,
        ServiceInnerDiagnostics = 16,
        ServiceSymbolicIdAndText = 3,
        ServiceNoInnerStatus = 15,
        ServiceAll = 31,
        OperationSymbolicId = 32,
        OperationLocalizedText = 64,
        OperationAdditionalInfo = 128,
        OperationInnerStatusCode = 256,
        OperationInnerDiagnostics = 512,
        OperationSymbolicIdAndText = 96,
        OperationNoInnerStatus = 224,
        OperationAll = 992,
        SymbolicId = 33,
        SymbolicIdAndText = 99,
        NoInnerStatus = 239,
        All = 1023
    }

    public enum MessageSecurityMode { Invalid = 0, None = 1, Sign = 2, SignAndEncrypt = 3 }

    public enum ExceptionDeviationFormat { AbsoluteValue = 0, PercentOfValue = 1, PercentOfRange = 2, PercentOfEURange = 3, Unknown = 4 }

    /// <summary>The bits of the EventNotifier attribute.</summary>
    public static partial class EventNotifiers
    {
        public const byte None = 0;
        public const byte SubscribeToEvents = 1;
        public const byte HistoryRead = 4;
        public const byte HistoryWrite = 8;
    }

    public enum MonitoringMode { Disabled = 0, Sampling = 1, Reporting = 2 }

    public enum PerformUpdateType { Insert = 1, Replace = 2, Update = 3, Remove = 4 }

    public enum HistoryUpdateType { Insert = 1, Replace = 2, Update = 3, Delete = 4 }

    public enum DataChangeTrigger { Status = 0, StatusValue = 1, StatusValueTimestamp = 2 }

    public enum UserTokenType { Anonymous = 0, UserName = 1, Certificate = 2, IssuedToken = 3 }

    /// <summary>
    /// This stub stops at Union, while the OPC UA stack also has StructureWithSubtypedValues and
    /// UnionWithSubtypedValues.
    /// </summary>
    public enum StructureType { Structure = 0, StructureWithOptionalFields = 1, Union = 2 }

    [Flags]
    public enum BrowseResultMask
    {
        None = 0, ReferenceTypeId = 1, IsForward = 2, NodeClass = 4, BrowseName = 8, DisplayName = 16, TypeDefinition = 32,
        All = 63, ReferenceTypeInfo = 3, TargetInfo = 60
    }

    /// <summary>The URIs of the security policies.</summary>
    public static partial class SecurityPolicies
    {
        /// <summary>
        /// Only four policies are named in this stub, while the OPC UA stack also names others,
        /// such as Aes128_Sha256_RsaOaep and Aes256_Sha256_RsaPss.
        /// </summary>
        public const string BaseUri = "http://opcfoundation.org/UA/SecurityPolicy#";
        public const string None = BaseUri + "None";
        public const string Basic128Rsa15 = BaseUri + "Basic128Rsa15";
        public const string Basic256 = BaseUri + "Basic256";
        public const string Basic256Sha256 = BaseUri + "Basic256Sha256";
    }
}

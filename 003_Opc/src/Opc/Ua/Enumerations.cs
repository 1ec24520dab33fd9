namespace Opc.Ua
{
    using System;
    using System.CodeDom.Compiler;
    using System.Runtime.Serialization;
    
    
    #region AccessLevelType Enumeration
    #if (!OPCUA_EXCLUDE_AccessLevelType)
    /// <remarks/>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    [Flags]
    [Android.Runtime.Preserve]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public enum AccessLevelType : byte
    {
        /// <remarks/>
        [EnumMember(Value="None_0")]
        None = 0,
        
        /// <remarks/>
        [EnumMember(Value="CurrentRead_1")]
        CurrentRead = 1,
        
        /// <remarks/>
        [EnumMember(Value="CurrentWrite_2")]
        CurrentWrite = 2,
        
        /// <remarks/>
        [EnumMember(Value="HistoryRead_4")]
        HistoryRead = 4,
        
        /// <remarks/>
        [EnumMember(Value="HistoryWrite_8")]
        HistoryWrite = 8,
        
        /// <remarks/>
        [EnumMember(Value="SemanticChange_16")]
        SemanticChange = 16,

        /// <remarks/>
        [EnumMember(Value="StatusWrite_32")]
        StatusWrite = 32,

        /// <remarks/>
        [EnumMember(Value="TimestampWrite_64")]
        TimestampWrite = 64,
    }
    #endif
    #endregion
    
    #region AccessLevels Class
    #if (!OPCUA_EXCLUDE_AccessLevels)
    /// <remarks/>
    public static class AccessLevels
    {
        /// <remarks/>
        public const byte None = 0;
        
        /// <remarks/>
        public const byte CurrentRead = 1;
        
        /// <remarks/>
        public const byte CurrentWrite = 2;
        
        /// <remarks/>
        public const byte CurrentReadOrWrite = 3;
        
        /// <remarks/>
        public const byte HistoryRead = 4;
        
        /// <remarks/>
        public const byte HistoryWrite = 8;
        
        /// <remarks/>
        public const byte HistoryReadOrWrite = 12;
        
        /// <remarks/>
        public const byte SemanticChange = 16;
        
        /// <remarks/>
        public const byte StatusWrite = 32;
        
        /// <remarks/>
        public const byte TimestampWrite = 64;
    }
    #endif
    #endregion
    
    #region AccessRestrictionType Enumeration
    #if (!OPCUA_EXCLUDE_AccessRestrictionType)
    /// <remarks/>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    [Flags]
    [Android.Runtime.Preserve]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public enum AccessRestrictionType : uint
    {
        /// <remarks/>
        [EnumMember(Value="None_0")]
        None = 0,
        
        /// <remarks/>
        [EnumMember(Value="SigningRequired_1")]
        SigningRequired = 1,
        
        /// <remarks/>
        [EnumMember(Value="EncryptionRequired_2")]
        EncryptionRequired = 2,
        
        /// <remarks/>
        [EnumMember(Value="SessionRequired_4")]
        SessionRequired = 4,
    }
    #endif
    #endregion
    
    #region AggregateBits Enumeration
    #if (!OPCUA_EXCLUDE_AggregateBits)
    /// <remarks/>
    [Flags]
    public enum AggregateBits
    {
        /// <remarks/>
        Raw = 0x00,

        /// <remarks/>
        Calculated = 0x01,

        /// <remarks/>
        Interpolated = 0x02,

        /// <remarks/>
        DataSourceMask = 0x03,

        /// <remarks/>
        Partial = 0x04,

        /// <remarks/>
        ExtraData = 0x08,

        /// <remarks/>
        MultipleValues = 0x10
    }
    #endif
    #endregion
    
    #region ApplicationType Enumeration
    #if (!OPCUA_EXCLUDE_ApplicationType)
    /// <remarks/>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    [Android.Runtime.Preserve]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public enum ApplicationType
    {
        /// <remarks/>
        [EnumMember(Value="Server_0")]
        Server,
        
        /// <remarks/>
        [EnumMember(Value="Client_1")]
        Client,
        
        /// <remarks/>
        [EnumMember(Value="ClientAndServer_2")]
        ClientAndServer,
        
        /// <remarks/>
        [EnumMember(Value="DiscoveryServer_3")]
        DiscoveryServer,
    }
    #endif
    #endregion
    
    #region AxisScaleEnumeration Enumeration
    #if (!OPCUA_EXCLUDE_AxisScaleEnumeration)
    /// <remarks/>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    [Android.Runtime.Preserve]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public enum AxisScaleEnumeration
    {
        /// <remarks/>
        [EnumMember(Value="Linear_0")]
        Linear,
        
        /// <remarks/>
        [EnumMember(Value="Log_1")]
        Log,
        
        /// <remarks/>
        [EnumMember(Value="Ln_2")]
        Ln,
    }
    #endif
    #endregion
    
    #region BinaryEncodingSupport Enumeration
    #if (!OPCUA_EXCLUDE_BinaryEncodingSupport)
    /// <remarks />
    [DataContract(Namespace=Namespaces.OpcUaConfig)]
    public enum BinaryEncodingSupport
    {
        /// <remarks />
        [EnumMember]
        Optional,

        /// <remarks />
        [EnumMember]
        Required,

        /// <remarks />
        [EnumMember]
        None
    }
    #endif
    #endregion

    #region BrokerTransportQualityOfService Enumeration
    #if (!OPCUA_EXCLUDE_BrokerTransportQualityOfService)
    /// <remarks/>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    [Android.Runtime.Preserve]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public enum BrokerTransportQualityOfService
    {
        /// <remarks/>
        [EnumMember(Value="NotSpecified_0")]
        NotSpecified,
        
        /// <remarks/>
        [EnumMember(Value="BestEffort_1")]
        BestEffort,
        
        /// <remarks/>
        [EnumMember(Value="AtLeastOnce_2")]
        AtLeastOnce,
        
        /// <remarks/>
        [EnumMember(Value="AtMostOnce_3")]
        AtMostOnce,
        
        /// <remarks/>
        [EnumMember(Value="ExactlyOnce_4")]
        ExactlyOnce,
    }
    #endif
    #endregion
    
    #region BrowseDirection Enumeration
    #if (!OPCUA_EXCLUDE_BrowseDirection)
    /// <remarks/>
    [DataContract(Namespace=Namespaces.OpcUaXsd)]
    [Android.Runtime.Preserve]
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public enum BrowseDirection
    {
        /// <remarks/>
        [EnumMember(Value="Forward_0")]
        Forward,

        /// <remarks/>
        [EnumMember(Value="Inverse_1")]
        Inverse,

        /// <remarks/>
        [EnumMember(Value="Both_2")]
        Both,

        /// <remarks/>
        [EnumMember(Value="Invalid_3")]
        Invalid,
    }
    #endif
    #endregion
}

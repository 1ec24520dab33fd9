#pragma warning disable 1591

namespace Opc.Ua
{
    #region TsnListenerStatus Enumeration
#if (!OPCUA_EXCLUDE_TsnListenerStatus)
    /// <summary>
    /// A enumeration that indicates the listener status of a TSN stream.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum TsnListenerStatus
    {
        /// <summary>
        /// None
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="None_0")]
        None = 0,
        
        /// <summary>
        /// Ready
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Ready_1")]
        Ready = 1,
        
        /// <summary>
        /// PartialFailed
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="PartialFailed_2")]
        PartialFailed = 2,
        
        /// <summary>
        /// Failed
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Failed_3")]
        Failed = 3
    }
#endif
    #endregion
}

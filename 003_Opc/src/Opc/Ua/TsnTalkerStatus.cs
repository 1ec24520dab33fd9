#pragma warning disable 1591

namespace Opc.Ua
{
    #region TsnTalkerStatus Enumeration
#if (!OPCUA_EXCLUDE_TsnTalkerStatus)
    /// <summary>
    /// A enumeration that indicates the talker status of a TSN stream.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum TsnTalkerStatus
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
        /// Failed
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Failed_2")]
        Failed = 2
    }
#endif
    #endregion
}

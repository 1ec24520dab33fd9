#pragma warning disable 1591

namespace Opc.Ua
{
    #region TsnStreamState Enumeration
#if (!OPCUA_EXCLUDE_TsnStreamState)
    /// <summary>
    /// A enumeration that defines the TSN steam state.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public enum TsnStreamState
    {
        /// <summary>
        /// Disable
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Disabled_0")]
        Disabled = 0,
        
        /// <summary>
        /// Configuring
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Configuring_1")]
        Configuring = 1,
        
        /// <summary>
        /// Ready
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Ready_2")]
        Ready = 2,
        
        /// <summary>
        /// Operational
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Operational_3")]
        Operational = 3,
        
        /// <summary>
        /// Error
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Error_4")]
        Error = 4
    }
#endif
    #endregion
}

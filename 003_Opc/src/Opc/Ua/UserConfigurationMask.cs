#pragma warning disable 1591

namespace Opc.Ua
{
    #region UserConfigurationMask Enumeration
#if (!OPCUA_EXCLUDE_UserConfigurationMask)
    /// <summary>
    /// A field indicating the configuration capabilities of the user.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    [System.FlagsAttribute()]
    public enum UserConfigurationMask : uint
    {
        [System.Runtime.Serialization.EnumMemberAttribute(Value="None_0")]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="NoDelete_1")]
        NoDelete = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="Disabled_2")]
        Disabled = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="NoChangeByUser_4")]
        NoChangeByUser = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute(Value="MustChangePassword_8")]
        MustChangePassword = 8
    }
#endif
    #endregion
}

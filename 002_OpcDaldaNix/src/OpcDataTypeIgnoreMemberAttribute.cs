using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies that a member is to be ignored within an OPC-custom data type.
    /// </summary>
    /// <remarks>
    /// In <see cref="OpcEncoder"/> and <see cref="OpcDecoder"/>:
    ///     <para>
    ///         By default, all public get/set properties are serialized as
    ///         data member.
    ///     </para>
    ///     
    ///     <para>
    ///         If you want to exclude a property from serialization,
    ///         you use this attribute to mark it as not serializable.
    ///     </para>
    ///     
    ///     <para>This is only needed when <see cref="OpcDecoderSettings.MemberVisibility"/> or 
    ///     <see cref="OpcEncoderSettings.MemberVisibility"/> is set to <see cref="OpcMemberVisibility.AllowDefaultAccessors"/>.</para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class OpcDataTypeIgnoreMemberAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeIgnoreMemberAttribute"/>.
        /// </summary>
        public OpcDataTypeIgnoreMemberAttribute()
        {
        }
    }
}

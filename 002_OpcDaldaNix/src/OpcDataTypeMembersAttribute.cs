using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the attribute used to mark a class to indicate that the origin
    /// of serialization and deserialization of public members.
    /// </summary>
    /// <remarks>
    /// In <see cref="OpcEncoder"/> and <see cref="OpcDecoder"/>:
    ///     <para>
    ///         By default, all public gettter and setter accessors are serialized as
    ///         data member.
    ///     </para>
    ///     
    ///     <para>
    ///         If you want to exclude a public property or field from serialization,
    ///         you use this attribute to mark it as not serializable.
    ///     </para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    public class OpcDataTypeMembersAttribute : Attribute
    {
        /// <summary>
        /// Inherited is true on this attribute, so derived classes without their own attribute get
        /// the base class's origins.
        /// </summary>
        private readonly OpcMemberOrigins origins;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeMembersAttribute"/>.
        /// </summary>
        /// <param name="origins">The origin of fields and properties.</param>
        public OpcDataTypeMembersAttribute(OpcMemberOrigins origins)
        {
            this.origins = origins;
        }

        /// <summary>
        /// Gets origin of fields and properties.
        /// </summary>
        public OpcMemberOrigins Origins
        {
            get
            {
                return this.origins;
            }
        }
    }
}

using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the attribute used to mark a getter and setter accessors as
    /// a member of an OPC-custom data type.
    /// </summary>
    /// <remarks>
    /// In <see cref="OpcEncoder"/> and <see cref="OpcDecoder"/>:
    ///     <para>
    ///         By default, if there is a public property or field with getter and 
    ///         setter accessors, it is treated as part of the data type and
    ///         is serialized using the property's name.
    ///     </para>
    ///     
    ///     <para>
    ///         To describe a non-public field that should be treated as a data member
    ///         you use the <see cref="OpcDataTypeMemberAttribute"/> attribute.
    ///     </para>
    ///     
    ///     <para>Adding this attribute is not required for a property and a field
    ///     to be considered a data member.</para>
    ///     
    ///     <para>When using this attribute, you can specify an optional name for the member to control
    ///     the order in which members are serialized and deserialized.
    ///     If you do not specify a name, the default property or field member name is used.</para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class OpcDataTypeMemberAttribute : Attribute
    {
        /// <summary>
        /// Optional; only set through the named Description property.
        /// </summary>
        private string description;
        /// <summary>
        /// Null when the parameterless constructor is used, which means the member keeps its own
        /// property or field name.
        /// </summary>
        private readonly string name;
        /// <summary>
        /// Null unless set; when set it replaces the member's declared type during encoding and
        /// decoding.
        /// </summary>
        private Type type;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeMemberAttribute"/>.
        /// </summary>
        public OpcDataTypeMemberAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance using the specified name
        /// of the <see cref="OpcDataTypeMemberAttribute"/>.
        /// </summary>
        /// <param name="name">The member name.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        public OpcDataTypeMemberAttribute(string name) :
            this()
        {
            // An explicit name must not be null; use the parameterless constructor to keep the
            // member's own name.
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            this.name = name;
        }

        /// <summary>
        /// Gets or sets the member description.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        /// <summary>
        /// Gets the member name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Overrides the type of the property or field. When specified, the
        /// <see cref="OpcDataTypeMemberAttribute"/> attribute overrides the
        /// attribute of the <see cref="OpcEncoder"/> or <see cref="OpcDecoder"/>.
        /// </summary>
        public Type Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }
    }
}

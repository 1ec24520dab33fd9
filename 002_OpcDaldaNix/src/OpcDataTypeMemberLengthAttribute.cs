using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the attribute used to mark a getter and setter accessors as
    /// a member length of an OPC-custom data type.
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
    public class OpcDataTypeMemberLengthAttribute : Attribute
    {
        /// <summary>
        /// Either a fixed length from 0 to Int32.MaxValue, or -1 when the length comes from another
        /// member named by Name.
        /// </summary>
        private readonly long length;
        private readonly string name;

        /// <summary>
        /// Initializes a new instance using the specified length
        /// of the <see cref="OpcDataTypeMemberLengthAttribute"/>.
        /// </summary>
        /// <param name="length">The member length.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The <paramref name="length"/> is outside the range 0 to <c>Int32.MaxValue</c>.
        /// </exception>
        public OpcDataTypeMemberLengthAttribute(long length)
        {
            // The parameter is a long but is limited to the Int32 range, so lengths of 2147483648
            // and above are rejected.
            if (length < 0L || length > Int32.MaxValue)
                throw new ArgumentOutOfRangeException(nameof(length), length, "0 <= length <= 2147483647");

            this.length = length;
        }

        /// <summary>
        /// Initializes a new instance using the specified name
        /// of the <see cref="OpcDataTypeMemberLengthAttribute"/>.
        /// </summary>
        /// <param name="name">The member name.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        public OpcDataTypeMemberLengthAttribute(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            this.name = name;
            // -1 marks the length as taken from the named member instead of a fixed value.
            this.length = -1;
        }

        /// <summary>
        /// Gets the member length.
        /// </summary>
        public long Length
        {
            get
            {
                return this.length;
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
        /// Returns the <see cref="OpcMemberLength"/> instance from the attribute properties.
        /// </summary>
        /// <returns>
        ///     Returns the <see cref="OpcMemberLength"/> instance from the attribute.
        /// </returns>
        public OpcMemberLength GetLength()
        {
            var name = this.Name;

            // A null name means the fixed-length constructor was used, so Length holds a real
            // value.
            if (name == null)
                return new OpcMemberLength(this.Length);

            return new OpcMemberLength(name);
        }
    }
}

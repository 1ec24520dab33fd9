using System;

namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the attribute used to mark a getter and setter accessors as
    /// optional switch member of an OPC-custom data type.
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
    public class OpcDataTypeMemberSwitchAttribute : Attribute
    {
        /// <summary>
        /// The parameterless and the name constructors set -1 to mark "no bit".
        /// </summary>
        private readonly int bit;
        private readonly string name;
        /// <summary>
        /// The operator and value stay null unless the longer constructors set them.
        /// </summary>
        private readonly OpcMemberSwitchOperator? @operator;
        private readonly long? value;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcDataTypeMemberSwitchAttribute"/>.
        /// </summary>
        public OpcDataTypeMemberSwitchAttribute()
        {
            this.bit = -1;
        }

        /// <summary>
        /// Initializes a new instance using the specified switch bit
        /// of the <see cref="OpcDataTypeMemberSwitchAttribute"/>.
        /// </summary>
        /// <param name="bit">The switch bit.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The <paramref name="bit"/> is outside the range 0 to <c>64</c>.
        /// </exception>
        public OpcDataTypeMemberSwitchAttribute(int bit)
        {
            // Accepts 0 to 64 inclusive.
            if (bit < 0 || bit > 64)
                throw new ArgumentOutOfRangeException(nameof(bit), bit, "0 <= bit <= 64");

            this.bit = bit;
        }

        /// <summary>
        /// Initializes a new instance having the specified switch name
        /// of the <see cref="OpcDataTypeMemberSwitchAttribute"/>.
        /// </summary>
        /// <param name="name">The member switch name.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        public OpcDataTypeMemberSwitchAttribute(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            this.name = name;
            // -1 tells GetSwitch that a named member, not a bit, controls this switch.
            this.bit = -1;
        }

        /// <summary>
        /// Initializes a new instance using the specified switch name, value
        /// of the <see cref="OpcDataTypeMemberSwitchAttribute"/>.
        /// </summary>
        /// <param name="name">The member switch name.</param>
        /// <param name="value">The switch value.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The <paramref name="value"/> is outside the range 0 to <c>4294967295</c>.
        /// </exception>
        public OpcDataTypeMemberSwitchAttribute(string name, long value) :
            this(name)
        {
            // The value is limited to the unsigned 32-bit range, 0 to 4294967295, even though it
            // is stored as a long.
            if (value < 0 || value > 4294967295)
                throw new ArgumentOutOfRangeException(nameof(value), value, "0 <= value <= 4294967295");

            this.value = value;
        }

        /// <summary>
        /// Initializes a new instance using the specified switch name, value and
        /// operator of the <see cref="OpcDataTypeMemberSwitchAttribute"/>.
        /// </summary>
        /// <param name="name">The member switch name.</param>
        /// <param name="value">The switch value.</param>
        /// <param name="operator">The switch operator.</param>
        /// <exception cref="ArgumentNullException">
        ///     The <paramref name="name"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     The <paramref name="value"/> is outside the range 0 to <c>4294967295</c>.
        /// </exception>
        public OpcDataTypeMemberSwitchAttribute(string name, long value, OpcMemberSwitchOperator @operator) :
            this(name, value)
        {
            this.@operator = @operator;
        }

        /// <summary>
        /// Gets the switch bit when the switch name is undefined.
        /// </summary>
        public int Bit
        {
            get
            {
                return this.bit;
            }
        }

        /// <summary>
        /// Gets the switch member name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>Gets a <see cref="OpcMemberSwitchOperator"/> containing
        /// the comparison operator between the switch member name and
        /// its value.</summary>
        public OpcMemberSwitchOperator? Operator
        {
            get
            {
                return this.@operator;
            }
        }

        /// <summary>
        /// Gets the switch value.
        /// </summary>
        public long? Value
        {
            get
            {
                return this.value;
            }
        }

        /// <summary>
        /// Returns the <see cref="OpcMemberSwitch"/> instance from the attribute properties.
        /// </summary>
        /// <returns>
        ///     Returns the <see cref="OpcMemberSwitch"/> instance from the attribute
        /// </returns>
        public OpcMemberSwitch GetSwitch(int bit)
        {
            // Priority: an explicit name decides first; without a name, the attribute's own bit is
            // used, or the caller's bit when no bit was set.
            var name = this.Name;
            var value = this.Value;
            var @operator = this.Operator;

            if (name == null)
            {
                // The parameterless constructor sets -1 and no name, so the caller's bit is used.
                if (this.Bit == -1)
                    return new OpcMemberSwitch(bit);

                return new OpcMemberSwitch(this.Bit);
            }

            if (!value.HasValue && !@operator.HasValue)
            {
                return new OpcMemberSwitch(name);
            }

            if (!@operator.HasValue)
            {
                // The operator constructor always sets a value too, so value.Value is present in
                // this branch and the next.
                return new OpcMemberSwitch(name, value.Value);
            }

            return new OpcMemberSwitch(name, value.Value, @operator.Value);
        }
    }
}

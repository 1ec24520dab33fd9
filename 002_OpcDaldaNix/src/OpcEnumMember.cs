namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents metadata about an enumeration field.
    /// </summary>
    public class OpcEnumMember
    {
        /// <summary>
        /// Left null when the two-argument constructor is used, so Description can return null.
        /// </summary>
        private readonly string _description;
        private readonly string _name;
        private readonly long _value;

        /// <summary>
        /// Initializes an instance of the <see cref="OpcEnumMember"/> class.
        /// </summary>
        /// <param name="name">A <see cref="string"/> that specifies the name of the enumeration field.</param>
        /// <param name="value">An <see cref="long"/> that specifies the value of the enumeration field.</param>
        public OpcEnumMember(string name, long value)
        {
            // Neither name nor value is checked, so a null name is stored as is.
            _name = name;
            // Value is a long so that members of any integral enum base type fit, including
            // negative values.
            _value = value;
        }

        /// <summary>
        /// Initializes an instance of the <see cref="OpcEnumMember"/> class.
        /// </summary>
        /// <param name="name">A <see cref="string"/> that specifies the name of the enumeration field.</param>
        /// <param name="value">An <see cref="long"/> that specifies the value of the enumeration field.</param>
        /// <param name="description">A <see cref="string"/> that specifies the description of the enumeration field.</param>
        public OpcEnumMember(string name, long value, string description) : this(name, value)
        {
            // Chaining to the two-argument constructor keeps name and value assignment in one
            // place.
            _description = description;
        }

        /// <summary>
        /// Gets the description of the field.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that specifies the description of the enumeration field.
        /// </value>
        public string Description
            => _description;

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> that specifies the name of the enumeration field.
        /// </value>
        public string Name
            => _name;

        /// <summary>
        /// Gets the value of the field.
        /// </summary>
        /// <value>
        /// An <see cref="long"/> that specifies the value of the enumeration field.
        /// </value>
        public long Value
            => _value;
    }
}

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies a enumerated field of a <see cref="OpcEnum"/> instance.
    /// </summary>
    public class OpcEnumField
    {
        /// <summary>
        /// Creates a new instance of the <see cref="OpcEnumField"/> class.
        /// </summary>
        /// <param name="name">The name of the enum field to define.</param>
        public OpcEnumField(string name)
        {
            // A name-only field leaves HasValue false, so OpcEnum numbers it after the previous
            // field.
            Name = name;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="OpcEnumField"/> class.
        /// </summary>
        /// <param name="name">The name of the enum field to define.</param>
        /// <param name="value">The value of the enum field to define.</param>
        public OpcEnumField(string name, long value)
            : this(name)
        {
            Value = value;
            // HasValue distinguishes an explicit 0 from "no value", because Value defaults to 0
            // either way.
            HasValue = true;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="OpcEnumField"/> class.
        /// </summary>
        /// <param name="name">The name of the enum field to define.</param>
        /// <param name="value">The value of the enum field to define.</param>
        /// <param name="description">The description of the enum field to define.</param>
        public OpcEnumField(string name, long value, string description)
            : this(name, value)
        {
            // A description can only be given together with an explicit value.
            Description = description;
        }

        #region Properties

        /// <summary>
        /// The documentation for this field.
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets the name of this enum content.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the value of this enum content.
        /// </summary>
        public long Value { get; }

        /// <summary>
        /// Read by OpcEnum.CreateFields to decide between the given value and a running value.
        /// </summary>
        internal bool HasValue { get; }

        #endregion
    }
}

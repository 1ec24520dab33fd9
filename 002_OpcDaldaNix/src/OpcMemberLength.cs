namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the length of a child member of a type.
    /// </summary>
    public class OpcMemberLength
    {
        /// <summary>
        /// Exactly one source holds: a member name with value -1, or a fixed value with a null
        /// name.
        /// </summary>
        private readonly string name;
        private readonly long value;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMemberLength"/> class
        /// using the name of the child member containing the length.
        /// </summary>
        /// <param name="name">The name of the child member.</param>
        public OpcMemberLength(string name)
        {
            ArgumentValidator.NotNull(name, nameof(name));

            this.name = name;
            this.value = -1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcMemberLength"/> class
        /// using the specified length value.
        /// </summary>
        /// <param name="value">The length value.</param>
        public OpcMemberLength(long value)
        {
            // Zero is allowed and negative lengths are rejected, so -1 only ever marks the
            // name-based form.
            ArgumentValidator.InRange(value, nameof(value), 0L, long.MaxValue);

            this.value = value;
        }

        /// <summary>
        /// Gets the name of the child member containing the
        /// length value, or <c>null</c>.
        /// </summary>
        public string Name => this.name;

        /// <summary>
        /// Gets the length value, or <c>-1</c>.
        /// </summary>
        public long Value => this.value;

        public override string ToString()
        {
            // A name-based length prints as "<Count>" for a member named Count; a fixed one prints
            // as its number, e.g. "16".
            if (this.Name != null)
            {
                return $"<{this.Name}>";
            }

            return $"{this.Value}";
        }
    }
}

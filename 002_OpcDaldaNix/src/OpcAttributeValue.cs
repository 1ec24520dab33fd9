namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents an attribute with a typed value.
    /// </summary>
    public class OpcAttributeValue<T>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcAttributeValue{T}"/> class.
        /// </summary>
        /// <param name="attribute">
        ///     An <see cref="OpcAttribute"/> that identifies an attribute by name.
        /// </param>
        /// <param name="value">
        ///     The value of the attribute.
        /// </param>
        public OpcAttributeValue(
            OpcAttribute attribute,
            T value)
        {
            Attribute = attribute;
            Value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the attribute by name.
        /// </summary>
        /// <value>
        ///     An <see cref="OpcAttribute"/> that identifies an attribute by name.
        /// </value>
        public OpcAttribute Attribute { get; }

        /// <summary>
        /// Gets the value of the attribute.
        /// </summary>
        /// <value>
        ///     The value of the attribute.
        /// </value>
        public T Value { get; }

        #endregion

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Casting to object lets a null value of any T show as "<null>", including a null
            // Nullable.
            return string.Format("Attribute={0}; Value={1};", Attribute, (object)Value ?? "<null>");
        }
    }
}

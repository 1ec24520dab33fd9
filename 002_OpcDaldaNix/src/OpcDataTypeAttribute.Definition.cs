namespace Opc.DaldaNix
{
    public partial class OpcDataTypeAttribute
    {
        /// <summary>
        /// Gets or sets the name of the data type; when unset, the name of the type is used.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the data type is also declared by a data type
        /// definition (besides its description, see <see cref="UseDataTypeDescription"/>).
        /// </summary>
        public bool UseDataTypeDefinition { get; set; }
    }
}

namespace Opc.DaldaNix
{
    /// <summary>
    /// Specifies how the bits of an encoding mask are assigned to the optional fields of a type.
    /// </summary>
    public enum OpcEncodingMaskKind
    {
        /// <summary>
        /// The bits are assigned automatically.
        /// </summary>
        Auto = 0,
        /// <summary>
        /// The bits are assigned one after another in the order of the fields.
        /// </summary>
        Sequential = 1,
        /// <summary>
        /// The bits are assigned explicitly by the fields.
        /// </summary>
        Explicit = 2
    }
}

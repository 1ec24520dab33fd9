namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents the modelling rule of the node manager.
    /// </summary>
    public enum OpcModellingRule
    {
        /// <summary>
        /// Defines a member as mandatory in a type-definition.
        /// </summary>
        Mandatory,

        /// <summary>
        /// Defines a member as optional in a type-definition.
        /// </summary>
        Optional,

        /// <summary>
        /// Values are implicit, so this member is 2. Moving it would renumber OptionalPlaceholder
        /// (3) and MandatoryPlaceholder (4).
        /// </summary>
        ExposesItsArray,

        /// <summary>
        /// Defines a member as optional placeholder with a browse-path required for the instantiation.
        /// </summary>
        OptionalPlaceholder,

        /// <summary>
        /// Defines a member as mandatory placeholder with a browse-path required for the instantiation.
        /// </summary>
        MandatoryPlaceholder
    }
}

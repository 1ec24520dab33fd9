namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different member switch
    /// operators, such as greater than comparisions.
    /// </summary>
    public enum OpcMemberSwitchOperator
    {
        /// <summary>
        /// Specifies an equals comparison.
        /// </summary>
        Equals,

        /// <summary>
        /// Specifies a greater than comparison.
        /// </summary>
        GreaterThan,

        /// <summary>
        /// Specifies a lesser than comparison.
        /// </summary>
        LessThan,

        /// <summary>
        /// Specifies a greater than or equal comparison.
        /// </summary>
        GreaterThanOrEqual,

        /// <summary>
        /// Specifies a lesser than or equal comparison.
        /// </summary>
        LessThanOrEqual,

        /// <summary>
        /// Specifies a not equal comparison.
        /// </summary>
        NotEqual
    }
}

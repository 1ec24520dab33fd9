namespace Opc.DaldaNix
{
    /// <summary>
    /// Contains the enumerate values that specify the different condition filter
    /// operators.
    /// </summary>
    public enum OpcFilterOperator
    {
        /// <summary>
        /// The operator defines an equals comparison.
        /// </summary>
        EqualsTo = 0,

        /// <summary>
        /// The operator defines a check for a null value.
        /// </summary>
        IsNull = 1,

        /// <summary>
        /// The operator defines a greater than comparison.
        /// </summary>
        GreaterThan = 2,

        /// <summary>
        /// The operator defines a lesser than comparison.
        /// </summary>
        LessThan = 3,

        /// <summary>
        /// The operator defines a greater than or equals to comparison.
        /// </summary>
        GreaterThanOrEqualsTo = 4,

        /// <summary>
        /// The operator defines a lesser than or equals to comparison.
        /// </summary>
        LessThanOrEqualsTo = 5,

        /// <summary>
        /// The operator defines a pattern matching operation.
        /// </summary>
        Like = 6,

        /// <summary>
        /// The operator defines a negation operation.
        /// </summary>
        Not = 7,

        /// <summary>
        /// The operator defines a range checking operation.
        /// </summary>
        Between = 8,

        /// <summary>
        /// The operator defines a in list checking operation.
        /// </summary>
        InList = 9,

        /// <summary>
        /// The operator defines an and operation.
        /// </summary>
        And = 10,

        /// <summary>
        /// The operator defines an or operation.
        /// </summary>
        Or = 11,

        /// <summary>
        /// The operator defines a type cast operation.
        /// </summary>
        Cast = 12,

        /// <summary>
        /// The operator defines a in a view checking operation.
        /// </summary>
        InView = 13,

        /// <summary>
        /// The operator defines a of a specified type checking operation.
        /// </summary>
        OfType = 14,

        /// <summary>
        /// The operator defines a related to checking operation.
        /// </summary>
        RelatedTo = 15,

        /// <summary>
        /// The operator defines a bitwise and operation.
        /// </summary>
        BitwiseAnd = 16,

        /// <summary>
        /// The operator defines a bitwise or operation.
        /// </summary>
        BitwiseOr = 17,
    }
}

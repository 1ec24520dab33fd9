namespace Opc.DaldaNix
{
    /// <summary>
    /// Represents a factory class for <see cref="OpcContentFilterElement"/> instances.
    /// </summary>
    public class OpcContentFilterElementFactory
    {
        /// <summary>
        /// The underlying <see cref="OpcFilterOperator"/> content.
        /// </summary>
        private readonly OpcFilterOperator @operator;

        /// <summary>
        /// The underlying <see cref="OpcFilterOperand"/> content.
        /// </summary>
        private readonly OpcFilterOperand operand;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpcContentFilterElementFactory"/> class.
        /// </summary>
        /// <param name="operator">The underlying operator content.</param>
        /// <param name="operand">The underlying operand content.</param>
        internal OpcContentFilterElementFactory(OpcFilterOperator @operator, OpcFilterOperand operand)
        {
            // Both values are only kept; this class exposes no member that reads them.
            this.@operator = @operator;
            this.operand = operand;
        }
    }
}

namespace Opc.DaldaNix.Server
{
    /// <summary>
    /// Specifies the kinds of condition nodes.
    /// </summary>
    public enum OpcConditionNodeType
    {
        /// <summary>
        /// A condition.
        /// </summary>
        Condition = 0,
        /// <summary>
        /// A dialog condition.
        /// </summary>
        Dialog = 1,
        /// <summary>
        /// An alarm condition.
        /// </summary>
        Alarm = 2
    }
}

namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about reading the value of a variable node.
    /// </summary>
    public class OpcReadVariableValueContext : OpcReadVariableValueContext<OpcVariableNode>
    {
        #region Internal Constructors

        /// <summary>
        /// The non-generic form of the variable context, fixed to OpcVariableNode.
        /// </summary>
        internal OpcReadVariableValueContext(IOpcApplicationInstance applicationInstance, Opc.Ua.ISystemContext systemContext, OpcVariableNode targetNode, Opc.Ua.NumericRange indexRange)
                : base(applicationInstance, systemContext, targetNode, indexRange)
        { }

        #endregion
    }
}

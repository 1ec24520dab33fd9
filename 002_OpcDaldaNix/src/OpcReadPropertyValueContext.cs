namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about reading the value of a property node.
    /// </summary>
    public class OpcReadPropertyValueContext : OpcReadPropertyValueContext<OpcPropertyNode>
    {
        #region Internal Constructors

        /// <summary>
        /// Created only inside the library; the range describes which part of an array value is
        /// read.
        /// </summary>
        internal OpcReadPropertyValueContext(IOpcApplicationInstance applicationInstance, Opc.Ua.ISystemContext systemContext, OpcPropertyNode targetNode, Opc.Ua.NumericRange indexRange)
                : base(applicationInstance, systemContext, targetNode, indexRange)
        { }

        #endregion
    }
}

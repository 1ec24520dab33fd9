namespace Opc.DaldaNix
{
    /// <summary>
    /// Provides information about reading the value of a property node.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the property node whose value is read.
    /// </typeparam>
    /// <seealso cref="OpcReadVariableValueContext{T}" />
    public class OpcReadPropertyValueContext<T> : OpcReadVariableValueContext<T> where T : OpcPropertyNode
    {
        #region Internal Constructors

        /// <summary>
        /// Adds nothing to the variable context; it exists so that property nodes get a context of
        /// their own type.
        /// </summary>
        internal OpcReadPropertyValueContext(IOpcApplicationInstance applicationInstance, Opc.Ua.ISystemContext systemContext, T targetNode, Opc.Ua.NumericRange indexRange)
            : base(applicationInstance, systemContext, targetNode, indexRange)
        { /* No extra initializations. */ }

        #endregion
    }
}

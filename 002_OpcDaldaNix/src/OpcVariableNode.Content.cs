namespace Opc.DaldaNix
{
    public abstract partial class OpcVariableNode
    {
        /// <summary>
        /// Gets the OPC UA stack content of this variable.
        /// </summary>
        internal Opc.Ua.BaseVariableState GetContent()
        {
            return this.GetState<Opc.Ua.BaseVariableState>();
        }
    }
}
